/*
 * Builds the toolbar and secondary menu, wires menu selections to the view model's search and
 * export, adds a load-more command to the grid, and binds a view model created with this page.
 * Appearing is forwarded to the view model, and back navigation is blocked.
 */
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.ViewModels.Administracion;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ITAdmListEstadoServidoresPage : CommonToolbarPage
    {
        private ITAdmListEstadoServidoresViewModel _ITAdmListEstadoServidoresViewModel;

        public ITAdmListEstadoServidoresPage()
        {
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);

            ClearToolBar();
            LoadToolBarOpcionITAdmin();
            SecondaryMenu();

            onMenuOpciones += ITAdmListEstadoServidoresPage_onMenuOpciones;

            // The grid's load-on-demand row gets its text from the localized resource on the next
            // line.
            gridLista.Commands.Add(new CustomLoadMoreDataCommand());
            gridLista.LoadOnDemandRowStyle.Text = Idiomas.TitCargarMasDatos;

            _ITAdmListEstadoServidoresViewModel = new ITAdmListEstadoServidoresViewModel(this);
            this.BindingContext = _ITAdmListEstadoServidoresViewModel;
        }

        protected override void OnAppearing()
        {
            var vm = BindingContext as ITAdmListEstadoServidoresViewModel;
            vm?.OnAppearing(null);
        }

        /// <summary>
        /// Option 5 runs search and option 6 runs export; any other value does nothing.
        /// </summary>
        private async void ITAdmListEstadoServidoresPage_onMenuOpciones(int opcion)
        {
            switch (opcion)
            {
                case 5:
                    await _ITAdmListEstadoServidoresViewModel.SearchCommandExecute();
                    break;
                case 6:
                    await _ITAdmListEstadoServidoresViewModel.ExportCommandExecute();
                    break;
            }
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so the page is not popped.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
