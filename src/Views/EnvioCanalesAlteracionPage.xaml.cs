/*
 * Edits one alteration record of a channel sample. The constructor builds the view model from the
 * channel, sample and alteration passed in, makes it the binding context and sets every dropdown
 * to open its suggestions on focus. A chosen suggestion is routed by the control's AutomationId
 * into the matching Selected property of the view model. The view model raises onOptionsMenu to
 * rebuild the toolbar, and the toolbar raises onNewAndEditModeMenu with an option number that this
 * page turns into save, delete or save-and-leave. Back navigation is caught so the user can choose
 * to save before going to the channel's alteration list.
 */
using System;

using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioCanalesAlteracionPage : Controls.CommonToolbarPage
    {
        /// <summary>
        /// The same instance becomes the BindingContext, and the handlers below also call it
        /// directly.
        /// </summary>
        private EnvioCanalesAlteracionViewModel _envioCanalesAlteracionViewModel;
        public EnvioCanalesAlteracionPage(CanalEnt currentCanal, MuestraEnt currentMuestra, CanalAlteracionEnt alteracion)
        {
            // Hides the navigation bar's back arrow, so the user leaves through the toolbar or the
            // hardware back button handled in OnBackButtonPressed.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            // Routes the base page's toolbar choices to ResultonNewAndEditModeMenu.
            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            _envioCanalesAlteracionViewModel = new EnvioCanalesAlteracionViewModel(this);
            // The handler is attached before the entities are assigned, so any menu change the
            // view model raises from here on rebuilds the toolbar.
            _envioCanalesAlteracionViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            _envioCanalesAlteracionViewModel.CurrentCanal = currentCanal;
            _envioCanalesAlteracionViewModel.CurrentMuestra = currentMuestra;
            _envioCanalesAlteracionViewModel.CurrentCanalAlteracion = alteracion;
            // Set last so that bindings first read the view model with its channel, sample and
            // alteration already filled in.
            BindingContext = _envioCanalesAlteracionViewModel;

            // Fourteen dropdowns share this focus handler: three groups of alteration, intensity,
            // style and mineral, plus magnetic and density.
            ddlAlteracion1.Focused                              += ddlAutoCompleteView_Focused;
            ddlIntensidad1.Focused                              += ddlAutoCompleteView_Focused;
            ddlEstilo1.Focused                                  += ddlAutoCompleteView_Focused;
            ddlMineral1.Focused                                 += ddlAutoCompleteView_Focused;

            ddlAlteracion2.Focused                              += ddlAutoCompleteView_Focused;
            ddlIntensidad2.Focused                              += ddlAutoCompleteView_Focused;
            ddlEstilo2.Focused                                  += ddlAutoCompleteView_Focused;
            ddlMineral2.Focused                                 += ddlAutoCompleteView_Focused;

            ddlAlteracion3.Focused                              += ddlAutoCompleteView_Focused;
            ddlIntensidad3.Focused                              += ddlAutoCompleteView_Focused;
            ddlEstilo3.Focused                                  += ddlAutoCompleteView_Focused;
            ddlMineral3.Focused                                 += ddlAutoCompleteView_Focused;

            ddlMagnetico.Focused                                += ddlAutoCompleteView_Focused;
            ddlDensidad.Focused                                 += ddlAutoCompleteView_Focused;
        }
        /// <summary>
        /// Showing suggestions on focus lets the user browse the whole list without typing. The
        /// cast assumes the sender is a RadAutoCompleteView, which holds for every control wired in
        /// the constructor.
        /// </summary>
        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as RadAutoCompleteView).ShowSuggestions();
        }
        /// <summary>
        /// Each control's AutomationId must match one of these strings exactly, and an unlisted id
        /// is ignored. If the selected item is of another type, the as cast yields null and clears
        /// the property.
        /// </summary>
        private void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            var rdControl = sender as RadAutoCompleteView;
            var itemSelect = e.DataItem;
            switch (rdControl.AutomationId)
            {
                case "ddlAlteracion1":                              _envioCanalesAlteracionViewModel.SelectedAlteracion1 = itemSelect as AlteracionEnt;                 break;
                case "ddlIntensidad1":                              _envioCanalesAlteracionViewModel.SelectedIntensidad1 = itemSelect as AlteracionIntensidadEnt;       break;
                case "ddlEstilo1":                                  _envioCanalesAlteracionViewModel.SelectedEstilo1 = itemSelect as AlteracionEstiloEnt;               break;
                case "ddlMineral1":                                 _envioCanalesAlteracionViewModel.SelectedMineral1 = itemSelect as MineralEnt;                       break;
                     
                case "ddlAlteracion2":                              _envioCanalesAlteracionViewModel.SelectedAlteracion2 = itemSelect as AlteracionEnt;                 break;
                case "ddlIntensidad2":                              _envioCanalesAlteracionViewModel.SelectedIntensidad2 = itemSelect as AlteracionIntensidadEnt;       break;
                case "ddlEstilo2":                                  _envioCanalesAlteracionViewModel.SelectedEstilo2 = itemSelect as AlteracionEstiloEnt;               break;
                case "ddlMineral2":                                 _envioCanalesAlteracionViewModel.SelectedMineral2 = itemSelect as MineralEnt;                       break;
                     
                case "ddlAlteracion3":                              _envioCanalesAlteracionViewModel.SelectedAlteracion3 = itemSelect as AlteracionEnt;                 break;
                case "ddlIntensidad3":                              _envioCanalesAlteracionViewModel.SelectedIntensidad3 = itemSelect as AlteracionIntensidadEnt;       break;
                case "ddlEstilo3":                                  _envioCanalesAlteracionViewModel.SelectedEstilo3 = itemSelect as AlteracionEstiloEnt;               break;
                case "ddlMineral3":                                 _envioCanalesAlteracionViewModel.SelectedMineral3 = itemSelect as MineralEnt;                       break;

                // Magnetic and density both take SistemaPrefijoEnt items, so only the control that
                // raised the event tells them apart.
                case "ddlMagnetico":                                _envioCanalesAlteracionViewModel.SelectedMagnetico = itemSelect as SistemaPrefijoEnt;               break;
                case "ddlDensidad":                                 _envioCanalesAlteracionViewModel.SelectedDensidadFractu = itemSelect as SistemaPrefijoEnt;          break;

            }
        }

        /// <summary>
        /// Option 1 closes the page after asking about saving, option 2 deletes and option 3 saves
        /// and stays. Any other value does nothing.
        /// </summary>
        async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1)
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                // Navigation happens only when the save returns true, so a failed save keeps the
                // user here with the edits intact.
                if (await _envioCanalesAlteracionViewModel.SaveCommandExecute())
                    await Navigation.PushAsync(new ListSearchCanalesPage());
                }
                else
                {
                    // Answering No leaves for the channel search list without saving.
                    await Navigation.PushAsync(new ListSearchCanalesPage());
                }
            }
            else if (opcion == 2)
            {
                    await _envioCanalesAlteracionViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3 )
            {
                await _envioCanalesAlteracionViewModel.SaveCommandExecute();
            }
        }
        /// <summary>
        /// A value of 1 builds the new-record toolbar and any other value builds edit mode.
        /// Clearing first keeps items from piling up, and the secondary items are added last in
        /// both cases.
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
                EditModeMenu(0);
            }
            SecondaryMenu();
        }
        protected override void OnAppearing()
        {
            var dataContext = BindingContext as EnvioCanalesAlteracionViewModel;
            if (dataContext != null)
            {
                // Passes null as the argument to the view model's appearance logic.
                dataContext.OnAppearing(null);
            }
        }
        /// <summary>
        /// Returning true cancels the default back navigation. The dialog runs later on the main
        /// thread because this override must return at once. Unlike toolbar option 1, both answers
        /// lead to the current channel's alteration list rather than the channel search list.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await _envioCanalesAlteracionViewModel.SaveCommandExecute())
                        await Navigation.PushAsync(new ListEnvioCanalesAlteracionPage(_envioCanalesAlteracionViewModel.CurrentCanal));
                }
                else
                {
                    await Navigation.PushAsync(new ListEnvioCanalesAlteracionPage(_envioCanalesAlteracionViewModel.CurrentCanal));
                }
            });
            return true;
        }
    }
}
