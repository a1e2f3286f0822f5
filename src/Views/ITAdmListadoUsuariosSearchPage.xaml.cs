/*
 * Builds a search page for listing users: the constructor clears and loads the admin toolbar,
 * hides the back button, and wires the autocomplete and grid controls before making a view model
 * (given the page itself) its binding context. Toolbar menu choices go to the view model's search
 * or export routines. Picking a suggestion in either autocomplete writes the chosen site or user
 * into the view model. The view model is refreshed each time the page appears, and hardware back
 * presses are absorbed.
 */
using System;
using Xamarin.Forms;
using Telerik.XamarinForms.Input;
using DrameVia.ViewModels.Administracion;
using DrameVia.ViewModels;
using DrameVia.Models.General;
using DrameVia.Models.Seguridad;
using DrameVia.Services;
using DrameVia.Helpers;
using DrameVia.Controls;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ITAdmListadoUsuariosSearchPage : CommonToolbarPage
    {
        /// <summary>
        /// The same instance set as BindingContext; the handlers call it directly rather than
        /// reading BindingContext.
        /// </summary>
        ITAdmListadoUsuariosSearchViewModel _ITAdmListadoUsuariosSearchViewModel;

        public ITAdmListadoUsuariosSearchPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            ClearToolBar();
            LoadToolBarOpcionITAdmin();
            SecondaryMenu();
            this.onMenuOpciones += ITAdmListadoUsuariosSearchPage_onMenuOpciones;
            ddlSede.Focused += ddlAutoCompleteView_Focused;
            ddlUsuario.Focused += ddlAutoCompleteView_Focused;
            // Adds a load-on-demand command to the grid; the load-more row's caption comes from
            // the localized resources.
            gridLista.Commands.Add(new CustomLoadMoreDataCommand());
            gridLista.LoadOnDemandRowStyle.Text = Idiomas.TitCargarMasDatos;
            _ITAdmListadoUsuariosSearchViewModel = new ITAdmListadoUsuariosSearchViewModel(this);
            BindingContext = _ITAdmListadoUsuariosSearchViewModel;
        }
        
        protected override void OnAppearing()
        {
            // Only refreshes while BindingContext is still this view model type; the refresh is
            // passed no argument.
            if (BindingContext is ITAdmListadoUsuariosSearchViewModel model)
            {
                model.OnAppearing(null);
            }
        }
        /// <summary>
        /// Options other than BUSCAR and EXPORTAR fall through the switch and do nothing.
        /// </summary>
        async void ITAdmListadoUsuariosSearchPage_onMenuOpciones(int opcion) 
        {
            switch(opcion)
            {
                case (int)Menu.BUSCAR:
                    await _ITAdmListadoUsuariosSearchViewModel.SearchCommandExecute();
                    break;
                case (int)Menu.EXPORTAR:
                    await _ITAdmListadoUsuariosSearchViewModel.ExportCommandExecute();
                    break;
            }
        }

        /// <summary>
        /// Opens the suggestion list as soon as a box gains focus, before any text is typed.
        /// </summary>
        void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as RadAutoCompleteView).ShowSuggestions();
        }
        void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            var control = (RadAutoCompleteView)sender;
            var selectedItem = e.DataItem;

            // The control's AutomationId picks the target property; if the item isn't the expected
            // type, the as cast stores null.
            switch (control.AutomationId)
            {
                case "ddlSede":
                    _ITAdmListadoUsuariosSearchViewModel.SelectedSede = (selectedItem as SedeEnt);
                    break;
                case "ddlUsuario":
                    _ITAdmListadoUsuariosSearchViewModel.SelectedUsuario = (selectedItem as SistemaUsuarioEnt);
                    break;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the hardware back key never leaves the
            // page.
            return true;
        }
    }
}
