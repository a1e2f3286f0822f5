using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.Views.Templates;
using DrameVia.ViewModels;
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
    public partial class ListEnvioTarjetasBrechaPage : CommonToolbarPage
    {
        ListEnvioTarjetasBrechaViewModel _listEnvioTarjetasBrechaViewModel;

        public ListEnvioTarjetasBrechaPage(MuestraEnt muestra)
        {
            NavigationPage.SetHasBackButton(this, false);

            InitializeComponent();

            _listEnvioTarjetasBrechaViewModel = new ListEnvioTarjetasBrechaViewModel(this);
            _listEnvioTarjetasBrechaViewModel.CurrentMuestra = muestra;

            BindingContext = _listEnvioTarjetasBrechaViewModel;
        }

        protected override void OnAppearing()
        {
            var viewModel = BindingContext as ListEnvioTarjetasBrechaViewModel;

            viewModel?.OnAppearing(null);
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
