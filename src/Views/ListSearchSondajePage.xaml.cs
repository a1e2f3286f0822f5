/*
 * Code-behind for a page showing a searchable sondaje list with start and end date filters. The
 * constructor creates the view model with the page, binds it and sets the grid's load-more row
 * text. Each date pick or text change stores the filter in the view model and reruns its search.
 * Back navigation is blocked on both the bar and the hardware button.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.ViewModels;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListSearchSondajePage : DrameVia.Controls.CommonToolbarPage
    {
        ListSearchSondajeViewModel listSondajeViewModel;
        public ListSearchSondajePage()
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            listSondajeViewModel = new ListSearchSondajeViewModel(this);
            BindingContext = listSondajeViewModel;
            this.gridSondajes.LoadOnDemandRowStyle.Text = Helpers.Idiomas.TitCargarMasDatos;
        }

        protected override void OnAppearing()
        {
            // Reads the view model from BindingContext rather than the field, so it follows
            // whatever context is current.
            var vm = this.BindingContext as ListSearchSondajeViewModel;
            if (vm != null)
            {
                vm.OnAppearing(null);
            }
        }

        void TapGestureRecognizer_Tapped_Init(System.Object sender, System.EventArgs e)
        {
            // Focusing the date picker opens its date dialog.
            PickerDateInit.Focus();
        }

        async void PickerDate_DateSelected_Init(System.Object sender, Xamarin.Forms.DateChangedEventArgs e)
        {
            // Invariant culture keeps the formatted date independent of the device locale.
            listSondajeViewModel.TextDateInit = PickerDateInit.Date.Date.ToString(Helpers.Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            await listSondajeViewModel.SearchCommandExecute();
        }

        void TapGestureRecognizer_Tapped_End(System.Object sender, System.EventArgs e)
        {
            PickerDateEnd.Focus();
        }

        async void PickerDate_DateSelected_End(System.Object sender, Xamarin.Forms.DateChangedEventArgs e)
        {
            listSondajeViewModel.TextDateEnd = PickerDateEnd.Date.Date.ToString(Helpers.Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            await listSondajeViewModel.SearchCommandExecute();
        }
        
        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
        }

        async void Entry1_TextChanged(System.Object sender, TextChangedEventArgs e)
        {
            // The search reruns on every keystroke.
            await listSondajeViewModel.SearchCommandExecute();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the page stays open.
            return true;
        }
    }
}
