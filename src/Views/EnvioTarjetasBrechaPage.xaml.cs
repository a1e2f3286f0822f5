/*
 * Edits one breccia lithology entry of a sample card. The constructor builds the view model, gives
 * it the card and breccia record, and binds it to the page. The view model raises onOptionsMenu to
 * rebuild the toolbar for new or edit mode, and toolbar choices return through
 * onNewAndEditModeMenu to save, delete or close. Closing from the toolbar or with the back button
 * first asks whether to save. If the user says yes, the page navigates only when the save
 * succeeds.
 */
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels;
using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioTarjetasBrechaPage : CommonToolbarPage
    {
        private EnvioTarjetasBrechaViewModel _envioTarjetasBrechaViewModel;

        public EnvioTarjetasBrechaPage(MuestraEnt currentTarjeta, TarjetaLitologiaBrechaEnt brecha)
        {
            // The navigation bar back arrow is hidden, and back presses go through
            // OnBackButtonPressed, so the save prompt always runs before leaving.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            // Toolbar option numbers from the base page arrive in ResultonNewAndEditModeMenu.
            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            _envioTarjetasBrechaViewModel = new EnvioTarjetasBrechaViewModel(this);
            // The view model's menu requests rebuild the toolbar through ViewModel_onOptionsMenu.
            _envioTarjetasBrechaViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            _envioTarjetasBrechaViewModel.CurrentTarjeta = currentTarjeta;
            _envioTarjetasBrechaViewModel.CurrentTarjetaLitologiaBrecha = brecha;
            // The binding context is set after the card and breccia record are assigned, so
            // bindings first read the filled values.
            BindingContext = _envioTarjetasBrechaViewModel;
            // Focusing any of these six fields opens its suggestion list without any typing.
            ddlComponente.Focused += ddlAutoCompleteView_Focused;
            ddlComposicionBrecha.Focused += ddlAutoCompleteView_Focused;
            ddlTexturaBrecha.Focused += ddlAutoCompleteView_Focused;
            ddlMineral.Focused += ddlAutoCompleteView_Focused;
            ddlAlteracion.Focused += ddlAutoCompleteView_Focused;
            ddlIntensidad.Focused += ddlAutoCompleteView_Focused;
        }

        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as RadAutoCompleteView).ShowSuggestions();
        }

        private void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            RadAutoCompleteView currentRadAutoCompleteView = sender as RadAutoCompleteView;
            var selectedItem = e.DataItem;
            // The control's AutomationId picks which view model property gets the item. An id not
            // listed changes nothing, and an item of another type is stored as null because of
            // `as`.
            switch (currentRadAutoCompleteView.AutomationId)
            {
                case "ddlComponente":
                    _envioTarjetasBrechaViewModel.SelectedComponente = selectedItem as SistemaPrefijoEnt;
                    break;
                case "ddlComposicionBrecha":
                    _envioTarjetasBrechaViewModel.SelectedComposicionBrecha = selectedItem as ComposicionBrechaEnt;
                    break;
                case "ddlTexturaBrecha":
                    _envioTarjetasBrechaViewModel.SelectedTexturaBrecha = selectedItem as TexturaBrechaEnt;
                    break;
                case "ddlMineral":
                    _envioTarjetasBrechaViewModel.SelectedMineral = selectedItem as MineralEnt;
                    break;
                case "ddlAlteracion":
                    _envioTarjetasBrechaViewModel.SelectedAlteracion = selectedItem as AlteracionEnt;
                    break;
                case "ddlIntensidad":
                    _envioTarjetasBrechaViewModel.SelectedIntensidad = selectedItem as AlteracionIntensidadEnt;
                    break;
            }
        }

        /// <summary>
        /// Option 1 closes the page and goes to the card search list, 2 deletes, and 3 saves and
        /// stays on the page. Any other value does nothing.
        /// </summary>
        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1)
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    var result = await _envioTarjetasBrechaViewModel.SaveCommandExecute();
                    // A failed save keeps the user on the page so the data can be corrected.
                    if (result)
                        await Navigation.PushAsync(new ListSearchTarjetasPage());
                }
                else
                    await Navigation.PushAsync(new ListSearchTarjetasPage());
            }
            else if (opcion == 2)
                await _envioTarjetasBrechaViewModel.DeleteCommandExecute();
            else if (opcion == 3)
                await _envioTarjetasBrechaViewModel.SaveCommandExecute();
        }

        /// <summary>
        /// Value 1 shows the new-mode items and any other value the edit-mode items. The toolbar is
        /// cleared first so items don't pile up, and the secondary menu is added last.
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

        protected override void OnAppearing()
        {
            // The view model reloads on every appearance. The call is skipped if the binding
            // context is no longer this view model type.
            var vm = BindingContext as EnvioTarjetasBrechaViewModel;
            if (vm != null)
                vm.OnAppearing(null);
        }

        protected override bool OnBackButtonPressed()
        {
            // The dialog is awaited, but this override must return at once, so the prompt is
            // queued on the main thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    var result = await _envioTarjetasBrechaViewModel.SaveCommandExecute();
                    if (result)
                        await Navigation.PushAsync(new ListEnvioTarjetasBrechaPage(_envioTarjetasBrechaViewModel.CurrentTarjeta));
                }
                else
                    await Navigation.PushAsync(new ListEnvioTarjetasBrechaPage(_envioTarjetasBrechaViewModel.CurrentTarjeta));
            });

            // Returning true cancels the default back navigation, and the page leaves only through
            // the pushes above.
            return true;
        }
    }
}
