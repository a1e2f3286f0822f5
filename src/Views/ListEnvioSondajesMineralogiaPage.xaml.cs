/*
 * Hosts a Xamarin.Forms page that lists mineralogy submissions for one sondaje, routing toolbar
 * menu options, the copy panel's accept and cancel buttons and page lifecycle calls to a view
 * model it creates and binds. The constructor builds the toolbar before subscribing to
 * onMenuOpciones, then gives the view model the sondaje as CurrentSondaje. Menu option 4 loads the
 * version list, drops the selected version, and may ask for confirmation before opening the copy
 * popup.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using DrameVia.Helpers;
using DrameVia.ViewModels.Sondajes;
namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    
    public partial class ListEnvioSondajesMineralogiaPage : Controls.CommonToolbarPage
    {
        private ViewModels.Sondajes.ListEnvioSondajesMineralogiaViewModel ListEnvioSondajesMineralogiaViewModel;
        public ListEnvioSondajesMineralogiaPage(Models.Geologia.SondajeEnt sondaje)
        {
            // Together with OnBackButtonPressed returning true, this leaves the page with no back
            // navigation of its own.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            ClearToolBar();
            SecondaryMenu();
            LoadToolBarOpcionListaSondaje(true);
            onMenuOpciones += ListEnvioSondajesMineralogiaPage_onMenuOpciones;
            btnAceptar.Clicked += BtnAceptar_Clicked;
            btnCancelar.Clicked += BtnCancelar_Clicked;
            // The view model receives the page itself, and CurrentSondaje is assigned before the
            // page is bound to it.
            ListEnvioSondajesMineralogiaViewModel = new ListEnvioSondajesMineralogiaViewModel(this);
            ListEnvioSondajesMineralogiaViewModel.CurrentSondaje = sondaje;
            this.BindingContext = ListEnvioSondajesMineralogiaViewModel;


        }
        

        /// <summary>
        /// Menu option numbers outside 1 to 4 fall through the switch and do nothing.
        /// </summary>
        private async void ListEnvioSondajesMineralogiaPage_onMenuOpciones(int opcion)
        {
            switch (opcion)
            {
                case 1:
                    await new Common.General().FinishCommandExecute(this);
                    break;
                case 2:
                    await ListEnvioSondajesMineralogiaViewModel.AddCommandExecute();
                    break;
                case 3:
                    await new Common.General().RelogueoCommandExecute(this, ListEnvioSondajesMineralogiaViewModel.CurrentSondaje);
                    break;
                case 4:
                    ShowPopUpCopiarTemas();
                    break;
            }
        }

        private async void ShowPopUpCopiarTemas()
        {
            if (ListEnvioSondajesMineralogiaViewModel != null)
            {
                // Stays true unless no other version remains or the user answers No in the
                // confirmation.
                var bIsValid = true;
                var ListaSondajeVersion = await new Common.General().ObtenerListadoSondaje(ListEnvioSondajesMineralogiaViewModel.CurrentSondaje);
                if (ListaSondajeVersion != null && ListaSondajeVersion.Count > 0)
                {                    
                    //Remover version seleccionada.
                    if (ListEnvioSondajesMineralogiaViewModel.SelectedVersion != null)
                    {
                        // With versions 1, 2 and 3 and version 2 selected, only 1 and 3 stay as
                        // copy sources; a null SelectedVersion keeps every version.
                        ListaSondajeVersion.RemoveAll(x => (x.fVersion == ListEnvioSondajesMineralogiaViewModel.SelectedVersion.fVersion));                    
                    }

                    if (ListaSondajeVersion.Count > 0)
                    {
                        // Confirmation is asked only when Items is non-empty; with an empty list
                        // the popup opens directly.
                        if (ListEnvioSondajesMineralogiaViewModel.Items.Count > 0)
                        {
                            bIsValid = await DisplayAlert($"{Idiomas.TitCopiarTema} {Idiomas.TitMineralogia}", Idiomas.MsgConfirmarCopiaTemas, Idiomas.MsgSi, Idiomas.MsgNo);
                        }                        
                    }
                    else
                    {
                        // The list held only the selected version, so there is nothing to copy
                        // from and no popup is shown.
                        bIsValid = false;
                    }

                    if (bIsValid)
                    {
                        ListEnvioSondajesMineralogiaViewModel.ShowPopUp(ListaSondajeVersion);
                        ListEnvioSondajesMineralogiaViewModel.IsVisibleCopy = false;
                        ListEnvioSondajesMineralogiaViewModel.SetVersionCopy();
                    }
                }
            }
        }

        private async void BtnAceptar_Clicked(object sender, EventArgs e)
        {
            if (ListEnvioSondajesMineralogiaViewModel != null)
            {
                await ListEnvioSondajesMineralogiaViewModel.CopyThemeExecute();
            }
        }

        private void BtnCancelar_Clicked(object sender, EventArgs e)
        {
            if (ListEnvioSondajesMineralogiaViewModel != null)
            {
                ListEnvioSondajesMineralogiaViewModel.IsVisibleCopy = false;
            }
        }

        /// <summary>
        /// Each time the page appears, the view model's OnAppearing runs with a null argument; the
        /// safe cast skips the call if BindingContext is not this view model type.
        /// </summary>
        protected override void OnAppearing()
        {
            (this.BindingContext as ListEnvioSondajesMineralogiaViewModel)?.OnAppearing(null);
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the hardware back press as handled, so it does not pop the
            // page.
            return true;
        }

    }
}
