/*
 * Edits the samples sent for one dispatch leg: the page builds its view model, hands it the
 * dispatch and leg, and binds to it. The view model raises onOptionsMenu to choose the new-mode or
 * edit-mode toolbar, and the toolbar's menu callback sends Cancel, Delete and Save back to the
 * view model's commands. Cancel and the hardware back button both ask whether to save first.
 * Answering yes navigates away only when the save returns true; answering no navigates away
 * without saving.
 */
using System;
using DrameVia.Helpers;
using DrameVia.Views;
using DrameVia.ViewModels;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using Telerik.XamarinForms.Primitives;

using Xamarin.Forms.Xaml;
using Xamarin.Forms;


namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioMuestrasDespachoTramoPage: DrameVia.Controls.CommonToolbarPage
    {
        EnvioMuestrasDespachoTramoViewModel _muestrasViewModel;
        public EnvioMuestrasDespachoTramoPage(DespachoEnt despacho, DespachoTramoEnt despachoTramo)
        {
			// Hides the navigation bar back button; the hardware back button is handled in
			// OnBackButtonPressed.
			Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            this.onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            _muestrasViewModel = new EnvioMuestrasDespachoTramoViewModel(this);
            _muestrasViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            _muestrasViewModel.currentDespachoTramo = despachoTramo;
            _muestrasViewModel.currentDespacho = despacho;
            // The binding context is set last, after the current dispatch and leg are assigned.
            this.BindingContext = _muestrasViewModel;
        }

		private async void ResultonNewAndEditModeMenu(int opcion)
		{
			if (opcion == (int)EnumPituloModalCommonToolbarPage.Cancelar)
			{
				if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
				{
					// If the save returns false, the page stays open.
					if (await _muestrasViewModel.SaveCommandExecute())
					{
						await Navigation.PushAsync(new ListSearchEnvioMuestrasPage());
					}
				}
				else
				{
					await Navigation.PushAsync(new ListSearchEnvioMuestrasPage());
				}
			}
			else if (opcion == (int)EnumPituloModalCommonToolbarPage.Eliminar)
			{
				await _muestrasViewModel.DeleteCommandExecute();
			}
			else if (opcion == (int)EnumPituloModalCommonToolbarPage.Guardar)
			{
				await _muestrasViewModel.SaveCommandExecute();
			}
		}
        /// <summary>
        /// Rebuilds the toolbar on each event: clear it, add the new-mode or edit-mode items, then
        /// the secondary items.
        /// </summary>
        void ViewModel_onOptionsMenu(int value)
        {
            this.ClearToolBar();
			if (value == (int)EnvioMuestrasDespachoTramoViewModel.EnumValueOpcionesMenu.ModoNew)
            {
                this.NewModeMenu();
            }
            else
            {
                this.EditModeMenu(0);
            }
            this.SecondaryMenu();
        }

		protected override void OnAppearing()
		{
			var _viewModel = this.BindingContext as EnvioMuestrasDespachoTramoViewModel;
			// The view model is notified only while the binding context is still this view model
			// type.
			if (_viewModel != null)
				_viewModel.OnAppearing(null);
		}
		protected override bool OnBackButtonPressed()
		{
			// The dialog is awaited inside a main-thread callback because this override must
			// return at once.
			Device.BeginInvokeOnMainThread(async () =>
			{
				if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
				{
					if (await _muestrasViewModel.SaveCommandExecute())
					{
						await Navigation.PushAsync(new ListEnvioMuestrasDespachoTramoPage(_muestrasViewModel.currentDespacho));
					}
				}
				else
				{
					await Navigation.PushAsync(new ListEnvioMuestrasDespachoTramoPage(_muestrasViewModel.currentDespacho));
				}
			});
			// Returning true cancels the default back navigation, so the page is left only through
			// the pushes above.
			return true;
		}
    }
}
