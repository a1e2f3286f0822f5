using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.Views.Templates;
using DrameVia.ViewModels.Sondajes;
using Telerik.XamarinForms.DataGrid;
using DrameVia.Models.Geologia;
using DrameVia.Controls;
#if __ANDROID__
using Android.Media;
using Android.Provider;
using DrameVia.Droid.Resources.Renderer;
using DrameVia.Droid.Services;
#elif __IOS__
using CoreGraphics;
using Foundation;
using DrameVia.iOS.Services;
using UIKit;
#endif

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvioSondajeTramoLogueadoPage : CommonToolbarPage
    {
        ListEnvioSondajeTramoLogueadoViewModel ListEnvioSondajeTramoLogueadoViewModel;

        public ListEnvioSondajeTramoLogueadoPage(SondajeEnt sondaje)
        {
            NavigationPage.SetHasBackButton(this, false);

            InitializeComponent();

            ListEnvioSondajeTramoLogueadoViewModel = new ListEnvioSondajeTramoLogueadoViewModel(this);
            ListEnvioSondajeTramoLogueadoViewModel.CurrentSondaje = sondaje;

            BindingContext = ListEnvioSondajeTramoLogueadoViewModel;
        }

        protected override void OnAppearing()
        {
            var viewModel = BindingContext as ListEnvioSondajeTramoLogueadoViewModel;

            viewModel?.OnAppearing(null);
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
