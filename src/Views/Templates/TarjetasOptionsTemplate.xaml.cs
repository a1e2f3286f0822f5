/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from its compiled XAML.
 */
namespace DrameVia.Views.Templates {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TarjetasOptionsTemplate : ContentView {
        
        public TarjetasOptionsTemplate() {
            // Builds the child elements declared in the XAML, so it must run before the view is
            // used.
            this.InitializeComponent();
        }
    }
}
