/*
 * Shared helpers for pages: option filtering by permission, session registration, duplicate-sample
 * checks, sondaje depth lookups and the relogueo version flow. Most methods branch on
 * Variables.OnLine, calling ProcessAllDataServer with Variables.CurrentSede and "es-PE" when
 * online and the local SQLite services otherwise, so results depend on which store is reachable.
 * State is shared through the static Variables (CurrentSeguridad, CurrentSede, IpAddress,
 * DeviceName, CurrentPage). RelogueoCommandExecute sets the next version on the sondaje and opens
 * the list page; AcutalizarSondajeVersion later switches which version's local logueo rows are
 * active.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
using DrameVia.Models.Seguridad;
using DrameVia.Services.Android;
using DrameVia.Services.Sqlite;
using DrameVia.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrameVia.Common
{
    public partial class General
    {
        #region Seguridad

        /// <summary>
        /// Returns the children of iIdSistemaPrefijoPadre from listaPrefijos, minus the option with
        /// id 2727 unless the user has the needed permission. FindAll builds a new list, so
        /// removing from it leaves listaPrefijos untouched.
        /// </summary>
        public List<SistemaPrefijoEnt> obtenerOpcionesSondajeLogueo(List<SistemaPrefijoEnt> listaPrefijos, long? iIdSistemaPrefijoPadre)
        {
            List<SistemaPrefijoEnt> resultados = listaPrefijos.FindAll(x => x.iIdSistemaPrefijoPadre == iIdSistemaPrefijoPadre);//obtenemos las opciones de logueo
            bool permisoLogueo = false;
            if (Variables.CurrentSeguridad != null && Variables.CurrentSeguridad.OpcionesAcciones != null)
            {
                // The permission needs both an action containing "GEO_HOJALOGUEO" (case-sensitive
                // here) and option id 12; with no security loaded the flag stays false and the
                // option is hidden.
                permisoLogueo = Variables.CurrentSeguridad.OpcionesAcciones.Any(x => x.vAccion.Contains("GEO_HOJALOGUEO") && x.iIdOpcion == 12);
            }
            if (!permisoLogueo)//En el caso no tenga permiso para View Hoja Logueo 7"
            {
                // Find takes only the first entry with that id, so a duplicate with the same id
                // would stay in the result.
                SistemaPrefijoEnt opHojaLogueo = resultados.Find(x => x.iIdSistemaPrefijo == 2727); // IdHojaLogueo7" obtenemos a la Opcion E. Hoja logueo
                if (opHojaLogueo != null)
                {
                    resultados.Remove(opHojaLogueo);
                }
            }
            return resultados;

        }

        /// <summary>
        /// Compares case-insensitively by upper-casing both sides. Unlike
        /// obtenerOpcionesSondajeLogueo it has no null guard, so CurrentSeguridad and
        /// OpcionesAcciones must be loaded first.
        /// </summary>
        public bool VerificarPermisoOpcionAccion(string vOpcion, long iIdOpcion)
        {
            return Variables.CurrentSeguridad.OpcionesAcciones.Any(x => x.vAccion.ToUpper().Contains(vOpcion.ToUpper()) && x.iIdOpcion == iIdOpcion);
        }
        /// <summary>
        /// Sends one session record to the server with the app version, device name and IP. It does
        /// not check Variables.OnLine, so callers decide when it is reachable.
        /// </summary>
        public async Task RegistrarSistemaSesionUsuario(SedeEnt CurrentSede, string vUsuario, long iTipoSesionUsuario)
        {
            string version = DependencyService.Get<IAppVersion>().GetVersion();
            // Device name and IP are looked up once and cached in Variables; both are refreshed if
            // either is empty.
            if (string.IsNullOrEmpty(Variables.IpAddress) || string.IsNullOrEmpty(Variables.DeviceName))
            {
                Variables.DeviceName = DeviceInfo.Name;
                IPAddress[] host = Dns.GetHostAddresses(Dns.GetHostName());
                // The loop stores the first address DNS returns, whatever its family, and breaks.
                // If no address is returned, IpAddress keeps its previous value.
                for (int i = 0; i < host.Length; i++)
                {
                    Variables.IpAddress = host[i].ToString();
                    break;
                }
            }
            ProcessAllDataServer service = new ProcessAllDataServer();
            await service.SaveSistemaUsuarioSesion(CurrentSede, iTipoSesionUsuario, vUsuario, Variables.DeviceName, Variables.IpAddress, version, "es-PE");
        }

        /// <summary>
        /// Returns an empty string when vMuestraVerificar is not yet used as a control sample of
        /// the despacho, otherwise a localized message naming the kind of control and its code.
        /// Only the first match is reported.
        /// </summary>
        public async Task<String> VerificarMuestraEnListaMuestrasControl(Guid iIdDespacho, string vMuestraVerificar)
        {
            string msgError = string.Empty;
            List<MuestraControlEnt> lstMuestraControl = new List<MuestraControlEnt>();
            if (Variables.OnLine)
            {
                ProcessAllDataServer service = new ProcessAllDataServer();
                lstMuestraControl = await service.GetAllMuestraControlByDespacho(Variables.CurrentSede, iIdDespacho.ToString(), "es-PE"); //obtenemos lista muestras control precedentes       
            }
            else
            {
                var datos = new SqliteServiceMuestraControlEnt();
                // A result that is not a List<MuestraControlEnt> becomes null here, and the check
                // below then returns an empty message.
                lstMuestraControl = await datos.GetAllByDespacho(iIdDespacho) as List<MuestraControlEnt>;
            }

            if (lstMuestraControl != null)
            {
                string vTitMuestraCtrl = string.Empty;
                foreach (MuestraControlEnt mct in lstMuestraControl)
                {
                    // Offline, the sample code is read from the local sample table by iIdMuestra
                    // and copied into mct.Muestra before the comparison.
                    if (!Variables.OnLine)
                    {
                        var oServiceMuestra = new SqliteServiceMuestraEnt();
                        MuestraEnt entMuestra = await oServiceMuestra.GetByID(new MuestraEnt() { iIdMuestra = mct.iIdMuestra });
                        if (entMuestra != null)
                        {
                            mct.Muestra = entMuestra.vMuestra;
                        }
                    }
                    // Exact, case-sensitive comparison of the sample code.
                    if (mct.Muestra.Equals(vMuestraVerificar)) //En el caso el codigo de muestra exista tanto en controles originales o precedentes
                    {
                        // A set iIdSubTipoMuestraControl marks a precedente control; a null one
                        // marks an original control.
                        vTitMuestraCtrl = mct.iIdSubTipoMuestraControl != null ? Idiomas.TitMuestraPrecedente : Idiomas.TitMuestraOriginal;
                        msgError = string.Format(Idiomas.MsgValidaMuestraRegistrada, vMuestraVerificar, vTitMuestraCtrl, mct.vMuestraControl);

                        break;
                    }
                }
            }
            return msgError;
        }
        #endregion
        /// <summary>
        /// Local clock time, but with Kind set to Unspecified so code that checks Kind treats it as
        /// neither local nor UTC.
        /// </summary>
        public DateTime GetCurrentDate()
        {
            return DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);
        }

        /// <summary>
        /// Gives the recorded depth of version fVersion of the sondaje. Online, it yields 0 when
        /// the version is missing or its depth is null; offline, the value comes from SQLite.
        /// </summary>
        public async Task<double> ObtenerProfundidadFinalSondaje(Guid iIdSondaje, double fVersion)
        {
            double dProfundidad = 0;
            if (Variables.OnLine)
            {
                ProcessAllDataServer service = new ProcessAllDataServer();
                List<SondajeEnt> lstSondaje = await service.GetAllSondajeVersion(Variables.CurrentSede, iIdSondaje.ToString(), "es-PE");
                double? dProfundidadBD = null;
                if (lstSondaje != null && lstSondaje.Any(x => x.fVersion == fVersion))
                {
                    dProfundidadBD = lstSondaje.Find(x => x.fVersion == fVersion).fProfundidad;
                }
                if (dProfundidadBD != null)
                {
                    dProfundidad = dProfundidadBD.Value;
                }
            }
            else
            {
                dProfundidad = await new SqliteServiceSondajeEnt().GetProfundidadFinal(iIdSondaje, fVersion);
            }
            return dProfundidad;
        }

        #region RelogueoSondaje
        /// <summary>
        /// Wraps ObtenerListadoSondaje for binding; a null list gives an empty collection.
        /// </summary>
        internal async Task<ObservableCollection<SondajeEnt>> ObtenerVersionesSondaje(SondajeEnt CurrentSondaje)
        {
            ObservableCollection<SondajeEnt> resultado = new ObservableCollection<SondajeEnt>();
            List<SondajeEnt> lstSondajes = new List<SondajeEnt>();
            lstSondajes = await ObtenerListadoSondaje(CurrentSondaje);
            if (lstSondajes != null)
            {
                resultado = lstSondajes.ToObservableCollection();
            }
            return resultado;
        }

        /// <summary>
        /// Lists the sondaje's versions above 0 from server or SQLite and makes sure the in-memory
        /// CurrentSondaje version is included. Example: stored versions 0, 1, 2 and current version
        /// 3 give 1, 2 and the CurrentSondaje object for 3.
        /// </summary>
        internal async Task<List<SondajeEnt>> ObtenerListadoSondaje(SondajeEnt CurrentSondaje)
        {
            List<SondajeEnt> lstSondajes = new List<SondajeEnt>();
            if (Variables.OnLine)
            {
                //Obtenemos las versiones de servidor
                ProcessAllDataServer service = new ProcessAllDataServer();
                lstSondajes = await service.GetAllSondajeVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
            }
            else
            {
                //ObtenemosLasVersionesOffline
                var datos = new SqliteServiceSondajeEnt();
                lstSondajes = (await datos.GetAllVersionSondaje(Guid.Parse(CurrentSondaje.iIdSondaje.ToString()))).ToList();
            }
            if (lstSondajes != null)
            {
                lstSondajes = lstSondajes.FindAll(x => x.fVersion > 0);
                // If a stored entry already has the current version, that stored object is kept
                // instead of CurrentSondaje.
                if (!lstSondajes.Any(x => x.fVersion == CurrentSondaje.fVersion))
                {
                    lstSondajes.Add(CurrentSondaje);
                }
            }
            return lstSondajes;
        }

        /// <summary>
        /// Online, the version of the first server match for vSondaje, or 0 when none; offline, the
        /// version of the local record. A null sondaje gives 0.
        /// </summary>
        internal async Task<double> obtenerVersionActualSondaje(SondajeEnt currentSondaje)
        {
            double dblVersion = 0;
            if (currentSondaje != null)
            {
                if (Variables.OnLine)
                {
                    ProcessAllDataServer service = new ProcessAllDataServer();
                    dblVersion = (await service.GetSondaje(Variables.CurrentSede, currentSondaje.vSondaje, "es-PE")).FirstOrDefault()?.fVersion ?? 0;
                }
                else
                {
                    var datos = new SqliteServiceSondajeEnt();
                    dblVersion = (await datos.Get(currentSondaje)).fVersion;

                }
            }
            return dblVersion;
        }

        #endregion RelogueoSondaje 

        #region BtnCommand

        /// <summary>
        /// Does nothing for a sondaje already marked as relogueo. Otherwise, if versions exist and
        /// the user confirms, it sets the next version, flags the sondaje and opens the lithology
        /// send list with it.
        /// </summary>
        public async Task RelogueoCommandExecute(Page page, SondajeEnt CurrentSondaje)
        {
            if (!CurrentSondaje.bEsRelogueo)
            {
                List<SondajeEnt> resultSearch = new List<SondajeEnt>();
                if (Variables.OnLine)
                {
                    //ObtenemosLasVersionesServidor
                    ProcessAllDataServer service = new ProcessAllDataServer();
                    resultSearch = await service.GetAllSondajeVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
                }
                else
                {
                    //ObtenemosLasVersionesOffline
                    var datos = new SqliteServiceSondajeEnt();
                    resultSearch = (await datos.GetAllVersionSondaje(Guid.Parse(CurrentSondaje.iIdSondaje.ToString()))).ToList();

                    // Offline only, version 0 rows are dropped, so a sondaje stored locally only
                    // as version 0 gets no prompt; the online list is not filtered this way.
                    resultSearch = resultSearch.FindAll(x => x.fVersion > 0);
                }
                if (resultSearch != null && resultSearch.Count > 0) //En el caso haya más de una versión
                {

                    if (await page.DisplayAlert(Idiomas.TitPelbefenRegistro, Idiomas.MsgConfirmarRelogueo, Idiomas.MsgSi, Idiomas.MsgNo))
                    {
                        // The version is changed before navigation so the opened page works on the
                        // new version.
                        CurrentSondaje.fVersion = await ObtenerVersionRelogueo(CurrentSondaje.iIdSondaje);
                        CurrentSondaje.bEsRelogueo = true;
                        // Marks the navigation origin in shared state before pushing the page.
                        Variables.CurrentPage = "RelogueoCommand";
                        await page.Navigation.PushAsync(new ListEnvioSondajesLitologiaPage(CurrentSondaje));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the highest stored version plus 1, counting version 0 too. Example: versions 0,
        /// 1, 2 give 3. With a null id or no versions it returns 0.
        /// </summary>
        private async Task<double> ObtenerVersionRelogueo(Guid? iIdSondaje)
        {
            double resultado = 0;
            if (iIdSondaje != null)
            {
                List<SondajeEnt> resultSearch = new List<SondajeEnt>();
                if (Variables.OnLine)
                {
                    //ObtenemosLasVersionesServidor
                    ProcessAllDataServer service = new ProcessAllDataServer();
                    resultSearch = await service.GetAllSondajeVersion(Variables.CurrentSede, iIdSondaje.ToString(), "es-PE");
                }
                else
                {
                    //ObtenemosLasVersionesOffline
                    var datos = new SqliteServiceSondajeEnt();
                    resultSearch = (await datos.GetAllVersionSondaje(Guid.Parse(iIdSondaje.ToString()))).ToList();
                }
                if (resultSearch != null && resultSearch.Count > 0) //En el caso haya más de una versión
                {
                    //obtenemos la versión mas alta y le sumamos un 1
                    resultado = resultSearch.Select(x => x.fVersion).Max() + 1;
                }
            }
            return resultado;
        }

        public async Task FinishCommandExecute(Page page)
        {
            await page.Navigation.PushAsync(new ListSearchSondajePage());
        }
        #endregion

        /// <summary>
        /// Reconciles the local record with CurrentSondaje, which must have a non-null iIdSondaje.
        /// When versions match, only the sondaje is marked exported; otherwise the five logueo
        /// tables are switched from the stored version to the new one.
        /// </summary>
        internal async Task AcutalizarSondajeVersion(SondajeEnt CurrentSondaje)
        {
            SondajeEnt sondajeAux = new SondajeEnt();
            var datosSondaje = new SqliteServiceSondajeEnt();
            sondajeAux = await datosSondaje.Get(CurrentSondaje);

            // Example: stored version 1 and current version 2 take the else path, deactivating
            // version 1 rows and activating version 2 rows.
            if(sondajeAux.fVersion == CurrentSondaje.fVersion)
            {
                await new SqliteServiceSondajeEnt().UpdateExportado(CurrentSondaje.iIdSondaje.Value);
            }
            else
            {
                //Desactivamos sondaje Version
                await new SqliteServiceLogueoLitologiaEnt().ChangeStateAllBySondajeVersion(CurrentSondaje.iIdSondaje.Value, sondajeAux.fVersion, false);
                await new SqliteServiceLogueoLitologiaBrechaEnt().ChangeStateAllBySondajeVersion(CurrentSondaje.iIdSondaje.Value, sondajeAux.fVersion, false);
                await new SqliteServiceLogueoAlteracionEnt().ChangeStateAllBySondajeVersion(CurrentSondaje.iIdSondaje.Value, sondajeAux.fVersion, false);
                await new SqliteServiceLogueoMineralogiaEnt().ChangeStateAllBySondajeVersion(CurrentSondaje.iIdSondaje.Value, sondajeAux.fVersion, false);
                await new SqliteServiceLogueoEstructuraEnt().ChangeStateAllBySondajeVersion(CurrentSondaje.iIdSondaje.Value, sondajeAux.fVersion, false);

                // Runs after the old version's rows are deactivated and before the new version's
                // rows are activated.
                await new SqliteServiceSondajeEnt().UpdateExportadoVersion(CurrentSondaje.iIdSondaje.Value, CurrentSondaje.fVersion);

                //Activamos sondaje version nueva
                await new SqliteServiceLogueoLitologiaEnt().ChangeStateAllBySondajeVersion(CurrentSondaje.iIdSondaje.Value, CurrentSondaje.fVersion, true);
                await new SqliteServiceLogueoLitologiaBrechaEnt().ChangeStateAllBySondajeVersion(CurrentSondaje.iIdSondaje.Value, CurrentSondaje.fVersion, true);
                await new SqliteServiceLogueoAlteracionEnt().ChangeStateAllBySondajeVersion(CurrentSondaje.iIdSondaje.Value, CurrentSondaje.fVersion, true);
                await new SqliteServiceLogueoMineralogiaEnt().ChangeStateAllBySondajeVersion(CurrentSondaje.iIdSondaje.Value, CurrentSondaje.fVersion, true);
                await new SqliteServiceLogueoEstructuraEnt().ChangeStateAllBySondajeVersion(CurrentSondaje.iIdSondaje.Value, CurrentSondaje.fVersion, true);
            }
        }

        /// <summary>
        /// Returns true only when the current sede, found by iIdSede in the server or local sede
        /// list, has iIdOrigenSede 64. Any exception, a null list or a missing sede gives false.
        /// </summary>
        public async Task<bool> bMostrarColumnasOcultasPorOrigenSede()
        {
            bool resultado = false;//false = se ocultan views
            List<SedeEnt> lstSedes = new List<SedeEnt>();
            try
            {
                if (Variables.OnLine)
                {
                    ProcessAllDataServer service = new ProcessAllDataServer();
                    lstSedes = await service.GetAllSede(Variables.CurrentSede, "es-PE");
                }
                else
                {
                    var datos = new SqliteServiceSedeEnt();
                    // A result that is not a List<SedeEnt> becomes null and the method returns
                    // false.
                    lstSedes = await datos.GetAll() as List<SedeEnt>;
                }
                if (lstSedes != null)
                {
                    lstSedes = lstSedes.FindAll(x => x.iIdSede == Variables.CurrentSede.iIdSede);
                    if (lstSedes.Count > 0)
                    {
                        //Se ocultan vistas si el origen de la sede es 64.
                        resultado = lstSedes[0].iIdOrigenSede == 64;
                    }
                }
            }
            catch (Exception)
            {
            }
            return resultado;
        }
    }
}
