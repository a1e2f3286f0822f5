/*
 * Shows a list of configurations through a view model that the page creates and hands itself to.
 * Back navigation is blocked both by hiding the back button and by consuming hardware back
 * presses. The view model's onImportDB event is routed back into its OptionsConfiguration, and the
 * view model refreshes each time the page appears.
 */
using System;
using DrameVia.Controls;
using DrameVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    /// <summary>
    /// listado de configuraciones
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListConfigurationPage : CommonToolbarPage
    {
        ListConfigurationViewModel ListConfigurationViewModel;
        /// <summary>
        /// contructor
        /// </summary>
        public ListConfigurationPage()
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            ListConfigurationViewModel = new ListConfigurationViewModel(this);
            ListConfigurationViewModel.onImportDB += ListConfigurationViewModel_onImportDB;
            BindingContext = ListConfigurationViewModel;
        }

        /// <summary>
        /// Passes the event's integer option straight to OptionsConfiguration.
        /// </summary>
        async void ListConfigurationViewModel_onImportDB(int value)
        {
            await ListConfigurationViewModel.OptionsConfiguration(value);
        }

        /// <summary>
        /// método que inicializar la página
        /// </summary>
        protected override void OnAppearing()
        {
            var context = BindingContext as ListConfigurationViewModel;
            if (context != null) context.OnAppearing(null);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the page is not popped.
            return true;
        }
    }
}
