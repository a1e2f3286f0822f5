/*
 * Hosts the form for a SondajeSurveyEnt of a given SondajeEnt, with EnvioSondajesSurveyViewModel
 * as binding context holding both records and doing the save and delete work. Toolbar choices
 * arrive through the inherited onNewAndEditModeMenu event and map to view-model commands. The view
 * model raises onOptionsMenu to rebuild the toolbar for new or edit mode. Leaving, by the close
 * option or the back button, asks whether to save first, and a failed save keeps the user here.
 */
using DrameVia.Controls;
using DrameVia.ViewModels.Sondajes;
using DrameVia.Models.Geologia;
using DrameVia.Models;
using Telerik.XamarinForms.Input;
using DrameVia.Models.Administracion;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.Helpers;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioSondajesSurveyPage : CommonToolbarPage
    {
        EnvioSondajesSurveyViewModel EnvioSondajesSurveyViewModel;

        public EnvioSondajesSurveyPage(SondajeEnt sondaje,SondajeSurveyEnt sondajeSurvey)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            // Both records are set before BindingContext, so bindings see them on first attach.
            EnvioSondajesSurveyViewModel = new EnvioSondajesSurveyViewModel(this);
            EnvioSondajesSurveyViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            EnvioSondajesSurveyViewModel.CurrentSondaje = sondaje;
            EnvioSondajesSurveyViewModel.CurrentSondajeSurvey = sondajeSurvey;
            BindingContext = EnvioSondajesSurveyViewModel;
            // Opening suggestions on focus lets the user pick a value without typing.
            ddlEquipoMedicion.Focused += ddlAutoCompleteView_Focused;
        }

        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            var autoCompleteView = sender as RadAutoCompleteView;
            autoCompleteView.ShowSuggestions();
        }

        private void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            var autoCompleteView = sender as RadAutoCompleteView;
            object selectedItem = e.DataItem;
            // AutomationId picks the view-model property to fill; other views are ignored, and a
            // DataItem that is not a SistemaPrefijoEnt becomes null.
            switch (autoCompleteView.AutomationId)
            {
                case "ddlEquipoMedicion":
                    EnvioSondajesSurveyViewModel.SelectedEquipoMedicion = selectedItem as SistemaPrefijoEnt;
                    break;
            }
        }

        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            // 1 closes, 2 deletes, 3 saves; any other value does nothing.
            if (opcion == 1)
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await EnvioSondajesSurveyViewModel.SaveCommandExecute())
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
                await EnvioSondajesSurveyViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3)
            {
                await EnvioSondajesSurveyViewModel.SaveCommandExecute();
            }
        }

        void ViewModel_onOptionsMenu(int value)
        {
            // Clearing first keeps items from piling up when the mode changes.
            ClearToolBar();
            // 1 builds the new-mode menu; any other value builds edit mode.
            if (value == 1)
                NewModeMenu();
            else
                EditModeMenu();

            SecondaryMenu();
        }

        protected override void OnAppearing()
        {
            if (BindingContext is EnvioSondajesSurveyViewModel viewModel)
            {
                viewModel.OnAppearing();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // The prompt cannot be awaited in this synchronous override, so it is posted to the
            // main thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await EnvioSondajesSurveyViewModel.SaveCommandExecute())
                    {
                        // Unlike the close option, this returns to the survey list of the current
                        // SondajeEnt.
                        await Navigation.PushAsync(new ListEnvioSondajesSurveyPage(EnvioSondajesSurveyViewModel.CurrentSondaje));

                    }
                }
                else
                {
                    await Navigation.PushAsync(new ListEnvioSondajesSurveyPage(EnvioSondajesSurveyViewModel.CurrentSondaje));
                }
            });

            // True cancels the default back navigation at once, leaving navigation to the prompt.
            return true;
        }
    }
}
