using DrameVia.Helpers;
using DrameVia.ViewModels.Base;
using Xamarin.Forms;

namespace DrameVia.Views
{
    /// <summary>
    /// Binding source of the home screen (ContainerPage): the version shown in the header and the
    /// captions of the module buttons. The page decides which buttons are visible.
    /// </summary>
    public class ContainerViewModel : BaseViewModel
    {
        string version = string.Empty;

        public ContainerViewModel(Page page) : base(page)
        {
        }

        /// <summary>
        /// Set by the page on every appearance from the platform IAppVersion.
        /// </summary>
        public string Version
        {
            get { return version; }
            set { SetProperty<string>(ref version, value); }
        }

        /// <summary>
        /// Localized captions are read from Idiomas on every get rather than cached.
        /// </summary>
        public string TitVersion => Idiomas.TitVersion;
        public string TitMenuSondajes => Idiomas.TitMenuSondajes;
        public string TitMenuEnvioMuestras => Idiomas.TitMenuEnvioMuestras;
        public string TitMenuCanales => Idiomas.TitMenuCanales;
        public string TitMenuTarjetas => Idiomas.TitMenuTarjetas;
        public string TitMenuITAdmin => Idiomas.TitMenuITAdmin;
        public string TitMenuSincronizacion => Idiomas.TitMenuSincronizacion;
    }
}
