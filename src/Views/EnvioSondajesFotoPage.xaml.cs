/*
 * Runs the form for one photo record of a drill hole. The view model raises onOptionsMenu to have
 * the toolbar rebuilt in new or edit mode, and toolbar choices come back through
 * onNewAndEditModeMenu to save, delete or leave. Leaving by the toolbar's cancel option or by the
 * hardware back button first asks whether to save. The page moves on when the user declines, or
 * when the save reports success.
 */
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels.Sondajes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioSondajesFotoPage : CommonToolbarPage
    {
        /// <summary>
        /// Created once per page and used as the BindingContext, so the toolbar handlers and the
        /// bindings act on the same record.
        /// </summary>
        private EnvioSondajesFotoViewModel EnvioSondajesFotoViewModel;

        public EnvioSondajesFotoPage(SondajeEnt sondaje, SondajeFotoEnt foto)
        {
            // With the back button hidden, leaving goes through the toolbar Home option and its
            // save prompt.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            this.onNewAndEditModeMenu += ResultonNewAndEditModeMenu;

            this.EnvioSondajesFotoViewModel = new EnvioSondajesFotoViewModel(this);
            // Subscribed before the records are assigned, so the menu event reaches the toolbar.
            this.EnvioSondajesFotoViewModel.onOptionsMenu += ViewModel_onOptionsMenu;

            this.EnvioSondajesFotoViewModel.CurrentSondaje = sondaje;
            // Null for a new photo.
            this.EnvioSondajesFotoViewModel.CurrentSondajeFoto = foto;
            BindingContext = this.EnvioSondajesFotoViewModel;
        }

        /// <summary>
        /// Option values are the NewEditToolBarOptions cases. Delete and Save call the view model
        /// without navigating, so after Save the user stays on the form.
        /// </summary>
        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == (int)Enumeradores.NewEditToolBarOptions.Cancelar)
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    // The page is left only when the save succeeds.
                    if (await this.EnvioSondajesFotoViewModel.SaveCommandExecute())
                        await Navigation.PushAsync(new ListSearchSondajePage());
                }
                else
                    await Navigation.PushAsync(new ListSearchSondajePage());
            }
            else if (opcion == (int)Enumeradores.NewEditToolBarOptions.Delete)
                await this.EnvioSondajesFotoViewModel.DeleteCommandExecute();
            else if (opcion == (int)Enumeradores.NewEditToolBarOptions.Save)
                await this.EnvioSondajesFotoViewModel.SaveCommandExecute();
        }

        /// <summary>
        /// Any value other than OpcionesMenu.Nuevo, an existing photo for example, gets the edit
        /// menu.
        /// </summary>
        private void ViewModel_onOptionsMenu(int value)
        {
            // Cleared first so switching modes never stacks items.
            ClearToolBar();
            if (value == (int)Enumeradores.OpcionesMenu.Nuevo)
                NewModeMenu();
            else
                EditModeMenu(0);

            SecondaryMenu();
        }

        /// <summary>
        /// Runs on every appearance, including a return from a pushed page, so the view model can
        /// reload its state each time.
        /// </summary>
        protected override void OnAppearing()
        {
            var viewModel = BindingContext as EnvioSondajesFotoViewModel;
            if (viewModel != null)
                viewModel.OnAppearing(null);
        }

        protected override bool OnBackButtonPressed()
        {
            // OnBackButtonPressed must return its bool at once, so the awaited prompt is queued.
            // Unlike the toolbar's cancel option, back leads to the photo list of the same drill
            // hole.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    if (await this.EnvioSondajesFotoViewModel.SaveCommandExecute())
                        await Navigation.PushAsync(new ListEnvioSondajesFotoPage(this.EnvioSondajesFotoViewModel.CurrentSondaje));
                }
                else
                    await Navigation.PushAsync(new ListEnvioSondajesFotoPage(this.EnvioSondajesFotoViewModel.CurrentSondaje));
            });

            // True cancels the default back navigation; the prompt above decides where to go.
            return true;
        }
    }
}
