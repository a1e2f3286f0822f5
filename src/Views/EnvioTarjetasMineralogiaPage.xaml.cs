/*
 * Edit page for the mineralogy section of a sample card (tarjeta), built on a shared toolbar page.
 * The constructor creates a view model bound to the page and hands it the card to edit.
 * Autocomplete fields open their suggestion lists on focus, and a chosen suggestion is copied into
 * the matching view-model property. Toolbar choices and the hardware back button both offer to
 * save before leaving, then go back to the card list or to the collar page. The view model decides
 * whether new-mode or edit-mode toolbar items are shown by raising its options event.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.DataGrid;
using Telerik.XamarinForms.Input;
using ZXing;
using DrameVia.Models.Administracion;
using DrameVia.ViewModels;
using DrameVia.Helpers;
using Plugin.Geolocator;
using Xamarin.Essentials;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioTarjetasMineralogiaPage : Controls.CommonToolbarPage
    {
        /// <summary>
        /// Single view model for the page's lifetime; it is both the binding context and the target
        /// of every toolbar and selection handler.
        /// </summary>
        EnvioTarjetasMineralogiaViewModel _envioTarjetasMineralogiaViewModel;        

        public EnvioTarjetasMineralogiaPage(Models.Geologia.MuestraEnt currentTarjeta)
        {
            NavigationPage.SetHasBackButton(this, false);                

            InitializeComponent();

            // Toolbar choices from the base page come back as an option number handled in
            // ResultonNewAndEditModeMenu.
            this.onNewAndEditModeMenu += ResultonNewAndEditModeMenu;

            _envioTarjetasMineralogiaViewModel = new EnvioTarjetasMineralogiaViewModel(this);

            // Subscribed before the card is assigned and before binding, so any menu request the
            // view model raises from here on reaches the page.
            _envioTarjetasMineralogiaViewModel.onOptionsMenu += ViewModel_onOptionsMenu;

            _envioTarjetasMineralogiaViewModel.CurrentTarjeta = currentTarjeta;

            BindingContext = _envioTarjetasMineralogiaViewModel;

            // Every listed field shares one handler, so a field left out here will not open its
            // suggestions when focused.
            ddlMineral1.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo1.Focused += ddlAutoCompleteView_Focused;
            ddlMineral2.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo2.Focused += ddlAutoCompleteView_Focused;
            ddlMineral3.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo3.Focused += ddlAutoCompleteView_Focused;
            ddlJarosita.Focused += ddlAutoCompleteView_Focused;
            ddlHematita.Focused += ddlAutoCompleteView_Focused;
            ddlGeotita.Focused += ddlAutoCompleteView_Focused;
        }
        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as RadAutoCompleteView).ShowSuggestions();
        }

        /// <summary>
        /// Routes a picked suggestion by the control's AutomationId; an id not listed changes
        /// nothing. A data item of the wrong type is stored as null because of the "as" casts.
        /// </summary>
        private void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            var item = sender as RadAutoCompleteView;
            var itemValue = e.DataItem;

            switch (item.AutomationId)
            {
                case "ddlMineral1":
                    _envioTarjetasMineralogiaViewModel.SelectedMineral1 = itemValue as MineralEnt;
                    break;
                case "ddlEstilo1":
                    _envioTarjetasMineralogiaViewModel.SelectedEstilo1 = itemValue as MineralEstiloEnt;
                    break;
                case "ddlMineral2":
                    _envioTarjetasMineralogiaViewModel.SelectedMineral2 = itemValue as MineralEnt;
                    break;
                case "ddlEstilo2":
                    _envioTarjetasMineralogiaViewModel.SelectedEstilo2 = itemValue as MineralEstiloEnt;
                    break;
                case "ddlMineral3":
                    _envioTarjetasMineralogiaViewModel.SelectedMineral3 = itemValue as MineralEnt;
                    break;
                case "ddlEstilo3":
                    _envioTarjetasMineralogiaViewModel.SelectedEstilo3 = itemValue as MineralEstiloEnt;
                    break;

                case "ddlJarosita":
                    _envioTarjetasMineralogiaViewModel.SelectedJarosita = itemValue as SistemaPrefijoEnt;
                    break;
                case "ddlHematita":
                    _envioTarjetasMineralogiaViewModel.SelectedHematita = itemValue as SistemaPrefijoEnt;
                    break;
                case "ddlGeotita":
                    _envioTarjetasMineralogiaViewModel.SelectedGeotita = itemValue as SistemaPrefijoEnt;
                    break;
            }
        }

        async void ResultonNewAndEditModeMenu(int opcion)
        {
            // Both branches navigate to the card list; answering yes also saves first and stays on
            // this page if saving fails.
            if (opcion == 1) //Regresar a tarjetas
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar,
                                                           Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await _envioTarjetasMineralogiaViewModel.SaveCommandExecute())
                        await Navigation.PushAsync(new ListSearchTarjetasPage());
                }
                else
                {
                    await Navigation.PushAsync(new ListSearchTarjetasPage());
                }

            }
            else if (opcion == 2) //Borrar
            {
                // Delete and save leave navigation to the view model; the page does not move after
                // them.
                await _envioTarjetasMineralogiaViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3) //Guardar
            {
                await _envioTarjetasMineralogiaViewModel.SaveCommandExecute();
            }
        }

        /// <summary>
        /// Value 1 selects the new-mode toolbar and any other value the edit-mode one.
        /// </summary>
        void ViewModel_onOptionsMenu(int value)
        {
            // Cleared first so repeated requests replace the toolbar items instead of adding to
            // them.
            ClearToolBar();

            if (value == 1)
                NewModeMenu();
            else
                EditModeMenu(0);

            SecondaryMenu();
        }

        protected override void OnAppearing()
        {           
            var _viewModel = this.BindingContext as EnvioTarjetasMineralogiaViewModel;

            if (_viewModel != null)
            {
                // Refresh is handed to the view model only when the binding context is still this
                // view model type.
                _viewModel.OnAppearing(null);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // The dialog runs after this method has already returned, so the answer cannot decide
            // the return value.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar,
                                               Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await _envioTarjetasMineralogiaViewModel.SaveCommandExecute())
                        await Navigation.PushAsync(new EnvioTarjetasCollarPage(_envioTarjetasMineralogiaViewModel.CurrentTarjeta));
                }
                else
                {
                    await Navigation.PushAsync(new EnvioTarjetasCollarPage(_envioTarjetasMineralogiaViewModel.CurrentTarjeta));
                }
            });

            // Returning true tells Xamarin.Forms the back press was handled, stopping the default
            // pop; leaving the page happens only through the pushes above.
            return true;
        }
    }
}
