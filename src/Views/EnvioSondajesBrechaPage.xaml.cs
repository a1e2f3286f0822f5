/*
 * Code-behind for a breccia logging form that builds its view model from the given drill hole and
 * breccia log entry, binds it, and sends autocomplete focus and selection events to the view
 * model's Selected properties. The base page reports toolbar choices as option codes, which
 * trigger save, delete or a back prompt. The view model reports new or edit mode through
 * onOptionsMenu, and the toolbar is rebuilt each time. Both the toolbar back option and the
 * hardware back button ask whether to save first, and leave only if the user declines or the save
 * returns true.
 */
using DrameVia.Helpers;
using DrameVia.ViewModels.Sondajes;
using System;
using DrameVia.Models.Geologia;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.Models.Administracion;
using DrameVia.Controls;
using Telerik.XamarinForms.Input.AutoComplete;
using DrameVia.Models;

namespace DrameVia.Views
{
    /// <summary>
    /// Vista de formulario de Envio De Sondajes de brecha
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioSondajesBrechaPage : CommonToolbarPage
    {
        /// <summary>
        /// Also set as BindingContext, so OnAppearing reads the same instance back from there.
        /// </summary>
        private EnvioSondajesBrechaViewModel EnvioSondajesBrechaViewModel;

        public EnvioSondajesBrechaPage(SondajeEnt sondaje, LogueoLitologiaBrechaEnt litologiaBrechaEnt)
        {
            // The navigation bar's back arrow is hidden, so the page is left only through toolbar
            // option 1 or the hardware back button, both of which prompt to save.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            EnvioSondajesBrechaViewModel = new EnvioSondajesBrechaViewModel(this);
            // The view model raises this with 1 for new mode and any other value for edit mode,
            // and the handler below rebuilds the toolbar.
            EnvioSondajesBrechaViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            EnvioSondajesBrechaViewModel.CurrentSondaje = sondaje;
            EnvioSondajesBrechaViewModel.CurrentLogueoBrecha = litologiaBrechaEnt;
            BindingContext = EnvioSondajesBrechaViewModel;
            // Each of the six autocomplete boxes opens its suggestion list on focus, so choices
            // appear before anything is typed.
            ddlComponente.Focused += ddlAutoCompleteView_Focused;
            ddlComposicionBrecha.Focused += ddlAutoCompleteView_Focused;
            ddlTexturaBrecha.Focused += ddlAutoCompleteView_Focused;
            ddlMineral.Focused += ddlAutoCompleteView_Focused;
            ddlAlteracion.Focused += ddlAutoCompleteView_Focused;
            ddlIntensidad.Focused += ddlAutoCompleteView_Focused;
        }

        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as Telerik.XamarinForms.Input.RadAutoCompleteView).ShowSuggestions();
        }

        /// <summary>
        /// Dispatches on the control's AutomationId, which must match one of these strings exactly;
        /// an unlisted id changes nothing. Each case casts with as, so an item of another type sets
        /// the property to null.
        /// </summary>
        private void ddlAutoCompleteView_ItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            var radAutoComplete = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            var dataItem = e.DataItem;
            switch (radAutoComplete.AutomationId)
            {
                case "ddlComponente":
                    EnvioSondajesBrechaViewModel.SelectedComponente = dataItem as SistemaPrefijoEnt;
                    break;

                case "ddlComposicionBrecha":
                    EnvioSondajesBrechaViewModel.SelectedComposicionBrecha = dataItem as ComposicionBrechaEnt;
                    break;

                case "ddlTexturaBrecha":
                    EnvioSondajesBrechaViewModel.SelectedTexturaBrecha = dataItem as TexturaBrechaEnt;
                    break;

                case "ddlMineral":
                    EnvioSondajesBrechaViewModel.SelectedMineral = dataItem as MineralEnt;
                    break;

                case "ddlAlteracion":
                    EnvioSondajesBrechaViewModel.SelectedAlteracion = dataItem as AlteracionEnt;
                    break;

                case "ddlIntensidad":
                    EnvioSondajesBrechaViewModel.SelectedIntensidad = dataItem as AlteracionIntensidadEnt;
                    break;
            }
        }

        /// <summary>
        /// Barra superior Menú Nuevo
        /// </summary>
        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1) //1 -> back
            {
                // Yes saves and navigates only if SaveCommandExecute returns true, so a failed
                // save keeps the user on the form; No navigates without saving.
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if ((await EnvioSondajesBrechaViewModel.SaveCommandExecute()))
                    {
                        // PushAsync adds the list page on top of this one instead of popping it.
                        await Navigation.PushAsync(new ListSearchSondajePage());
                    }
                }
                else
                {
                    await Navigation.PushAsync(new ListSearchSondajePage());
                }
            }
            else if (opcion == 2) //2 -> delete
            {
                // No navigation follows a delete here.
                await EnvioSondajesBrechaViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3) //3 -> save
            {
                await EnvioSondajesBrechaViewModel.SaveCommandExecute();
            }
        }

        /// <summary>
        /// Barra superior Menú Opciones
        /// </summary>
        private void ViewModel_onOptionsMenu(int value)
        {
            // On every mode change the toolbar is cleared, rebuilt for new or edit mode, and the
            // secondary menu is added in both cases.
            ClearToolBar();

            //1 -> NewMode
            //0 -> EditMode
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

        #region "Pages events"


        protected override void OnAppearing()
        {
            // The null check skips OnAppearing if the BindingContext is not this view model type.
            var context = this.BindingContext as EnvioSondajesBrechaViewModel;
            if (context != null)
            {
                context.OnAppearing(null);
            }
        }
        #endregion
        #region Back Button
        /// <summary>
        /// Botón físico back
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // OnBackButtonPressed must return at once, so the async prompt is posted to the main
            // thread. Returning true cancels the default back navigation. Unlike toolbar option 1,
            // this path opens the breccia list for the current drill hole.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if ((await EnvioSondajesBrechaViewModel.SaveCommandExecute()))
                    {
                        await Navigation.PushAsync(new ListEnvioSondajesBrechaPage(EnvioSondajesBrechaViewModel.CurrentSondaje));
                    }
                }
                else
                {
                    await Navigation.PushAsync(new ListEnvioSondajesBrechaPage(EnvioSondajesBrechaViewModel.CurrentSondaje));
                }
            });
            return true;
        }
        #endregion
    }
}
