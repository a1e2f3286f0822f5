/*
 * Page that lists table sizes in a grid and forwards toolbar menu choices to its view model. The
 * constructor builds the toolbar, subscribes the menu handler, then creates the view model with a
 * page reference and binds to it; appearing is relayed to that view model.
 */
using System;
using Xamarin.Forms;
using DrameVia.ViewModels.Administracion;
using DrameVia.Controls;

namespace DrameVia.Views
{
    public partial class ITAdmTamanioTablasPage : CommonToolbarPage
    {
        private ITAdmTamanioTablasViewModel _ITAdmTamanioTablasViewModel;

        public ITAdmTamanioTablasPage()
        {
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);
            ClearToolBar();
            LoadToolBarOpcionITAdmin();
            SecondaryMenu();
            onMenuOpciones += ITAdmTamanioTablasPage_onMenuOpciones;

            gridLista.LoadOnDemandRowStyle.Text = Helpers.Idiomas.TitCargarMasDatos;

            // The menu handler reads this field, so it is set before any menu choice can run.
            _ITAdmTamanioTablasViewModel = new ITAdmTamanioTablasViewModel(this);
            BindingContext = _ITAdmTamanioTablasViewModel;
        }

        private async void ITAdmTamanioTablasPage_onMenuOpciones(int opcion)
        {
            // Option values other than Search and Export are ignored.
            switch (opcion)
            {
                case (int)OpcionesMenu.Search:
                    await _ITAdmTamanioTablasViewModel.SearchCommandExecute();
                    break;

                case (int)OpcionesMenu.Export:
                    await _ITAdmTamanioTablasViewModel.ExportCommandExecute();
                    break;
            }
        }

        protected async override void OnAppearing()
        {
            // Read from BindingContext, so the call is skipped if the context was replaced with
            // another type.
            var oITAdmTamanioTablasViewModel = BindingContext as ITAdmTamanioTablasViewModel;
            if (oITAdmTamanioTablasViewModel != null)
                oITAdmTamanioTablasViewModel.OnAppearing(null);
        }

        //Pulsacion boton hardware AndroId
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press handled, so the hardware button does not pop this
            // page, matching the hidden navigation back button.
            return true;
        }
    }
}
