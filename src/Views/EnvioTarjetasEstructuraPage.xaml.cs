/*
 * Hosts the screen for editing one card's structure data and forwards user actions to a view model
 * that it creates itself. The constructor hands the incoming card to that view model and makes it
 * the binding context. The view model raises a menu event that rebuilds the toolbar. Toolbar
 * choices and the hardware back button both ask the user whether to save before leaving.
 */
using DrameVia.Helpers;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels;
using System;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioTarjetasEstructuraPage : Controls.CommonToolbarPage
    {
        /// <summary>
        /// The single view model used by every handler here, created once in the constructor.
        /// </summary>
        EnvioTarjetasEstructuraViewModel _envioTarjetasEstructuraViewModel;
        public EnvioTarjetasEstructuraPage(MuestraEnt currentTarjeta)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            // Both menu handlers are subscribed before the card and binding context are set, so
            // any menu event raised during that setup is still handled.
            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            _envioTarjetasEstructuraViewModel = new EnvioTarjetasEstructuraViewModel(this);
            _envioTarjetasEstructuraViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            _envioTarjetasEstructuraViewModel.CurrentTarjeta = currentTarjeta;
            BindingContext = _envioTarjetasEstructuraViewModel;

            //Asignando el evento a todos los autocompletes
            ddlTipoEstructura.Focused += ddlAutoCompleteView_Focused;
            ddlTipoRelleno.Focused += ddlAutoCompleteView_Focused;
        }

        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            // Opens the suggestion list as soon as the control gets focus, so the user can pick
            // without typing first.
            var autoCompleteView = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            autoCompleteView.ShowSuggestions();
        }

        private void ddlAutoCompleteView_ItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            var autoCompleteView = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            var itemSeleccionado = e.DataItem;
            // Routes the pick by AutomationId; unknown ids are ignored, and a data item of the
            // wrong type assigns null through the 'as' cast.
            switch (autoCompleteView.AutomationId)
            {
                case "ddlTipoEstructura":
                    _envioTarjetasEstructuraViewModel.SelectedTipoEstructura = itemSeleccionado as EstructuraEnt;
                    break;
                case "ddlTipoRelleno":
                    _envioTarjetasEstructuraViewModel.SelectedTipoRelleno = itemSeleccionado as TipoRellenoEnt;
                    break;
                default:
                    break;
            }
        }

        async void ResultonNewAndEditModeMenu(int opcion)
        {
            // Option 1 asks first: Yes saves and navigates only if the save returns true, so a
            // failed save keeps the user here, while No navigates without saving. Option 2
            // deletes, option 3 saves and stays, and any other value does nothing.
            if (opcion == 1)
            {
                bool bResult = await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo);
                if (bResult)
                {
                    var result = await _envioTarjetasEstructuraViewModel.SaveCommandExecute();
                    if (result)
                    {
                        await Navigation.PushAsync(new ListSearchTarjetasPage());
                    }
                }
                else
                {
                    await Navigation.PushAsync(new ListSearchTarjetasPage());
                }
            }
            else if (opcion == 2)
            {
                await _envioTarjetasEstructuraViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3)
            {
                await _envioTarjetasEstructuraViewModel.SaveCommandExecute();
            }
        }

        void ViewModel_onOptionsMenu(int value)
        {
            // The toolbar is cleared first so that repeated events don't pile up items; any value
            // other than 1 falls to edit mode.
            ClearToolBar();
            //1 = Nuevo 2 = Editar
            if (value == 1)
            {
                NewModeMenu();
            }
            else
            {
                EditModeMenu(0);
            }
            SecondaryMenu();
        }

        protected override void OnAppearing()
        {
            var vm = BindingContext as EnvioTarjetasEstructuraViewModel;
            if (vm != null)
                vm.OnAppearing(null);
        }

        protected override bool OnBackButtonPressed()
        {
            // The override must return at once, so the dialog runs later on the main thread.
            // Returning true cancels the default back navigation, and the handler pushes the
            // collar page for the same card instead.
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool bResult = await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo);
                if (bResult)
                {
                    var result = await _envioTarjetasEstructuraViewModel.SaveCommandExecute();
                    if (result)
                    {
                        await Navigation.PushAsync(new EnvioTarjetasCollarPage(_envioTarjetasEstructuraViewModel.CurrentTarjeta));
                    }
                }
                else
                {
                    await Navigation.PushAsync(new EnvioTarjetasCollarPage(_envioTarjetasEstructuraViewModel.CurrentTarjeta));
                }
            });
            return true;
        }
    }
}
