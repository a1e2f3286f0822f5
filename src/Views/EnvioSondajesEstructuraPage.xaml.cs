/*
 * Edits one structure-log record for a drill hole through a view model that is built from the
 * three entities passed to the constructor and then bound to the page. The two autocomplete fields
 * open their suggestions on focus, and each selection is stored in the view model. The base
 * toolbar sends menu choices as an integer, which are routed to save, delete or close-with-prompt.
 * The view model in turn signals new or edit mode so the page can rebuild its toolbar. The
 * hardware back button is intercepted with a save prompt that chooses the return page.
 */
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels.Sondajes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioSondajesEstructuraPage : CommonToolbarPage
    {
        /// <summary>
        /// Kept as a field so the menu and back-button handlers can call it directly, not through
        /// BindingContext.
        /// </summary>
        private EnvioSondajesEstructuraViewModel EnvioSondajesEstructuraViewModel;


        public EnvioSondajesEstructuraPage(SondajeEnt sondaje, LogueoEstructuraEnt logueoEstructura, EnviarSondajesEnt envioSondaje)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            // Option 1 closes the page, option 2 deletes and option 3 saves.
            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;

            EnvioSondajesEstructuraViewModel = new EnvioSondajesEstructuraViewModel(this);
            // The view model reports the menu mode, and the toolbar is rebuilt in response.
            EnvioSondajesEstructuraViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            EnvioSondajesEstructuraViewModel.CurrentSondaje = sondaje;
            EnvioSondajesEstructuraViewModel.CurrentLogueoEstructura = logueoEstructura;
            EnvioSondajesEstructuraViewModel.CurrentEnvioSondaje = envioSondaje;
            BindingContext = EnvioSondajesEstructuraViewModel;
            // Both fields share this handler, so suggestions appear as soon as either field gains
            // focus.
            ddlTipoEstructura.Focused += ddlAutoCompleteView_Focused;

            ddlTipoRelleno.Focused += ddlAutoCompleteView_Focused;
        }



        void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as Telerik.XamarinForms.Input.RadAutoCompleteView).ShowSuggestions();
        }

        /// <summary>
        /// The control is identified by AutomationId, and selections from any other id are ignored.
        /// The `as` cast stores null if the item is not of the expected type.
        /// </summary>
        void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            Telerik.XamarinForms.Input.RadAutoCompleteView autoComplete = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            object item = e.DataItem;

            switch (autoComplete.AutomationId)
            {
                case "ddlTipoEstructura":
                    EnvioSondajesEstructuraViewModel.SelectedTipoEstructura = item as EstructuraEnt;
                    break;
                case "ddlTipoRelleno":
                    EnvioSondajesEstructuraViewModel.SelectedTipoRelleno = item as TipoRellenoEnt;
                    break;
            }
        }

        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1)
            {
                // On "yes", the page navigates only when the save returns true, so a failed save
                // leaves the user on this page. On "no", it leaves without saving.
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await EnvioSondajesEstructuraViewModel.SaveCommandExecute())
                    {
                        await Navigation.PushAsync(new ListSearchSondajePage());
                    }
                }
                else
                {
                    await Navigation.PushAsync(new ListSearchSondajePage());
                }
            }
            if (opcion == 2)
            {
                await EnvioSondajesEstructuraViewModel.DeleteCommandExecute();
            }
            if (opcion == 3)
            {
                await EnvioSondajesEstructuraViewModel.SaveCommandExecute();
            }
        }

        /// <summary>
        /// A value of 1 builds the new-mode menu and any other value builds the edit-mode menu.
        /// Clearing first keeps items from piling up, and the secondary menu is added in both
        /// cases.
        /// </summary>
        private void ViewModel_onOptionsMenu(int value)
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
            if (BindingContext is EnvioSondajesEstructuraViewModel contextViewModel)
            {
                contextViewModel.OnAppearing();
            }
        }

        /// <summary>
        /// Returning true at once cancels the default back navigation while the prompt runs on the
        /// main thread. Choosing to save keeps the user on the page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    await EnvioSondajesEstructuraViewModel.SaveCommandExecute();
                }
                else
                {
                    EnvioSondajesEstructuraViewModel.CurrentSondaje.iIdEscala = 2710;
                    // The return page depends on the PreviusPage value held by the drill hole.
                    if (EnvioSondajesEstructuraViewModel.CurrentSondaje.PreviusPage == "ListEnvioSondajesEstructuraPage")
                        await Navigation.PushAsync(new ListEnvioSondajesEstructuraPage(EnvioSondajesEstructuraViewModel.CurrentSondaje));
                    else
                    {
                        // A scale of zero or less is replaced by 200, so 0 becomes 200 while 150
                        // is kept.
                        if (EnvioSondajesEstructuraViewModel.CurrentSondaje.EscalaText <= 0)
                        {
                            EnvioSondajesEstructuraViewModel.CurrentSondaje.EscalaText = 200;
                        }
                        await Navigation.PushAsync(new ListEnvioSondajesEstructuraDigitalPage(EnvioSondajesEstructuraViewModel.CurrentSondaje, EnvioSondajesEstructuraViewModel.CurrentEnvioSondaje, EnvioSondajesEstructuraViewModel.CurrentSondaje.EscalaText));
                    }
                }
            });
            return true;
        }
    }
}
