using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DrameVia.Helpers;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels.Sondajes;

using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.AutoComplete;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioSondajesAssayPage : Controls.CommonToolbarPage
    {
        EnvioSondajesAssayViewModel _envioSondajesAssayViewModel;

        /// <summary>
        /// Starts true to match IsToggled="True" on the switch in the XAML; Toggled only fires on a
        /// change.
        /// </summary>
        bool useBarCode = true;

        public EnvioSondajesAssayPage(SondajeEnt sondaje, MuestraEnt muestra)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            this.onNewAndEditModeMenu += ResultonNewAndEditModeMenu;

            ToggledBarCode.Toggled += Switch_ToggledOnOfOnline;
            // While the switch is on, focusing the entry opens the scanner page instead of the
            // keyboard; the number is typed only with the switch off.
            entryBardCode.Focused += async (a, c) => {
                if (useBarCode)
                {
                    entryBardCode.Unfocus();
                    var CustomScanPage = new CustomScanPage();
                    CustomScanPage.onResult += CustomScanPage_onResult;
                    await Navigation.PushAsync(CustomScanPage);
                }
            };

            _envioSondajesAssayViewModel = new EnvioSondajesAssayViewModel(this);
            _envioSondajesAssayViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            _envioSondajesAssayViewModel.CurrentSondaje = sondaje;
            // Null for a new sample.
            _envioSondajesAssayViewModel.CurrentMuestra = muestra;
            this.BindingContext = _envioSondajesAssayViewModel;

            ddlTipoMuestra.Focused += ddlAutoCompleteView_Focused;
            ddlTipoQAQC.Focused += ddlAutoCompleteView_Focused;
            ddlVeta.Focused += ddlAutoCompleteView_Focused;
        }

        #region Metodos
        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as RadAutoCompleteView).ShowSuggestions();
        }

        private void ddlAutoCompleteView_ItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            RadAutoCompleteView ddl = sender as RadAutoCompleteView;
            Object selectedObject = e.DataItem;

            // The cases must match the AutomationId values set in the XAML.
            switch (ddl.AutomationId)
            {
                case "ddlTipoMuestra":
                    this._envioSondajesAssayViewModel.SelectedTipoMuestra = selectedObject as TipoMuestraEnt;
                    break;
                case "ddlTipoQAQC":
                    this._envioSondajesAssayViewModel.SelectedTiposQAQC = selectedObject as SubTipoMuestraEnt;
                    break;
                case "ddlVeta":
                    this._envioSondajesAssayViewModel.SelectedProspecto = selectedObject as ProspectoEnt;
                    break;
            }
        }

        /// <summary>
        /// Option 1 offers to save before leaving, 2 deletes the sample, 3 saves and stays on the
        /// page.
        /// </summary>
        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1)
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    // A failed save keeps the user on the form.
                    if (await this._envioSondajesAssayViewModel.SaveCommandExecute())
                    {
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
                await this._envioSondajesAssayViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3)
            {
                await this._envioSondajesAssayViewModel.SaveCommandExecute();
            }
        }

        private void ViewModel_onOptionsMenu(int value)
        {
            // Cleared first so items do not pile up across mode changes; 1 is the new-sample
            // menu, any other value the edit menu.
            ClearToolBar();

            if (value == NavigationMenu.SondajeAssaySave)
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
            useBarCode = e.Value;
        }

        private void CustomScanPage_onResult(string result)
        {
            _envioSondajesAssayViewModel.Muestra = result;
        }

        protected override void OnAppearing()
        {
            var viewModel = BindingContext as EnvioSondajesAssayViewModel;
            if (viewModel != null)
            {
                viewModel.OnAppearing(null);
            }
        }
        #endregion

        #region HardWare_BackButton-AndroidAndFisico
        protected override bool OnBackButtonPressed()
        {
            // The prompt runs later on the main thread; true cancels the default back navigation,
            // so the page is left only through the pushes below.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await this._envioSondajesAssayViewModel.SaveCommandExecute())
                    {
                        await Navigation.PushAsync(new ListEnvioSondajesAssayPage(this._envioSondajesAssayViewModel.CurrentSondaje));
                    }
                }
                else
                {
                    await Navigation.PushAsync(new ListEnvioSondajesAssayPage(this._envioSondajesAssayViewModel.CurrentSondaje));
                }
            });

            return true;
        }
        #endregion
    }
}
