/*
 * Shows a dispatch's samples through a view model built with this page and the given dispatch,
 * then bound as context; each appearance calls the view model's OnAppearing, and back navigation
 * is blocked.
 */
using DrameVia.Controls;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels;
using Telerik.XamarinForms.Chart;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvioMuestrasDespachoTramoPage : CommonToolbarPage
    {
        ListEnvioMuestrasDespachoTramoViewModel _listMuestrasViewModel;

        public ListEnvioMuestrasDespachoTramoPage(DespachoEnt despacho)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            _listMuestrasViewModel = new ListEnvioMuestrasDespachoTramoViewModel(this);
            // Set after construction, so the view model's constructor cannot see it, but it is in
            // place before OnAppearing runs.
            _listMuestrasViewModel.currentDespacho = despacho;
            BindingContext = _listMuestrasViewModel;
        }

        protected override void OnAppearing()
        {
            ListEnvioMuestrasDespachoTramoViewModel viewModel = this.BindingContext as ListEnvioMuestrasDespachoTramoViewModel;
            viewModel?.OnAppearing(null);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so together with the hidden back button
            // the page cannot be left by going back.
            return true;
        }
    }
}
