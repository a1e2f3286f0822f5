/*
 * Builds an editing page around a view model that receives the given canal, muestra and brecha
 * objects and becomes the binding context. Six Telerik autocomplete fields open their suggestion
 * lists on focus, and a picked suggestion is routed to the matching view model property by the
 * control's AutomationId. Toolbar options arrive as integers: one asks whether to save before
 * closing, two deletes, three saves. The view model signals through onOptionsMenu which toolbar
 * mode to build. The hardware back button repeats the save prompt but leads to the brecha list for
 * the current canal.
 */
using System;
using DrameVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.Models.Geologia;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioCanalesBrechaPage : DrameVia.Controls.CommonToolbarPage
    {
        /// <summary>
        /// Created once in the constructor and used by every handler, so nothing else may replace
        /// it.
        /// </summary>
        EnvioCanalesBrechaViewModel _envioCanalesBrechaViewModel;

        public EnvioCanalesBrechaPage(CanalEnt currentCanal, MuestraEnt currentMuestra, CanalLitologiaBrechaEnt brecha)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            _envioCanalesBrechaViewModel = new EnvioCanalesBrechaViewModel(this);
            // Subscribed before the Current properties are assigned, so a menu event raised while
            // they are set still reaches the handler.
            _envioCanalesBrechaViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            _envioCanalesBrechaViewModel.CurrentCanal = currentCanal;
            _envioCanalesBrechaViewModel.CurrentMuestra = currentMuestra;
            _envioCanalesBrechaViewModel.CurrentCanalBrecha = brecha;
            // Bound only after the three Current properties are set, so bindings first read a
            // filled view model; OnAppearing later reads this same object back.
            this.BindingContext = _envioCanalesBrechaViewModel;

            ((ddlComponente as Telerik.XamarinForms.Input.RadAutoCompleteView)).Focused += ddlAutoCompleteView_Focused;
            ((ddlComposicionBrecha as Telerik.XamarinForms.Input.RadAutoCompleteView)).Focused += ddlAutoCompleteView_Focused;
            ((ddlTexturaBrecha as Telerik.XamarinForms.Input.RadAutoCompleteView)).Focused += ddlAutoCompleteView_Focused;
            ((ddlMineral as Telerik.XamarinForms.Input.RadAutoCompleteView)).Focused += ddlAutoCompleteView_Focused;
            ((ddlAlteracion as Telerik.XamarinForms.Input.RadAutoCompleteView)).Focused += ddlAutoCompleteView_Focused;
            ((ddlIntensidad as Telerik.XamarinForms.Input.RadAutoCompleteView)).Focused += ddlAutoCompleteView_Focused;
        }
         
        /// <summary>
        /// Shared by all six autocomplete controls, so the suggestion list opens as soon as a field
        /// gains focus, without typing.
        /// </summary>
        void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as Telerik.XamarinForms.Input.RadAutoCompleteView).ShowSuggestions();
        }

        void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            Telerik.XamarinForms.Input.RadAutoCompleteView autoComplete = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            var selectedItem = e.DataItem;


            // An AutomationId outside these six cases falls to default and changes nothing.
            switch (autoComplete.AutomationId)
            {
                case "ddlComponente":
                    // Each case uses an as-cast, so an item of another type sets the property to
                    // null instead of throwing.
                    _envioCanalesBrechaViewModel.SelectedComponente = (selectedItem as DrameVia.Models.Administracion.SistemaPrefijoEnt);
                    break;
                case "ddlComposicionBrecha":                 
                    _envioCanalesBrechaViewModel.SelectedComposicionBrecha = (selectedItem as DrameVia.Models.ComposicionBrechaEnt);
                    break;
                case "ddlTexturaBrecha":
                    _envioCanalesBrechaViewModel.SelectedTexturaBrecha = (selectedItem as DrameVia.Models.Geologia.TexturaBrechaEnt);
                    break;
                case "ddlMineral":
                    _envioCanalesBrechaViewModel.SelectedMineral = (selectedItem as DrameVia.Models.Administracion.MineralEnt);
                    break;
                case "ddlAlteracion":
                    _envioCanalesBrechaViewModel.SelectedAlteracion = (selectedItem as DrameVia.Models.Administracion.AlteracionEnt);
                    break;
                case "ddlIntensidad":
                    _envioCanalesBrechaViewModel.SelectedIntensidad = (selectedItem as DrameVia.Models.Administracion.AlteracionIntensidadEnt);
                    break;
                default:
                    break;
            }
        }

        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            // Values other than 1, 2 or 3 are ignored.
            if (opcion == 1)
            {
                bool resp = await DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion,
                                  Helpers.Idiomas.MsgGuardarAntesDeCerrar,
                                  Helpers.Idiomas.MsgSi, Helpers.Idiomas.MsgNo);
                if (resp)
                {
                    bool response;
                    response = await _envioCanalesBrechaViewModel.SaveCommandExecute();
                    // Navigation happens only when the save returns true, so a failed save leaves
                    // the user on this page with the entered data.
                    if (response)                        
                        await Navigation.PushAsync(new ListSearchCanalesPage());
                }
                else
                    await Navigation.PushAsync(new ListSearchCanalesPage());
            }
            else if(opcion == 2)
            {
                await _envioCanalesBrechaViewModel.DeleteCommandExecute();
            }
            else if(opcion == 3)
            {
                await _envioCanalesBrechaViewModel.SaveCommandExecute();                
            }
        }

        private void ViewModel_onOptionsMenu(int value)
        {
            ClearToolBar();
            // Any value other than 1 builds the edit toolbar, not only 2.
            if (value == 1) // Nuevo
            {
                NewModeMenu();
            }
            else // Editar
            {
                EditModeMenu();
            }

            // The secondary items are added in both modes, after the mode-specific ones.
            SecondaryMenu();
        }

        protected override void OnAppearing()
        {
            // The as-cast skips the call if the binding context was swapped for another type.
            EnvioCanalesBrechaViewModel viewModel = BindingContext as EnvioCanalesBrechaViewModel;

            if (viewModel != null)
            {
                viewModel.OnAppearing();
            }
        }


        protected override bool OnBackButtonPressed()
        {
            // The dialog is awaited inside a main-thread callback because this override must
            // return synchronously.
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool resp = await DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion,
                                  Helpers.Idiomas.MsgGuardarAntesDeCerrar,
                                  Helpers.Idiomas.MsgSi, Helpers.Idiomas.MsgNo);
                if (resp)
                {
                    bool response;
                    response = await _envioCanalesBrechaViewModel.SaveCommandExecute();
                    if (response)
                        await Navigation.PushAsync(new ListEnvioCanalesBrechaPage(_envioCanalesBrechaViewModel.CurrentCanal));
                }
                else
                    await Navigation.PushAsync(new ListEnvioCanalesBrechaPage(_envioCanalesBrechaViewModel.CurrentCanal));
            });
            // Returning true marks the press as handled, so the page is not popped; any leaving
            // happens only through the pushes above.
            return true;

        }

    }
}
