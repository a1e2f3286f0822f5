/*
 * Shows the Brecha list for one CanalEnt passed to the constructor. The constructor hides the
 * navigation back button, builds the view model around this page, gives it the canal and makes it
 * the binding context. Each time the page appears, it calls the view model's OnAppearing with
 * null.
 */
using DrameVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvioCanalesBrechaPage : DrameVia.Controls.CommonToolbarPage
    {
        private ListEnvioCanalesBrechaViewModel _listEnvioCanalesBrechaViewModel;

        public ListEnvioCanalesBrechaPage(Models.Geologia.CanalEnt canal)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            _listEnvioCanalesBrechaViewModel = new ViewModels.ListEnvioCanalesBrechaViewModel(this);
            // The canal is assigned before the view model becomes the binding context, so bindings
            // already see it when first applied.
            _listEnvioCanalesBrechaViewModel.CurrentCanal = canal;
            this.BindingContext = _listEnvioCanalesBrechaViewModel;
        }

        protected override void OnAppearing()
        {
            var viewModel = BindingContext as ListEnvioCanalesBrechaViewModel;
            if (viewModel != null)
                viewModel.OnAppearing(null);
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so with the toolbar back button
        /// hidden the page cannot be left by back navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
