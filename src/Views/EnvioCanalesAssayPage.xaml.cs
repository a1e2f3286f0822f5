/*
 * A Xamarin.Forms page for entering a canal sample to send to assay. The constructor builds an
 * EnvioCanalesAssayViewModel from the given canal and sample, makes it the binding context, and
 * wires the toolbar, barcode and autocomplete events. Items picked in the autocomplete controls
 * are routed to view model properties by each control's AutomationId. The view model raises
 * onOptionsMenu to rebuild the toolbar, and toolbar choices call back into it to save, delete or
 * leave. The back button and the toolbar close option both ask whether to save before navigating
 * away.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DrameVia.ViewModels;
using DrameVia.Models.Geologia;
using DrameVia.Models.Administracion;

using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.AutoComplete;
using DrameVia.Services;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioCanalesAssayPage : Controls.CommonToolbarPage
    {
        /// <summary>
        /// Set once in the constructor and used by every handler on this page.
        /// </summary>
        EnvioCanalesAssayViewModel _envioCanalesAssayViewModel;

        /// <summary>
        /// Starts true, so focusing the code entry opens the scanner until the switch is turned
        /// off.
        /// </summary>
        bool useBarCode = true;
        public EnvioCanalesAssayPage(CanalEnt canal, MuestraEnt muestra)
        {
            //Creates the Navigation Header Bar
            NavigationPage.SetHasBackButton(this, false);
            // Must run before any named control (ToggledBarCode, entryBardCode, the ddl controls)
            // is used, because those fields are created here.
            InitializeComponent();

            //Add evento
            this.onNewAndEditModeMenu += ResultonNewAndEditModeMenu;

            //Add evento de Switch ToggledBarCode
            ToggledBarCode.Toggled += new EventHandler<ToggledEventArgs>(Switch_ToggledOnOfOnline);
            // While scanning is on, the entry gives up focus so the keyboard stays hidden, and a
            // scan page is pushed instead; its result comes back through onResult.
            entryBardCode.Focused += async (a, c) => {
                if (useBarCode)
                {
                    //Lo sacamos del focus
                    entryBardCode.Unfocus();
                    //Mandamos llamar la app
                    var CustomScanPage = new CustomScanPage();
                    // Subscribed before the push so the scanned value reaches
                    // CustomScanPage_onResult.
                    CustomScanPage.onResult += CustomScanPage_onResult;
                    await Navigation.PushAsync(CustomScanPage);
                }
            };

            //Creates ViewModel
            _envioCanalesAssayViewModel = new EnvioCanalesAssayViewModel(this);
            // The view model asks the page to rebuild its toolbar through this event; the page is
            // passed to the view model's constructor.
            _envioCanalesAssayViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            _envioCanalesAssayViewModel.CurrentCanal = canal;
            _envioCanalesAssayViewModel.CurrentMuestra = muestra;
            // Set after the canal and sample are assigned; OnAppearing reads the view model back
            // from BindingContext.
            this.BindingContext = _envioCanalesAssayViewModel;

            //Agregamos el evento Focus que debe ejecutar cada RadAutoCompleteView
            ddlTipoMuestra.Focused += ddlAutoCompleteView_Focused;
            ddlTipoQAQC.Focused += ddlAutoCompleteView_Focused;
            ddlLitologia.Focused += ddlAutoCompleteView_Focused;
            ddlSubTipo.Focused += ddlAutoCompleteView_Focused;
            ddlComposicion.Focused += ddlAutoCompleteView_Focused;
            ddlMetodoMuestreo.Focused += ddlAutoCompleteView_Focused;
            ddlVeta.Focused += ddlAutoCompleteView_Focused;
            ddlDestino.Focused += ddlAutoCompleteView_Focused;
        }


        #region Metodos
        /// <summary>
        /// Este metodo le permite a todos los RadAutoCompleteView mostrar la lista query de data al hacer Focus en el control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ddlAutoCompleteView_Focused(object sender,FocusEventArgs e)
        {
            (sender as RadAutoCompleteView).ShowSuggestions();
        }
        /// <summary>
        /// Metodo que utilizaran todos los RadAutoCompleteView con el Event ItemSelected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ddlAutoCompleteView_ItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            // Both values are cast with as, so an item of an unexpected type is stored as null.
            RadAutoCompleteView ddl = sender as RadAutoCompleteView;
            Object selectedObject = e.DataItem;

            // For example, a pick in ddlVeta sets SelectedProspecto and a pick in ddlDestino sets
            // Selecteddestino, both as SistemaPrefijoEnt. An AutomationId with no matching case
            // changes nothing.
            switch (ddl.AutomationId)
            {
                case "ddlTipoMuestra":
                    this._envioCanalesAssayViewModel.SelectedTipoMuestra = selectedObject as TipoMuestraEnt;
                    break;
                case "ddlTipoQAQC":
                    this._envioCanalesAssayViewModel.SelectedTiposQAQC = selectedObject as SubTipoMuestraEnt;
                    break;
                case "ddlLitologia":
                    this._envioCanalesAssayViewModel.SelectedLitologia = selectedObject as LitologiaEnt;
                    break;
                case "ddlSubTipo":
                    this._envioCanalesAssayViewModel.SelectedSubTipo = selectedObject as LitologiaSubtipoEnt;
                    break;
                case "ddlComposicion":
                    this._envioCanalesAssayViewModel.SelectedComposicion = selectedObject as LitologiaComposicionEnt;
                    break;
                case "ddlMetodoMuestreo":
                    this._envioCanalesAssayViewModel.SelectedMetodoMuestreo = selectedObject as MetodoMuestreoEnt;
                    break;
                case "ddlVeta":
                    this._envioCanalesAssayViewModel.SelectedProspecto = selectedObject as SistemaPrefijoEnt;
                    break;
                case "ddlDestino":
                    this._envioCanalesAssayViewModel.Selecteddestino = selectedObject as SistemaPrefijoEnt;
                    break;
            }
        }
        /// <summary>
        /// Option 1 closes the page. Answering yes saves first and navigates only if the save
        /// returns true, so a failed save leaves the user on the page. Answering no navigates
        /// without saving. Option 2 deletes, option 3 saves and stays, and any other value is
        /// ignored.
        /// </summary>
        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1)
            {
                if (await DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, Helpers.Idiomas.MsgGuardarAntesDeCerrar, Helpers.Idiomas.MsgSi, Helpers.Idiomas.MsgNo))
                {
                    if (await this._envioCanalesAssayViewModel.SaveCommandExecute())
                    {
                        //Redireccionar.
                        await Navigation.PushAsync(new ListSearchCanalesPage());
                    }
                }
                else
                {
                    //Redireccionar.
                    await Navigation.PushAsync(new ListSearchCanalesPage());
                }
            }
            else if (opcion == 2)
            {
                //Metodo de eliminar registro
                await this._envioCanalesAssayViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3)
            {
                await this._envioCanalesAssayViewModel.SaveCommandExecute();
            }
        }
        private void ViewModel_onOptionsMenu(int value)
        {
            // Cleared first so toolbar items from an earlier mode do not pile up.
            ClearToolBar();

            // A value of 1 builds the new-record menu; any other value builds the edit menu with
            // argument 0. The secondary menu is added in both cases.
            if (value == 1)
            {
                NewModeMenu();
            }
            else
            {
                EditModeMenu(0);
            }

            SecondaryMenu();
        }
        private void Switch_ToggledOnOfOnline(object sender, ToggledEventArgs e)
        {
            // Stores the switch state that the entry's Focused handler checks.
            useBarCode = e.Value;
        }
        private void CustomScanPage_onResult(string result)
        {
            // The scanned text becomes the view model's sample code.
            _envioCanalesAssayViewModel.Muestra = result;
        }
        protected override void OnAppearing()
        {
            var viewModel = BindingContext as EnvioCanalesAssayViewModel;
            if (viewModel != null)
            {
                // Runs the view model's appearing logic with a null argument each time the page is
                // shown.
                viewModel.OnAppearing(null);
            }

        }
        #endregion


        #region HardWare_BackButton-AndroidAndFisico
        /// <summary>
        /// Returns true so the default back navigation is cancelled. The override cannot await, so
        /// the save prompt runs asynchronously on the main thread.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, Helpers.Idiomas.MsgGuardarAntesDeCerrar, Helpers.Idiomas.MsgSi, Helpers.Idiomas.MsgNo))
                {
                    // Unlike the toolbar close option, this path returns to
                    // ListEnvioCanalesAssayPage for the current canal.
                    if (await this._envioCanalesAssayViewModel.SaveCommandExecute())
                    {
                        //Redireccionar
                        await Navigation.PushAsync(new ListEnvioCanalesAssayPage(this._envioCanalesAssayViewModel.CurrentCanal));
                    }
                }
                else
                {
                    //Redireccionar
                    await Navigation.PushAsync(new ListEnvioCanalesAssayPage(this._envioCanalesAssayViewModel.CurrentCanal));
                }

            });

            return true;
        }
        #endregion
    }
}
