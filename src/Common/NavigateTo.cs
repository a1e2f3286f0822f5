/*
 * Sends the user from a selected menu option to its page by pushing a new page onto the current
 * page's Xamarin.Forms navigation stack, and can trim that stack. Each To...Page method compares
 * the option's iIdSistemaPrefijo with fixed identifiers or SistemaPrefijoEnumEnt values. It builds
 * the page for the matching branch and passes along the record the caller is working on. An
 * identifier with no branch leaves navigation unchanged. ClearPages works on its own, apart from
 * the routing methods. It drops the middle pages so that, on a stack of four or more, only the
 * root, the caller's page and the current page remain.
 */
using System.Linq;
using DrameVia.Models.Administracion;
using DrameVia.Views;
using Xamarin.Forms;

namespace DrameVia.Common
{
    /// <summary>
    /// Every member is static and works only through the Page passed in, so an instance of this
    /// class carries no state.
    /// </summary>
    public class NavigateTo
    {
        /// <summary>
        /// Pagina para gestionar el registro de las pruebas por sondaje.
        /// </summary>
        /// <param name="page">Página actual.</param>
        /// <param name="SelectedOpcion">Registro seleccionado</param>
        public static void ToSondajePage(Page page, SistemaPrefijoEnt SelectedOpcion,
            Models.Geologia.SondajeEnt CurrentSondaje)
        {
            // SelectedOpcion is read without a null check, so a null option throws
            // NullReferenceException, while CurrentSondaje goes to the page constructor as given.
            // The branches are tested in order and only the equal one runs; an id with no branch,
            // such as 2700, pushes nothing.
            if (SelectedOpcion.iIdSistemaPrefijo == 2673)
            {
                page.Navigation.PushAsync(new ListEnvioSondajesCollarPage(CurrentSondaje));
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == 2672)
            {
                page.Navigation.PushAsync(new EnvioSondajeIDPage(CurrentSondaje));
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == 2674)
            {
                page.Navigation.PushAsync(new ListEnvioSondajesSurveyPage(CurrentSondaje));
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == 2675)
            {
                page.Navigation.PushAsync(new ListEnvioSondajesCaractPage(CurrentSondaje));
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == 2676)
            {
                page.Navigation.PushAsync(new ListEnvioSondajesLitologiaPage(CurrentSondaje));
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == 2677)
            {
                page.Navigation.PushAsync(new ListEnvioSondajesAlteracionPage(CurrentSondaje));
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == 2678)
            {
                page.Navigation.PushAsync(new ListEnvioSondajesMineralogiaPage(CurrentSondaje));
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == 2679)
            {
                page.Navigation.PushAsync(new ListEnvioSondajesEstructuraPage(CurrentSondaje));
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == 2680)
            {
                page.Navigation.PushAsync(new ListEnvioSondajesBrechaPage(CurrentSondaje));
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == 2681)
            {
                page.Navigation.PushAsync(new ListEnvioSondajesRqdPage(CurrentSondaje));
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == 2682)
            {
                page.Navigation.PushAsync(new ListEnvioSondajesAssayPage(CurrentSondaje));
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == 2689)
            {
                page.Navigation.PushAsync(new ListEnvioSondajeTramoLogueadoPage(CurrentSondaje));
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == 2708)
            {
                page.Navigation.PushAsync(new ListEnvioSondajesFotoPage(CurrentSondaje));
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == 2727)
            {
                page.Navigation.PushAsync(new HojaLogueoSondajePage(CurrentSondaje));
            }
        }
        /// <summary>
        ///  Pagina para gestionar el registro de las pruebas por canal.
        /// </summary>
        /// <param name="page">Página actual.</param>
        /// <param name="CurrentCanal">Canal seleccionado</param>
        public static void ToCanalPage(Page page, SistemaPrefijoEnt SelectedTiposRegistro,
            Models.Geologia.CanalEnt CurrentCanal)
        {
            // The branches are not in numeric order (2666 and 2667 are tested before 2665). This
            // has no effect because each id is distinct and matched by equality.
            // SelectedTiposRegistro must be non-null.
            if (SelectedTiposRegistro.iIdSistemaPrefijo == 2666)
            {
                page.Navigation.PushAsync(new ListEnvioCanalesSurveyPage(CurrentCanal));
            }
            else if (SelectedTiposRegistro.iIdSistemaPrefijo == 2667)
            {
                page.Navigation.PushAsync(new ListEnvioCanalesAssayPage(CurrentCanal));
            }
            else if (SelectedTiposRegistro.iIdSistemaPrefijo == 2665)
            {
                page.Navigation.PushAsync(new EnvioCanalesCollarPage(CurrentCanal));
            }
            else if (SelectedTiposRegistro.iIdSistemaPrefijo == 2668)
            {
                page.Navigation.PushAsync(new ListEnvioCanalesAlteracionPage(CurrentCanal));
            }
            else if (SelectedTiposRegistro.iIdSistemaPrefijo == 2670)
            {
                page.Navigation.PushAsync(new ListEnvioCanalesEstructuraPage(CurrentCanal));
            }
            else if (SelectedTiposRegistro.iIdSistemaPrefijo == 2671)
            {
                page.Navigation.PushAsync(new ListEnvioCanalesBrechaPage(CurrentCanal));
            }
            else if (SelectedTiposRegistro.iIdSistemaPrefijo == 2669)
            {
                page.Navigation.PushAsync(new ListEnvioCanalesMineralogiaPage(CurrentCanal));
            }
        }

