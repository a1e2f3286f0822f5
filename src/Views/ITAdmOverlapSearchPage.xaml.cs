/*
 * Code-behind for a search page: it creates its view model, binds it, sets up the toolbar without
 * a back button, and forwards toolbar options and autocomplete picks to that view model. Searching
 * and exporting run through numbered menu options, and choosing a project sets the view model's
 * selected project.
 */
using System;
using DrameVia.Helpers;
using DrameVia.Models.General;
using DrameVia.ViewModels.Administracion;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Forms;

namespace DrameVia.Views
{
    public partial class ITAdmOverlapSearchPage : DrameVia.Controls.CommonToolbarPage
    {
        private readonly DrameVia.ViewModels.Administracion.ITAdmOverlapSearchViewModel _ITAdmOverlapSearchViewModel;
        public ITAdmOverlapSearchPage()
        {
            InitializeComponent();

            // The view model is given the page itself, and the same instance is kept in the field
            // so handlers can reach it without casting.
            _ITAdmOverlapSearchViewModel = new ViewModels.Administracion.ITAdmOverlapSearchViewModel(this);
            BindingContext = _ITAdmOverlapSearchViewModel;
            //Ocultar el botón de regreso.
            NavigationPage.SetHasBackButton(this, false);
            this.ClearToolBar();
            LoadToolBarOpcionITAdmin();
            SecondaryMenu();
            this.onMenuOpciones += new Controls.CommonToolbarPage.DelegateChangeMenu(ITAdmOverlapSearchPage_onMenuOpciones);
            ddlProyecto.Focused += ddlProyecto_Focused;
            // Adds a load-more command to the grid and shows the localized caption on its
            // load-on-demand row.
            gridListado.Commands.Add(new DrameVia.Controls.CustomLoadMoreDataCommand());
            gridListado.LoadOnDemandRowStyle.Text = Idiomas.TitCargarMasDatos;
        }

        /// <summary>
        /// Opens the suggestion list as soon as the project box gets focus, before anything is
        /// typed.
        /// </summary>
        private void ddlProyecto_Focused(object sender, FocusEventArgs e)
        {
            (sender as Telerik.XamarinForms.Input.RadAutoCompleteView).ShowSuggestions();
        }

        protected override void OnAppearing()
        {
            // If the binding context is not this view model type, the cast gives null and nothing
            // runs.
            var viewModel = BindingContext as DrameVia.ViewModels.Administracion.ITAdmOverlapSearchViewModel;
            if (viewModel != null)
            {
                viewModel.OnAppearing(null);
            }
        }
        /// <summary>
        /// Option 5 runs the search and option 6 the export; any other code is ignored.
        /// </summary>
        async void ITAdmOverlapSearchPage_onMenuOpciones(int opcion)
        {
            switch (opcion)
            {
                case 5:
                    await _ITAdmOverlapSearchViewModel.SearchCommandExecute();
                    break;
                case 6:
                    await _ITAdmOverlapSearchViewModel.ExportCommandExecute(); ;
                    break;
                default:
                    break;
            }
        }

        private void ddlAutoCompleteView_ItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            var element = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            var item = e.DataItem;
            // The control's AutomationId picks the target, and only "ddlProyecto" is handled. If
            // the item is not a ProyectoEnt, the cast sets the selected project to null.
            switch (element.AutomationId)
            {
                case "ddlProyecto":
                    _ITAdmOverlapSearchViewModel.SelectedProyecto = item as ProyectoEnt;
                    break;
                default:
                    break;
            }
        }
    }
}
