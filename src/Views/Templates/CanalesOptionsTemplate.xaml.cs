/*
 * Reusable Xamarin.Forms view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CanalesOptionsTemplate : ContentView
    {
        public CanalesOptionsTemplate()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
