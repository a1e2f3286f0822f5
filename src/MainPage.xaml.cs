/*
 * Content page whose whole layout comes from its XAML, loaded by InitializeComponent.
 */
using Xamarin.Forms;

namespace DrameVia
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
