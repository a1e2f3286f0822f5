/*
 * Shows a drill-hole record's alteration intervals through a view model that is created here,
 * given the record and made the page's binding context. Toolbar menu options are routed to
 * view-model commands or to a General helper. A copy-themes flow fetches the record's versions,
 * drops the selected version, asks for confirmation when intervals already exist, and opens a
 * popup. The Aceptar and Cancelar buttons then copy or just hide it. Back navigation is blocked,
 * so the user leaves only through a menu option.
 */
using DrameVia.Common;
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels.Sondajes;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvioSondajesAlteracionPage : CommonToolbarPage
    {
        /// <summary>
        /// Built in the constructor and reused by every handler; OnAppearing reaches the same
        /// object through BindingContext.
        /// </summary>
        private ListEnvioSondajesAlteracionViewModel ListEnvioSondajesAlteracionViewModel;

        /// <summary>
        /// InitializeComponent must run before the button handlers are attached, because btnAceptar
        /// and btnCancelar come from the XAML. CurrentSondaje is set before binding so the bindings
        /// see the record at once.
        /// </summary>
        public ListEnvioSondajesAlteracionPage(SondajeEnt sondaje)
        {
            //disable back button
            NavigationPage.SetHasBackButton(this, false);
            //init component
            InitializeComponent();

            //toolbar
            ClearToolBar();
            SecondaryMenu();
            LoadToolBarOpcionListaSondaje(true); //por defecto visible

            //event 
            onMenuOpciones += ListEnvioSondajesAlteracionPage_onMenuOpciones;
            btnAceptar.Clicked += btnAceptar_Clicked;
            btnCancelar.Clicked += btnCancelar_Clicked;

            //vm
            ListEnvioSondajesAlteracionViewModel = new ListEnvioSondajesAlteracionViewModel(this);
            ListEnvioSondajesAlteracionViewModel.CurrentSondaje = sondaje;
            BindingContext = ListEnvioSondajesAlteracionViewModel;
        }


        /// <summary>
        /// Any option value not matched by a case is ignored.
        /// </summary>
        private async void ListEnvioSondajesAlteracionPage_onMenuOpciones(int opcion)
        {
            switch (opcion)
            {
                case (int)GlobalVar.OpcionesList.RegresarBandeja:
                    await new General().FinishCommandExecute(this);
                    break;
                case (int)GlobalVar.OpcionesList.AddIntervalo:
                    await ListEnvioSondajesAlteracionViewModel.AddCommandExecute();
                    break;
                case (int)GlobalVar.OpcionesList.EnviarRelogear:
                    await new General().RelogueoCommandExecute(this,ListEnvioSondajesAlteracionViewModel.CurrentSondaje);
                    break;
                case (int)GlobalVar.OpcionesList.CopyTema:
                    ShowPopUpCopiarTemas();
                    break;
            }
        }

        /// <summary>
        /// Example: if versions 1, 2 and 3 come back and version 2 is selected, the popup gets
        /// versions 1 and 3. If only version 2 comes back, the list becomes empty, bIsValid turns
        /// false and nothing is shown.
        /// </summary>
        private async void ShowPopUpCopiarTemas() 
        {
            if (ListEnvioSondajesAlteracionViewModel != null)
            {
                bool bIsValid = true;
                List<SondajeEnt> ListaSondajeVersion = await new General().ObtenerListadoSondaje(ListEnvioSondajesAlteracionViewModel.CurrentSondaje);
                if (ListaSondajeVersion != null && ListaSondajeVersion.Count > 0)
                {
                    //solo para el caso de alteracion ya que es la única de la lista que tiene temas
                    if (ListEnvioSondajesAlteracionViewModel.SelectedVersion != null)
                        ListaSondajeVersion.RemoveAll(x => x.fVersion == ListEnvioSondajesAlteracionViewModel.SelectedVersion.fVersion);
                    // The confirmation dialog appears only when the current list already holds
                    // intervals; otherwise the popup opens directly.
                    if (ListaSondajeVersion.Count > 0)
                    {
                        //si hay temas le pregunta si desea remplazar la info o solo añade temas a los que ya tiene.
                        if (ListEnvioSondajesAlteracionViewModel.Items.Count > 0)
                        {
                            string sTema = string.Format("{0} {1}", Idiomas.TitCopiarTema, Idiomas.TitAlteracion);
                            // Answering No leaves bIsValid false, which cancels the popup.
                            bIsValid = await DisplayAlert(sTema, Idiomas.MsgConfirmarCopiaTemas, Idiomas.MsgSi, Idiomas.MsgNo);
                        }
                    }
                    else { bIsValid = false; }

                    if (bIsValid)
                    {
                        //vm
                        ListEnvioSondajesAlteracionViewModel.ShowPopUp(ListaSondajeVersion);

                        ListEnvioSondajesAlteracionViewModel.IsVisibleCopy = false;
                        ListEnvioSondajesAlteracionViewModel.SetVersionCopy(); 
                    }
                }
            }
        }

        /// <summary>
        /// The copy runs only on Aceptar; the popup only prepares the choice.
        /// </summary>
        private async void btnAceptar_Clicked(object sender, EventArgs e)
        {
            if (ListEnvioSondajesAlteracionViewModel != null)
            {
                await ListEnvioSondajesAlteracionViewModel.CopyThemeExecute();
            }
        }

        /// <summary>
        /// Cancel hides the copy view without copying anything.
        /// </summary>
        private void btnCancelar_Clicked(object sender, EventArgs e)
        {
            if (ListEnvioSondajesAlteracionViewModel != null)
            {
                ListEnvioSondajesAlteracionViewModel.IsVisibleCopy = false;
            }
        }

        protected override void OnAppearing()
        {
            var bindingContext = BindingContext as ListEnvioSondajesAlteracionViewModel;
            if (bindingContext != null)
            {
                // Called with null here; the page passes nothing to the view model on appearing.
                bindingContext.OnAppearing(null);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press. Together with the hidden back
            // button, this leaves the RegresarBandeja option as the way out.
            return true;
        }
    }
}
