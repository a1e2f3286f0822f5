/*
 * Same arrangement for survey data: the page builds a ListEnvioSondajesSurveyViewModel with
 * itself, hands it the SondajeEnt, binds to it, calls its OnAppearing on every appearance and
 * blocks going back.
 */
using DrameVia.ViewModels;
using DrameVia.Controls;
using DrameVia.Models;
using DrameVia.ViewModels.Sondajes;
using Xamarin.Forms;
using ZXing;
using Xamarin.Forms.Xaml;
using DrameVia.Models.Geologia;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvioSondajesSurveyPage : CommonToolbarPage
    {
        ListEnvioSondajesSurveyViewModel ListEnvioSondajesSurveyViewModel;

        public ListEnvioSondajesSurveyPage(SondajeEnt sondaje)
        {
           
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            ListEnvioSondajesSurveyViewModel = new ListEnvioSondajesSurveyViewModel(this);
            ListEnvioSondajesSurveyViewModel.CurrentSondaje = sondaje;
            BindingContext = ListEnvioSondajesSurveyViewModel;

        }

        protected override void OnAppearing()
        {
            var vm = this.BindingContext as ListEnvioSondajesSurveyViewModel;
            // The as-cast yields null if BindingContext was replaced by another type, and ?. then
            // skips the call.
            vm?.OnAppearing(null);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back press.
            return true;
        }
    }
}
