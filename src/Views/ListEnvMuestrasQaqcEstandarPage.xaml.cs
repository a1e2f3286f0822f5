/*
 * Builds a page around a ListEnvMuestrasQaqcEstandarViewModel that holds this page and the given
 * dispatch record. The view model is set as the binding context and is told to refresh, with a
 * null argument, whenever the page appears.
 */
using DrameVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.Models.Geologia;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvMuestrasQaqcEstandarPage : DrameVia.Controls.CommonToolbarPage
	{
        private ListEnvMuestrasQaqcEstandarViewModel _listQAQCPageEstandarViewModel;

        public ListEnvMuestrasQaqcEstandarPage(DespachoEnt despacho)
		{
            // Hides the navigation bar's back arrow, so the toolbar offers no way back.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent ();
            _listQAQCPageEstandarViewModel = new ListEnvMuestrasQaqcEstandarViewModel(this)
            {
                currentDespacho = despacho
            };

            BindingContext = _listQAQCPageEstandarViewModel;
        }

        protected override void OnAppearing()
        {
            if (BindingContext is ListEnvMuestrasQaqcEstandarViewModel vm) vm.OnAppearing(null);
        }

        protected override bool OnBackButtonPressed()
        {
            // Consuming the hardware back press keeps the user on this page.
            return true;
        }
    }
}
