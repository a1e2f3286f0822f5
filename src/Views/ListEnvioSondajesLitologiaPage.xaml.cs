/*
 * Page that lists the litología records of one SondajeEnt through its view model, sends toolbar
 * menu options to navigation, saving, relogging or a copy flow, and wires the accept and cancel
 * buttons to that copy step. The constructor builds the XAML first, then the toolbar and handlers,
 * then the view model, and binds last. Leaving the page is possible only through the Regresar menu
 * option, because both back paths are blocked.
 */
using DrameVia.Common;
using DrameVia.ViewModels.Sondajes;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;

using DrameVia.Helpers;
using DrameVia.Controls;
using DrameVia.Views.Templates;
using DrameVia.Models.Geologia;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvioSondajesLitologiaPage : CommonToolbarPage
    {
        ListEnvioSondajesLitologiaViewModel ListEnvioSondajesLitologiaViewModel;

        public ListEnvioSondajesLitologiaPage(SondajeEnt sondaje)
        {

            // Hides the navigation back arrow; OnBackButtonPressed below blocks the hardware back
            // key as well.
            NavigationPage.SetHasBackButton(this, false);

            //Establecie Configuracion del header para lel Page (Titulo, Boton(es) y otros componetes)page
            InitializeComponent();
            ClearToolBar();
            this.SecondaryMenu();
            this.LoadToolBarOpcionListaSondaje(true);

            this.onMenuOpciones += ListEnvioSondajesLitologiaPage_onMenuOpciones;
            // btnAceptar and btnCancelar come from the XAML, so they can be subscribed to only
            // after InitializeComponent.
            btnAceptar.Clicked += btnAceptar_Clicked;
            btnCancelar.Clicked += btnCancelar_Clicked;

            // The view model is given this page, and CurrentSondaje is set before BindingContext
            // so the first binding pass already sees it.
            ListEnvioSondajesLitologiaViewModel = new ListEnvioSondajesLitologiaViewModel(this);

            ListEnvioSondajesLitologiaViewModel.CurrentSondaje = sondaje;
            //Progra el binding del page con el viewmodel
            this.BindingContext = ListEnvioSondajesLitologiaViewModel;
        }

        /// <summary>
        /// Receives the option as an int and compares it with the TipoOpcionSondaje values cast to
        /// int; any other value does nothing.
        /// </summary>
        private async void ListEnvioSondajesLitologiaPage_onMenuOpciones(int opcion)
        {
            switch (opcion)
            {
                case ((int)TipoOpcionSondaje.Regresar):
                    await new Common.General().FinishCommandExecute(this);
                    break;

                case ((int)TipoOpcionSondaje.Guardar):
                    await ListEnvioSondajesLitologiaViewModel.AddCommandExecute();
                    break;

                case ((int)TipoOpcionSondaje.Relogueo):
                    await new Common.General().RelogueoCommandExecute(this, ListEnvioSondajesLitologiaViewModel.CurrentSondaje);
                    break;

                case ((int)TipoOpcionSondaje.Reporte):
                    this.ShowPopUpCopiarTemas();
                    break;
            }
        }

        /// <summary>
        /// Offers to copy records from another version of the same sondaje.
        /// </summary>
        private async void ShowPopUpCopiarTemas()
        {
            if (ListEnvioSondajesLitologiaViewModel != null)
            {
                bool bIsValid = true;
                List<SondajeEnt> ListaSondajeVersion = await new General().ObtenerListadoSondaje(ListEnvioSondajesLitologiaViewModel.CurrentSondaje);
                if (ListaSondajeVersion != null && ListaSondajeVersion.Count > 0)
                {
                    if (ListEnvioSondajesLitologiaViewModel.SelectedVersion != null)
                    {
                        // The selected version is removed so it cannot copy from itself. For
                        // example, versions 1, 2 and 3 with 2 selected leave 1 and 3; with only
                        // version 2, the list becomes empty and nothing is shown.
                        ListaSondajeVersion.RemoveAll(x => x.fVersion == ListEnvioSondajesLitologiaViewModel.SelectedVersion.fVersion);
                    }

                    if (ListaSondajeVersion.Count > 0)
                    {
                        // Confirmation is asked only when the current list already has items; an
                        // empty list goes straight to the popup.
                        if (ListEnvioSondajesLitologiaViewModel.Items.Count > 0)
                        {
                            bIsValid = await DisplayAlert(string.Format("{0} {1}", Idiomas.TitCopiarTema, Idiomas.TitLitologia), Idiomas.MsgConfirmarCopiaTemas, Idiomas.MsgSi, Idiomas.MsgNo);
                        }
                    }
                    else
                    {
                        bIsValid = false;
                    }

                    if (bIsValid)
                    {
                        ListEnvioSondajesLitologiaViewModel.ShowPopUp(ListaSondajeVersion);
                        ListEnvioSondajesLitologiaViewModel.IsVisibleCopy = false;
                        ListEnvioSondajesLitologiaViewModel.SetVersionCopy();
                    }
                }
            }
        }

        private async void btnAceptar_Clicked(object sender, EventArgs e)
        {
            if (ListEnvioSondajesLitologiaViewModel != null)
            {
                // Runs the copy chosen in the popup; this does nothing if the view model was never
                // created.
                await ListEnvioSondajesLitologiaViewModel.CopyThemeExecute();
            }
        }

        private void btnCancelar_Clicked(object sender, EventArgs e)
        {
            if (ListEnvioSondajesLitologiaViewModel != null)
            {
                // Cancelling only clears IsVisibleCopy and does not copy anything.
                ListEnvioSondajesLitologiaViewModel.IsVisibleCopy = false;
            }
        }

        protected override void OnAppearing()
        {
            // Runs each time the page appears, including when returning from another page, and
            // passes null to the view model.
            if (BindingContext is ListEnvioSondajesLitologiaViewModel viewModel)
            {
                viewModel.OnAppearing(null);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the page stays open.
            return true;
        }
    }
}
