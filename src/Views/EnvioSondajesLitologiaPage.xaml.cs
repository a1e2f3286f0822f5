/*
 * Edits one lithology log entry for a drill hole. The constructor hands the three entities to a
 * view model, which becomes the binding context. Each autocomplete dropdown opens its suggestions
 * on focus, and a picked item goes to the view model property chosen by the control's
 * AutomationId. The view model raises onOptionsMenu to pick the new or edit toolbar, and the base
 * page raises onNewAndEditModeMenu with numeric option codes for back, delete and save. Both the
 * toolbar back option and the hardware back button ask whether to save before leaving.
 */
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels.Sondajes;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DrameVia.Controls.CommonToolbarPage;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioSondajesLitologiaPage : DrameVia.Controls.CommonToolbarPage
    {
        /// <summary>
        /// Created once in the constructor; every handler uses this field directly instead of
        /// reading BindingContext.
        /// </summary>
        EnvioSondajesLitologiaViewModel EnvioSondajesLitologiaViewModel;

        public EnvioSondajesLitologiaPage(SondajeEnt sondaje, LogueoLitologiaEnt logueoLitologia, EnviarSondajesEnt envioSondaje)
        {
            // Hides the navigation-bar back arrow, so leaving goes through the toolbar back option
            // (code 1) or OnBackButtonPressed.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            EnvioSondajesLitologiaViewModel = new EnvioSondajesLitologiaViewModel(this);
            // Subscribed before the Current properties are set, so any onOptionsMenu raised while
            // they are assigned still reaches the page.
            EnvioSondajesLitologiaViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            EnvioSondajesLitologiaViewModel.CurrentSondaje = sondaje;
            EnvioSondajesLitologiaViewModel.CurrentLogueoLitologia = logueoLitologia;
            EnvioSondajesLitologiaViewModel.CurrentEnvioSondaje = envioSondaje;
            // Assigned after the three entities are set, so bindings first read populated values.
            BindingContext = EnvioSondajesLitologiaViewModel;
            // All eleven dropdowns share one focus handler.
            ddlLitologia.Focused += ddlAutoCompleteView_Focused;
            ddlSubTipo.Focused += ddlAutoCompleteView_Focused;
            ddlComposicion.Focused += ddlAutoCompleteView_Focused;
            ddlForma.Focused += ddlAutoCompleteView_Focused;
            ddlAmbiente.Focused += ddlAutoCompleteView_Focused;
            ddlFormacion.Focused += ddlAutoCompleteView_Focused;
            ddlTamano.Focused += ddlAutoCompleteView_Focused;
            ddlTextura1.Focused += ddlAutoCompleteView_Focused;
            ddlTextura2.Focused += ddlAutoCompleteView_Focused;
            ddlTextura3.Focused += ddlAutoCompleteView_Focused;
            ddlInterpretada.Focused += ddlAutoCompleteView_Focused;
        }

        /// <summary>
        /// Opens the suggestion list as soon as the control gets focus, before any text is typed;
        /// the cast holds because only RadAutoCompleteView controls are subscribed.
        /// </summary>
        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            ((RadAutoCompleteView)sender).ShowSuggestions();
        }

        /// <summary>
        /// Dispatch depends on AutomationId matching a case string exactly; an unmatched id changes
        /// nothing. The `as` casts give null when the item has another type, which clears that
        /// selection.
        /// </summary>
        private void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            var element = ((RadAutoCompleteView)sender);
            var item = e.DataItem;
            switch (element.AutomationId)
            {
                case "ddlLitologia":
                    EnvioSondajesLitologiaViewModel.SelectedLitologia = item as LitologiaEnt;
                    break;
                case "ddlSubTipo":
                    EnvioSondajesLitologiaViewModel.SelectedSubTipo = item as LitologiaSubtipoEnt;
                    break;
                case "ddlComposicion":
                    EnvioSondajesLitologiaViewModel.SelectedComposicion = item as LitologiaComposicionEnt;
                    break;
                case "ddlForma":
                    EnvioSondajesLitologiaViewModel.SelectedForma = item as LitologiaFormaEnt;
                    break;
                case "ddlAmbiente":
                    EnvioSondajesLitologiaViewModel.SelectedAmbiente = item as LitologiaAmbienteEnt;
                    break;
                case "ddlFormacion":
                    EnvioSondajesLitologiaViewModel.SelectedFormacion = item as FormacionEnt;
                    break;
                case "ddlTamano":
                    EnvioSondajesLitologiaViewModel.SelectedTamaño = item as TamanoGranoEnt;
                    break;
                case "ddlTextura1":
                    EnvioSondajesLitologiaViewModel.SelectedTextura1 = item as LitologiaTexturaEnt;
                    break;
                case "ddlTextura2":
                    EnvioSondajesLitologiaViewModel.SelectedTextura2 = item as LitologiaTexturaEnt;
                    break;
                case "ddlTextura3":
                    EnvioSondajesLitologiaViewModel.SelectedTextura3 = item as LitologiaTexturaEnt;
                    break;
                case "ddlInterpretada":
                    EnvioSondajesLitologiaViewModel.SelectedInterpretada = item as LitologiaInterpretadaEnt;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Codes: 1 is back, 2 delete, 3 save; other values do nothing.
        /// </summary>
        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1) // regresar
            {
                // Answering yes leaves the page only when SaveCommandExecute returns true, so a
                // failed save keeps the user here; answering no leaves without saving.
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await EnvioSondajesLitologiaViewModel.SaveCommandExecute())
                    {
                        await Navigation.PushAsync(new ListSearchSondajePage());
                    }
                }
                else
                {
                    await Navigation.PushAsync(new ListSearchSondajePage());
                }
            }
            else if(opcion == 2) // eliminar
            {
                await EnvioSondajesLitologiaViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3) // guardar
            {
                await EnvioSondajesLitologiaViewModel.SaveCommandExecute();
            }
        }

		/// <summary>
		/// The toolbar is cleared first so repeated calls don't stack items; 1 builds the new-mode
		/// menu, any other value the edit-mode menu, and the secondary menu is added in both cases.
		/// </summary>
		void ViewModel_onOptionsMenu(int value)
        {
            ClearToolBar();
            if (value == 1)
            {
                NewModeMenu();
            }
            else
            {
                EditModeMenu();
            }
            SecondaryMenu();
        }

        protected override void OnAppearing()
        {
            // The null check skips the call when the binding context is not this view model type.
            var viewModel = BindingContext as EnvioSondajesLitologiaViewModel;
            if (viewModel != null)
                viewModel.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // A back handler can't await, so the dialog and navigation are posted to the main
            // thread while the method returns at once.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Yes saves and stays on this page; no navigation follows the save here.
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    await EnvioSondajesLitologiaViewModel.SaveCommandExecute();
                }
                else
                {
                    EnvioSondajesLitologiaViewModel.CurrentSondaje.iIdEscala = 2710L;
                    // The destination is chosen by the PreviusPage string; any value other than
                    // "ListEnvioSondajesLitologiaPage" goes to the digital list page.
                    if (EnvioSondajesLitologiaViewModel.CurrentSondaje.PreviusPage == "ListEnvioSondajesLitologiaPage")
                        await Navigation.PushAsync(new ListEnvioSondajesLitologiaPage(EnvioSondajesLitologiaViewModel.CurrentSondaje));
                    else
                    {
                        // Non-positive scales are replaced: EscalaText 0 or -5 becomes 200, while
                        // 150 is passed unchanged.
                        if(EnvioSondajesLitologiaViewModel.CurrentSondaje.EscalaText <= 0)
                            EnvioSondajesLitologiaViewModel.CurrentSondaje.EscalaText = 200;
                        await Navigation.PushAsync(new ListEnvioSondajesLitologiaDigitalPage(EnvioSondajesLitologiaViewModel.CurrentSondaje, EnvioSondajesLitologiaViewModel.CurrentEnvioSondaje, EnvioSondajesLitologiaViewModel.CurrentSondaje.EscalaText));
                    }
                }
            });
            // Returning true cancels the default back navigation.
            return true;
        }
    }
}
