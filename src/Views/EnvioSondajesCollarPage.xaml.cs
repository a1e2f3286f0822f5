/*
 * Hosts the editing screen for one collar record of a drilling hole (sondaje) and forwards user
 * actions to an EnvioSondajesCollarViewModel that holds the data and performs saving and deleting.
 * The constructor builds that view model, hands it both records and makes it the binding context.
 * Two suggestion boxes push the chosen item into the view model's selections. The view model
 * raises onOptionsMenu to tell the page which toolbar set to build, and the toolbar's close,
 * delete and save options come back through onNewAndEditModeMenu. Closing or going back offers to
 * save first, then opens a list page.
 */
using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.ViewModels.Sondajes;
using DrameVia.ViewModels;
using DrameVia.Models.Administracion;
using DrameVia.Helpers;
using DrameVia.Services;
using DrameVia.Models.Geologia;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioSondajesCollarPage : Controls.CommonToolbarPage
    {
        /// <summary>
        /// Created once in the constructor and used by every handler, so the handlers assume the
        /// constructor has run.
        /// </summary>
        EnvioSondajesCollarViewModel EnvioSondajesCollarViewModel;

        #region Constructores
        public EnvioSondajesCollarPage(SondajeEnt sondaje, Models.SondajeCollarEnt sondajeCollar)
        {
            NavigationPage.SetHasBackButton(this, false);

            InitializeComponent();
            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;

            // The view model receives this page, and its menu event is subscribed before the
            // records are assigned.
            EnvioSondajesCollarViewModel = new EnvioSondajesCollarViewModel(this);
            EnvioSondajesCollarViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            EnvioSondajesCollarViewModel.CurrentSondaje = sondaje;
            EnvioSondajesCollarViewModel.CurrentSondajeCollar = sondajeCollar;
            this.BindingContext = EnvioSondajesCollarViewModel;

            ddlTipoCoordenada.Focused += ddlAutoCompleteView_Focused;
            ddlMetodo.Focused += ddlAutoCompleteView_Focused;
        }
        #endregion

        #region Eventos
        /// <summary>
        /// Opens the suggestion list as soon as either box gains focus, so choices show without
        /// typing.
        /// </summary>
        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            RadAutoCompleteView rad = sender as RadAutoCompleteView;
            rad.ShowSuggestions();
        }

        void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            var ddl = sender as RadAutoCompleteView;
            var selectedItem = e.DataItem;

            // The AutomationId set in the XAML picks which view model property gets the item; an
            // item that isn't a SistemaPrefijoEnt is stored as null.
            switch (ddl.AutomationId)
            {
                case "ddlTipoCoordenada":
                    EnvioSondajesCollarViewModel.SelectedTipoCoordenada = selectedItem as SistemaPrefijoEnt;
                    break;
                case "ddlMetodo":
                    EnvioSondajesCollarViewModel.SelectedMetodo = selectedItem as SistemaPrefijoEnt;
                    break;
                default:
                    break;
            }
        }

        async void ResultonNewAndEditModeMenu(int opcion)
        {

            // 1 closes, 2 deletes and 3 saves; other values do nothing. If saving fails, the page
            // stays open.
            if (opcion == 1) // Close
            {
                // Vemos si permite guardar
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    bool resp = await EnvioSondajesCollarViewModel.SaveCommandExecute();
                    if (resp)
                        await Navigation.PushAsync(new ListSearchSondajePage());
                }
                else
                {
                    await Navigation.PushAsync(new ListSearchSondajePage());
                }
            }
            else if (opcion == 2) // Delete
            {
                await EnvioSondajesCollarViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3) // Save
            {
                await EnvioSondajesCollarViewModel.SaveCommandExecute();
            }
        }

        void ViewModel_onOptionsMenu(int value)
        {
            // Clearing first stops toolbar items from piling up each time the view model changes
            // mode.
            ClearToolBar();
            // Only 1 selects the new-record menu; any other value builds the edit menu, and the
            // secondary menu follows either way.
            if (value == 1) // nuevo
            {
                NewModeMenu();
            }
            else // Editar
            {
                EditModeMenu();
            }

            SecondaryMenu();
        }

        protected override void OnAppearing()
        {
            
            var viewmodel = this.BindingContext as EnvioSondajesCollarViewModel;

            if (viewmodel != null)
            {
                viewmodel.OnAppearing();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // The override must return at once, so the prompt and navigation run later on the main
            // thread.
            Device.BeginInvokeOnMainThread(async () =>
            {

                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    bool resp = await EnvioSondajesCollarViewModel.SaveCommandExecute();
                    if (resp)
                        await Navigation.PushAsync(new ListEnvioSondajesCollarPage(EnvioSondajesCollarViewModel.CurrentSondaje));

                }
                else
                {
                    await Navigation.PushAsync(new ListEnvioSondajesCollarPage(EnvioSondajesCollarViewModel.CurrentSondaje));
                }
            });

            // Returning true stops the default back navigation; the lambda above decides where to
            // go.
            return true;
        }
        #endregion
    }
}
