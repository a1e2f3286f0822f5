/*
 * Builds the side menu of a master-detail layout. The page creates a MasterPageViewModel with
 * itself, binds to it, and exposes its menu list through the public listView field. Each time the
 * page appears it calls the view model, which loads the current user's permissions and, if a list
 * came back, rebuilds the menu entries. Name, role and site are read once in the constructor from
 * the static Variables state, so that state must be set before the page is created.
 */
using DrameVia.Common;
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models.Seguridad;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels;
using DrameVia.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuMasterPage : ContentPage
    {
        public ListView listView;
        private MasterPageViewModel _masterPageViewModel;

        public MenuMasterPage()
        {
            InitializeComponent();
            _masterPageViewModel = new MasterPageViewModel(this);
            BindingContext = _masterPageViewModel;
            // Assigned after InitializeComponent, because the XAML-named list is null until then.
            listView = MenuItemsListView;
        }

        void OnLabelClicked()
        {

        }
        protected override void OnAppearing()
        {
            var viewModel = BindingContext as MasterPageViewModel;
            // Null is passed as the navigation context, and the view model's override never reads
            // it.
            viewModel?.OnAppearing(null);
        }

        private void Cell_OnTapped(object sender, EventArgs e)
        {            
        }
    }

    public class MasterPageViewModel : BaseViewModel
    {
        private ObservableCollection<MasterPageMenuItem> menuItems;

        public ObservableCollection<MasterPageMenuItem> MenuItems
        {
            get { return menuItems; }
            set { SetProperty(ref menuItems, value); }
        }

        private string username = string.Empty;
        private string rol = string.Empty;
        private string sede = string.Empty;

        public MasterPageViewModel(Page page) : base(page)
        {
            // Name and surname are joined by one space, so "Ana" and "Ruiz" give "Ana Ruiz";
            // CurrentUsuario and CurrentSede must be non-null here.
            UserName = Variables.CurrentUsuario.vNombre + " " + Variables.CurrentUsuario.vApellido;
            Rol = Variables.CurrentUsuario.vRol;
            Sede = Variables.CurrentSede.vDescripcion;
        }

        // Override OnAppearing
        public async override void OnAppearing(object navigationContext)
        {
            //Obtengo los permisos del usuario
            var permisosservice = new SqliteServiceSistemaUsuarioOpcionesAccionesEnt();
            var permisos = new List<SistemaUsuarioOpcionesAccionesEnt>();
            // Online reuses the permissions already held in CurrentSeguridad, while offline
            // queries the local SQLite store by username.
            if (Variables.OnLine)
            {
                permisos = Variables.CurrentSeguridad.OpcionesAcciones;
            }
            else
            {
                permisos = await permisosservice.GetByUser(new SistemaUsuarioOpcionesAccionesEnt { vUsuario = Variables.CurrentUsuario.vUsuario });
            }

            // When permisos is null, MenuItems keeps its previous value, which is null on first
            // appearance; otherwise a new collection replaces it and SetProperty notifies the
            // binding.
            if (permisos != null)
            {
                MenuItems = new ObservableCollection<MasterPageMenuItem>();
                // All entries share Id 3, so only Title tells them apart.
                MenuItems.Add(new MasterPageMenuItem { Id = 3, Title = Idiomas.TitMenuInicio });
                MenuItems.Add(new MasterPageMenuItem { Id = 3, Title = Idiomas.TitMenuAyuda });
                MenuItems.Add(new MasterPageMenuItem { Id = 3, Title = Idiomas.TitMenuAcercaDe });
                // The configuration entry appears only when offline, placed just before the exit
                // entry.
                if (!Variables.OnLine)
                {
                    MenuItems.Add(new MasterPageMenuItem { Id = 3, Title = Idiomas.TitMenuConfiguracion });
                }
                MenuItems.Add(new MasterPageMenuItem { Id = 3, Title = Idiomas.TitMenuSalir });
            }
        }

        #region Properties
        public string UserName
        {
            get { return username; }
            set { SetProperty(ref username, value); }
        }
        public string Rol
        {
            get { return rol; }
            set { SetProperty(ref rol, value); }
        }
        public string Sede
        {
            get { return sede; }
            set { SetProperty(ref sede, value); }
        }
        #endregion
    }


}
