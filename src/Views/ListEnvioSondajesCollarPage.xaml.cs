/*
 * Sets up the page for one SondajeEnt by giving the record to a new view model, which becomes the
 * binding context. Each time the page appears it notifies that view model, and back navigation is
 * blocked.
 */
using DrameVia.Controls;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels.Sondajes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvioSondajesCollarPage : CommonToolbarPage
    {
        private ListEnvioSondajesCollarViewModel ListEnvioSondajesCollarViewModel;

        public ListEnvioSondajesCollarPage(SondajeEnt sondaje)
        {

            NavigationPage.SetHasBackButton(this, false);

            InitializeComponent();

            ListEnvioSondajesCollarViewModel = new ListEnvioSondajesCollarViewModel(this);
            ListEnvioSondajesCollarViewModel.CurrentSondaje = sondaje;
            BindingContext = ListEnvioSondajesCollarViewModel;
        }

        protected override void OnAppearing()
        {
            // Reads the view model from BindingContext rather than the field, so the call is
            // skipped if the context was replaced with another type.
            var ListEnvioSondajesCollarViewModel = BindingContext as ListEnvioSondajesCollarViewModel;
            ListEnvioSondajesCollarViewModel?.OnAppearing(null);
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
