/*
 * Code-behind for a form page that edits one mineralogy record of a drill hole. The constructor
 * builds a view model from the three entities it is given and makes it the binding context. It
 * then wires 24 autocomplete inputs so that each shows its suggestions on focus. Picks from those
 * inputs are copied into matching view model properties, chosen by the control's AutomationId.
 * Toolbar options call the view model's save and delete routines and then navigate. The view model
 * calls back through onOptionsMenu to rebuild the toolbar, and the back button asks whether to
 * save before leaving.
 */
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Services;
using DrameVia.ViewModels.Sondajes;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioSondajesMineralogiaPage : CommonToolbarPage
    {
        /// <summary>
        /// Same instance that becomes BindingContext; the handlers below use this field, while
        /// OnAppearing reads it back through BindingContext.
        /// </summary>
        private EnvioSondajesMineralogiaViewModel EnvioSondajesMineralogiaViewModel;

        /// <summary>
        /// Order matters: controls exist only after InitializeComponent, and the view model needs
        /// this page. The handlers are attached before the Current values are assigned, so the page
        /// is already listening while the view model is filled.
        /// </summary>
        public EnvioSondajesMineralogiaPage(SondajeEnt sondaje, LogueoMineralogiaEnt logueoMineralogia, EnviarSondajesEnt envioSondaje)
        {
            // The navigation bar's back arrow is hidden, so leaving goes through the toolbar
            // options or the hardware back button handled in OnBackButtonPressed.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            // Toolbar option numbers raised by the base page arrive in ResultonNewAndEditModeMenu.
            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            EnvioSondajesMineralogiaViewModel = new EnvioSondajesMineralogiaViewModel(this);
            EnvioSondajesMineralogiaViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            EnvioSondajesMineralogiaViewModel.CurrentSondaje = sondaje;
            EnvioSondajesMineralogiaViewModel.CurrentLogueoMineralogia = logueoMineralogia;
            EnvioSondajesMineralogiaViewModel.CurrentEnvioSondaje = envioSondaje;
            this.BindingContext = EnvioSondajesMineralogiaViewModel;


            // Each of the 24 autocomplete inputs opens its suggestion list as soon as it gets
            // focus; a new autocomplete needs the same line to behave alike.
            ddlMineral1.Focused += ddlAutoCompleteView_Focused;
            ddlMineral2.Focused += ddlAutoCompleteView_Focused;
            ddlMineral3.Focused += ddlAutoCompleteView_Focused;
            ddlMineral4.Focused += ddlAutoCompleteView_Focused;
            ddlMineral5.Focused += ddlAutoCompleteView_Focused;
            ddlMineral6.Focused += ddlAutoCompleteView_Focused;
            ddlMineral7.Focused += ddlAutoCompleteView_Focused;
            ddlMineral8.Focused += ddlAutoCompleteView_Focused;
            ddlMineral9.Focused += ddlAutoCompleteView_Focused;
            ddlMineral10.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo1.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo2.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo3.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo4.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo5.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo6.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo7.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo8.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo9.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo10.Focused += ddlAutoCompleteView_Focused;
            ddlJarosita.Focused += ddlAutoCompleteView_Focused;
            ddlHematita.Focused += ddlAutoCompleteView_Focused;
            ddlGeotita.Focused += ddlAutoCompleteView_Focused;
            ddlZonaMineralizada.Focused += ddlAutoCompleteView_Focused;


        }

        /// <summary>
        /// The cast holds because this handler is attached only to RadAutoCompleteView controls in
        /// the constructor.
        /// </summary>
        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            ((RadAutoCompleteView)sender).ShowSuggestions();
        }

        /// <summary>
        /// Routes a picked suggestion to the view model property for the control that raised it.
        /// The match is on AutomationId, so each id must equal one of these case strings exactly,
        /// and an unlisted id is ignored.
        /// </summary>
        private void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            var autoCompleteView = sender as RadAutoCompleteView;
            var selectedItem = e.DataItem;

            // Each branch uses an 'as' cast, so an item of an unexpected type stores null instead
            // of throwing. For example, a pick in ddlMineral3 sets SelectedMineral3 and leaves the
            // other nine mineral slots as they were.
            switch (((Element)autoCompleteView).AutomationId)
            {
                case "ddlMineral1":
                    EnvioSondajesMineralogiaViewModel.SelectedMineral1 = selectedItem as MineralEnt;
                    break;
                case "ddlEstilo1":
                    EnvioSondajesMineralogiaViewModel.SelectedEstilo1 = selectedItem as MineralEstiloEnt;
                    break;
                case "ddlMineral2":
                    EnvioSondajesMineralogiaViewModel.SelectedMineral2 = selectedItem as MineralEnt;
                    break;
                case "ddlEstilo2":
                    EnvioSondajesMineralogiaViewModel.SelectedEstilo2 = selectedItem as MineralEstiloEnt;
                    break;
                case "ddlMineral3":
                    EnvioSondajesMineralogiaViewModel.SelectedMineral3 = selectedItem as MineralEnt;
                    break;
                case "ddlEstilo3":
                    EnvioSondajesMineralogiaViewModel.SelectedEstilo3 = selectedItem as MineralEstiloEnt;
                    break;
                case "ddlMineral4":
                    EnvioSondajesMineralogiaViewModel.SelectedMineral4 = selectedItem as MineralEnt;
                    break;
                case "ddlEstilo4":
                    EnvioSondajesMineralogiaViewModel.SelectedEstilo4 = selectedItem as MineralEstiloEnt;
                    break;
                case "ddlMineral5":
                    EnvioSondajesMineralogiaViewModel.SelectedMineral5 = selectedItem as MineralEnt;
                    break;
                case "ddlEstilo5":
                    EnvioSondajesMineralogiaViewModel.SelectedEstilo5 = selectedItem as MineralEstiloEnt;
                    break;
                case "ddlMineral6":
                    EnvioSondajesMineralogiaViewModel.SelectedMineral6 = selectedItem as MineralEnt;
                    break;
                case "ddlEstilo6":
                    EnvioSondajesMineralogiaViewModel.SelectedEstilo6 = selectedItem as MineralEstiloEnt;
                    break;
                case "ddlMineral7":
                    EnvioSondajesMineralogiaViewModel.SelectedMineral7 = selectedItem as MineralEnt;
                    break;
                case "ddlEstilo7":
                    EnvioSondajesMineralogiaViewModel.SelectedEstilo7 = selectedItem as MineralEstiloEnt;
                    break;
                case "ddlMineral8":
                    EnvioSondajesMineralogiaViewModel.SelectedMineral8 = selectedItem as MineralEnt;
                    break;
                case "ddlEstilo8":
                    EnvioSondajesMineralogiaViewModel.SelectedEstilo8 = selectedItem as MineralEstiloEnt;
                    break;
                case "ddlMineral9":
                    EnvioSondajesMineralogiaViewModel.SelectedMineral9 = selectedItem as MineralEnt;
                    break;
                case "ddlEstilo9":
                    EnvioSondajesMineralogiaViewModel.SelectedEstilo9 = selectedItem as MineralEstiloEnt;
                    break;
                case "ddlMineral10":
                    EnvioSondajesMineralogiaViewModel.SelectedMineral10 = selectedItem as MineralEnt;
                    break;
                case "ddlEstilo10":
                    EnvioSondajesMineralogiaViewModel.SelectedEstilo10 = selectedItem as MineralEstiloEnt;
                    break;
                // Jarosita, Hematita and Geotita all take SistemaPrefijoEnt items, unlike the
                // mineral and style slots.
                case "ddlJarosita":
                    EnvioSondajesMineralogiaViewModel.SelectedJarosita = selectedItem as SistemaPrefijoEnt;
                    break;
                case "ddlHematita":
                    EnvioSondajesMineralogiaViewModel.SelectedHematita = selectedItem as SistemaPrefijoEnt;
                    break;
                case "ddlGeotita":
                    EnvioSondajesMineralogiaViewModel.SelectedGeotita = selectedItem as SistemaPrefijoEnt;
                    break;
                case "ddlZonaMineralizada":
                    EnvioSondajesMineralogiaViewModel.SelectedZonasMin = selectedItem as ZonaMineralizadaEnt;
                    break;
            }
        }

        /// <summary>
        /// Option 1 closes the page. If the user chooses to save, the page moves to the drill-hole
        /// list only when SaveCommandExecute returns true, so a failed save keeps the user on the
        /// form. Choosing not to save goes to the list at once. Option 2 deletes and option 3 saves
        /// while staying on the page. Any other number does nothing.
        /// </summary>
        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1)
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    var resultado = await EnvioSondajesMineralogiaViewModel.SaveCommandExecute();
                    if (resultado)
                    {
                        // A new list page is pushed onto the stack rather than returning to an
                        // earlier one.
                        await Navigation.PushAsync(new ListSearchSondajePage());
                    }
                }
                else
                {
                    await Navigation.PushAsync(new ListSearchSondajePage());
                }

            }
            else if (opcion == 2)
            {
                await EnvioSondajesMineralogiaViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3)
            {
                await EnvioSondajesMineralogiaViewModel.SaveCommandExecute();
            }
        }

        /// <summary>
        /// A value of 1 builds the new-record toolbar and any other value builds the edit toolbar.
        /// The secondary menu is added in both cases.
        /// </summary>
        void ViewModel_onOptionsMenu(int value)
        {
            // Clearing first stops toolbar items from piling up when the view model raises this
            // more than once.
            ClearToolBar();
            //Visibilidad de la vista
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
            // Runs each time the page is shown, so the view model reloads on every appearance and
            // not only once after construction.
            var viewModel = BindingContext as EnvioSondajesMineralogiaViewModel;
            if (viewModel != null)
            {
                viewModel.OnAppearing(null);
            }
        }

        /// <summary>
        /// Returning true cancels the default back navigation straight away. The save prompt runs
        /// afterwards on the main thread, because this method must return synchronously and cannot
        /// await the dialog.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    // After saving, this branch does not navigate, so the page stays open.
                    await EnvioSondajesMineralogiaViewModel.SaveCommandExecute();
                }
                else
                {
                    // The change is made on the shared CurrentSondaje object, which is handed to
                    // whichever page comes next.
                    EnvioSondajesMineralogiaViewModel.CurrentSondaje.iIdEscala = 2710;
                    // An exact string match picks the destination; any other value, null included,
                    // leads to the digital list page.
                    if (EnvioSondajesMineralogiaViewModel.CurrentSondaje.PreviusPage == "ListEnvioSondajesMineralogiaPage")
                    {
                        await Navigation.PushAsync(new ListEnvioSondajesMineralogiaPage(EnvioSondajesMineralogiaViewModel.CurrentSondaje));
                    }
                    else
                    {
                        // A scale of zero or less is replaced with 200 before it is passed on. For
                        // example, -5 becomes 200, while 150 is kept.
                        if(EnvioSondajesMineralogiaViewModel.CurrentSondaje.EscalaText <= 0)
                        {
                            EnvioSondajesMineralogiaViewModel.CurrentSondaje.EscalaText = 200;
                        }

                        await Navigation.PushAsync(new ListEnvioSondajesMineralogiaDigitalPage(EnvioSondajesMineralogiaViewModel.CurrentSondaje, EnvioSondajesMineralogiaViewModel.CurrentEnvioSondaje, EnvioSondajesMineralogiaViewModel.CurrentSondaje.EscalaText));
                    }

                }
            });
            // True tells the platform that the press was handled, even though the dialog is still
            // pending.
            return true;
        }

    }
}
