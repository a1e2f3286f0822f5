/*
 * Edits one QA/QC standard sample entry of a dispatch: the page creates its view model from the
 * given dispatch and control sample and binds to it. It rebuilds the toolbar whenever the view
 * model raises its options-menu event, and routes toolbar choices to back, delete or save on the
 * view model. The back choices ask whether to save first and move on only if saving succeeds.
 */
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels;
using DrameVia.Views.Templates;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioMuestrasQaqcEstandarPage : CommonToolbarPage
    {
        /// <summary>
        /// Created in the constructor and also set as the BindingContext; every handler below goes
        /// through this instance.
        /// </summary>
        EnvioMuestrasQaqcEstandarViewModel _qaqcViewModel;

        public EnvioMuestrasQaqcEstandarPage(DespachoEnt currentDespacho, MuestraControlEnt selectedItem)
        {
            NavigationPage.SetHasBackButton(this, false); //ocultar el boton back del Navigation Page
            InitializeComponent();
            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            _qaqcViewModel = new EnvioMuestrasQaqcEstandarViewModel(this);
            _qaqcViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            _qaqcViewModel.currentDespacho = currentDespacho;
            _qaqcViewModel.currentMuestraControl = selectedItem;

            this.BindingContext = _qaqcViewModel;

            // Both autocomplete fields open their suggestion list as soon as they gain focus,
            // before anything is typed.
            ddlTipoMuestra.Focused += ddlAutoCompleteView_Focused;
            ddlTipoQAQC.Focused += ddlAutoCompleteView_Focused; 
        }
        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as RadAutoCompleteView).ShowSuggestions();
        }
        private void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            var controlSender = sender as RadAutoCompleteView;
            var objSelected = e.DataItem;
            // The AutomationId picks the view model property to set; an id matching neither case
            // changes nothing, and an item of another type is stored as null by the as casts.
            switch (controlSender.AutomationId)
            {
                case "ddlTipoMuestra":
                    _qaqcViewModel.SelectedTiposMuestraEstandar = objSelected as TipoMuestraEnt;
                    break;
                case "ddlTipoQAQC":
                    _qaqcViewModel.SelectedTiposQAQC = objSelected as SubTipoMuestraEnt;
                    break;
            }
        }

        /// <summary>
        /// 1 is back, 2 is delete and 3 is save; other values do nothing. On back, answering yes
        /// navigates only if the save returns true, so a failed save keeps the user on the page,
        /// while answering no leaves without saving.
        /// </summary>
        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1) //Regresar
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await _qaqcViewModel.SaveCommandExecute())
                    {
                        await Navigation.PushAsync(new ListSearchEnvioMuestrasPage());
                    }
                }
                else
                {
                    await Navigation.PushAsync(new ListSearchEnvioMuestrasPage());
                }
            }
            else if (opcion == 2)//Eliminar
            {
                await _qaqcViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3)//Guardar
            {
                await _qaqcViewModel.SaveCommandExecute();
            }
        }
        /// <summary>
        /// The toolbar is cleared first so the items do not pile up; 1 gives the new-mode menu, any
        /// other value the edit menu, and the secondary menu is added in both cases.
        /// </summary>
        private void ViewModel_onOptionsMenu(int value)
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
            EnvioMuestrasQaqcEstandarViewModel viewModel = this.BindingContext as EnvioMuestrasQaqcEstandarViewModel;

            if (viewModel != null)
                viewModel.OnAppearing(null);
        }
        protected override bool OnBackButtonPressed()
        {
            // The dialog is queued on the main thread while true is returned at once, which
            // cancels the default back navigation. Unlike the toolbar back, this opens the list
            // for the current dispatch.
            Device.BeginInvokeOnMainThread(async () =>
            {

                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await _qaqcViewModel.SaveCommandExecute())
                    {
                        await Navigation.PushAsync(new ListEnvMuestrasQaqcEstandarPage(_qaqcViewModel.currentDespacho));
                    }
                }
                else
                {
                    await Navigation.PushAsync(new ListEnvMuestrasQaqcEstandarPage(_qaqcViewModel.currentDespacho));
                }
            });

            return true;
        }
    }
}
