/*
 * Shows the assay sends of one canal through a bound view model, which gets the canal at
 * construction and is refreshed whenever the page appears.
 */
using DrameVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvioCanalesAssayPage : Controls.CommonToolbarPage
    {
        private ListEnvioCanalesAssayViewModel _listEnvioCanalesAssayViewModel;

        public ListEnvioCanalesAssayPage(Models.Geologia.CanalEnt canal)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            _listEnvioCanalesAssayViewModel = new ListEnvioCanalesAssayViewModel(this);
            // The view model gets the canal before it becomes the binding context.
            _listEnvioCanalesAssayViewModel.CurrentCanal = canal;
            BindingContext = _listEnvioCanalesAssayViewModel;
        }

        protected override void OnAppearing()
        {
            if (BindingContext is ListEnvioCanalesAssayViewModel vm)
            {
                vm.OnAppearing(null);
            }
        }
        /// <summary>
        /// Returning true cancels default back navigation, matching the hidden back button.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
