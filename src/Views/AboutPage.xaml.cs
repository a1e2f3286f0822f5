/*
 * About screen that builds its own AboutViewModel with itself as owner and binds to it. It asks
 * the view model to reload the version data each time the page appears.
 */
using DrameVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        AboutViewModel AboutViewModel;
        public AboutPage()
        {
            InitializeComponent();
            AboutViewModel = new AboutViewModel(this);
            BindingContext = AboutViewModel;
        }
        protected override void OnAppearing()
        {
            // Null is passed as the navigation context.
            if (BindingContext is AboutViewModel viewModel)
                viewModel.OnAppearing(null);
        }
    }

}
