/*
 * Constructs the page from its compiled XAML markup, then asks navigation to remove this same
 * page.
 */
using DrameVia.Services;
using DrameVia.ViewModels;
using Telerik.XamarinForms.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SynchronizationPage
    {
        public SynchronizationPage()
        {
            InitializeComponent();

            // The null-conditional skips the removal when Navigation is null.
            Navigation?.RemovePage(this);
        }
    }
}
