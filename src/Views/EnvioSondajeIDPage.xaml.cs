/*
 * Drives an edit screen for a SondajeEnt record. The page builds an EnvioSondajesIDViewModel in
 * its constructor and makes it the binding context; every handler below writes into or calls that
 * one instance. Autocomplete pickers open their suggestions on focus, and the chosen item is
 * routed to the matching view-model selection by the control's AutomationId. A switch decides
 * whether focusing the barcode entry opens a scan page instead of the keyboard. Toolbar options
 * and the hardware back button lead to save, delete or navigation to the search list, while the
 * view model raises onOptionsMenu to rebuild the toolbar.
 */
using System.Linq.Expressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Telerik.XamarinForms.Chart;
using Plugin.FilePicker.Abstractions;
using DrameVia.ViewModels;
using DrameVia.Helpers;
using DrameVia.Views.Templates;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using DrameVia.Models.Geologia;
using DrameVia.Models.General;
using DrameVia.Models.Administracion;
using DrameVia.Controls;
using Telerik.XamarinForms.Input.Calendar;

namespace DrameVia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EnvioSondajeIDPage : CommonToolbarPage
    {
        /// <summary>
        /// Created once in the constructor; every handler assumes it is already set.
        /// </summary>
        private EnvioSondajesIDViewModel _envioSondajeViewModel;
        /// <summary>
        /// Mirrors the ToggledBarCode switch and starts false, so the barcode entry behaves as
        /// plain text input until the switch is turned on.
        /// </summary>
        private bool useBarCode;

        public EnvioSondajeIDPage(SondajeEnt sondaje)
        {
            // Without the default back button, leaving goes through the save prompt in toolbar
            // option 1 or OnBackButtonPressed.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            ToggledBarCode.Toggled += Switch_ToggledOnOfOnline;
            entryBardCode.Focused += async (sender, e) => {
                if (useBarCode)
                {
                    // Unfocusing first keeps the keyboard from opening, and the scanned text comes
                    // back through CustomScanPage_onResult.
                    entryBardCode.Unfocus();
                    var CustomScanPage = new CustomScanPage();
                    CustomScanPage.onResult += CustomScanPage_onResult;
                    await Navigation.PushAsync(CustomScanPage);
                }
            };

            _envioSondajeViewModel = new EnvioSondajesIDViewModel(this);
            // Subscribed before CurrentSondaje is assigned and before binding, so the toolbar
            // handler is in place when the record is loaded.
            _envioSondajeViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            _envioSondajeViewModel.CurrentSondaje = sondaje;
            BindingContext = _envioSondajeViewModel;
            ddlMinaProyecto.Focused += ddlAutoCompleteView_Focused;
            ddlDatum.Focused += ddlAutoCompleteView_Focused;
            ddlOrigen.Focused += ddlAutoCompleteView_Focused;
            ddlZonaProyecto.Focused += ddlAutoCompleteView_Focused;
            ddlObjetivo.Focused += ddlAutoCompleteView_Focused;
            ddlCiaPerforadora.Focused += ddlAutoCompleteView_Focused;
        }

        /// <summary>
        /// Attached only to RadAutoCompleteView controls in the constructor; any other sender would
        /// make the cast null and throw.
        /// </summary>
        void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as RadAutoCompleteView).ShowSuggestions();
        }

        void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            var picker = sender as RadAutoCompleteView;
            var control = e.DataItem;
            // The case strings must match the AutomationId values set on the controls; an
            // unmatched id leaves the view model unchanged, and an item of the wrong type is
            // stored as null.
            switch (picker.AutomationId)
            {
                case "ddlMinaProyecto":
                    _envioSondajeViewModel.SelectedProyectos = control as ProyectoEnt;
                    break;                
                case "ddlDatum":
                    _envioSondajeViewModel.SelectedDatum = control as DatumEnt;
                    break;
                case "ddlOrigen":
                    _envioSondajeViewModel.SelectedOrigen = control as SistemaPrefijoEnt;
                    break;
                case "ddlZonaProyecto":
                    _envioSondajeViewModel.SelectedZonaProyecto = control as ZonaProyectoEnt;
                    break;
                case "ddlObjetivo":
                    _envioSondajeViewModel.SelectedObjetivo = control as SistemaPrefijoEnt;
                    break;
                case "ddlCiaPerforadora":
                    _envioSondajeViewModel.SelectedCiaPerforadora = control as CompaniaPerforadoraEnt;
                    break;
            }
        }

        /// <summary>
        /// Option 1 asks whether to save before closing. A yes leaves the page only if the save
        /// returns true, so a failed save keeps the user here; a no leaves without saving. Option 2
        /// deletes, option 3 saves in place, and other values do nothing.
        /// </summary>
        async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1)
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await _envioSondajeViewModel.SaveCommandExecute())
                    {
                        // The search page is pushed on top of this one, not popped back to.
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
                await _envioSondajeViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3)
            {
                await _envioSondajeViewModel.SaveCommandExecute();
            }
        }

        /// <summary>
        /// A value of 1 builds the new-record menu; any other value builds the edit menu. The
        /// secondary menu is added in both cases, after ClearToolBar has removed the old items.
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
                EditModeMenu(12);
            }
            SecondaryMenu();
        }

        void TapGestureRecognizer_Tapped_Init(object sender, System.EventArgs e)
        {
            // Focusing the date picker opens its selection dialog.
            PickerDateInit.Focus();
        }

        void PickerDate_DateSelected_Init(object sender, DateChangedEventArgs e)
        {
            // Date.Date drops the time part, and the invariant culture keeps the formatted text
            // the same whatever the device locale is.
            _envioSondajeViewModel.TextDateInit = PickerDateInit.Date.Date.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
        }

        void TapGestureRecognizer_Tapped_End(object sender, System.EventArgs e)
        {
            PickerDateEnd.Focus();
        }

        void PickerDate_DateSelected_End(object sender, DateChangedEventArgs e)
        {
            _envioSondajeViewModel.TextDateEnd = PickerDateEnd.Date.Date.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
        }

        void Switch_ToggledOnOfOnline(object sender, ToggledEventArgs e)
        {
            useBarCode = e.Value;
        }

        void CustomScanPage_onResult(string result)
        {
            // The scanned string overwrites whatever Sondaje held.
            _envioSondajeViewModel.Sondaje = result;
        }

        protected override void OnAppearing()
        {
            // The view model is read from BindingContext rather than the field, so nothing runs if
            // the context holds another type.
            var vm = (BindingContext as EnvioSondajesIDViewModel);
            if (vm != null)
            {
                vm.OnAppearing(null);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // The override cannot await the prompt, so it is queued on the main thread and follows
            // the same save-or-leave flow as toolbar option 1.
            Device.BeginInvokeOnMainThread(async () => {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await _envioSondajeViewModel.SaveCommandExecute())
                    {
                        await Navigation.PushAsync(new ListSearchSondajePage());
                    }
                }
                else
                {
                    await Navigation.PushAsync(new ListSearchSondajePage());
                }
            });
            // Returning true cancels the default back navigation; leaving happens only through the
            // queued prompt.
            return true;
        }

    }
}
