/*
 * Search page for user sessions, bound to an ITAdmSesionUsuarioSearchViewModel created with a
 * reference to this page. Toolbar menu options start the view model's search or export. Date
 * pickers write formatted text into the view model. Autocomplete selections are routed to the
 * matching view model property. Back navigation is disabled both in the navigation bar and for the
 * hardware button.
 */
using System;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using DrameVia.Models.Seguridad;
using DrameVia.ViewModels.Administracion;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ITAdmSesionUsuarioSearchPage : CommonToolbarPage
    {
        /// <summary>
        /// The same instance is set as BindingContext, so the handlers below and the bindings share
        /// one state.
        /// </summary>
        private ITAdmSesionUsuarioSearchViewModel _ITAdmSesionUsuarioSearchViewModel;

        public ITAdmSesionUsuarioSearchPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            ClearToolBar();
            LoadToolBarOpcionITAdmin();
            SecondaryMenu();
            // Menu choices from the shared toolbar arrive here as numeric option codes.
            onMenuOpciones += ITAdministrationPage_onMenuOpciones;

            // Focusing either autocomplete opens its suggestion list at once, without typing
            // first.
            ddlTipoSesionUsuario.Focused += ddlAutoCompleteView_Focused;
            ddlUsuario.Focused += ddlAutoCompleteView_Focused;

            // Adds load-on-demand paging to the grid, with a localized caption on the load-more
            // row.
            gridLista.Commands.Add(new CustomLoadMoreDataCommand());
            gridLista.LoadOnDemandRowStyle.Text = Idiomas.TitCargarMasDatos;
            _ITAdmSesionUsuarioSearchViewModel = new ITAdmSesionUsuarioSearchViewModel(this);
            BindingContext = _ITAdmSesionUsuarioSearchViewModel;
        }

        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as Telerik.XamarinForms.Input.RadAutoCompleteView).ShowSuggestions();
        }
        private async void ITAdministrationPage_onMenuOpciones(int opcion)
        {
            // Option 5 runs the search and 6 the export; any other code is ignored.
            switch (opcion)
            {
                case 5:
                    await _ITAdmSesionUsuarioSearchViewModel.SearchCommandExecute();
                    break;
                case 6:
                    await _ITAdmSesionUsuarioSearchViewModel.ExportCommandExecute();
                    break;
            }
        }
        protected override void OnAppearing()
        {
                var viewModel = BindingContext as ITAdmSesionUsuarioSearchViewModel;
                // The view model's OnAppearing runs only while BindingContext still holds a view
                // model of this type.
                if (viewModel != null)
                {
                    viewModel.OnAppearing(null);
                }
        }
        private void TapGestureRecognizer_Tapped_Init(object sender, EventArgs e)
        {
            // Tapping the bound element opens the date picker by focusing it.
            PickerDateInit.Focus();
        }
        private void PickerDate_DateSelected_Init(object sender, DateChangedEventArgs e)
        {
            // The time part is dropped, and the invariant culture keeps the text independent of
            // device culture.
            _ITAdmSesionUsuarioSearchViewModel.TextDateInit = PickerDateInit.Date.Date.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
        }
        private void TapGestureRecognizer_Tapped_End(object sender, EventArgs e)
        {
            PickerDateEnd.Focus();
        }
        private void PickerDate_DateSelected_End(object sender, DateChangedEventArgs e)
        {
            _ITAdmSesionUsuarioSearchViewModel.TextDateEnd = PickerDateEnd.Date.Date.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
        }
        private void ddlAutoCompleteView_ItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            var ddlAutoCompleteView = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            var Item = e.DataItem;
            // AutomationId must equal the control's field name; unmatched ids are ignored, and an
            // item of another type is stored as null.
            switch (ddlAutoCompleteView.AutomationId)
            {
                case nameof(ddlTipoSesionUsuario):
                    _ITAdmSesionUsuarioSearchViewModel.SelectedTipoSesionUsuario = (Item as SistemaPrefijoEnt);
                    break;
                case nameof(ddlUsuario):
                    _ITAdmSesionUsuarioSearchViewModel.SelectedUsuario = (Item as SistemaUsuarioEnt);
                    break;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so with the bar's back button
            // hidden there is no built-in back navigation.
            return true;
        }
    }
}
