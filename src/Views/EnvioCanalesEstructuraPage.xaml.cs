/*
 * Lets the user enter or edit one structure record for a channel sample, through a view model that
 * holds the current channel, sample and structure. The constructor makes that view model the
 * binding context and wires toolbar events both ways: the view model raises onOptionsMenu to pick
 * the new or edit toolbar, and the base page raises onNewAndEditModeMenu with an option number
 * that the page turns into close, delete or save. Two Telerik autocomplete fields, told apart by
 * AutomationId, pass their picks to the view model, and typing clears a pick until a match is
 * chosen. Leaving the page asks whether to save first.
 */
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels;
using DrameVia.Views.Templates;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioCanalesEstructuraPage : CommonToolbarPage
    {
        private EnvioCanalesEstructuraViewModel _envioCanalesEstructuraViewModel;

        public EnvioCanalesEstructuraPage(CanalEnt currentCanal, MuestraEnt currentMuestra, CanalEstructuraEnt estructura)
        {
            // The default back button is hidden, so leaving goes through the toolbar and
            // OnBackButtonPressed, which both prompt to save.
            NavigationPage.SetHasBackButton(this, false);

            // This must run before the handlers below are attached, because ddlTipoEstructura and
            // ddlTipoRelleno are created from the XAML here.
            InitializeComponent();

            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            _envioCanalesEstructuraViewModel = new EnvioCanalesEstructuraViewModel(this);
            _envioCanalesEstructuraViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            _envioCanalesEstructuraViewModel.CurrentCanal = currentCanal;
            _envioCanalesEstructuraViewModel.CurrentMuestra = currentMuestra;
            _envioCanalesEstructuraViewModel.CurrentCanalEstructura = estructura;
            // The Current properties are set before the binding context, so the bindings read the
            // passed-in records when they attach.
            this.BindingContext = _envioCanalesEstructuraViewModel;

            // Showing the suggestions on focus opens the list before the user has typed anything.
            ddlTipoEstructura.Focused += ddlAutoCompleteView_Focused;
            ddlTipoRelleno.Focused += ddlAutoCompleteView_Focused;
        }

        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as Telerik.XamarinForms.Input.RadAutoCompleteView).ShowSuggestions();
        }

        #region AutoComplete

        /// <summary>
        /// The AutomationId decides which view model property gets the pick; the as-cast gives null
        /// for an item of another type, and an unmatched AutomationId changes nothing.
        /// </summary>
        private void ddlAutoCompleteView_ItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            Telerik.XamarinForms.Input.RadAutoCompleteView autoCompleteView = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            object item = e.DataItem;
            switch (autoCompleteView.AutomationId)
            {
                case "ddlTipoEstructura":
                    _envioCanalesEstructuraViewModel.SelectedTipoEstructura = (item as EstructuraEnt);
                    break;
                case "ddlTipoRelleno":
                    _envioCanalesEstructuraViewModel.SelectedTipoRelleno = (item as TipoRellenoEnt);
                    break;
            }
        }

        /// <summary>
        /// Any edit drops the current pick and clears its stored text, so a value counts as chosen
        /// only after ItemSelected or an exact filter match.
        /// </summary>
        private void ddlAutoCompleteView_TextChanged(object sender, TextChangedEventArgs e)
        {
            Telerik.XamarinForms.Input.RadAutoCompleteView autoCompleteView = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            string newValue = e.NewTextValue;
            string oldValue = e.OldTextValue;

            switch (autoCompleteView.AutomationId)
            {
                case "ddlTipoEstructura":
                    _envioCanalesEstructuraViewModel.SelectedTipoEstructura = null;
                    _envioCanalesEstructuraViewModel.TipoEstructuraText = string.Empty;
                    break;
                case "ddlTipoRelleno":
                    _envioCanalesEstructuraViewModel.SelectedTipoRelleno = null;
                    _envioCanalesEstructuraViewModel.TipoRellenoText = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Only the structure-type field reacts here. The pick is cleared, then restored when
        /// exactly one item remains and its vDescripcion equals the trimmed text: typing "Falla "
        /// with the single suggestion "Falla" selects it.
        /// </summary>
        private void ddlAutoCompleteView_Filtered(object sender, FilteredItemsChangedEventArgs e)
        {
            Telerik.XamarinForms.Input.RadAutoCompleteView autoCompleteView = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            System.Collections.IEnumerable items = e.FilteredItems;

            switch (autoCompleteView.AutomationId)
            {
                case "ddlTipoEstructura":
                    _envioCanalesEstructuraViewModel.SelectedTipoEstructura = null;
                    _envioCanalesEstructuraViewModel.TipoEstructuraText = string.Empty;

                    List<EstructuraEnt> lista = items as List<EstructuraEnt>;
                    if (lista.Count() == 1 && lista[0].vDescripcion == autoCompleteView.Text.Trim())
                    {
                        _envioCanalesEstructuraViewModel.SelectedTipoEstructura = lista[0];
                        _envioCanalesEstructuraViewModel.TipoEstructuraText = lista[0].vDescripcion;
                    }
                    break;
            }
        }

        /// <summary>
        /// Option 1 closes the page. On yes it saves, and it navigates to ListSearchCanalesPage
        /// only if the save returned true, so a failed save keeps the user on the page. On no it
        /// navigates without saving. Option 2 deletes, and option 3 saves and stays.
        /// </summary>
        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1)
            {
                var ask = await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo);
                if (ask)
                {
                    if (await _envioCanalesEstructuraViewModel.SaveCommandExecute())
                        await Navigation.PushAsync(new ListSearchCanalesPage());
                }
                else
                    await Navigation.PushAsync(new ListSearchCanalesPage());
            }
            else if (opcion == 2)
            {
                await _envioCanalesEstructuraViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3)
            {
                await _envioCanalesEstructuraViewModel.SaveCommandExecute();
            }
        }

        /// <summary>
        /// The toolbar is rebuilt from scratch: value 1 gives the new-mode menu, any other value
        /// gives the edit menu, and the secondary items follow in both cases.
        /// </summary>
        private void ViewModel_onOptionsMenu(int value)
        {
            ClearToolBar();
            if (value == 1)
                NewModeMenu();
            else
                EditModeMenu(0);
            SecondaryMenu();
        }

        #endregion AutoComplete

        protected override void OnAppearing()
        {
            // The view model gets null as its argument each time the page appears.
            var viewModel = BindingContext as EnvioCanalesEstructuraViewModel;
            viewModel?.OnAppearing(null);
        }

        protected override bool OnBackButtonPressed()
        {
            // The override cannot await, so the prompt is queued on the main thread. On yes, it
            // returns to the list for the current channel only if the save succeeds.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var ask = await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo);
                if (ask)
                {
                    if (await _envioCanalesEstructuraViewModel.SaveCommandExecute())
                        await Navigation.PushAsync(new ListEnvioCanalesEstructuraPage(_envioCanalesEstructuraViewModel.CurrentCanal));
                }
                else
                    await Navigation.PushAsync(new ListEnvioCanalesEstructuraPage(_envioCanalesEstructuraViewModel.CurrentCanal));
            });
            // Returning true cancels the default back navigation; the queued prompt decides where
            // to go.
            return true;
        }
    }
}
