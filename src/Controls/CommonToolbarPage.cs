/*
 * Builds the toolbar for any page that derives from it, and turns each toolbar tap into either
 * navigation or an integer event that the page handles. The constructor always installs the
 * overflow menu. The other public methods append sets of primary items that raise
 * onNewAndEditModeMenu or onMenuOpciones with the item's CommandParameter, and the subscriber
 * decides what each number means. None of the Load or Mode methods clears the toolbar first, so
 * items pile up until ClearToolBar empties the whole collection, overflow items included.
 * Common.Variables.OnLine decides whether the configuration and delete items appear, and
 * CurrentSeguridad decides whether delete appears for each form.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace DrameVia.Controls
{
    public class CommonToolbarPage : ContentPage
    {
        /// <summary>
        /// Handler type for onMenuOpciones; it receives the CommandParameter of the item tapped in
        /// a toolbar built by one of the LoadToolBar methods.
        /// </summary>
        public delegate void DelegateChangeMenu(int opcion);
        /// <summary>
        /// The same number means different things depending on which set is loaded: 3 is the B1
        /// item after LoadToolBarOpcion2 but the relog item after LoadToolBarOpcionListaSondaje.
        /// Subscribers therefore have to know which toolbar they loaded.
        /// </summary>
        public event DelegateChangeMenu onMenuOpciones;

        public delegate void DelegateNewAndEditModeMenu(int opcion);
        /// <summary>
        /// Raised by EditModeMenu, NewModeMenu and ModeMenuGPS with 1 for the home item, 2 for the
        /// delete item, 3 for the save item and 4 for the GPS item.
        /// </summary>
        public event DelegateNewAndEditModeMenu onNewAndEditModeMenu;

        /// <summary>
        /// Runs SecondaryMenu on construction, so every derived page has the overflow items before
        /// any mode-specific items are added.
        /// </summary>
        public CommonToolbarPage()
        {
          SecondaryMenu();
        }

        /// <summary>
        /// Adds start, help, about, optional configuration and exit to the overflow area, in that
        /// order. These items are wired to the private handlers below, not to the events. Calling
        /// it again after construction adds a second copy of every item.
        /// </summary>
        public void SecondaryMenu()
        {
            var miInicioSecondary = new ToolbarItem
            {
                Text = Helpers.Idiomas.TitMenuInicio,
                Priority = 0,
                Order = ToolbarItemOrder.Secondary
            };

            var miAyudaSecondary = new ToolbarItem
            {
                Text = Helpers.Idiomas.TitMenuAyuda,
                Priority = 0,
                Order = ToolbarItemOrder.Secondary
            };

            var miAcercaDeSecondary = new ToolbarItem
            {
                Text = Helpers.Idiomas.TitMenuAcercaDe,
                Priority = 0,
                Order = ToolbarItemOrder.Secondary
            };

            var miConfiguracionSecondary = new ToolbarItem
            {
                Text = Helpers.Idiomas.TitMenuConfiguracion,
                Priority = 0,
                Order = ToolbarItemOrder.Secondary
            };            

            var miSalirSecondary = new ToolbarItem
            {
                Text = Helpers.Idiomas.TitMenuSalir,
                Priority = 0,
                Order = ToolbarItemOrder.Secondary
            };

            miInicioSecondary.Clicked += Init_Clicked;
            miAyudaSecondary.Clicked += Help_Clicked;
            miAcercaDeSecondary.Clicked += About_Clicked;
            miSalirSecondary.Clicked += Exit_Clicked;
            miConfiguracionSecondary.Clicked += Config_Clicked;

            this.ToolbarItems.Add(miInicioSecondary);            
            this.ToolbarItems.Add(miAyudaSecondary);
            this.ToolbarItems.Add(miAcercaDeSecondary);
            // OnLine is read once, when the menu is built. Configuration is offered only offline,
            // and a later change of mode does not add or remove the item.
            if (!Common.Variables.OnLine)
            {
                this.ToolbarItems.Add(miConfiguracionSecondary);
            }
            this.ToolbarItems.Add(miSalirSecondary);            
        }

        /// <summary>
        /// Adds save, an optional delete and home as primary items, in that order. iIdOption names
        /// the form whose permissions decide whether delete is shown when online; the default 0
        /// falls to the default branch.
        /// </summary>
        public void EditModeMenu(int iIdOption = 0)
        {
            // One command is shared by the three items, and the parameter each item carries tells
            // the subscriber which one was tapped. Because of the null check, taps are silently
            // ignored while nothing is subscribed.
            var cmNewAndEdit = new Command<int>(o =>
            {
                if (onNewAndEditModeMenu != null)
                    onNewAndEditModeMenu(o);
            });
            
            var miUpdateEditMode =
                new ToolbarItem
                {
                    Text = Helpers.Idiomas.TitMenuGuardar,
                    Icon = "ic_action_save.png",
                    Priority = 0,
                    Order = ToolbarItemOrder.Primary,
                    Command = cmNewAndEdit,
                    CommandParameter = 3
                };

            var miClearNewAndEdit =
                new ToolbarItem
                {
                    Text = Helpers.Idiomas.TitMenuEliminar,
                    Icon = "ic_action_delete.png",
                    Priority = 0,
                    Order = ToolbarItemOrder.Primary,
                    Command = cmNewAndEdit,
                    CommandParameter = 2
                };

            var miHomeEditMode =
                new ToolbarItem
                {
                    Text = Helpers.Idiomas.TitMenuInicio,
                    Icon = "ic_action_home.png",
                    Priority = 0,
                    Order = ToolbarItemOrder.Primary,
                    Command = cmNewAndEdit,
                    CommandParameter = 1
                };

            this.ToolbarItems.Add(miUpdateEditMode);

            // Offline, delete is always offered; online, it depends on iIdOption.
            if (!Common.Variables.OnLine)
            {
                this.ToolbarItems.Add(miClearNewAndEdit);
            }
            else
            {
                // For forms 11, Sondaje, 14 and 17, delete appears only if the current security
                // profile has an entry for that form whose vAccion contains GEO_ELIMINAR; any
                // other value, 0 included, shows delete without a check. Example: online with
                // iIdOption 14 and an entry {14, "GEO_ELIMINAR"} gives save, delete, home; without
                // that entry it gives save, home. The Sondaje case value must differ from 11, 14
                // and 17, or the switch will not compile.
                switch (iIdOption)
                {
                    case 11:
                        if (Common.Variables.CurrentSeguridad.OpcionesAcciones.Any(x => x.iIdOpcion == 11L && x.vAccion.Contains("GEO_ELIMINAR")))
                        {
                            this.ToolbarItems.Add(miClearNewAndEdit);
                        }
                        break;
                    case (int)Common.General.TipFormulario.Sondaje:
                        if (Common.Variables.CurrentSeguridad.OpcionesAcciones.Any(x => x.iIdOpcion == (long)Common.General.TipFormulario.Sondaje && x.vAccion.Contains("GEO_ELIMINAR")))
                        {
                            this.ToolbarItems.Add(miClearNewAndEdit);
                        }
                        break;
                    case 14:
                        if (Common.Variables.CurrentSeguridad.OpcionesAcciones.Any(x => x.iIdOpcion == 14L && x.vAccion.Contains("GEO_ELIMINAR")))
                        {
                            this.ToolbarItems.Add(miClearNewAndEdit);
                        }
                        break;
                    case 17:
                        if (Common.Variables.CurrentSeguridad.OpcionesAcciones.Any(x => x.iIdOpcion == 17L && x.vAccion.Contains("GEO_ELIMINAR")))
                        {
                            this.ToolbarItems.Add(miClearNewAndEdit);
                        }
                        break;
                    default:
                        this.ToolbarItems.Add(miClearNewAndEdit);
                        break;
                }
                
            }          

            // Home is added last, so it always comes after save and delete.
            this.ToolbarItems.Add(miHomeEditMode);
        }

        /// <summary>
        /// Adds only save (3) and home (1): there is no delete item and no permission check, unlike
        /// EditModeMenu.
        /// </summary>
        public void NewModeMenu()
        {
            var cmNewAndEdit = new Command<int>(o =>
            {
                if (onNewAndEditModeMenu != null)
                    onNewAndEditModeMenu(o);
            });

            var miSaveNewMode =
                new ToolbarItem
                {
                    Text = Helpers.Idiomas.TitMenuGuardar,
                    Icon = "ic_action_save.png",
                    Priority = 0,
                    Order = ToolbarItemOrder.Primary,
                    Command = cmNewAndEdit,
                    CommandParameter = 3
                };

            var miHomeNewMode =
                new ToolbarItem
                {
                    Text = Helpers.Idiomas.TitMenuInicio,
                    Icon = "ic_action_home.png",
                    Priority = 0,
                    Order = ToolbarItemOrder.Primary,
                    Command = cmNewAndEdit,
                    CommandParameter = 1
                };

            this.ToolbarItems.Add(miSaveNewMode);
            this.ToolbarItems.Add(miHomeNewMode);
        }

        /// <summary>
        /// Adds a single GPS item that raises onNewAndEditModeMenu with 4, on top of whatever the
        /// toolbar already holds.
        /// </summary>
        public void ModeMenuGPS()
        {
            var cmNewAndEdit = new Command<int>(o =>
            {
                if (onNewAndEditModeMenu != null)
                    onNewAndEditModeMenu(o);
            });

            var miHomeNewMode =
               new ToolbarItem
               {
                   Text = Helpers.Idiomas.TitMenuGPS,
                   Icon = "ic_action_gps.png",
                   Priority = 0,
                   Order = ToolbarItemOrder.Primary,
                   Command = cmNewAndEdit,
                   CommandParameter = 4
               };           

            this.ToolbarItems.Add(miHomeNewMode);
        }

        /// <summary>
        /// Pushes the configuration list; unlike the other overflow handlers, it leaves
        /// Common.Variables.CurrentPage unchanged.
        /// </summary>
        void Config_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Views.ListConfigurationPage());
        }
                
        /// <summary>
        /// Removes every toolbar item, including the overflow items from the constructor. It does
        /// not rerun SecondaryMenu, so a caller who wants those items back must call it.
        /// </summary>
        public void ClearToolBar()
        {
            this.ToolbarItems.Clear();
        }

        /// <summary>
        /// Adds two primary items labelled A1 and A2 that raise onMenuOpciones with 1 and 2;
        /// Priority 0 and 1 keep them in that order.
        /// </summary>
        public void LoadToolBarOpcion1()
        {
            var cmMenuOpciones = new Command<int>(o =>
            {
                if (onMenuOpciones != null)
                    onMenuOpciones(o);
            });

            var miBuscar =
                new ToolbarItem
                {
                    Text = "A1",
                    Priority = 0,
                    Icon = "ic_action_check.png",
                    Order = ToolbarItemOrder.Primary,
                    Command = cmMenuOpciones,
                    CommandParameter = 1
                };

            var miActualizar =
                new ToolbarItem
                {
                    Text = "A2",
                    Priority = 1,
                    Icon = "ic_action_upload.png",
                    Order = ToolbarItemOrder.Primary,
                    Command = cmMenuOpciones,
                    CommandParameter = 2
                };
           

            this.ToolbarItems.Add(miBuscar);
            this.ToolbarItems.Add(miActualizar);
        }

        /// <summary>
        /// Like LoadToolBarOpcion1, but labelled B1 and B2 and raising 3 and 4, so the two sets use
        /// different numbers.
        /// </summary>
        public void LoadToolBarOpcion2()
        {
            var cmMenuOpciones = new Command<int>(o =>
            {
                if (onMenuOpciones != null)
                    onMenuOpciones(o);
            });

            var miBuscar =
                new ToolbarItem
                {
                    Text = "B1",
                    Priority = 0,
                    Icon = "ic_action_search.png",
                    Order = ToolbarItemOrder.Primary,
                    Command = cmMenuOpciones,
                    CommandParameter = 3
                };

            var miDescargar =
                new ToolbarItem
                {
                    Text = "B2",
                    Priority = 1,
                    Icon = "ic_action_download.png",
                    Order = ToolbarItemOrder.Primary,
                    Command = cmMenuOpciones,
                    CommandParameter = 4
                };

            this.ToolbarItems.Add(miBuscar);
            this.ToolbarItems.Add(miDescargar);
        }

        /// <summary>
        /// Adds search (5) and export (6) items with localized labels.
        /// </summary>
        public void LoadToolBarOpcionITAdmin()
        {
            var cmMenuOpciones = new Command<int>(o =>
            {
                if (onMenuOpciones != null)
                    onMenuOpciones(o);
            });

            var miBuscar =
                new ToolbarItem
                {
                    Text = Helpers.Idiomas.TitBuscar,
                    Priority = 0,
                    Icon = "ic_action_search.png",
                    Order = ToolbarItemOrder.Primary,
                    Command = cmMenuOpciones,
                    CommandParameter = 5
                };

            var miExportar =
                new ToolbarItem
                {
                    Text = Helpers.Idiomas.TitExportar,
                    Priority = 1,
                    Icon = "sharp_launch.png",
                    Order = ToolbarItemOrder.Primary,
                    Command = cmMenuOpciones,
                    CommandParameter = 6
                };

            this.ToolbarItems.Add(miBuscar);
            this.ToolbarItems.Add(miExportar);
        }

        /// <summary>
        /// Uses the same numbers as LoadToolBarOpcionITAdmin, 5 and 6, but 5 is an execute item
        /// here. The subscriber's action for 5 therefore depends on which of the two toolbars was
        /// loaded.
        /// </summary>
        public void LoadToolBarOpcionITAdminEjecucionScript()
        {
            var cmMenuOpciones = new Command<int>(o =>
            {
                if (onMenuOpciones != null)
                    onMenuOpciones(o);
            });

            var miBuscarScript =
                new ToolbarItem
                {
                    Text = Helpers.Idiomas.TitEjecutar,
                    Priority = 0,
                    Icon = "baseline_playlist_play.png",
                    Order = ToolbarItemOrder.Primary,
                    Command = cmMenuOpciones,
                    CommandParameter = 5
                };

            var miExportar =
                new ToolbarItem
                {
                    Text = Helpers.Idiomas.TitExportar,
                    Priority = 1,
                    Icon = "sharp_launch.png",
                    Order = ToolbarItemOrder.Primary,
                    Command = cmMenuOpciones,
                    CommandParameter = 6
                };

            this.ToolbarItems.Add(miBuscarScript);
            this.ToolbarItems.Add(miExportar);
        }

        /// <summary>
        /// Adds, in order, copy topics (4), relog (3), add (2) and home (1). Add and home always
        /// appear; the first two appear only when allowed. These items set IconImageSource where
        /// the other methods set Icon.
        /// </summary>
        public void LoadToolBarOpcionListaSondaje(bool bShowCopiarTemas)
        {
            var cmMenuOpciones = new Command<int>(o =>
            {
                if (onMenuOpciones != null)
                    onMenuOpciones(o);
            });

            var miCopiarTemas =
                new ToolbarItem
                {
                    Text = Helpers.Idiomas.TitCopiarTema,
                    IconImageSource = "sharp_library_books_white.png",
                    Priority = 0,
                    Order = ToolbarItemOrder.Primary,
                    Command = cmMenuOpciones,
                    CommandParameter = 4
                };

            var miRelogueo =
                new ToolbarItem
                {
                    Text = Helpers.Idiomas.TitReloguear,
                    IconImageSource = "baseline_rotate_90_degrees_ccw_white.png",
                    Priority = 0,
                    Order = ToolbarItemOrder.Primary,
                    Command = cmMenuOpciones,
                    CommandParameter = 3
                };

            var miAgregarSondaje =
                new ToolbarItem
                {
                    Text = Helpers.Idiomas.TitAgregar,
                    IconImageSource = "ic_action_add.png",
                    Priority = 0,
                    Order = ToolbarItemOrder.Primary,
                    Command = cmMenuOpciones,
                    CommandParameter = 2
                };
            var miInicio = new ToolbarItem
            {
                Text = Helpers.Idiomas.TitMenuInicio,
                IconImageSource = "ic_action_home.png",
                Priority = 0,
                Order = ToolbarItemOrder.Primary,
                Command = cmMenuOpciones,
                CommandParameter = 1
            };

            // Checks the relog permission for the Sondaje form through Common.General; the result
            // only decides whether the relog item is added.
            var validarPermisoRelogueo = new Common.General().VerificarPermisoOpcionAccion("GEO_RELOGUEO", (long)Common.General.TipFormulario.Sondaje);

            // The caller alone decides whether copy topics is offered; no permission check is made
            // for it here.
            if (bShowCopiarTemas)
            {
                this.ToolbarItems.Add(miCopiarTemas);
            }

            if (validarPermisoRelogueo)
            {
                this.ToolbarItems.Add(miRelogueo);
            }

            this.ToolbarItems.Add(miAgregarSondaje);
            this.ToolbarItems.Add(miInicio);
        }

        /// <summary>
        /// Online, records a logout session entry for the current site and user; offline, nothing
        /// is recorded. It then clears CurrentPage and sends ReturnLogin, leaving the actual return
        /// to login to whatever subscribes to that message.
        /// </summary>
        void Exit_Clicked(object sender, EventArgs e)
        {
            if (Common.Variables.OnLine)
            {
                var general = new Common.General();
                general.RegistrarSistemaSesionUsuario(Common.Variables.CurrentSede, Common.Variables.CurrentUsuario.vUsuario, Common.General.Constantes.TipoInicioSesionSalida);
            }
            Common.Variables.CurrentPage = string.Empty;
            MessagingCenter.Send((object)this, "ReturnLogin");
        }

        /// <summary>
        /// About and help both clear CurrentPage and then push their page onto the current
        /// navigation stack.
        /// </summary>
        void About_Clicked(object sender, EventArgs e)
        {
            Common.Variables.CurrentPage = string.Empty;
            Navigation.PushAsync(new Views.AboutPage());
        }

        void Help_Clicked(object sender, EventArgs e)
        {
            Common.Variables.CurrentPage = string.Empty;
            Navigation.PushAsync(new Views.UserManualPage());
        }

        /// <summary>
        /// Clears CurrentPage and pops back to the root page without animation.
        /// </summary>
        void Init_Clicked(object sender, EventArgs e)
        {
            Common.Variables.CurrentPage = string.Empty;
            Navigation.PopToRootAsync(false);
        }
    }
}
