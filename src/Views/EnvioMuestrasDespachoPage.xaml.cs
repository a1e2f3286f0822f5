/*
 * Shows a sample-shipment form for the given despacho, bound to a view model that the page creates
 * and hands that despacho to. Autocomplete pickers open their suggestions on focus, and a chosen
 * item is routed to the matching view model selection by the control's AutomationId. The view
 * model raises onOptionsMenu to pick a toolbar mode, and the page rebuilds the toolbar; toolbar
 * choices come back through onNewAndEditModeMenu as save, delete or exit. Exit and the hardware
 * back button both ask whether to save first, then push the list page unless a requested save
 * fails.
 */
using DrameVia.Behaviors;
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Models.General;
using DrameVia.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioMuestrasDespachoPage : CommonToolbarPage
    {
        EnvioMuestrasDespachoViewModel _envioMuestrasViewModel;
        public EnvioMuestrasDespachoPage(DespachoEnt despacho)
        {
            // The navigation bar's back button is hidden, so the page is left through the toolbar
            // exit option or the back-button override below.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            _envioMuestrasViewModel = new EnvioMuestrasDespachoViewModel(this);
            // Subscribing before currentDespacho and BindingContext are set means that a menu
            // event raised in response to them still reaches the page.
            _envioMuestrasViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            _envioMuestrasViewModel.currentDespacho = despacho;
            BindingContext = _envioMuestrasViewModel;
            // All seven pickers share one focus handler, which only opens the suggestion list.
            ddlMinaProyecto.Focused += ddlAutoCompleteView_Focused;
            ddlVeta.Focused += ddlAutoCompleteView_Focused;
            ddlLaboratorio.Focused += ddlAutoCompleteView_Focused;
            ddlMetodoPreparacion.Focused += ddlAutoCompleteView_Focused;
            ddlAnalisisSuite.Focused += ddlAutoCompleteView_Focused;
            ddlTipoTarjeta.Focused += ddlAutoCompleteView_Focused;
            ddlTipoMuestreo.Focused += ddlAutoCompleteView_Focused;
        }
        private void ddlAutoCompleteView_Focused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // The handler is attached only to RadAutoCompleteView controls in the constructor, so
            // the cast is expected to succeed.
            var pickerCtl = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            pickerCtl.ShowSuggestions();
        }

        void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            var application = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            var selection = e.DataItem;

            // The AutomationId must match one of these strings exactly, and any other id is
            // ignored. Because of the as casts, an item of the wrong type sets the selection to
            // null.
            switch (application.AutomationId)
            {
                case "ddlMinaProyecto":
                    this._envioMuestrasViewModel.SelectedProyectos = selection as ProyectoEnt;
                    break;
                case "ddlVeta":
                    this._envioMuestrasViewModel.SelectedProspectos = selection as ProspectoEnt;
                    break;
                case "ddlLaboratorio":
                    this._envioMuestrasViewModel.SelectedLaboratorio = selection as LaboratorioEnt;
                    break;
                case "ddlMetodoPreparacion":
                    this._envioMuestrasViewModel.SelectedMetodo = selection as MetodoPreparacionEnt;
                    break;
                case "ddlAnalisisSuite":
                    this._envioMuestrasViewModel.SelectedConjuntoAnalisis = selection as ConjuntoAnalisisEnt;
                    break;
                case "ddlTipoTarjeta":
                    this._envioMuestrasViewModel.SelectedSistemaPrefijos = selection as SistemaPrefijoEnt;
                    break;
                case "ddlTipoMuestreo":
                    this._envioMuestrasViewModel.SelectedTiposMuestreo = selection as TipoMuestreoEnt;
                    break;
            }
        }
        /// <summary>
        /// Option 1 is exit, 2 is delete and 3 is save; any other value does nothing.
        /// </summary>
        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1) // Salir
            {
                bool response = await DisplayAlert(DrameVia.Helpers.Idiomas.TitPelbefenValidacion, DrameVia.Helpers.Idiomas.MsgGuardarAntesDeCerrar, DrameVia.Helpers.Idiomas.MsgSi, DrameVia.Helpers.Idiomas.MsgNo);
                if (response)
                {
                    // Navigation happens only when the save reports success, so a failed save
                    // keeps the user on the form.
                    bool success = await _envioMuestrasViewModel.SaveCommandExecute();
                    if (success)
                        await Navigation.PushAsync(new ListSearchEnvioMuestrasPage());
                }
                else
                {
                    // Declining the prompt leaves without saving. PushAsync puts the list page on
                    // top of this one rather than popping it.
                    await Navigation.PushAsync(new ListSearchEnvioMuestrasPage());
                }
            }
            else if (opcion == 2) // Eliminar
            {
                await _envioMuestrasViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3) // Guardar
            {
                await _envioMuestrasViewModel.SaveCommandExecute();
            }
        }
        private void ViewModel_onOptionsMenu(int value)
        {
            // Clearing first keeps repeated mode changes from stacking duplicate toolbar items.
            ClearToolBar();
            // The report item is added before the mode menu, so it is present in both modes and
            // passes 1 to GenerarRptCommand.
            var item = new ToolbarItem
            {
                Text = Idiomas.TitGenerarReporte,
                IconImageSource = (FileImageSource)ImageSource.FromFile("sharp_library_books_white.png"),
                Priority = 0,
                Order = ToolbarItemOrder.Primary,
                Command = _envioMuestrasViewModel.GenerarRptCommand,
                CommandParameter = 1

            };
            this.ToolbarItems.Add(item);
            // A value of 1 selects the new-record menu, and any other value selects the edit menu.
            if (value == 1)
            {
                NewModeMenu();
            }
            else
            {
                EditModeMenu(17);
            }
            // The secondary menu is added after either mode menu.
            SecondaryMenu();
        }
        protected override void OnAppearing()
        {

            // The lifecycle call is forwarded only while the binding context is still this view
            // model type.
            EnvioMuestrasDespachoViewModel v = this.BindingContext as EnvioMuestrasDespachoViewModel;
            if (v != null)
            {
                v.OnAppearing();
            }

        }
        protected override void OnDisappearing()
        {
            EnvioMuestrasDespachoViewModel v = this.BindingContext as EnvioMuestrasDespachoViewModel;
            if (v != null)
            {
                v.OnDisappearing();
            }
        }

        /// <summary>
        /// Returning true consumes the back press, so the page is not popped by default.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // The override must return synchronously, so the prompt and save run later on the main
            // thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var response = await DisplayAlert(DrameVia.Helpers.Idiomas.TitPelbefenValidacion, DrameVia.Helpers.Idiomas.MsgGuardarAntesDeCerrar, DrameVia.Helpers.Idiomas.MsgSi, DrameVia.Helpers.Idiomas.MsgNo);
                if (response)
                {
                    var success = await _envioMuestrasViewModel.SaveCommandExecute();
                    if (success)
                        await Navigation.PushAsync(new ListSearchEnvioMuestrasPage());
                }
                else
                {
                   await Navigation.PushAsync(new ListSearchEnvioMuestrasPage());
                }
            });
            return true;
        }
    }
}
