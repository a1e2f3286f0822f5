/*
 * Code-behind for a Xamarin.Forms page where the alteration details of a sample card (MuestraEnt)
 * are entered. The constructor builds an EnvioTarjetasAlteracionViewModel bound to the page, hands
 * it the card and subscribes to its toolbar-mode event. Fourteen Telerik autocomplete controls
 * open their suggestion lists on focus, and each picked suggestion is copied into the matching
 * view-model property. Leaving the page, from the toolbar or the hardware back button, asks
 * whether to save first; the page navigates away only after a successful save or a refusal to
 * save.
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
    public partial class EnvioTarjetasAlteracionPage
    {
        /// <summary>
        /// View model created in the constructor; it is also the BindingContext and receives every
        /// selection and menu command.
        /// </summary>
        EnvioTarjetasAlteracionViewModel _envioTarjetasAlteracionViewModel;

        /// <summary>
        /// The card is assigned to the view model before it becomes the BindingContext.
        /// </summary>
        public EnvioTarjetasAlteracionPage(MuestraEnt currentTarjeta)
        {
            // The navigation bar's back button is hidden, so leaving goes through the save prompt
            // in ResultonNewAndEditModeMenu or OnBackButtonPressed.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;

            _envioTarjetasAlteracionViewModel = new EnvioTarjetasAlteracionViewModel(this);
            _envioTarjetasAlteracionViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            _envioTarjetasAlteracionViewModel.CurrentTarjeta = currentTarjeta;
            BindingContext = _envioTarjetasAlteracionViewModel;

            // Only these fourteen controls get the focus handler.
            ddlAlteracion1.Focused += ddlAutoCompleteView_Focused;
            ddlIntensidad1.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo1.Focused += ddlAutoCompleteView_Focused;
            ddlMineral1.Focused += ddlAutoCompleteView_Focused;
            ddlAlteracion2.Focused += ddlAutoCompleteView_Focused;
            ddlIntensidad2.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo2.Focused += ddlAutoCompleteView_Focused;
            ddlMineral2.Focused += ddlAutoCompleteView_Focused;
            ddlAlteracion3.Focused += ddlAutoCompleteView_Focused;
            ddlIntensidad3.Focused += ddlAutoCompleteView_Focused;
            ddlEstilo3.Focused += ddlAutoCompleteView_Focused;
            ddlMineral3.Focused += ddlAutoCompleteView_Focused;
            ddlMagnetico.Focused += ddlAutoCompleteView_Focused;
            ddlDensidad.Focused += ddlAutoCompleteView_Focused;

        }

        /// <summary>
        /// Shows the suggestion list as soon as a control gains focus, without waiting for the user
        /// to type. The sender is cast with as, so the handler relies on being attached only to
        /// RadAutoCompleteView controls.
        /// </summary>
        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as RadAutoCompleteView).ShowSuggestions();
        }

        /// <summary>
        /// Dispatches on the control's AutomationId, which must equal one of these case strings. A
        /// selection from a control with any other id is dropped. Each as cast yields null when the
        /// item has another type, which sets that property to null.
        /// </summary>
        private void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            RadAutoCompleteView tmp = sender as RadAutoCompleteView;
            var dataItem = e.DataItem;

            switch (tmp.AutomationId)
            {
                case "ddlAlteracion1": _envioTarjetasAlteracionViewModel.SelectedAlteracion1 = dataItem as AlteracionEnt; break;
                case "ddlIntensidad1": _envioTarjetasAlteracionViewModel.SelectedIntensidad1 = dataItem as AlteracionIntensidadEnt; break;
                case "ddlEstilo1": _envioTarjetasAlteracionViewModel.SelectedEstilo1 = dataItem as AlteracionEstiloEnt; break;
                case "ddlMineral1": _envioTarjetasAlteracionViewModel.SelectedMineral1 = dataItem as MineralEnt; break;
                                                                                      
                case "ddlAlteracion2": _envioTarjetasAlteracionViewModel.SelectedAlteracion2 = dataItem as AlteracionEnt; break;
                case "ddlIntensidad2": _envioTarjetasAlteracionViewModel.SelectedIntensidad2 = dataItem as AlteracionIntensidadEnt; break;
                case "ddlEstilo2": _envioTarjetasAlteracionViewModel.SelectedEstilo2 = dataItem as AlteracionEstiloEnt; break;
                case "ddlMineral2": _envioTarjetasAlteracionViewModel.SelectedMineral2 = dataItem as MineralEnt; break;
                                                                                      
                case "ddlAlteracion3": _envioTarjetasAlteracionViewModel.SelectedAlteracion3 = dataItem as AlteracionEnt; break;
                case "ddlIntensidad3": _envioTarjetasAlteracionViewModel.SelectedIntensidad3 = dataItem as AlteracionIntensidadEnt; break;
                case "ddlEstilo3": _envioTarjetasAlteracionViewModel.SelectedEstilo3 = dataItem as AlteracionEstiloEnt; break;
                case "ddlMineral3": _envioTarjetasAlteracionViewModel.SelectedMineral3 = dataItem as MineralEnt; break;
                                                                                      
                // Both the magnetic and the density lists hold SistemaPrefijoEnt items.
                case "ddlMagnetico": _envioTarjetasAlteracionViewModel.SelectedMagnetico = dataItem as SistemaPrefijoEnt; break;
                                                                                      
                case "ddlDensidad": _envioTarjetasAlteracionViewModel.SelectedDensidadFractu = dataItem as SistemaPrefijoEnt; break;
            }
        }


        /// <summary>
        /// Handles toolbar commands identified by NewAndEditModeMenu values. Back goes to
        /// ListSearchTarjetasPage, while the hardware back button goes to EnvioTarjetasCollarPage
        /// instead.
        /// </summary>
        async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == (int)NewAndEditModeMenu.Back)
            {
                bool respuesta = await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo);

                if (respuesta)
                {
                    // The page only moves on when SaveCommandExecute reports success; on false the
                    // user stays here with the entered data.
                    if(await _envioTarjetasAlteracionViewModel.SaveCommandExecute())
                    {
                        // A new list page is pushed rather than this page being popped.
                        await Navigation.PushAsync(new ListSearchTarjetasPage());
                    }
                }
                else
                {
                    await Navigation.PushAsync(new ListSearchTarjetasPage());
                }
            }
            else if (opcion == (int)NewAndEditModeMenu.Delete)
            {
                await _envioTarjetasAlteracionViewModel.DeleteCommandExecute();
            }
            else if (opcion == (int)NewAndEditModeMenu.Save)
            {
                await _envioTarjetasAlteracionViewModel.SaveCommandExecute();
            }
        }

        /// <summary>
        /// Rebuilds the toolbar whenever the view model signals a mode. Any value other than
        /// OptionMenu.New produces the edit-mode menu, and the secondary items are added last in
        /// both cases.
        /// </summary>
        void ViewModel_onOptionsMenu(int value)
        {
            ClearToolBar();

            if (value == (int)OptionMenu.New)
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
            // The view model's OnAppearing is called with null, and only while the BindingContext
            // is still an EnvioTarjetasAlteracionViewModel.
            var vm = BindingContext as EnvioTarjetasAlteracionViewModel;
            if (vm != null)
                vm.OnAppearing(null);
        }

        /// <summary>
        /// Returning true cancels the default back navigation. The save prompt has to be awaited,
        /// so it runs on the main thread after this method has already returned.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool respuesta = await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo);

                if (respuesta)
                {
                    if(await _envioTarjetasAlteracionViewModel.SaveCommandExecute())
                    {
                        // On success it returns to the collar page for the same card, passing the
                        // view model's current card.
                        await Navigation.PushAsync(new EnvioTarjetasCollarPage(_envioTarjetasAlteracionViewModel.CurrentTarjeta));
                    }
                }
                else
                {
                    await Navigation.PushAsync(new EnvioTarjetasCollarPage(_envioTarjetasAlteracionViewModel.CurrentTarjeta));
                }
            });
            return true;
        }
    }
}
