/*
 * Code-behind for a Xamarin.Forms page that edits one sample card (a MuestraEnt) through an
 * EnvioTarjetasCollarViewModel, which it creates, seeds with the card and uses as its binding
 * context. The view model's onOptionsMenu event rebuilds the toolbar. The base page's
 * onNewAndEditModeMenu event passes the chosen option code to a dispatcher that saves, deletes,
 * reads GPS or closes. Autocomplete dropdowns open their suggestions on focus, and their
 * selections are copied into view model properties keyed by AutomationId. A switch decides whether
 * focusing the sample entry opens a barcode scan page, whose result is written into the view
 * model.
 */
using System;
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioTarjetasCollarPage : CommonToolbarPage
    {
        /// <summary>
        /// Created in the constructor and used by every handler below; the same instance is also
        /// the BindingContext.
        /// </summary>
        EnvioTarjetasCollarViewModel _envioTarjetasCollarViewModel;

        public EnvioTarjetasCollarPage(MuestraEnt muestra)
        {
            // Hides the navigation bar's back arrow, so the page is left through the toolbar close
            // option or the overridden back button, and both ask whether to save first.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            // The base page raises this with an integer option code; ResultonNewAndEditModeMenu
            // maps the code to an action.
            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;

            // Overrides the field's initializer of true so the flag matches the switch, which is
            // set to off; the focus handler reads only this flag, never the switch.
            useBarCode = false;   
            ToggledBarCode.Toggled += Switch_ToggledOnOfOnline;
            ToggledBarCode.IsToggled = false;
            

            // In barcode mode the entry gives up focus and a new scan page is pushed, with its
            // result routed to CustomScanPage_onResult. With the switch off, the entry keeps focus
            // and is typed into normally.
            entryBardCode.Focused += async (a, c) =>
            {
                if (useBarCode)
                {
                    entryBardCode.Unfocus();
                    CustomScanPage customScanPage = new CustomScanPage();
                    customScanPage.onResult += CustomScanPage_onResult;

                    await this.Navigation.PushAsync(customScanPage);

                }
            };
            

            // The view model gets a reference to this page.
            _envioTarjetasCollarViewModel = new EnvioTarjetasCollarViewModel(this);

            // Subscribed before CurrentTarjeta is assigned, so a menu event raised during that
            // assignment still reaches the page.
            _envioTarjetasCollarViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            _envioTarjetasCollarViewModel.CurrentTarjeta = muestra;
            // OnAppearing looks up the view model through BindingContext, so it must be set here.
            BindingContext = _envioTarjetasCollarViewModel;
            
            // Every dropdown shares one focus handler that opens its suggestion list straight
            // away.
            ddlProyecto.Focused += ddlAutoCompleteView_Focused;
            ddlVeta.Focused += ddlAutoCompleteView_Focused;
            ddlTipoTarjeta.Focused += ddlAutoCompleteView_Focused;
            ddlOrigen.Focused += ddlAutoCompleteView_Focused;
            ddlDatum.Focused += ddlAutoCompleteView_Focused;
            ddlMuestreo.Focused += ddlAutoCompleteView_Focused;
            ddlMaterial.Focused += ddlAutoCompleteView_Focused;
            ddlMetodo.Focused += ddlAutoCompleteView_Focused;
            ddlFlujo.Focused += ddlAutoCompleteView_Focused;
            ddlFe03.Focused += ddlAutoCompleteView_Focused;
            ddlMn03.Focused += ddlAutoCompleteView_Focused;
            ddlAl03.Focused += ddlAutoCompleteView_Focused;
            ddlPresencia.Focused += ddlAutoCompleteView_Focused;
            ddlTipoSuperficie.Focused += ddlAutoCompleteView_Focused;
            ddlTamizCampo.Focused += ddlAutoCompleteView_Focused;
            ddlHSeco.Focused += ddlAutoCompleteView_Focused;
            ddlTiposSuperficieSuelo.Focused += ddlAutoCompleteView_Focused;
            ddlTamizCampoSuelo.Focused += ddlAutoCompleteView_Focused;
            ddlHorizonte.Focused += ddlAutoCompleteView_Focused;
            ddlDescriptor1.Focused += ddlAutoCompleteView_Focused;
            ddlDescriptor2.Focused += ddlAutoCompleteView_Focused;
            ddlDescriptor3.Focused += ddlAutoCompleteView_Focused;
        }

        /// <summary>
        /// The cast assumes the sender is a RadAutoCompleteView; any other sender type throws
        /// InvalidCastException.
        /// </summary>
        void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            ((RadAutoCompleteView)sender).ShowSuggestions();
        }

        /// <summary>
        /// Selects the target property from the control's AutomationId string, so each id must
        /// match a case label exactly; an unmatched id does nothing. Because the casts use "as", an
        /// item of an unexpected type sets the property to null. Example: picking a
        /// SistemaPrefijoEnt in ddlFe03 sets SelectedFe03 to that item.
        /// </summary>
        void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            RadAutoCompleteView radAutoCompleteView = ((RadAutoCompleteView)sender);
            var dataItem = e.DataItem;

            switch (radAutoCompleteView.AutomationId)
            {
                case "ddlProyecto":
                    _envioTarjetasCollarViewModel.SelectedProyectos = dataItem as Models.General.ProyectoEnt;
                    break;

                case "ddlVeta":
                    _envioTarjetasCollarViewModel.SelectedVeta = dataItem as Models.General.ProspectoEnt;
                    break;

                case "ddlTipoTarjeta":
                    _envioTarjetasCollarViewModel.SelectedTipoTarjeta = dataItem as Models.Administracion.SistemaPrefijoEnt;
                    break;

                case "ddlOrigen":
                    _envioTarjetasCollarViewModel.SelectedOrigen = dataItem as Models.Administracion.SistemaPrefijoEnt;
                    break;


                case "ddlDatum":
                    _envioTarjetasCollarViewModel.SelectedDatum = dataItem as Models.General.DatumEnt;
                    break;

                case "ddlMuestreo":
                    _envioTarjetasCollarViewModel.SelectedMuestreo = dataItem as Models.TipoMuestreoEnt;
                    break;

                case "ddlMaterial":
                    _envioTarjetasCollarViewModel.SelectedMaterial = dataItem as Models.MaterialMuestreoEnt;
                    break;

                case "ddlMetodo":
                    _envioTarjetasCollarViewModel.SelectedMetodo = dataItem as Models.Geologia.MetodoMuestreoEnt;
                    break;

                case "ddlFlujo":
                    _envioTarjetasCollarViewModel.SelectedFlujo = dataItem as Models.Administracion.SistemaPrefijoEnt;
                    break;

                case "ddlFe03":
                    _envioTarjetasCollarViewModel.SelectedFe03 = dataItem as Models.Administracion.SistemaPrefijoEnt;
                    break;

                case "ddlMn03":
                    _envioTarjetasCollarViewModel.SelectedMn03 = dataItem as Models.Administracion.SistemaPrefijoEnt;
                    break;

                case "ddlAl03":
                    _envioTarjetasCollarViewModel.SelectedAl03 = dataItem as Models.Administracion.SistemaPrefijoEnt;
                    break;

                case "ddlPresencia":
                    _envioTarjetasCollarViewModel.SelectedPresencia = dataItem as Models.Administracion.SistemaPrefijoEnt;
                    break;

                // The sediment and soil controls differ here: ddlTipoSuperficie and ddlTamizCampo
                // fill the Sedimento properties, while ddlTiposSuperficieSuelo and
                // ddlTamizCampoSuelo fill SelectedTipoSuperficie and SelectedTamiz.
                case "ddlTipoSuperficie":
                    _envioTarjetasCollarViewModel.SelectedTipoSuperficieSedimento = dataItem as Models.TipoSuperficieEnt;
                    break;
                case "ddlTamizCampo":
                    _envioTarjetasCollarViewModel.SelectedTamizSedimento = dataItem as Models.Geologia.TamizEnt;
                    break;
                case "ddlHSeco":
                    _envioTarjetasCollarViewModel.SelectedHumedoSeco = dataItem as Models.Administracion.SistemaPrefijoEnt;
                    break;
                case "ddlTiposSuperficieSuelo":
                    _envioTarjetasCollarViewModel.SelectedTipoSuperficie = dataItem as Models.TipoSuperficieEnt;
                    break;
                case "ddlTamizCampoSuelo":
                    _envioTarjetasCollarViewModel.SelectedTamiz = dataItem as Models.Geologia.TamizEnt;
                    break;
                case "ddlHorizonte":
                    _envioTarjetasCollarViewModel.SelectedHorizonte = dataItem as Models.Geologia.HorizonteEnt;
                    break;
                case "ddlDescriptor1":
                    _envioTarjetasCollarViewModel.SelectedDescriptor1 = dataItem as Models.Geologia.HorizonteDescriptorEnt;
                    break;
                case "ddlDescriptor2":
                    _envioTarjetasCollarViewModel.SelectedDescriptor2 = dataItem as Models.Geologia.HorizonteDescriptorEnt;
                    break;
                case "ddlDescriptor3":
                    _envioTarjetasCollarViewModel.SelectedDescriptor3 = dataItem as Models.Geologia.HorizonteDescriptorEnt;
                    break;
            }
        }

        /// <summary>
        /// Option codes: 1 closes after a save prompt, 2 deletes, 3 saves, 4 requests GPS; any
        /// other value is ignored.
        /// </summary>
        async void ResultonNewAndEditModeMenu(int opcion)
        {
            switch (opcion)
            {
                case 1:
                    // If the user answers yes, the list page is pushed only when the save reports
                    // success, so a failed save keeps the user on this page. If the user answers
                    // no, the list page is pushed without saving.
                    if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                    {
                        if (await _envioTarjetasCollarViewModel.SaveCommandExecute())
                        {
                            await this.Navigation.PushAsync(new ListSearchTarjetasPage());
                        }
                    }
                    else
                    {
                        await this.Navigation.PushAsync(new ListSearchTarjetasPage());
                    }
                    break;
                case 2:
                    await _envioTarjetasCollarViewModel.DeleteCommandExecute();
                    break;
                case 3:
                    await _envioTarjetasCollarViewModel.SaveCommandExecute();
                    break;
                case 4:
                    await _envioTarjetasCollarViewModel.GpsCommandExecute();
                    break;
            }
        }

        /// <summary>
        /// Clearing first keeps repeated calls from stacking duplicate toolbar items.
        /// </summary>
        void ViewModel_onOptionsMenu(int value)
        {
            ClearToolBar();

            // A value of 1 builds the new-mode menu. Any other value builds the edit-mode menu
            // with 14. The GPS and secondary items are added in both cases.
            if (value == 1)
                NewModeMenu();
            else
                EditModeMenu(14);

            ModeMenuGPS();
            SecondaryMenu();
        }


        protected override void OnAppearing()
        {
            // The pattern cast and null check skip the view model call when the binding context is
            // not this view model type.
            var vm = BindingContext as EnvioTarjetasCollarViewModel;

            if (vm != null)
                vm.OnAppearing(null);
        }


        /// <summary>
        /// This initializer is replaced in the constructor before any focus event can read it;
        /// after that, only the switch changes it.
        /// </summary>
        bool useBarCode = true;

        /// <summary>
        /// Copies the switch state into the flag the entry's focus handler checks.
        /// </summary>
        void Switch_ToggledOnOfOnline(object sender, ToggledEventArgs e)
        {
            useBarCode = e.Value;
        }

        /// <summary>
        /// Receives the scanned text from the scan page and stores it as the view model's Muestra
        /// value.
        /// </summary>
        private void CustomScanPage_onResult(string result)
        {
            _envioTarjetasCollarViewModel.Muestra = result;
        }

        /// <summary>
        /// The override has to return synchronously, so the save prompt is queued on the main
        /// thread and true is returned at once. Returning true cancels the default back navigation,
        /// and the queued prompt then runs the same flow as option 1.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await _envioTarjetasCollarViewModel.SaveCommandExecute())
                    {
                        await this.Navigation.PushAsync(new ListSearchTarjetasPage());
                    }
                }
                else
                {
                    await this.Navigation.PushAsync(new ListSearchTarjetasPage());
                }
            });
            return true;
        }
    }
}
