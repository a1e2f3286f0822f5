/*
 * Hosts a search page whose toolbar menu drives its view model: the constructor builds the toolbar
 * and binds a new view model, menu option 5 runs its search and option 6 its export. Each time the
 * page appears, the view model's OnAppearing is called with null. Back navigation is blocked both
 * by hiding the back button and by handling the hardware back press.
 */
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Services;
using DrameVia.ViewModels.Administracion;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ITAdmEspacioEnDiscoSearchPage : CommonToolbarPage
    {
        /// <summary>
        /// The same instance is the BindingContext and the target of the menu handler's commands.
        /// </summary>
        ITAdmEspacioEnDiscoSearchViewModel _ITAdmEspacioEnDiscoSearchViewModel;

        public ITAdmEspacioEnDiscoSearchPage()
        {
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);
            this.ClearToolBar();

            this.LoadToolBarOpcionITAdmin();
            this.SecondaryMenu();

            // Menu selections arrive as integer option codes handled below.
            this.onMenuOpciones += ITAdmEspacioEnDiscoSearchPage_onMenuOpciones;

            gridLista.LoadOnDemandRowStyle.Text = Idiomas.TitCargarMasDatos;

            // The page passes itself to the view model's constructor.
            _ITAdmEspacioEnDiscoSearchViewModel = new ITAdmEspacioEnDiscoSearchViewModel(this);
            this.BindingContext = _ITAdmEspacioEnDiscoSearchViewModel;
        }

        protected override void OnAppearing()
        {
            //Código para limpiar resultados de busqueda en la vista | NO ELIMINAR!!!
            var viewModel = this.BindingContext as ITAdmEspacioEnDiscoSearchViewModel;
            if (viewModel != null)
            {
                // Runs on every appearance, including returns from other pages.
                viewModel.OnAppearing(null);
            }
        }


        async void ITAdmEspacioEnDiscoSearchPage_onMenuOpciones(int opcion)
        {
            // Option codes other than 5 and 6 do nothing.
            switch (opcion)
            {
                case 5:   //Buscar
                     await _ITAdmEspacioEnDiscoSearchViewModel.SearchCommandExecute();
                    break;
                case 6:
                    await _ITAdmEspacioEnDiscoSearchViewModel.ExportCommandExecute();
                    break;
            }
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the hardware back press as handled, so the page stays on the
            // stack.
            return true;
        }
    }
}