        /// <summary>
        /// Pagina para gestionar el registro de las pruebas x despacho.
        /// </summary>
        /// <param name="page">Página actual.</param>
        /// <param name="currentDespacho">Despacho seleccionado</param>
        public static void ToDespachoPage(Page page, SistemaPrefijoEnt SelectedTiposRegistro,
            Models.Geologia.DespachoEnt currentDespacho)
        {
            // The four consecutive ids 2690 to 2693 each map to one page built from the same
            // DespachoEnt; any other value leaves the stack untouched.
            if (SelectedTiposRegistro.iIdSistemaPrefijo == 2690)
            {
                page.Navigation.PushAsync(new EnvioMuestrasDespachoPage(currentDespacho));
            }
            else if (SelectedTiposRegistro.iIdSistemaPrefijo == 2691)
            {
                page.Navigation.PushAsync(new ListEnvioMuestrasDespachoTramoPage(currentDespacho));
            }
            else if (SelectedTiposRegistro.iIdSistemaPrefijo == 2692)
            {
                page.Navigation.PushAsync(new ListEnvMuestrasQaqcEstandarPage(currentDespacho));
            }
            else if (SelectedTiposRegistro.iIdSistemaPrefijo == 2693)
            {
                page.Navigation.PushAsync(new ListEnvMuestrasQaqcDuplicatePage(currentDespacho));
            }
        }

        /// <summary>
        /// Pagina para gestionar el registro de las pruebas x SobreTarjeta.
        /// </summary>
        /// <param name="page">Página actual.</param>
        /// <param name="currentTarjeta">SobreTarjeta seleccionado</param>
        public static void ToTarjetaPage(Page page, SistemaPrefijoEnt SelectedTiposRegistro,
            Models.Geologia.MuestraEnt currentTarjeta)
        {
            // Ids 2683 to 2688 map one to one onto pages built from the same MuestraEnt, and any
            // other id does nothing.
            if (SelectedTiposRegistro.iIdSistemaPrefijo == 2683)
            {
                page.Navigation.PushAsync(new EnvioTarjetasCollarPage(currentTarjeta));
            }
            else if (SelectedTiposRegistro.iIdSistemaPrefijo == 2684)
            {
                page.Navigation.PushAsync(new EnvioTarjetasLitologiaPage(currentTarjeta));
            }
            else if (SelectedTiposRegistro.iIdSistemaPrefijo == 2685)
            {
                page.Navigation.PushAsync(new EnvioTarjetasAlteracionPage(currentTarjeta));
            }
            else if (SelectedTiposRegistro.iIdSistemaPrefijo == 2686)
            {
                page.Navigation.PushAsync(new EnvioTarjetasMineralogiaPage(currentTarjeta));
            }
            else if (SelectedTiposRegistro.iIdSistemaPrefijo == 2687)
            {
                page.Navigation.PushAsync(new EnvioTarjetasEstructuraPage(currentTarjeta));
            }
            else if (SelectedTiposRegistro.iIdSistemaPrefijo == 2688)
            {
                page.Navigation.PushAsync(new ListEnvioTarjetasBrechaPage(currentTarjeta));
            }
        }

