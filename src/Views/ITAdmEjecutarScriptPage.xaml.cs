/*
 * Hosts the script-execution admin screen: the constructor builds the toolbar, creates the view
 * model with this page and binds it. Toolbar option 5 runs the view model's search and option 6
 * its export, and each appearance asks the view model to refresh.
 */
namespace DrameVia.Views {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ITAdmEjecutarScriptPage : global::DrameVia.Controls.CommonToolbarPage {
        
        /// <summary>
        /// Same instance as BindingContext, kept typed so the menu handler can call it directly.
        /// </summary>
        private global::DrameVia.ViewModels.Administracion.ITAdmEjecutarScriptViewModel _ITAdmEjecutarScriptViewModel;

        public ITAdmEjecutarScriptPage() {
            this.InitializeComponent();
            global::Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
            ClearToolBar();
            LoadToolBarOpcionITAdminEjecucionScript();
            SecondaryMenu();
            this.onMenuOpciones += ITAdmEjecutarScriptPage_onMenuOpciones;
            // The view model is handed this page itself.
            _ITAdmEjecutarScriptViewModel = new ViewModels.Administracion.ITAdmEjecutarScriptViewModel(this);
            this.BindingContext = _ITAdmEjecutarScriptViewModel;
        }

        protected override void OnAppearing()
        {
            // If BindingContext is replaced by another type, no refresh happens.
            if (this.BindingContext is ViewModels.Administracion.ITAdmEjecutarScriptViewModel vm)
            {
                vm.OnAppearing(null);
            }
        }

        async void ITAdmEjecutarScriptPage_onMenuOpciones(int opcion)
        {
            // Option numbers other than 5 and 6 are ignored.
            switch (opcion)
            {
                case 5: // Buscar
                    await _ITAdmEjecutarScriptViewModel.SearchCommandExecute();
                    break;
                case 6: //Exportar
                    await _ITAdmEjecutarScriptViewModel.ExportCommandExecute();
                    break;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so with the toolbar back button
            // hidden, back never leaves this page.
            return true;
        }
    }
}
