/*
 * Binds a ListEnvioSondajesBrechaViewModel built for the given sondaje, fills the toolbar, and
 * routes the chosen menu option to a finish, add or relogueo action. Each appearance calls the
 * view model's OnAppearing, and back navigation is blocked.
 */
using DrameVia.Common;
using DrameVia.ViewModels.Sondajes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListEnvioSondajesBrechaPage : Controls.CommonToolbarPage
	{
        ViewModels.Sondajes.ListEnvioSondajesBrechaViewModel ListEnvioSondajesBrechaViewModel;

        public ListEnvioSondajesBrechaPage(Models.Geologia.SondajeEnt sondaje)
		{

            NavigationPage.SetHasBackButton(this, false);

            InitializeComponent();

            ClearToolBar();
            LoadToolBarOpcionListaSondaje(false);
            SecondaryMenu();

            // The handler is attached before the view model exists, but it reads the view model
            // only when an option fires, after the constructor has finished.
            onMenuOpciones += ListEnvioSondajesBrechaPage_onMenuOpciones;

            ListEnvioSondajesBrechaViewModel = new ListEnvioSondajesBrechaViewModel(this);
            ListEnvioSondajesBrechaViewModel.CurrentSondaje = sondaje;

            BindingContext = ListEnvioSondajesBrechaViewModel;
		}

        /// <summary>
        /// This is async void because it is an event handler. Numbers other than 1, 2 and 3 match
        /// no case and do nothing.
        /// </summary>
        private async void ListEnvioSondajesBrechaPage_onMenuOpciones(int opcion)
        {
            switch (opcion)
            {
                case 1://FINALIZAR
                    await new General().FinishCommandExecute(this);
                    break;
                case 2://AGREGAR
                    await ListEnvioSondajesBrechaViewModel.AddCommandExecute();
                    break;
                case 3://RELOGUEO
                    // Relogueo receives the sondaje held by the view model, which is the one
                    // passed to the constructor.
                    await new General().RelogueoCommandExecute(this, ListEnvioSondajesBrechaViewModel.CurrentSondaje);
                    break;
            }
        }

        protected override void OnAppearing()
        {
            var vm = BindingContext as ListEnvioSondajesBrechaViewModel;
            if (vm != null)
                vm.OnAppearing(null);
        }

        #region BACK
        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back press; with the back button hidden, the
            // page cannot be left by going back.
            return true;
        }

        #endregion
    }
}
