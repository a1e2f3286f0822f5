/*
 * Reusable Xamarin.Forms view whose visual tree comes from compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConjuntoAnalisisMetodoTemplate : ContentView
    {
        public ConjuntoAnalisisMetodoTemplate()
        {
            // Creates the child controls declared in the XAML.
            InitializeComponent();
        }
    }
}
