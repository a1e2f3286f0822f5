/*
 * Hosts an editing form for a channel's mineralogy record. The constructor gives the channel,
 * sample and mineralogy record to a view model and binds the page to it. It also makes nine
 * Telerik autocomplete fields show their suggestions on focus. A selection handler copies each
 * chosen item into the matching view-model property. The view model rebuilds the toolbar through
 * its onOptionsMenu event, and toolbar choices come back through onNewAndEditModeMenu. The
 * hardware back button is intercepted so the user is asked about saving before leaving.
 */
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioCanalesMineralogiaPage : CommonToolbarPage
    {
        /// <summary>
        /// The same instance becomes the BindingContext, so the handlers below and the bindings
        /// work on one shared state.
        /// </summary>
        EnvioCanalesMineralogiaViewModel _envioCanalesMineralogiaViewModel;

        public EnvioCanalesMineralogiaPage(CanalEnt currentCanal, MuestraEnt currentMuestra,
                                        CanalMineralogiaEnt mineralogia)
        {
			// With the navigation-bar back button hidden, the page is left only through toolbar
			// option 1 or the intercepted hardware back button.
			NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;

            _envioCanalesMineralogiaViewModel = new EnvioCanalesMineralogiaViewModel(this);
            // This is subscribed before the current records are assigned, so menu changes the view
            // model raises from here on reach the page.
            _envioCanalesMineralogiaViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            _envioCanalesMineralogiaViewModel.CurrentCanal = currentCanal;
            _envioCanalesMineralogiaViewModel.CurrentMuestra = currentMuestra;
            _envioCanalesMineralogiaViewModel.CurrentCanalMinarologia = mineralogia;

            // The binding context is set after the three records are assigned, so bindings first
            // see a populated view model.
            BindingContext = _envioCanalesMineralogiaViewModel;

            ddlMineral1.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo1.Focused += ddlAutoCompleteView_Focused;

            ddlMineral2.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo2.Focused += ddlAutoCompleteView_Focused;

            ddlMineral3.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo3.Focused += ddlAutoCompleteView_Focused;

            ddlJarosita.Focused += ddlAutoCompleteView_Focused;
            ddlHematita.Focused += ddlAutoCompleteView_Focused;
            ddlGeotita.Focused += ddlAutoCompleteView_Focused;

        }

        /// <summary>
        /// The cast assumes the sender is a RadAutoCompleteView; any other control would cause a
        /// NullReferenceException here.
        /// </summary>
        void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as Telerik.XamarinForms.Input.RadAutoCompleteView).ShowSuggestions();
        }

        void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            Telerik.XamarinForms.Input.RadAutoCompleteView control = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            var value = e.DataItem;
            // Each AutomationId string must match the control's id exactly, and an unmatched id
            // leaves the view model unchanged. An item of the wrong type becomes null through the
            // 'as' cast, which clears that selection.
            switch (control.AutomationId)
            {
                case "ddlMineral1":
                    _envioCanalesMineralogiaViewModel.SelectedMineral1 = value as MineralEnt;
                    break;

                case "ddlEstilo1":
                    _envioCanalesMineralogiaViewModel.SelectedEstilo1 = value as MineralEstiloEnt;
                    break;

                case "ddlMineral2":
                    _envioCanalesMineralogiaViewModel.SelectedMineral2 = value as MineralEnt;
                    break;

                case "ddlEstilo2":
                    _envioCanalesMineralogiaViewModel.SelectedEstilo2 = value as MineralEstiloEnt;
                    break;

                case "ddlMineral3":
                    _envioCanalesMineralogiaViewModel.SelectedMineral3 = value as MineralEnt;
                    break;

                case "ddlEstilo3":
                    _envioCanalesMineralogiaViewModel.SelectedEstilo3 = value as MineralEstiloEnt;
                    break;

                case "ddlJarosita":
                    _envioCanalesMineralogiaViewModel.SelectedJarosita = value as SistemaPrefijoEnt;
                    break;

                case "ddlHematita":
                    _envioCanalesMineralogiaViewModel.SelectedHematita = value as SistemaPrefijoEnt;
                    break;

                case "ddlGeotita":
                    _envioCanalesMineralogiaViewModel.SelectedGeotita = value as SistemaPrefijoEnt;
                    break;

            }

        }

        /// <summary>
        /// Option 1 closes the page, option 2 deletes and option 3 saves in place. Any other value
        /// does nothing.
        /// </summary>
        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1)
            {
                bool result = await DisplayAlert(Idiomas.TitPelbefenValidacion,
                                                Idiomas.MsgGuardarAntesDeCerrar,
                                                Idiomas.MsgSi,
                                                Idiomas.MsgNo);

                if (result)
                {
                    // The page moves to the search list only if the save reports success. A failed
                    // save keeps the user here with their edits.
                    bool swResult = await _envioCanalesMineralogiaViewModel.SaveCommandExecute();
                    if (swResult)
                    {
                        await Navigation.PushAsync(new ListSearchCanalesPage());
                    }

                }
                else
                {
					await Navigation.PushAsync(new ListSearchCanalesPage());
                }

            }
            else
            if (opcion == 2)
            {
                await _envioCanalesMineralogiaViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3)
            {
                await _envioCanalesMineralogiaViewModel.SaveCommandExecute();
            }
        }

        /// <summary>
        /// Value 1 builds the new-record menu and any other value builds the edit menu. The toolbar
        /// is cleared first so items do not pile up across calls, and the secondary items are added
        /// last.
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
                EditModeMenu();
            }
            SecondaryMenu();
        }
        protected override void OnAppearing()
        {
            // The call is forwarded only while the BindingContext is still this view-model type.
            var binding = this.BindingContext as EnvioCanalesMineralogiaViewModel;
            if (binding != null)
                binding.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // The override cannot await, so the prompt is queued on the main thread and runs after
            // the method returns.
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool result = await DisplayAlert(Idiomas.TitPelbefenValidacion,
                                                Idiomas.MsgGuardarAntesDeCerrar,
                                                Idiomas.MsgSi,
                                                Idiomas.MsgNo);

                if (result)
                {
                    bool swResult = await _envioCanalesMineralogiaViewModel.SaveCommandExecute();
                    if (swResult)
                    {
						// This leaves by pushing the mineralogy list for the current channel
						// rather than popping back.
						await Navigation.PushAsync(new ListEnvioCanalesMineralogiaPage(_envioCanalesMineralogiaViewModel.CurrentCanal));                    
					}

                }
                else
                {
					await Navigation.PushAsync(new ListEnvioCanalesMineralogiaPage(_envioCanalesMineralogiaViewModel.CurrentCanal));                 
				}
            });
            // Returning true cancels the default back navigation, so leaving depends entirely on
            // the prompt above.
            return true;
        }
    }
}
