/*
 * Code-behind for a reusable Xamarin.Forms view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SondajeOptionsTemplate : ContentView
    {
        public SondajeOptionsTemplate()
        {
            // Builds the child elements declared in the XAML.
            InitializeComponent();
        }

    }
}
