/*
 * Builds a page around a ListEnvMuestrasQaqcDuplicateViewModel that receives this page and the
 * DespachoEnt passed in. The view model becomes the binding context, and its OnAppearing runs each
 * time the page appears.
 */
using DrameVia.Models.Geologia;
using DrameVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvMuestrasQaqcDuplicatePage : DrameVia.Controls.CommonToolbarPage
    {
        private ListEnvMuestrasQaqcDuplicateViewModel _listQAQCDuplicateViewModel;

        public ListEnvMuestrasQaqcDuplicatePage(DespachoEnt despacho)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            _listQAQCDuplicateViewModel = new ListEnvMuestrasQaqcDuplicateViewModel(this)
            {
                currentDespacho = despacho
            };

            BindingContext = _listQAQCDuplicateViewModel;

        }

        protected override void OnAppearing()
        {
            // The type check skips the refresh if BindingContext has been replaced by something
            // else.
            if (BindingContext is ListEnvMuestrasQaqcDuplicateViewModel vm) vm.OnAppearing(null);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press. Together with the hidden toolbar
            // back button, neither one leaves this page.
            return true;
        }
    }
}
