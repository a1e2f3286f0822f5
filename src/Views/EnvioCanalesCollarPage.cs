/*
 * Edits one CanalEnt through an EnvioCanalesCollarViewModel that the page creates, hands the
 * record to and binds as its context. Autocomplete dropdowns open their suggestions on focus, and
 * a chosen item is written to the matching view model property by the control's AutomationId. The
 * view model raises onOptionsMenu to rebuild the toolbar in new or edit mode, and toolbar option
 * codes route to save, delete, GPS or a close prompt. With the barcode switch on, focusing the
 * code entry opens a scan page whose result goes to the view model's Canal property.
 */
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels;
using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioCanalesCollarPage : CommonToolbarPage
    {
        /// <summary>
        /// Starts true, so scanning is active until the switch is turned off;
        /// Switch_ToggledOnOfOnline keeps it in step with the switch.
        /// </summary>
        private bool useBarCode = true;
        private EnvioCanalesCollarViewModel _envioCanalesViewModel;
        public EnvioCanalesCollarPage(CanalEnt canal)
        {
            // The toolbar back arrow is hidden; hardware back presses go through
            // OnBackButtonPressed, which asks about saving first.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            ToggledBarCode.Toggled += Switch_ToggledOnOfOnline;
            entryBardCode.Focused += async delegate
            {
                // When scanning is off, the entry stays focused and the code is typed by hand.
                if (useBarCode)
                {
                    // The entry drops focus before the scan page opens, and the scanned text
                    // arrives through CustomScanPage_onResult rather than by typing.
                    entryBardCode.Unfocus();
                    CustomScanPage scanPage = new CustomScanPage();
                    scanPage.onResult += CustomScanPage_onResult;
                    await Navigation.PushAsync(scanPage);
                }
            };

            // The view model gets this page, and its options-menu event is subscribed before the
            // record and binding context are assigned.
            _envioCanalesViewModel = new EnvioCanalesCollarViewModel(this);
            _envioCanalesViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            _envioCanalesViewModel.CurrentCanal = canal;
            BindingContext = _envioCanalesViewModel;

            // All eight dropdowns share one handler that opens the suggestion list as soon as the
            // control gains focus.
            ddlProyecto.Focused += ddlAutoCompleteView_Focused;
            ddlMetodoCalculo.Focused += ddlAutoCompleteView_Focused;
            ddlOrigen.Focused += ddlAutoCompleteView_Focused;
            ddlDatum.Focused += ddlAutoCompleteView_Focused;
            ddlVeta.Focused += ddlAutoCompleteView_Focused;
            ddlNivel.Focused += ddlAutoCompleteView_Focused;
            ddlLabor.Focused += ddlAutoCompleteView_Focused;
            ddlCorte.Focused += ddlAutoCompleteView_Focused;
        }

        void ddlAutoCompleteView_Focused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            (sender as RadAutoCompleteView).ShowSuggestions();
        }

        /// <summary>
        /// Dispatches on AutomationId; an unmatched id changes nothing, and an item of another type
        /// is stored as null because of the as casts.
        /// </summary>
        void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            var control = sender as RadAutoCompleteView;
            var selectedItem = e.DataItem;

            switch (control.AutomationId)
            {
                case "ddlProyecto":
                    _envioCanalesViewModel.SelectedProyectos = selectedItem as ProyectoEnt;
                    break;
                case "ddlMetodoCalculo":
                    _envioCanalesViewModel.SelectedMetodoCalculo = selectedItem as MetodoCalculoEnt;
                    break;
                case "ddlOrigen":
                    _envioCanalesViewModel.SelectedOrigen = selectedItem as Models.Administracion.SistemaPrefijoEnt;
                    break;
                case "ddlDatum":
                    _envioCanalesViewModel.SelectedDatum = selectedItem as DatumEnt;
                    break;
                case "ddlVeta":
                    _envioCanalesViewModel.SelectedVeta = selectedItem as ProspectoEnt;
                    break;
                case "ddlNivel":
                    _envioCanalesViewModel.SelectedNivel = selectedItem as NivelEnt;
                    break;
                case "ddlLabor":
                    _envioCanalesViewModel.SelectedLabor = selectedItem as LaborEnt;
                    break;
                case "ddlCorte":
                    _envioCanalesViewModel.SelectedCorte = selectedItem as CorteEnt;
                    break;
            }
        }

        /// <summary>
        /// Option codes: 1 closes, 2 deletes, 3 saves, 4 runs GPS, and any other value does
        /// nothing.
        /// </summary>
        async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1)
            {
                // On Yes, the list page opens only if the save returns true, so a failed save
                // leaves the user here; on No, it opens without saving.
                var x = await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo);
                if (x)
                {
                    var z = await _envioCanalesViewModel.SaveCommandExecute();
                    if (z)
                        await Navigation.PushAsync(new ListSearchCanalesPage());
                    
                }
                else
                    await Navigation.PushAsync(new ListSearchCanalesPage());
                
            }
            else
            {
                if (opcion == 2)
                {
                    await _envioCanalesViewModel.DeleteCommandExecute();
                }
                else if (opcion == 3)
                {
                    await _envioCanalesViewModel.SaveCommandExecute();
                }
                else if (opcion == 4)
                {
                    await _envioCanalesViewModel.GpsCommandExecute();
                }
            }
        }

        /// <summary>
        /// The toolbar is cleared and rebuilt: value 1 gives the new-record menu, any other value
        /// the edit menu with argument 11, and both then add the GPS and secondary items.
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
                EditModeMenu(11);
            }
            ModeMenuGPS();
            SecondaryMenu();
        }

        void Switch_ToggledOnOfOnline(object sender, ToggledEventArgs e)
        {
            useBarCode = e.Value;
        }

        void CustomScanPage_onResult(string result)
        {
            _envioCanalesViewModel.Canal = result;
        }

        /// <summary>
        /// Calls the view model's OnAppearing with null whenever the page appears, if the binding
        /// context is of that type.
        /// </summary>
        protected override void OnAppearing()
        {
            var viewModel = BindingContext as EnvioCanalesCollarViewModel;
            if (viewModel != null)
            {
                viewModel.OnAppearing(null);
            }
        }

        /// <summary>
        /// The method must answer at once, so it returns true to cancel the default back
        /// navigation. The save prompt then runs later on the main thread, with the same flow as
        /// toolbar option 1.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var answer = await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo);
                if (answer)
                {
                    var z = await _envioCanalesViewModel.SaveCommandExecute();
                    if (z)
                        await Navigation.PushAsync(new ListSearchCanalesPage());
                }
                else
                    await Navigation.PushAsync(new ListSearchCanalesPage());
            });

            return true;
        }
    }
}
