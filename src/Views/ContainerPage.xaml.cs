/*
 * Code-behind for the app's main drawer page. It shows shortcut buttons based on the current
 * user's permitted options and routes drawer menu selections to other pages. The constructor hides
 * every button and wires the handlers. Each time the page appears, OnAppearing loads the user's
 * options and makes the matching buttons visible. In-memory security data is used when online, and
 * the local SQLite store when offline.
 */
using DrameVia.Common;
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Services.Android;
using DrameVia.Services.Sqlite;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Xaml;
using DrameVia.Models.Seguridad;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContainerPage : MasterDetailPage
    {
        /// <summary>
        /// Built with a reference to this page and used as the BindingContext; OnAppearing writes
        /// the app version into it.
        /// </summary>
        private ContainerViewModel ContainerViewModel;

        public ContainerPage()
        {
            InitializeComponent();

            // Deshabilitar botones
            btnTarjetas.IsVisible = false;
            btnCanal.IsVisible = false;
            btnEnvioMuestra.IsVisible = false;
            btnSondaje.IsVisible = false;
            btnSync.IsVisible = false;
            btnITAdmin.IsVisible = false;

            // Drawer menu taps arrive here; ListView_ItemSelected matches them by title.
            this.MasterPage.listView.ItemSelected += ListView_ItemSelected;
            this.btnCanal.Clicked += BtnCanal_Clicked;
            this.btnEnvioMuestra.Clicked += BtnEnvioMuestra_Clicked;
            this.btnSondaje.Clicked += BtnSondaje_Clicked;
            this.btnSync.Clicked += BtnSync_Clicked;
            this.btnTarjetas.Clicked += BtnTarjetas_Clicked;
            this.btnITAdmin.Clicked += btnITAdmin_Clicked;

            ContainerViewModel = new ContainerViewModel(this);

            this.BindingContext = ContainerViewModel;
        }

        /// <summary>
        /// Runs on every appearance, so permissions and the connection label are refreshed each
        /// time the page is shown again.
        /// </summary>
        protected override async void OnAppearing()
        {
            var serviceSistemaUsuarioOpcionesAccionesEnt = new SqliteServiceSistemaUsuarioOpcionesAccionesEnt();
            List<SistemaUsuarioOpcionesAccionesEnt> getOpcionesAccionesByUser = new List<SistemaUsuarioOpcionesAccionesEnt>();

            if (Variables.OnLine)
            {
                // Online, the options come from the in-memory security data already held in
                // Variables, with no database query.
                getOpcionesAccionesByUser = Variables.CurrentSeguridad.OpcionesAcciones;


                lblIsOnLine.TextColor = Color.Green;
                lblIsOnLine.Text = Idiomas.TitConectado;
            }
            else
            {
                // Offline, the options are read from local SQLite, filtered by the current user's
                // vUsuario.
                getOpcionesAccionesByUser = await serviceSistemaUsuarioOpcionesAccionesEnt.GetByUser(new SistemaUsuarioOpcionesAccionesEnt() { vUsuario = Variables.CurrentUsuario.vUsuario });

                lblIsOnLine.TextColor = Color.Red;
                lblIsOnLine.Text = Idiomas.TitDesconectado;
            }

            // If no option list is available, every option button keeps the hidden state set in
            // the constructor; this block only ever sets visibility to true.
            if (getOpcionesAccionesByUser != null)
            {
                // Each button appears when at least one entry has its iIdOpcion. For example, a
                // list holding ids 11 and 14 shows btnCanal and btnTarjetas and leaves the others
                // hidden.
                if (getOpcionesAccionesByUser.Where(x => x.iIdOpcion == 12).FirstOrDefault() != null)
                {
                    btnSondaje.IsVisible = true;
                }

                if (getOpcionesAccionesByUser.Where(x => x.iIdOpcion == 17).FirstOrDefault() != null)
                {
                    btnEnvioMuestra.IsVisible = true;
                }

                if (getOpcionesAccionesByUser.Where(x => x.iIdOpcion == 11).FirstOrDefault() != null)
                {
                    btnCanal.IsVisible = true;
                }

                if (getOpcionesAccionesByUser.Where(x => x.iIdOpcion == 14).FirstOrDefault() != null)
                {
                    btnTarjetas.IsVisible = true;
                }

                // btnITAdmin needs both a connection and option 69; offline it stays hidden even
                // if the option is stored.
                if (Variables.OnLine)
                {
                    if (getOpcionesAccionesByUser.Where(x => x.iIdOpcion == 69).FirstOrDefault() != null)
                    {
                        btnITAdmin.IsVisible = true;
                    }
                }
            }

            // Reads the version from the platform service registered with DependencyService.
            ContainerViewModel.Version = DependencyService.Get<IAppVersion>().GetVersion();

            // The sync button is shown only when offline and hidden when online.
            btnSync.IsVisible = Variables.OnLine ? false : true;
        }

        private void BtnTarjetas_Clicked(object sender, EventArgs e)
        {
            // Opens the target page on the navigation stack; the other button handlers below
            // follow the same pattern.
            this.Navigation.PushAsync(new ListSearchTarjetasPage());
        }

        private void BtnSync_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PushAsync(new SynchronizationPage());
        }

        private void BtnSondaje_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PushAsync(new ListSearchSondajePage());
        }

        private void BtnEnvioMuestra_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PushAsync(new ListSearchEnvioMuestrasPage());
        }

        private async void BtnCanal_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ListSearchCanalesPage());
        }

        private async void btnITAdmin_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ITAdmSesionUsuarioSearchPage());
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterPageMenuItem;
            if (item != null)
            {
                // Menu items are matched by comparing titles with the localized Idiomas strings,
                // so the menu titles must use the same values.
                if (item.Title == Idiomas.TitMenuInicio)
                {
                    this.Navigation.PopToRootAsync(false);
                }
                else if (item.Title == Idiomas.TitMenuAyuda)
                {
                    this.Navigation.PushAsync(new UserManualPage());
                }
                else if (item.Title == Idiomas.TitMenuAcercaDe)
                {
                    this.Navigation.PushAsync(new AboutPage());
                }
                else if (item.Title == Idiomas.TitMenuSalir)
                {
                    // An exit session record is written only when online; the "ReturnLogin"
                    // message is sent either way.
                    if (Variables.OnLine)
                    {
                        new General().RegistrarSistemaSesionUsuario(Variables.CurrentSede, Variables.CurrentUsuario.vUsuario, General.Constantes.TipoInicioSesionSalida);
                    }
                    MessagingCenter.Send<Object>(this, "ReturnLogin");
                }
                else if (item.Title == Idiomas.TitMenuConfiguracion)
                {
                    this.Navigation.PushAsync(new ListConfigurationPage());
                }
                // Closes the drawer and clears the selection so the same item can be tapped again.
                // Clearing it raises ItemSelected with a null item, which the null check above
                // ignores.
                IsPresented = false;
                MasterPage.listView.SelectedItem = null;
            }
        }
    }
}
