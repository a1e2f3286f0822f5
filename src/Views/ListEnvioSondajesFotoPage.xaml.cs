/*
 * Page listing the photo submissions for one sondaje, whose view model is built with the page and
 * the given sondaje, is refreshed each time the page appears, and is not popped by the back
 * button.
 */
namespace DrameVia.Views
{
    using DrameVia.Controls;
    using DrameVia.Models.Geologia;
    using DrameVia.ViewModels.Sondajes;
    using Telerik.XamarinForms.DataGrid;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvioSondajesFotoPage : CommonToolbarPage
    {
        private ListEnvioSondajesFotoViewModel ListEnvioSondajesFotoViewModel;

        public ListEnvioSondajesFotoPage(SondajeEnt sondaje)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            this.ListEnvioSondajesFotoViewModel = new ListEnvioSondajesFotoViewModel(this);
            this.ListEnvioSondajesFotoViewModel.CurrentSondaje = sondaje;
            // CurrentSondaje is set before the view model becomes the binding context, so the
            // first binding pass already sees the sondaje.
            this.BindingContext = this.ListEnvioSondajesFotoViewModel;
        }

        protected override void OnAppearing()
        {
            // Reads the binding context rather than the field, so the refresh is skipped when the
            // context is not this view model type.
            ListEnvioSondajesFotoViewModel BindCtx = this.BindingContext as ListEnvioSondajesFotoViewModel;
            if (BindCtx != null)
            {
                BindCtx.OnAppearing(null);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the page stays on the navigation
            // stack.
            return true;
        }
    }
}
