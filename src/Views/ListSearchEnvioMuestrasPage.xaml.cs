/*
 * Code-behind for a page whose data grid is driven by ListSearchEnvioMuestrasViewModel. The
 * constructor builds the view model, gives it the current sede and proyecto, and binds it. Date
 * pickers and text entries each push their value into the view model and then rerun
 * SearchCommandExecute.
 */
using DrameVia.Controls;
using DrameVia.Converters;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.ViewModels;
using System;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListSearchEnvioMuestrasPage : CommonToolbarPage
    {
        ListSearchEnvioMuestrasViewModel _listEnvioMuestrasViewModel;
        public ListSearchEnvioMuestrasPage()
        {
            // Hides the navigation back button; with OnBackButtonPressed returning true, back
            // navigation cannot leave this page.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            _listEnvioMuestrasViewModel = new ListSearchEnvioMuestrasViewModel(this);
            // Sede and proyecto are read here once, in the constructor, not on each appearance.
            _listEnvioMuestrasViewModel.currentSede = Common.Variables.CurrentSede;
            _listEnvioMuestrasViewModel.currentProyecto = Common.Variables.CurrentProyecto;
            BindingContext = _listEnvioMuestrasViewModel;
            gridDatos.LoadOnDemandRowStyle.Text = Idiomas.TitCargarMasDatos;
        }
        protected override void OnAppearing()
        {
            // The type check skips the refresh if BindingContext was replaced by something other
            // than this view model.
            if (this.BindingContext is ListSearchEnvioMuestrasViewModel vm)
            {
                vm.OnAppearing(null);
            }
        }
        #region LO RELACIONADO A LA BUSQUEDA POR FECHA y MULTIPLE
        private void TapGestureRecognizer_Tapped_Init(object sender, EventArgs e)
        {
            // Focusing the hidden picker opens its date dialog from the tapped element.
            PickerDateInit.Focus();
        }

        private async void PickerDate_DateSelected_Init(object sender, DateChangedEventArgs e)
        {
            // The time part is dropped, and invariant culture keeps the text in the Idiomas format
            // whatever the device locale.
            _listEnvioMuestrasViewModel.TextDateInit = PickerDateInit.Date.Date.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            await _listEnvioMuestrasViewModel.SearchCommandExecute();
        }

        private void TapGestureRecognizer_Tapped_End(object sender, EventArgs e)
        {
            PickerDateEnd.Focus();
        }

        private async void PickerDate_DateSelected_End(object sender, DateChangedEventArgs e)
        {
            _listEnvioMuestrasViewModel.TextDateEnd = PickerDateEnd.Date.Date.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            await _listEnvioMuestrasViewModel.SearchCommandExecute();
        }
        #endregion

        #region ACCIONES COMUNES
        private async void Entry1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs a search on every text change, so each keystroke requeries.
            await _listEnvioMuestrasViewModel.SearchCommandExecute();
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the hardware back press as handled, so it is ignored.
            return true;
        }
        #endregion

        private async void MuestraC_TextChanged(object sender, TextChangedEventArgs e)
        {
            await _listEnvioMuestrasViewModel.SearchCommandExecute();
        }
    }
}
