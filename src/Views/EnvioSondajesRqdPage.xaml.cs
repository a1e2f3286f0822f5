/*
 * Provides a Xamarin.Forms page for entering or editing one SondajeRqdEnt of a SondajeEnt, bound
 * to EnvioSondajesRqdViewModel. The constructor hands both records to the view model and makes
 * eleven autocomplete fields open their suggestions on focus. Each picked suggestion is routed
 * into the matching view-model property by the control's AutomationId. Toolbar Cancel and the
 * hardware back button both ask whether to save first, then move on with PushAsync to a list page.
 * The view model raises onOptionsMenu to choose new-mode or edit-mode toolbar buttons.
 */
using DrameVia.Controls;
using DrameVia.Models.Administracion;
using DrameVia.Services;
using DrameVia.ViewModels.Sondajes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.AutoComplete;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using DrameVia.Views.Templates;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioSondajesRqdPage : CommonToolbarPage
    {
        /// <summary>
        /// Created once in the constructor and also used as BindingContext; every handler below
        /// reads this field.
        /// </summary>
        private EnvioSondajesRqdViewModel EnvioSondajesRqdViewModel;

        public EnvioSondajesRqdPage(SondajeEnt sondaje, SondajeRqdEnt sondajeRqd = null)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            // Subscribed before the view model is created, so this handler depends on toolbar
            // events only arriving after the constructor has finished.
            this.onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            
            this.EnvioSondajesRqdViewModel = new EnvioSondajesRqdViewModel(this);
            this.EnvioSondajesRqdViewModel.onOptionsMenu += ViewModel_onOptionsMenu;

            this.EnvioSondajesRqdViewModel.CurrentSondaje = sondaje;
            // Null when the caller passes only a sondaje, because of the parameter's default.
            this.EnvioSondajesRqdViewModel.CurrentSondajeRqd = sondajeRqd;
            BindingContext = this.EnvioSondajesRqdViewModel;

            // All eleven controls share one Focused handler; an added autocomplete field needs its
            // own line here to open suggestions on focus.
            ddlTipoEstructura.Focused += this.ddlAutoCompleteView_Focused;
            ddlResistencia.Focused += this.ddlAutoCompleteView_Focused;
            ddlEspaciamiento.Focused += this.ddlAutoCompleteView_Focused;
            ddlPersistencia.Focused += this.ddlAutoCompleteView_Focused;
            ddlApertura.Focused += this.ddlAutoCompleteView_Focused;
            ddlRugosidad.Focused += this.ddlAutoCompleteView_Focused;
            ddlRelleno.Focused += this.ddlAutoCompleteView_Focused;
            ddlAlteracion.Focused += this.ddlAutoCompleteView_Focused;
            ddlAgua.Focused += this.ddlAutoCompleteView_Focused;
            ddlRqdDS.Focused += this.ddlAutoCompleteView_Focused;
            ddlIntemperismo.Focused += this.ddlAutoCompleteView_Focused;
        }

        /// <summary>
        /// Opens the suggestion list as soon as the field gets focus, before anything is typed.
        /// </summary>
        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as RadAutoCompleteView).ShowSuggestions();
        }

        private void ddlAutoCompleteView_ItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            var RadAutoCompleteView = sender as RadAutoCompleteView;
            var item            = e.DataItem;

            // The switch keys on AutomationId, so each control's AutomationId must equal one of
            // these strings; an unmatched id changes nothing. For example, picking in the control
            // with AutomationId "ddlAgua" sets SelectedAgua. The cast uses as, so an item that is
            // not a SistemaPrefijoEnt sets the property to null.
            switch (RadAutoCompleteView.AutomationId)
            {
                case "ddlTipoEstructura": this.EnvioSondajesRqdViewModel.SelectedEstructura     = item as SistemaPrefijoEnt; break;
                case "ddlResistencia"   : this.EnvioSondajesRqdViewModel.SelectedResistencia    = item as SistemaPrefijoEnt; break;
                case "ddlEspaciamiento" : this.EnvioSondajesRqdViewModel.SelectedEspaciamiento  = item as SistemaPrefijoEnt; break;
                case "ddlPersistencia"  : this.EnvioSondajesRqdViewModel.SelectedPersistencia   = item as SistemaPrefijoEnt; break;
                case "ddlApertura"      : this.EnvioSondajesRqdViewModel.SelectedApertura       = item as SistemaPrefijoEnt; break;
                case "ddlRugosidad"     : this.EnvioSondajesRqdViewModel.SelectedRugosidad      = item as SistemaPrefijoEnt; break;
                case "ddlRelleno"       : this.EnvioSondajesRqdViewModel.SelectedRelleno        = item as SistemaPrefijoEnt; break;
                case "ddlAlteracion"    : this.EnvioSondajesRqdViewModel.SelectedAlteracion     = item as SistemaPrefijoEnt; break;
                case "ddlAgua"          : this.EnvioSondajesRqdViewModel.SelectedAgua           = item as SistemaPrefijoEnt; break;
                case "ddlRqdDS"         : this.EnvioSondajesRqdViewModel.SelectedRqd            = item as SistemaPrefijoEnt; break;
                case "ddlIntemperismo"  : this.EnvioSondajesRqdViewModel.SelectedIntemperismo   = item as SistemaPrefijoEnt; break;
            }
        }

        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            // Option values other than Cancelar, Delete and Save are ignored.
            if (opcion == (int)Enumeradores.NewEditToolBarOptions.Cancelar)
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    // Navigates only when the save returns true, so a failed save keeps the user
                    // on this page; answering No leaves without saving.
                    if (await this.EnvioSondajesRqdViewModel.SaveCommandExecute())
                        await Navigation.PushAsync(new ListSearchSondajePage());
                }
                else
                    await Navigation.PushAsync(new ListSearchSondajePage());
            }
            else if (opcion == (int)Enumeradores.NewEditToolBarOptions.Delete)
                await this.EnvioSondajesRqdViewModel.DeleteCommandExecute();
            else if (opcion == (int)Enumeradores.NewEditToolBarOptions.Save)
                await this.EnvioSondajesRqdViewModel.SaveCommandExecute();
        }

        private void ViewModel_onOptionsMenu(int value)
        {
            // Clearing first keeps buttons from piling up when the view model raises this event
            // more than once.
            ClearToolBar();
            // Nuevo gives the new-mode buttons; any other value gives edit mode with argument 0,
            // and the secondary menu is added in both cases.
            if (value == (int)Enumeradores.OpcionesMenu.Nuevo)
                NewModeMenu();
            else
                EditModeMenu(0);

            SecondaryMenu();
        }

        protected override void OnAppearing()
        {
            // Reads the view model back from BindingContext, so the call is skipped if
            // BindingContext holds another type.
            var viewModel = BindingContext as EnvioSondajesRqdViewModel;

            if (viewModel != null)
                viewModel.OnAppearing(null);
        }

        protected override bool OnBackButtonPressed()
        {
            // The prompt is queued on the main thread, and the method returns before the user
            // answers.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await this.EnvioSondajesRqdViewModel.SaveCommandExecute())
                        await Navigation.PushAsync(new ListEnvioSondajesRqdPage(this.EnvioSondajesRqdViewModel.CurrentSondaje));
                }
                else
                    await Navigation.PushAsync(new ListEnvioSondajesRqdPage(this.EnvioSondajesRqdViewModel.CurrentSondaje));
            });

            // Returning true stops the platform from popping the page, so leaving happens only
            // through the navigation above.
            return true;
        }
    }
}
