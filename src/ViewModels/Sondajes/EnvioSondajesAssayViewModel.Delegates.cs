/*
 * Declares a delegate that takes an integer option, and an async method that reports whether a
 * connection is available by using the shared connection check.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Telerik.XamarinForms.Common;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using DrameVia.Helpers;
using DrameVia.ViewModels.Base;

namespace DrameVia.ViewModels.Sondajes
{
    public partial class EnvioSondajesAssayViewModel : BaseViewModel
    {
        #region Delegados
        public delegate void DelegateOptionMenu(int value);
        #endregion

        #region Métodos
        public async Task<bool> ValidateConnectionSendSondajesAssay()
        {
            // The awaited result is passed through unchanged: true when the shared check reports a
            // connection, otherwise false.
            if (await ComunFunctions.CheckConnection())
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
