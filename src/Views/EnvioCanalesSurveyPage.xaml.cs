/*
 * Drives the survey editing screen for one canal. The constructor wires the toolbar event and a
 * view model, hands it the canal and survey, and binds it. The view model raises onOptionsMenu to
 * rebuild the toolbar, and toolbar picks return through onNewAndEditModeMenu as numeric options.
 * The close option and the hardware back button both ask a yes/no question: yes navigates only if
 * saving returns true, and no navigates without saving.
 */
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.ViewModels;
using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioCanalesSurveyPage : CommonToolbarPage
    {
        EnvioCanalesSurveyViewModel _envioCanalesSurveyViewModel;
        public EnvioCanalesSurveyPage(Models.Geologia.CanalEnt canal, Models.Geologia.CanalSurveyEnt canalSurvey)
        {
            // Hides the back arrow, so leaving goes through the prompting paths.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            this.onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            _envioCanalesSurveyViewModel = new EnvioCanalesSurveyViewModel(this);
            _envioCanalesSurveyViewModel.onOptionsMenu += ViewModel_onOptionsMenu;

            // Canal and survey are set before BindingContext, so bindings read them on their first
            // evaluation.
            _envioCanalesSurveyViewModel.CurrentCanal = canal;
            _envioCanalesSurveyViewModel.CurrentCanalSurvey = canalSurvey;

            BindingContext = _envioCanalesSurveyViewModel;
        }

        /// <summary>
        /// Opens the suggestion list on focus, before any text is typed.
        /// </summary>
        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as RadAutoCompleteView).ShowSuggestions();
        }

        private void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            var autoCompleteView = sender as RadAutoCompleteView;
            var selectedItem = e.DataItem;
            var controlName = autoCompleteView.AutomationId;
        }

        /// <summary>
        /// Option 1 closes after the prompt, 2 deletes and 3 saves; other values do nothing.
        /// </summary>
        async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1)
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await _envioCanalesSurveyViewModel.SaveCommandExecute())
                        await Navigation.PushAsync(new ListSearchCanalesPage());
                }
                else
                    await Navigation.PushAsync(new ListSearchCanalesPage());
            }
            else if (opcion == 2)
                await _envioCanalesSurveyViewModel.DeleteCommandExecute();
            else if (opcion == 3)
                await _envioCanalesSurveyViewModel.SaveCommandExecute();
        }

        /// <summary>
        /// Clears first so menus don't pile up; value 1 builds new mode, anything else edit mode,
        /// and the secondary menu is always appended.
        /// </summary>
        void ViewModel_onOptionsMenu(int value)
        {
            ClearToolBar();
            if (value == 1)
                NewModeMenu();
            else
                EditModeMenu(0);

            SecondaryMenu();
        }

        protected override void OnAppearing()
        {
            var vm = this.BindingContext as EnvioCanalesSurveyViewModel;
            if (vm != null)
                vm.OnAppearing(null);
        }

        protected override bool OnBackButtonPressed()
        {
            // The override must return synchronously, so the awaited dialog is queued on the main
            // thread while true cancels the default back navigation.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await _envioCanalesSurveyViewModel.SaveCommandExecute())
                        await Navigation.PushAsync(new ListEnvioCanalesSurveyPage(_envioCanalesSurveyViewModel.CurrentCanal));
                }
                else
                    await Navigation.PushAsync(new ListEnvioCanalesSurveyPage(_envioCanalesSurveyViewModel.CurrentCanal));
            });

            return true;

        }
    }
}
