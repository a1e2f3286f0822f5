/*
 * Runs the screen for one control sample inside a dispatch. The constructor hands both to a view
 * model that becomes the binding context, and the view model calls back through onOptionsMenu to
 * choose the toolbar layout. Toolbar choices and the hardware back button both ask whether to save
 * first, and they navigate only after a successful save or a "no" answer. The sample-type
 * autocomplete opens its suggestions on focus and writes the chosen item back to the view model.
 */
using DrameVia.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioMuestrasQaqcDuplicatePage : Controls.CommonToolbarPage
    {

        EnvioMuestrasQaqcDuplicateViewModel _qAQCDuplicateViewModel;
        public EnvioMuestrasQaqcDuplicatePage(Models.Geologia.DespachoEnt currentDespacho, Models.Geologia.MuestraControlEnt selectedItem)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            // Toolbar taps arrive as an integer option; ResultonNewAndEditModeMenu maps 1, 2 and 3
            // to back, delete and save.
            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;

            _qAQCDuplicateViewModel = new EnvioMuestrasQaqcDuplicateViewModel(this);
            // Subscribed before BindingContext is set, so toolbar requests the view model raises
            // later reach the page.
            _qAQCDuplicateViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            _qAQCDuplicateViewModel.currentDespacho = currentDespacho;
            _qAQCDuplicateViewModel.currentMuestraControl = selectedItem;

            BindingContext = _qAQCDuplicateViewModel;

            ddlTipoMuestra.Focused += ddlAutoCompleteView_Focused;
        }

        #region Pickers
        void ddlAutoCompleteView_Focused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            var pickerAutoCompleteView = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            pickerAutoCompleteView.ShowSuggestions();
        }

        /// <summary>
        /// The picker is identified by AutomationId; only "ddlTipoMuestra" is handled and other ids
        /// are ignored. The as-cast yields null if the item is not a TipoMuestraEnt.
        /// </summary>
        void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            var pickerAutoComplete = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            var datItem = e.DataItem;
            switch (pickerAutoComplete.AutomationId)
            {
                case "ddlTipoMuestra":
                    _qAQCDuplicateViewModel.SelectedTiposMuestraDuplicate = datItem as Models.Geologia.TipoMuestraEnt;
                    break;
            }
        }
        #endregion

        #region Opciones de los Botones en el Navbar
        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1)//regresar
            {
                if (await DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, Helpers.Idiomas.MsgGuardarAntesDeCerrar, Helpers.Idiomas.MsgSi, Helpers.Idiomas.MsgNo))
                {
                    // If the save returns false, the page stays open so the user can correct the
                    // data.
                    if (await _qAQCDuplicateViewModel.SaveCommandExecute())
                        await Navigation.PushAsync(new ListSearchEnvioMuestrasPage());
                }
                else
                    await Navigation.PushAsync(new ListSearchEnvioMuestrasPage());
            }
            else
            if (opcion == 2)//Elimnar
            {
                await _qAQCDuplicateViewModel.DeleteCommandExecute();
            }
            else
            if (opcion == 3)//Guardar
            {
                await _qAQCDuplicateViewModel.SaveCommandExecute();
            }
        }

        /// <summary>
        /// A value of 1 builds the new-mode toolbar and any other value builds edit mode. The
        /// toolbar is cleared first so items do not pile up, and the secondary menu is added each
        /// time.
        /// </summary>
        void ViewModel_onOptionsMenu(int value)
        {
            ClearToolBar();
            if (value == 1)
                NewModeMenu();
            else
                EditModeMenu(0);

            SecondaryMenu();
        }
        #endregion

        #region Evento OnAppearing
        protected override void OnAppearing()
        {
            // The view model gets a null parameter; nothing runs if BindingContext has been
            // replaced by another type.
            var contex = BindingContext as EnvioMuestrasQaqcDuplicateViewModel;
            if (contex != null)
                contex.OnAppearing(null);
        }
        #endregion

        #region Eventos del teclado
        protected override bool OnBackButtonPressed()
        {
            // The confirmation is awaited on the main thread because this override must return
            // synchronously.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, Helpers.Idiomas.MsgGuardarAntesDeCerrar, Helpers.Idiomas.MsgSi, Helpers.Idiomas.MsgNo))
                {
                    if (await _qAQCDuplicateViewModel.SaveCommandExecute())
                        await Navigation.PushAsync(new ListEnvMuestrasQaqcDuplicatePage(_qAQCDuplicateViewModel.currentDespacho));
                }
                else
                    await Navigation.PushAsync(new ListEnvMuestrasQaqcDuplicatePage(_qAQCDuplicateViewModel.currentDespacho));
            });

            // Returning true at once cancels the default back navigation, and the dialog decides
            // where to go.
            return true;
        }
        #endregion
    }
}
