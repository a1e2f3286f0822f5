/*
 * Builds its view model, makes it the binding context, and reruns the view model's search whenever
 * either date picker or the entry changes. Tapping a gesture target focuses the matching date
 * picker. The navigation back button is hidden and the hardware back press is swallowed, so the
 * page cannot be left by going back.
 */
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListSearchTarjetasPage : CommonToolbarPage
    {
        private ListSearchTarjetasViewModel _listSearchTarjetasViewModel;

        public ListSearchTarjetasPage ()
		{
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent ();
            // The view model receives this page, and every handler below writes to and searches
            // through this same instance.
            _listSearchTarjetasViewModel = new ListSearchTarjetasViewModel(this);
            BindingContext = _listSearchTarjetasViewModel;

            gridDatos.LoadOnDemandRowStyle.Text = Idiomas.TitCargarMasDatos;
        }
        protected override void OnAppearing()
        {
            var viewModel = BindingContext as ListSearchTarjetasViewModel;

            // Nothing runs if BindingContext has been replaced by an object of another type.
            viewModel?.OnAppearing(null);
        }

        private void TapGestureRecognizer_Tapped_Init(object sender, EventArgs e)
        {
            this.PickerDateInit.Focus();
        }

        private async void PickerDate_DateSelected_Init(object sender, DateChangedEventArgs e)
        {
            // Formatting with the invariant culture keeps the date text in one pattern whatever
            // the device culture is.
            _listSearchTarjetasViewModel.TextDateInit = this.PickerDateInit.Date.Date.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            await _listSearchTarjetasViewModel.SearchCommandExecute();
        }


        private void TapGestureRecognizer_Tapped_End(object sender, EventArgs e)
        {
            this.PickerDateEnd.Focus();
        }

        private async void PickerDate_DateSelected_End(object sender, DateChangedEventArgs e)
        {
            _listSearchTarjetasViewModel.TextDateEnd = this.PickerDateEnd.Date.Date.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            await _listSearchTarjetasViewModel.SearchCommandExecute();
        }

        private async void Entry1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every text change starts a new search with the current filters.
            await _listSearchTarjetasViewModel.SearchCommandExecute();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so it does not pop the page.
            return true;
        }
    }
}
