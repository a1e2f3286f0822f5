/*
 * Binds a ListEnvioSondajesAssayViewModel built for the given sondaje as the page's binding
 * context, forwards every appearance to that view model's OnAppearing, and blocks back navigation.
 */
using DrameVia.Common;
using DrameVia.ViewModels.Sondajes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListEnvioSondajesAssayPage : Controls.CommonToolbarPage
	{
        ViewModels.Sondajes.ListEnvioSondajesAssayViewModel ListEnvioSondajesAssayViewModel;

        public ListEnvioSondajesAssayPage(Models.Geologia.SondajeEnt sondaje)
		{
            NavigationPage.SetHasBackButton(this, false);

            InitializeComponent ();
            ListEnvioSondajesAssayViewModel = new ListEnvioSondajesAssayViewModel(this);
            // The sondaje is assigned before BindingContext is set, so the first binding pass
            // already sees it.
            ListEnvioSondajesAssayViewModel.CurrentSondaje = sondaje;

            BindingContext = ListEnvioSondajesAssayViewModel;
		}

        protected override void OnAppearing()
        {
            var vm = BindingContext as ListEnvioSondajesAssayViewModel;
            if (vm != null)
                vm.OnAppearing(null);
        }
        #region BACK
        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back press, so the page stays open.
            return true;
        }

        #endregion
    }
}
