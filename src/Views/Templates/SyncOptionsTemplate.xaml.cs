/*
 * Content view with no logic of its own; its layout comes from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncOptionsTemplate : ContentView
    {
        public SyncOptionsTemplate()
        {
            // Loads the XAML-declared child controls; without this the view stays empty.
            InitializeComponent();
        }
    }
}
