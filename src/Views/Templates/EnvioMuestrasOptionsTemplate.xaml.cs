/*
 * Reusable Xamarin.Forms view whose layout comes entirely from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioMuestrasOptionsTemplate : ContentView
    {
        public EnvioMuestrasOptionsTemplate()
        {
            // Builds the XAML-declared children; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
