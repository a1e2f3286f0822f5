/*
 * Declares, inside the partial view model, a delegate type for handlers that receive one integer
 * value and return nothing.
 */
using DrameVia.ViewModels.Base;

namespace DrameVia.ViewModels
{
    public partial class EnvioCanalesAssayViewModel :  BaseViewModel
    {
        #region Miembros

        #region Delegados
        public delegate void DelegateOptionMenu(int value);
        #endregion

        #endregion
    }
}
