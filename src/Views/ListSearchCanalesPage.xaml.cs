/*
 * Code-behind for a channel search page: it creates and binds its view model, then re-runs the
 * view model's search whenever the start date, end date or entry text changes. Leaving by back
 * navigation is blocked both in the navigation bar and for the hardware back button.
 */
using DrameVia.Helpers;
using DrameVia.ViewModels;
using System;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListSearchCanalesPage : DrameVia.Controls.CommonToolbarPage
    {
        /// <summary>
        /// The same instance is set as BindingContext, so the handlers can call it directly without
        /// casting.
        /// </summary>
        private ListSearchCanalesViewModel listCanalesViewModel;

        public ListSearchCanalesPage()
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            listCanalesViewModel = new ListSearchCanalesViewModel(this);
            BindingContext = listCanalesViewModel;
            gridDatos.LoadOnDemandRowStyle.Text = Idiomas.TitCargarMasDatos;
        }

        protected override void OnAppearing()
        {
            // The cast yields null if BindingContext has been replaced by another type, and the
            // call is then skipped.
            ListSearchCanalesViewModel v = this.BindingContext as ListSearchCanalesViewModel;
            if (v != null)
            {
                v.OnAppearing(null);
            }
        }

        private void TapGestureRecognizer_Tapped_Init(object sender, EventArgs e)
        {
            // Focusing the picker opens its date dialog, so the tapped element acts as the trigger
            // for choosing the start date.
            PickerDateInit.Focus();
        }

        private async void PickerDate_DateSelected_Init(object sender, DateChangedEventArgs e)
        {
            // Date.Date drops the time part, and the invariant culture keeps the text in the
            // Idiomas.FormatoFecha pattern whatever the device culture.
            listCanalesViewModel.TextDateInit = PickerDateInit.Date.Date.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            await listCanalesViewModel.SearchCommandExecute();
        }

        private void TapGestureRecognizer_Tapped_End(object sender, EventArgs e)
        {
            PickerDateEnd.Focus();
        }

        private async void PickerDate_DateSelected_End(object sender, DateChangedEventArgs e)
        {
            listCanalesViewModel.TextDateEnd = PickerDateEnd.Date.Date.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            await listCanalesViewModel.SearchCommandExecute();
        }

        /// <summary>
        /// Each text change, including every keystroke, starts a new search.
        /// </summary>
        private async void Entry1_TextChanged(object sender, TextChangedEventArgs e)
        {
            await listCanalesViewModel.SearchCommandExecute();
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the page is not popped.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