        /// <summary>
        /// Pagina para gestionar el registro de los eventos.
        /// </summary>
        /// <param name="page">Página actual.</param>
        /// <param name="SelectedOpcion">Registro seleccionado</param>
        public static void ToITAdminPage(Page page, SistemaPrefijoEnt SelectedOpcion)
        {
            // Unlike the other routers, this one compares against SistemaPrefijoEnumEnt members
            // cast to long, so matching depends on the enum's underlying values. None of these
            // pages receives a record, and an option that matches no member does nothing.
            if (SelectedOpcion.iIdSistemaPrefijo == (long)SistemaPrefijoEnumEnt.TipoConsultSesionPorUsuario)
            {
                page.Navigation.PushAsync(new ITAdmSesionUsuarioSearchPage());
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == (long)SistemaPrefijoEnumEnt.ListadoDeUsuarios)
            {
                page.Navigation.PushAsync(new ITAdmListadoUsuariosSearchPage());
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == (long)SistemaPrefijoEnumEnt.TipoDiccionarioDbTableTraductor)
            {
                page.Navigation.PushAsync(new ITAdmOverlapSearchPage());
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == (long)SistemaPrefijoEnumEnt.ConsultaEstadoServidores)
            {
                page.Navigation.PushAsync(new ITAdmListEstadoServidoresPage());
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == (long)SistemaPrefijoEnumEnt.TipoEjecutarScript)
            {
                page.Navigation.PushAsync(new ITAdmEjecutarScriptPage());
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == (long)SistemaPrefijoEnumEnt.EspacioEnDisco)
            {
                page.Navigation.PushAsync(new ITAdmEspacioEnDiscoSearchPage());
            }
            else if (SelectedOpcion.iIdSistemaPrefijo == (long)SistemaPrefijoEnumEnt.TamaniosTablasConExtencionLog)
            {
                page.Navigation.PushAsync(new ITAdmTamanioTablasPage());
            }
        }

        /// <summary>
        /// Remueve todas las páginas de la pila de navegación menos el principio, el que la llama y la actual
        /// </summary>
        /// <param name="page">Página actual.</param>
        public static void ClearPages(Page page)
        {
            // ToList copies the stack first. RemovePage inside the loop then changes the live
            // navigation stack but not the list being walked, and pages.Count keeps its original
            // size throughout.
            var pages = page.Navigation.NavigationStack.ToList();
            // counter is the 1-based position of itemPage in the copied stack and is incremented
            // before each check.
            var counter = 0;

            foreach (var itemPage in pages)
            {
                counter++;

                // The loop stops once the item is second to last, which keeps it and the last
                // page. Trace with the stack [A, B, C, D, E]: A is skipped as the root, B and C
                // are removed, and at D counter is 4 and 5 == 4 + 1, so the loop ends and leaves
                // [A, D, E]. With three or fewer pages nothing is removed.
                if (pages.Count == counter + 1)
                {
                    // Se conservan la página que la llama y la actual
                    break;
                }

                // The first page of the stack is kept. Because this check runs after the break
                // test, on a two-page stack the loop has already ended at the root.
                if (counter == 1)
                {
                    // continua navegacion si es la pagina root
                    continue;
                }

                // This line is reached only for positions 2 through Count - 2, which are the pages
                // between the root and the caller's page.
                page.Navigation.RemovePage(itemPage);
            }
        }
    }
}
