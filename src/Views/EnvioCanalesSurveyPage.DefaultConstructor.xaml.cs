using DrameVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioCanalesSurveyPage : ContentPage
    {
        EnvioCanalesSurveyViewModel vm; 
        public EnvioCanalesSurveyPage()
        {
            // InitializeComponent builds the controls declared in the XAML, so it must run before
            // any control is touched.
            InitializeComponent();
        }
    }
}
