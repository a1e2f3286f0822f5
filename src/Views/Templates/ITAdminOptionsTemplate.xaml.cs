/*
 * Code-behind for a XAML-compiled content view whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ITAdminOptionsTemplate : ContentView
	{
		public ITAdminOptionsTemplate ()
		{
			// Builds the child elements declared in the XAML; without it the view stays empty.
			InitializeComponent ();
		}
	}
}
