/*
 * Code-behind for the survey entry page; this constructor only loads the XAML components and
 * creates no view model.
 */
using DrameVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    public partial class EnvioCanalesSurveyPage : DrameVia.Controls.CommonToolbarPage
    {
        EnvioCanalesSurveyViewModel vm; 
        public EnvioCanalesSurveyPage()
        {
            InitializeComponent();
        }
    }
}
