/*
 * Code-behind for a Xamarin.Forms page whose layout comes entirely from compiled XAML.
 */
using DrameVia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserManualPage : ContentPage
    {
        public UserManualPage()
	    {
		    // Builds the page from its XAML; named elements stay null until this runs.
		    InitializeComponent();
	    }
    }
}
