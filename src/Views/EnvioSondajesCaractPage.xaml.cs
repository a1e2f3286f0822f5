/*
 * Provides a page for entering or editing one characteristic record of a sondaje, backed by an
 * EnvioSondajesCaractViewModel that is given this page, the sondaje and the characteristic. The
 * view model raises onOptionsMenu to choose the new-mode or edit-mode toolbar. The base page's
 * onNewAndEditModeMenu sends toolbar choices back here, where they become the view model's save or
 * delete commands. Two autocomplete dropdowns open their suggestions on focus and write the picked
 * item into the view model. Leaving through toolbar option 1 or the back button first asks whether
 * to save, then pushes a list page.
 */
using System;
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels.Sondajes;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EnvioSondajesCaractPage : CommonToolbarPage
	{
        /// <summary>
        /// Created once in the constructor and also set as BindingContext, so the handlers and
        /// OnAppearing work on the same instance.
        /// </summary>
        EnvioSondajesCaractViewModel EnvioSondajesCaractViewModel;
        public EnvioSondajesCaractPage(SondajeEnt sondaje, Models.SondajeCaracteristicaEnt sondajeCaract)
        {
            // Hides the navigation bar back button; the device back button is handled by
            // OnBackButtonPressed below.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            this.onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            EnvioSondajesCaractViewModel = new EnvioSondajesCaractViewModel(this);
            EnvioSondajesCaractViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            EnvioSondajesCaractViewModel.CurrentSondaje = sondaje;
            EnvioSondajesCaractViewModel.CurrentSondajeCaracteristica = sondajeCaract;
            BindingContext = EnvioSondajesCaractViewModel;

            // Focusing either dropdown opens its suggestion list without the user having to type.
            ddlTipoSondaje.Focused += ddlAutoCompleteView_Focused;
            ddlDiametro.Focused += ddlAutoCompleteView_Focused;
        }

        void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as RadAutoCompleteView).ShowSuggestions();
        }

        void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            var ddlAutoCompleteView = sender as RadAutoCompleteView;
            var SelectecDataItem = e.DataItem;

            // The dropdown that fired is told apart by its AutomationId; an id matching neither
            // case leaves the view model unchanged.
            var autocompleteViewIdentifier = ddlAutoCompleteView.AutomationId;
            switch (autocompleteViewIdentifier)
            {
                case "ddlTipoSondaje":
                    // The as-cast yields null when the picked item is not a SistemaPrefijoEnt.
                    EnvioSondajesCaractViewModel.SelectedTipoSondaje = SelectecDataItem as Models.Administracion.SistemaPrefijoEnt;
                    break;
                case "ddlDiametro":
                    EnvioSondajesCaractViewModel.SelectedDiametro = SelectecDataItem as Models.Administracion.SistemaPrefijoEnt;
                    break;
            }
        }

        #region PELBEFEN Common Events
        async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1)
            {
                // Yes saves and navigates only if the save succeeds, so a failed save keeps the
                // user on this page; No navigates without saving.
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    var result = await EnvioSondajesCaractViewModel.SaveCommandExecute();
                    if (result)
                    {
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
                // Option 2 deletes through the view model and does not navigate away.
                await EnvioSondajesCaractViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3)
            {
                // Option 3 saves and stays on the page.
                var result = await EnvioSondajesCaractViewModel.SaveCommandExecute();
            }
        }
        #endregion


        void ViewModel_onOptionsMenu(int value)
        {
            // The toolbar is rebuilt from scratch: value 1 gives the new-mode menu, any other
            // value the edit-mode menu, and secondary items are added in both cases.
            ClearToolBar();
            if (value == 1)
                NewModeMenu();
            else
                EditModeMenu();
            SecondaryMenu();
        }

        protected override void OnAppearing()
        {
            var vm = (BindingContext as EnvioSondajesCaractViewModel);
            if (vm != null)
                vm.OnAppearing();
        }


        protected override bool OnBackButtonPressed()
        {
            // Returning true cancels the default back navigation; the prompt runs later on the
            // main thread because this override must return synchronously.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    var result = await EnvioSondajesCaractViewModel.SaveCommandExecute();
                    if (result)
                    {
                        // Unlike the toolbar exit, the back button returns to the characteristics
                        // list of the current sondaje.
                        await Navigation.PushAsync(new ListEnvioSondajesCaractPage(EnvioSondajesCaractViewModel.CurrentSondaje));
                    }
                }
                else
                {
                    await Navigation.PushAsync(new ListEnvioSondajesCaractPage(EnvioSondajesCaractViewModel.CurrentSondaje));
                }

            });
            return true;
        }


    }

}
