/*
 * Shows the Estructura list for one CanalEnt given at construction. The setup follows the Brecha
 * page: hide the back button, build the view model with this page, hand it the canal, then bind
 * it. Each time the page appears, it calls the view model's OnAppearing with null.
 */
using Xamarin.Forms;
using DrameVia.ViewModels;
using DrameVia;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvioCanalesEstructuraPage : DrameVia.Controls.CommonToolbarPage
    {
        private ListEnvioCanalesEstructuraViewModel _listEnvioCanalesEstructuraViewModel;

        public ListEnvioCanalesEstructuraPage(Models.Geologia.CanalEnt canal)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            _listEnvioCanalesEstructuraViewModel = new ViewModels.ListEnvioCanalesEstructuraViewModel(this);
            _listEnvioCanalesEstructuraViewModel.CurrentCanal = canal;
            this.BindingContext = _listEnvioCanalesEstructuraViewModel;

        }

        protected override void OnAppearing()
        {
            // The cast yields null if the binding context was replaced by another type, and then
            // the refresh is skipped.
            var viewModel = BindingContext as ListEnvioCanalesEstructuraViewModel;
            if (viewModel != null)
                viewModel.OnAppearing(null);
        }

        /// <summary>
        /// Swallowing the hardware back press keeps the page on screen, which matches the hidden
        /// navigation back button.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

    }
}
