/*
 * Xamarin.Forms page that edits one logged interval of a drilling record through a view model that
 * it creates, fills with the two entities it receives and sets as the binding context. Toolbar
 * actions come back through the menu event and run close, delete or save. When the view model
 * signals a mode, the toolbar is rebuilt. The back button is intercepted so the user is asked
 * whether to save before moving on. Selecting an item in the autocomplete field copies that item
 * into the view model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.Helpers;
using DrameVia.Services;
using Xamarin.Essentials;
using DrameVia.Controls;
using Telerik.XamarinForms.Input.AutoComplete;
using DrameVia.ViewModels.Sondajes;
using static DrameVia.ViewModels.Sondajes.EnvioSondajeTramoLogueadoViewModel;
using DrameVia.Models;
using DrameVia.Models.Geologia;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioSondajeTramoLogueadoPage : CommonToolbarPage
    {
        /// <summary>
        /// Same instance as BindingContext, used directly by every handler below.
        /// </summary>
        EnvioSondajeTramoLogueadoViewModel EnvioSondajeTramoLogueadoViewModel;
        public EnvioSondajeTramoLogueadoPage(SondajeEnt currentSondaje, SondajeTramoLogueadoEnt sondajeTramoLogueado)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;

            EnvioSondajeTramoLogueadoViewModel = new EnvioSondajeTramoLogueadoViewModel(this);
          
            // Each mode event raised after this point rebuilds the toolbar.
            EnvioSondajeTramoLogueadoViewModel.onOptionsMenu += ViewModel_onOptionsMenu;

            EnvioSondajeTramoLogueadoViewModel.CurrentSondaje = currentSondaje;

            EnvioSondajeTramoLogueadoViewModel.CurrentSondajeTramoLogueado = sondajeTramoLogueado;
            BindingContext = EnvioSondajeTramoLogueadoViewModel;
            // Opening the suggestion list on focus lets the user pick without typing first.
            ddlGeologo.Focused += ddlAutoCompleteView_Focused;
        }

        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            var ctrl = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            ctrl.ShowSuggestions();
        }

        private void ddlAutoCompleteView_ItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            Telerik.XamarinForms.Input.RadAutoCompleteView ddl = (Telerik.XamarinForms.Input.RadAutoCompleteView)sender;
            object selectedItem = e.DataItem;
            // The control is identified by its AutomationId, so one handler can serve several
            // fields. Only the geologist field is handled and any other id is ignored. Because of
            // the "as" cast, an item of another type sets null.
            switch (ddl.AutomationId)
            {
              
                case "ddlGeologo":
                    EnvioSondajeTramoLogueadoViewModel.SelectedGeologo = selectedItem as Models.Seguridad.SistemaUsuarioEnt;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Option 1 closes the page. On "yes" it navigates only when the save returns true, so a
        /// failed save keeps the user here. On "no" it leaves without saving. Option 2 deletes and
        /// option 3 saves, and neither of them navigates.
        /// </summary>
        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1)
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await EnvioSondajeTramoLogueadoViewModel.SaveCommandExecute())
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
               await EnvioSondajeTramoLogueadoViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3)
            {
                await EnvioSondajeTramoLogueadoViewModel.SaveCommandExecute();
            }
        }

        private void ViewModel_onOptionsMenu(int value)
        {
            // Clearing first keeps items from piling up on repeated events. A value of 1 gives new
            // mode and any other value gives edit mode with 0, and the secondary menu is always
            // appended.
            ClearToolBar();

            //Menú Nuevo
            if (value == 1)

                NewModeMenu();

            //Menú Editar
            else
                EditModeMenu(0);

            SecondaryMenu();
        }

        protected override void OnAppearing()
        {
            // Forwards to the view model with a null argument, and is skipped if the binding
            // context holds another type.
            var Vm = this.BindingContext as EnvioSondajeTramoLogueadoViewModel;
            if (Vm != null)
                Vm.OnAppearing(null);
        }

        protected override bool OnBackButtonPressed()
        {            
            // The override must return synchronously, so the dialog runs queued on the main
            // thread. Returning true cancels the default back navigation. Both branches go to the
            // interval list for the current record, unlike the close menu.
            Device.BeginInvokeOnMainThread(async () => {                 
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                    {
                        if(await EnvioSondajeTramoLogueadoViewModel.SaveCommandExecute())
                            {
                                await Navigation.PushAsync(new ListEnvioSondajeTramoLogueadoPage(EnvioSondajeTramoLogueadoViewModel.CurrentSondaje));
                                }
                        }
                else
                    {
                        await Navigation.PushAsync(new ListEnvioSondajeTramoLogueadoPage(EnvioSondajeTramoLogueadoViewModel.CurrentSondaje));
                        }
                });              
            return true;
        }
    }
}
