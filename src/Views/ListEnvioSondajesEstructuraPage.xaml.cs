/*
 * Shows the structure list for one sondaje and routes toolbar menu choices to shared General
 * helpers or to the view model. The constructor builds the toolbar, wires the menu and the two
 * buttons, then creates the view model with the given sondaje and binds it. Menu option 4 starts a
 * copy flow: it fetches the sondaje's versions, leaves out the selected one, optionally asks for
 * confirmation, and opens the copy popup. The Accept button then runs the copy, and Cancel hides
 * the copy panel. Back navigation is blocked, both the arrow and the hardware button.
 */
using DrameVia.Views.Templates;
using DrameVia.ViewModels.Sondajes;
using DrameVia.Models.Geologia;
using DrameVia.Common;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.Helpers;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvioSondajesEstructuraPage : Controls.CommonToolbarPage
    {
        /// <summary>
        /// Created once in the constructor and also used as BindingContext, so the handlers and
        /// OnAppearing act on the same instance.
        /// </summary>
        ListEnvioSondajesEstructuraViewModel ListEnvioSondajesEstructuraViewModel;
        public ListEnvioSondajesEstructuraPage(SondajeEnt sondaje)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            ClearToolBar();
            SecondaryMenu();
            LoadToolBarOpcionListaSondaje(true);
            onMenuOpciones += ListEnvioSondajesEstructuraPage_onMenuOpciones;
            btnAceptar.Clicked += btnAceptar_Clicked;
            btnCancelar.Clicked += btnCancelar_Clicked;

            // The sondaje set here is the one that menu options 3 and 4 later read from
            // CurrentSondaje.
            ListEnvioSondajesEstructuraViewModel = new ListEnvioSondajesEstructuraViewModel(this);
            ListEnvioSondajesEstructuraViewModel.CurrentSondaje = sondaje;

            this.BindingContext = ListEnvioSondajesEstructuraViewModel;
        }

        /// <summary>
        /// Option numbers: 1 finishes, 2 adds, 3 calls RelogueoCommandExecute, and 4 opens the copy
        /// popup; any other number is ignored.
        /// </summary>
        async void ListEnvioSondajesEstructuraPage_onMenuOpciones(int opcion)
        {
            switch (opcion)
            {
                case 1: await new General().FinishCommandExecute(this); break;
                case 2: await ListEnvioSondajesEstructuraViewModel.AddCommandExecute(); break;
                case 3: await new General().RelogueoCommandExecute(this, ListEnvioSondajesEstructuraViewModel.CurrentSondaje); break;
                case 4: ShowPopUpCopiarTemas(); break;
            }
        }

        async void ShowPopUpCopiarTemas()
        {
            if (ListEnvioSondajesEstructuraViewModel != null)
            {
                bool bIsValid = true;
                // Versions equal to the selected one are removed so they cannot be offered as a
                // copy source. For example, with versions 1, 2 and 3 and version 2 selected, only
                // 1 and 3 remain; if 2 is the only version, nothing is shown.
                var ListaSondajeVersion = await new General().ObtenerListadoSondaje(ListEnvioSondajesEstructuraViewModel.CurrentSondaje);
                // A null or empty list ends the flow with no message.
                if (ListaSondajeVersion != null && ListaSondajeVersion.Count > 0)
                {
                    if (ListEnvioSondajesEstructuraViewModel.SelectedVersion != null)
                        ListaSondajeVersion.RemoveAll(x => x.fVersion == ListEnvioSondajesEstructuraViewModel.SelectedVersion.fVersion);


                    if (ListaSondajeVersion.Count > 0)
                    {
                        // The Yes/No prompt appears only when the current list already has items;
                        // answering No cancels the popup.
                        if (ListEnvioSondajesEstructuraViewModel.Items.Count > 0)
                            bIsValid = await DisplayAlert(string.Format("{0} {1}",
                                Idiomas.TitCopiarTema, Idiomas.TitEstructura), Idiomas.MsgConfirmarCopiaTemas, Idiomas.MsgSi, Idiomas.MsgNo);
                    }
                    else
                        bIsValid = false;

                    if (bIsValid)
                    {
                        // Shows the popup with the remaining versions, hides the copy panel, then
                        // calls SetVersionCopy.
                        ListEnvioSondajesEstructuraViewModel.ShowPopUp(ListaSondajeVersion);
                        ListEnvioSondajesEstructuraViewModel.IsVisibleCopy = false;
                        ListEnvioSondajesEstructuraViewModel.SetVersionCopy();
                    }
                }
            }
        }

        async void btnAceptar_Clicked(object sender, EventArgs e)
        {
            if (ListEnvioSondajesEstructuraViewModel != null)
            {
                await ListEnvioSondajesEstructuraViewModel.CopyThemeExecute();
            }
        }

        void btnCancelar_Clicked(object sender, EventArgs e)
        {
            if (ListEnvioSondajesEstructuraViewModel != null)
                ListEnvioSondajesEstructuraViewModel.IsVisibleCopy = false;
        }

        protected override void OnAppearing()
        {
            var viewModel = BindingContext as ListEnvioSondajesEstructuraViewModel;
            if (viewModel != null)
                viewModel.OnAppearing(null);
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the page stays open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;

        }
    }
}
