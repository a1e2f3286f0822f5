/*
 * Binds this page to a view model for one canal's alteration sends, and refreshes that view model
 * each time the page appears.
 */
using DrameVia.ViewModels.Canales;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvioCanalesAlteracionPage : Controls.CommonToolbarPage
    {
        private ListEnvioCanalesAlteracionViewModel _listEnvioCanalesAlteracionViewModel;

        public ListEnvioCanalesAlteracionPage(Models.Geologia.CanalEnt canal)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            _listEnvioCanalesAlteracionViewModel = new ListEnvioCanalesAlteracionViewModel(this);
            // The canal is set before the binding context so bindings already see it on their
            // first read.
            _listEnvioCanalesAlteracionViewModel.CurrentCanal = canal;
            BindingContext = _listEnvioCanalesAlteracionViewModel;
        }

        protected override void OnAppearing()
        {
            if (BindingContext is ListEnvioCanalesAlteracionViewModel vm)
            {
                vm.OnAppearing(null);
            }
        }
        /// <summary>
        /// Returning true swallows the hardware back press, so with the toolbar back button hidden,
        /// going back cannot leave this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
