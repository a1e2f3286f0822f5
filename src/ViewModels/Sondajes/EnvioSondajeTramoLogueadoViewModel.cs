/*
 * Backs a Xamarin.Forms page that creates, edits or deletes one SondajeTramoLogueadoEnt under
 * CurrentSondaje: a Desde–Hasta range with a user picked from Geologos and an observation.
 * OnAppearing loads the prefix lists and users. When Variables.OnLine is set they come from the
 * server through ProcessAllDataServer; otherwise they come from the local SQLite services. It then
 * fills the form from CurrentSondajeTramoLogueado, or proposes Desde from the highest existing
 * Hasta. SaveCommandExecute runs ValidateSondajeTramoLogueado, which uses OnValidaRangos to reject
 * overlapping ranges, and then either sends the hole with its full range list through
 * SynchronizationViewModel or writes the row to SQLite and calls UpdateExportado.
 * DeleteCommandExecute follows the same two paths, and changing SelectedOpcion navigates to
 * another hole page.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Models.Seguridad;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    /// <summary>
    /// The mode is decided only by CurrentSondajeTramoLogueado: null means a new range is being
    /// created, non-null means that record is edited or deleted. The same view-model instance keeps
    /// its field values between appearances.
    /// </summary>
    public class EnvioSondajeTramoLogueadoViewModel : BaseViewModel
    {
        /// <summary>
        /// The page handed to the base is the one later used through page for every alert and
        /// navigation push. Each SQLite service here is a fresh instance owned by this view model.
        /// </summary>
        public EnvioSondajeTramoLogueadoViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;

            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceSondajeTramoLogueadoEnt = new SqliteServiceSondajeTramoLogueadoEnt();
            _sqliteServiceSistemaUsuarioEnt = new SqliteServiceSistemaUsuarioEnt();
        }

        /// <summary>
        /// Must be set before OnAppearing runs. Its vSondaje and iIdSondaje.Value are read without
        /// a null check on load, save, delete and validation.
        /// </summary>
        public SondajeEnt CurrentSondaje { get; set; }
        /// <summary>
        /// When set, its id, vUsuarioCreacion and dFechaCreacion are copied into the saved record,
        /// so an edit keeps the original creation data and only adds modification data.
        /// </summary>
        public SondajeTramoLogueadoEnt CurrentSondajeTramoLogueado { get; set; }
        /// <summary>
        /// Raised once per load with 1 when no range is being edited and 2 when one is, so a
        /// subscriber learns the mode.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);
        public event DelegateOptionMenu onOptionsMenu;
        /// <summary>
        /// Reentrancy guard for SaveCommandExecute. It is set on entry and cleared in finally, so a
        /// second tap while a save is still awaiting returns false at once.
        /// </summary>
        private bool EnEjecucion;

        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private SqliteServiceSondajeTramoLogueadoEnt _sqliteServiceSondajeTramoLogueadoEnt;
        private SqliteServiceSistemaUsuarioEnt _sqliteServiceSistemaUsuarioEnt;
        /// <summary>
        /// Used only on the online paths for reading holes, ranges, prefixes and users.
        /// </summary>
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        /// <summary>
        /// async void, so every exception must be caught inside. The catch shows ex.Message and
        /// finally clears IsBusy.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Variables.CurrentPage is global. If it already names this view model, the whole load
            // is skipped, so fields the user edited are not overwritten. A reload happens only
            // after some other code changes Variables.CurrentPage.
            if (Variables.CurrentPage == "EnvioSondajeTramoLogueadoViewModel")
                return;

            Variables.CurrentPage = "EnvioSondajeTramoLogueadoViewModel";

            IsBusy = true;
            try
            {
                if (CurrentSondaje != null)
                {
                    // The version is refreshed before anything else because
                    // FillSondajeTramoLogueado copies CurrentSondaje.fVersion into every record it
                    // builds.
                    CurrentSondaje.fVersion = await new General().obtenerVersionActualSondaje(CurrentSondaje);
                    CurrentSondaje.bEsRelogueo = false;
                }


                if (CurrentSondajeTramoLogueado == null)
                    onOptionsMenu?.Invoke(1);
                else
                    onOptionsMenu?.Invoke(2);

                VSondaje = CurrentSondaje.vSondaje;

                List<SistemaUsuarioEnt> listSistemaUsuario;

                // Online and offline loads fill the same properties but from different sources.
                // The online user list is not filtered by role, while FillGeologos keeps only rows
                // whose vRol contains GEOLOGO.
                if (Variables.OnLine)
                {
                    Prefijos = new List<SistemaPrefijoEnt>();

                    // Prefijos must hold the merged entity 59 and 82 lists before
                    // SelectedTiposRegistro is assigned, because that setter builds Opciones from
                    // Prefijos by iIdSistemaPrefijoPadre.
                    foreach (var entity in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59, "es-PE"))
                        Prefijos.Add(entity);

                    foreach (var entity in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 82, "es-PE"))
                        Prefijos.Add(entity);

                    await Task.Delay(500);

                    TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == 59L).ToList().ToObservableCollection();
                    // Setting the default type 262 fills Opciones. auxTipo is assigned only
                    // afterwards, so on a first load auxTipo is still null here and the setter
                    // does not reset SelectedOpcion.
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 262L).FirstOrDefault();

                    auxTipo = SelectedTiposRegistro;

                    // aux is set to option 2689 before SelectedOpcion is assigned the same entry.
                    // The setter then sees aux == SelectedOpcion and does not navigate; swapping
                    // these two lines would navigate away during load.
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2689L).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2689L).FirstOrDefault();

                    listSistemaUsuario = await processDataServer.GetAllSistemaUsuario(Variables.CurrentSede, "es-PE");

                    Geologos = listSistemaUsuario.ToObservableCollection();
                    Geologos.ToList().ForEach(x => { x.vUsuario.Trim(); });
                }
                else
                {
                    // The offline order mirrors the online one: types first (which fills
                    // Opciones), then auxTipo, then aux before SelectedOpcion to suppress
                    // navigation.
                    await FillTiposRegistro();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 262L).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;

                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2689L).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2689L).FirstOrDefault();

                    await FillGeologos();
                }

                if (CurrentSondajeTramoLogueado != null)
                {
                    Desde = CurrentSondajeTramoLogueado.fDesde.ToString();
                    Hasta = CurrentSondajeTramoLogueado.fHasta.ToString();
                    // auxDesde and auxHasta remember the loaded bounds so validation can skip the
                    // overlap check when neither changed. For example, fDesde 10.5 gives "10.5",
                    // and an untouched field parses back to 10.5 and formats as "10.5", which
                    // matches.
                    auxDesde = Desde;
                    auxHasta = Hasta;

                    // The match trims and upper-cases both the list entry and the stored name.
                    SelectedGeologo = geologos.Where(x => x.vUsuario.Trim().ToUpper() == CurrentSondajeTramoLogueado.vGeologo.Trim().ToUpper()).FirstOrDefault();

                    // GeologoText is only set when a list entry matched the stored name. Otherwise
                    // it keeps its previous value and SelectedGeologo stays null, which validation
                    // will later reject.
                    Observacion = CurrentSondajeTramoLogueado.vObservacion;

                    if (SelectedGeologo != null)
                        GeologoText = SelectedGeologo.vUsuario;
                }
                else
                {
                    // Create mode: Desde is proposed so the new range starts where the deepest
                    // existing one ends. Hasta is not touched here.
                    SondajeTramoLogueadoEnt lastElement = null;

                    List<SondajeTramoLogueadoEnt> result = new List<SondajeTramoLogueadoEnt>();
                    if (Variables.OnLine)
                    {
                        // Both sources sort by fHasta descending and take the first. For example,
                        // ranges 0–5 and 5–12.3 give lastElement 5–12.3, so Desde becomes "12.3".
                        result = await processDataServer.GetAllSondajeTramoLogueado(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");

                        // El último registro
                        lastElement = result.OrderByDescending(x => x.fHasta).FirstOrDefault();
                    }
                    else
                    {

                        var getAllLocal = await _sqliteServiceSondajeTramoLogueadoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                        // El último registro
                        var localLastElement = getAllLocal.OrderByDescending(x => x.fHasta).FirstOrDefault();

                        result = getAllLocal;
                        lastElement = localLastElement;
                    }


                    // With no ranges the first one starts at "0". If any exist, the next check
                    // overwrites Desde with the last fHasta.
                    if (result.Count < 1)
                        Desde = "0";

                    if (lastElement != null)
                        Desde = lastElement.fHasta.ToString();
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// These start empty, so in create mode any parsed Desde formats to a non-empty string that
        /// differs, and the overlap check always runs.
        /// </summary>
        string auxDesde = string.Empty;
        string auxHasta = string.Empty;
        /// <summary>
        /// Returns false when re-entered, when validation or one of the precondition checks stops
        /// it, or when an exception is caught. Otherwise it returns true after the online or
        /// offline branch finishes.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            if (EnEjecucion)
                return false;

            try
            {
                EnEjecucion = true;
                // IsBusyPopUp is cleared before each alert on an early exit, and cleared again in
                // finally, so no exit leaves it set.
                IsBusyPopUp = true;

                if (await ValidateSondajeTramoLogueado())
                {
                    SondajeTramoLogueadoEnt entityToStore = new SondajeTramoLogueadoEnt();

                    if (Variables.OnLine)
                    {
                        // Online saving needs three server facts: the hole is not blocked (judged
                        // on the first row returned), and at least one collar and one survey row
                        // exist. Each failure shows its own message and returns false.
                        List<SondajeEnt> result = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");

                        List<SondajeCollarEnt> SondajeCollarEntity = await processDataServer.GetAllSondajeCollar(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");

                        List<SondajeSurveyEnt> SondajeSurveyEntity = await processDataServer.GetAllSondajeSurvey(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");

                        if (result.Count > 0 && result.FirstOrDefault().bBloqueado)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                            return false;
                        }

                        if (SondajeCollarEntity.Count == 0)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar), Idiomas.MsgOk);
                            return false;
                        }

                        if (SondajeSurveyEntity.Count == 0)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitSurvey), Idiomas.MsgOk);
                            return false;
                        }

                        // This instance is created with a null page and is only used for
                        // ServiceSendDataSondajeVersion.
                        SynchronizationViewModel service = new SynchronizationViewModel(null);

                        EnviarSondajesEnt enviarSondajesEnt = new EnviarSondajesEnt();

                        SondajeEnt sondajeEnt = new SondajeEnt();

                        enviarSondajesEnt.Sede = Variables.CurrentSede;

                        // The hole is fetched again rather than reusing result. Status and
                        // SendTask are set on this fetched copy, which becomes the payload's
                        // Sondaje.
                        List<SondajeEnt> res = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                        sondajeEnt = res.FirstOrDefault();

                        sondajeEnt.Status = true;
                        sondajeEnt.SendTask = -2;

                        enviarSondajesEnt.Sondaje = sondajeEnt;

                        // The payload carries the server's whole range list for the hole, not only
                        // the edited row. A new row is appended, while an edited row replaces its
                        // match by id.
                        List<SondajeTramoLogueadoEnt> getAll = await processDataServer.GetAllSondajeTramoLogueado(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                        enviarSondajesEnt.SondajesTramoLogueado = getAll;

                        if (CurrentSondajeTramoLogueado == null)
                        {
                            entityToStore = FillSondajeTramoLogueado(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);

                            enviarSondajesEnt.SondajesTramoLogueado.Add(entityToStore);
                        }
                        else
                        {
                            entityToStore = FillSondajeTramoLogueado(CurrentSondajeTramoLogueado.iIdSondajeTramoLogueado.Value,
                                                                     CurrentSondajeTramoLogueado.vUsuarioCreacion,
                                                                     CurrentSondajeTramoLogueado.dFechaCreacion.Value,
                                                                     Variables.CurrentUsuario.vUsuario,
                                                                     new General().GetCurrentDate());

                            // The match is removed and the new copy appended at the end, so list
                            // order changes. If no id matches, the edited row is not put into the
                            // payload.
                            for (int i = 0; i < enviarSondajesEnt.SondajesTramoLogueado.Count; i++)
                            {
                                if (enviarSondajesEnt.SondajesTramoLogueado[i].iIdSondajeTramoLogueado == entityToStore.iIdSondajeTramoLogueado)
                                {
                                    enviarSondajesEnt.SondajesTramoLogueado.RemoveAt(i);
                                    enviarSondajesEnt.SondajesTramoLogueado.Add(entityToStore);
                                    break;
                                }
                            }
                        }

                        // After the send, a true result shows success and opens the list page; a
                        // false result shows a generic error.
                        bool result1 = await service.ServiceSendDataSondajeVersion(enviarSondajesEnt);

                        IsBusyPopUp = false;
                        if (result1)
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitTramoLogueado), Idiomas.MsgOk);
                            // Pushes the list page for the same hole onto the navigation stack
                            // rather than popping back.
                            await page.Navigation.PushAsync(new ListEnvioSondajeTramoLogueadoPage(CurrentSondaje));
                        }
                        else
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                    }
                    else
                    {
                        // Offline saving repeats the collar and survey checks against SQLite, but
                        // there is no blocked-hole check on this path.
                        SqliteServiceSondajeCollarEnt _sqliteServiceSondajeCollarEnt = new SqliteServiceSondajeCollarEnt();
                        List<SondajeCollarEnt> SondajeCollarEntity = await _sqliteServiceSondajeCollarEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                        SqliteServiceSondajeSurveyEnt _sqliteServiceSondajeSurveyEnt = new SqliteServiceSondajeSurveyEnt();
                        List<SondajeSurveyEnt> SondajeSurveyEntity = await _sqliteServiceSondajeSurveyEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                        if (SondajeCollarEntity.Count == 0)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar), Idiomas.MsgOk);
                            return false;
                        }

                        if (SondajeSurveyEntity.Count == 0)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitSurvey), Idiomas.MsgOk);
                            return false;
                        }

                        // A new row gets a fresh Guid and is inserted. An edited row keeps its id
                        // and is updated in place.
                        if (CurrentSondajeTramoLogueado == null)
                        {
                            entityToStore = FillSondajeTramoLogueado(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);

                            await _sqliteServiceSondajeTramoLogueadoEnt.Insert(entityToStore);
                        }
                        else
                        {
                            entityToStore = FillSondajeTramoLogueado(CurrentSondajeTramoLogueado.iIdSondajeTramoLogueado.Value,
                                                                     CurrentSondajeTramoLogueado.vUsuarioCreacion,
                                                                     CurrentSondajeTramoLogueado.dFechaCreacion.Value,
                                                                     Variables.CurrentUsuario.vUsuario,
                                                                     new General().GetCurrentDate());

                            await _sqliteServiceSondajeTramoLogueadoEnt.Update(entityToStore);
                        }

                        SqliteServiceSondajeEnt _sqliteServiceSondajeEnt = new SqliteServiceSondajeEnt();
                        // After every local write the hole itself is passed to UpdateExportado.
                        await _sqliteServiceSondajeEnt.UpdateExportado(CurrentSondaje.iIdSondaje.Value);

                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitTramoLogueado), Idiomas.MsgOk);
                        await page.Navigation.PushAsync(new ListEnvioSondajeTramoLogueadoPage(CurrentSondaje));
                    }
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                EnEjecucion = false;
                IsBusyPopUp = false;
            }
            // Reached only after the catch, so an exception yields false once finally has cleared
            // the flags.
            return false;
        }

        /// <summary>
        /// Does nothing in create mode. In edit mode it acts only after the user confirms the Si/No
        /// dialog.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentSondajeTramoLogueado != null)
                {
                    var result = await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitTramoLogueado), Idiomas.MsgSi, Idiomas.MsgNo);

                    if (result)
                    {
                        if (Variables.OnLine)
                        {
                            // As in saving, a blocked hole (first row returned) stops the delete
                            // before anything is sent.
                            List<SondajeEnt> resultData = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");

                            if (resultData.Count > 0 && resultData.FirstOrDefault().bBloqueado)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                return;
                            }

                            EnviarSondajesEnt enviarSondajesEnt = new EnviarSondajesEnt();
                            enviarSondajesEnt.Sede = Variables.CurrentSede;

                            SondajeEnt sondajeEnt = new SondajeEnt();

                            List<SondajeEnt> res = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                            sondajeEnt = res.FirstOrDefault();

                            sondajeEnt.Status = true;
                            sondajeEnt.SendTask = -2;
                            // bDeleteTramo starts false and becomes true only when the current row
                            // is found and removed from the list, so the payload shows whether a
                            // removal happened.
                            sondajeEnt.bDeleteTramo = false;

                            enviarSondajesEnt.Sondaje = sondajeEnt;

                            List<SondajeTramoLogueadoEnt> getAll = await processDataServer.GetAllSondajeTramoLogueado(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                            enviarSondajesEnt.SondajesTramoLogueado = getAll;

                            // Every remaining row is sent with bExportado cleared.
                            enviarSondajesEnt.SondajesTramoLogueado.ForEach(x =>
                            {
                                x.bExportado = false;
                            });

                            for (int i = 0; i < enviarSondajesEnt.SondajesTramoLogueado.Count; i++)
                            {
                                if (enviarSondajesEnt.SondajesTramoLogueado[i].iIdSondajeTramoLogueado == CurrentSondajeTramoLogueado.iIdSondajeTramoLogueado)
                                {
                                    enviarSondajesEnt.SondajesTramoLogueado.RemoveAt(i);
                                    enviarSondajesEnt.Sondaje.bDeleteTramo = true;
                                    break;
                                }
                            }

                            SynchronizationViewModel service = new SynchronizationViewModel(null);

                            bool resultDataService = await service.ServiceSendDataSondajeVersion(enviarSondajesEnt);
                            enviarSondajesEnt = null;

                            // On a failed send the method returns without navigating. On success,
                            // or after the local removal, it falls through to the list page.
                            if (!resultDataService)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                                return;
                            }
                        }
                        else
                        {
                            // Offline deletion removes the local row and then passes the hole to
                            // UpdateExportado, the same way a local save does.
                            await _sqliteServiceSondajeTramoLogueadoEnt.Remove(CurrentSondajeTramoLogueado);

                            SqliteServiceSondajeEnt _sqliteServiceSondajeEnt = new SqliteServiceSondajeEnt();
                            await _sqliteServiceSondajeEnt.UpdateExportado(CurrentSondaje.iIdSondaje.Value);
                        }

                        await page.Navigation.PushAsync(new ListEnvioSondajeTramoLogueadoPage(CurrentSondaje));
                    }
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Builds the record from the form. Desde and Hasta go through ParseCultureString before
        /// double.Parse, and vGeologo is read from SelectedGeologo. Callers run it only after
        /// validation has confirmed both numbers, Hasta &gt; Desde and a selected user. Every
        /// record built here has bExportado false and bActivo true.
        /// </summary>
        private SondajeTramoLogueadoEnt FillSondajeTramoLogueado(Guid id, string usuarioCreacion, DateTime fechaCreacion, string usuarioModificacion, DateTime? fechaModificacion)
        {
            var sondajeTramoLogueado = new SondajeTramoLogueadoEnt()
            {
                iIdSondajeTramoLogueado = id,
                iIdSondaje = CurrentSondaje.iIdSondaje,
                fDesde = double.Parse(Desde.ParseCultureString()),
                fHasta = double.Parse(Hasta.ParseCultureString()),
                vGeologo = SelectedGeologo.vUsuario,
                fVersion = CurrentSondaje.fVersion,
                bExportado = false,
                bActivo = true,
                vObservacion = Observacion,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModificacion,
                dFechaModificacion = fechaModificacion
            };

            return sondajeTramoLogueado;
        }
        /// <summary>
        /// Holds the text for the conflicting range found by the last OnValidaRangos call that
        /// returned true. It is read right after that call.
        /// </summary>
        string MsgValidacionTramos = string.Empty;
        /// <summary>
        /// Treats ranges as half-open [fDesde, fHasta), so touching ranges are allowed. It stops at
        /// the first conflict. With 5–10 stored, a new 10–15 passes all four tests, while 8–12
        /// fails the first and 2–20 fails the third. A null bound makes every lifted comparison
        /// false, so that bound never triggers a branch.
        /// </summary>
        bool OnValidaRangos(double? desde, double? hasta, List<SondajeTramoLogueadoEnt> tramos)
        {
            bool result = false;
            foreach (var item in tramos)
            {
                // The new start lies inside the stored range.
                if (desde >= item.fDesde && desde < item.fHasta)
                {
                    result = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta);
                    break;
                }
                else if (hasta > item.fDesde && hasta <= item.fHasta)
                {
                    result = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta);
                    break;
                }
                else if (item.fDesde >= desde && item.fDesde < hasta)
                {
                    result = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta);
                    break;
                }
                else if (item.fHasta > desde && item.fHasta <= hasta)
                {
                    result = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// The checks run in order: Desde numeric, Hasta numeric, Hasta &gt; Desde, no overlap, and
        /// a selected user. The first failure shows its alert and returns false. Any exception
        /// returns false with no alert.
        /// </summary>
        private async Task<bool> ValidateSondajeTramoLogueado()
        {
            try
            {
                double dDesde;
                if (!double.TryParse(Desde, out dDesde))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDesde), Idiomas.MsgOk);
                    return false;
                }

                double dHasta;
                if (!double.TryParse(Hasta, out dHasta))
                {
                    IsBusyPopUp = false;

                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitHasta), Idiomas.MsgOk);
                    return false;
                }

                // Equal bounds are rejected too, so 5–5 fails here.
                if (dHasta <= dDesde)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidacionHasta, Idiomas.MsgOk);
                    return false;
                }

                // In edit mode with both bounds unchanged, the range list is not fetched at all
                // and no overlap is checked.
                if (auxDesde != dDesde.ToString() || auxHasta != dHasta.ToString())
                {
                    List<SondajeTramoLogueadoEnt> lista = null;
                    if (Variables.OnLine)
                    {
                        lista = await processDataServer.GetAllSondajeTramoLogueado(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                    }
                    else
                    {
                        lista = await _sqliteServiceSondajeTramoLogueadoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                    }
                    // The edited record is excluded so that it does not clash with its own old
                    // bounds. Without this, changing 5–10 to 5–12 would report an overlap with
                    // itself.
                    if (CurrentSondajeTramoLogueado != null)
                        lista = lista.Where(x => x.iIdSondajeTramoLogueado != CurrentSondajeTramoLogueado.iIdSondajeTramoLogueado).ToList();

                    if (OnValidaRangos(dDesde, dHasta, lista.ToList()))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionTramos, Idiomas.MsgOk);
                        return false;
                    }
                }

                // The user is checked last, so numeric and overlap messages appear before this
                // one.
                if (SelectedGeologo == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelGeologo, Idiomas.MsgOk);
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Offline, Prefijos gets every local prefix row, while TiposRegistro keeps only entity 59.
        /// The SelectedTiposRegistro setter still finds child options in the full list.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var response = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = response as List<SistemaPrefijoEnt>;
            List<SistemaPrefijoEnt> query;

            query = Prefijos.Where(x => x.iIdSistemaEntidad == 59L).ToList();

            TiposRegistro = query.ToObservableCollection();
        }

        /// <summary>
        /// Only users whose vRol, upper-cased, contains GEOLOGO are offered.
        /// </summary>
        private async Task FillGeologos()
        {
            var response = await _sqliteServiceSistemaUsuarioEnt.GetAll();

            Geologos = response.Where(x => x.vRol.ToUpper().Contains("GEOLOGO")).ToList().ToObservableCollection();
        }

        /// <summary>
        /// Each command is built once on first access and cached in its backing field.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                // The Command wrapper discards the bool result; only the alerts and navigation
                // inside reach the user.
                return _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandExecute()));
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandExecute()));
            }
        }

        /// <summary>
        /// Pushes a new search page instead of popping this one.
        /// </summary>
        public ICommand FinishCommand
        {
            get
            {
                return _finishCommand ?? (_finishCommand = new Command(async () =>
                        await page.Navigation.PushAsync(new ListSearchSondajePage())
                   ));
            }
        }

        /// <summary>
        /// Source list for Opciones. It must be filled before a type is selected.
        /// </summary>
        private List<SistemaPrefijoEnt> Prefijos = new List<SistemaPrefijoEnt>();
        /// <summary>
        /// Last option acted on. SelectedOpcion navigates only when a new value differs from it.
        /// </summary>
        private SistemaPrefijoEnt aux;
        /// <summary>
        /// Type set during load. Changing the type away from it resets SelectedOpcion to the first
        /// child option.
        /// </summary>
        private SistemaPrefijoEnt auxTipo;

        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;

        ObservableCollection<SistemaUsuarioEnt> geologos;
        public ObservableCollection<SistemaUsuarioEnt> Geologos
        {
            get { return geologos; }
            set { SetProperty(ref geologos, value); }
        }

        SistemaUsuarioEnt selectedGeologo;
        public SistemaUsuarioEnt SelectedGeologo
        {
            get { return selectedGeologo; }
            set { SetProperty(ref selectedGeologo, value); }
        }

        string desde = string.Empty;
        public string Desde
        {
            get { return desde; }
            set { SetProperty(ref desde, value); }
        }

        string hasta = string.Empty;
        public string Hasta
        {
            get { return hasta; }
            set { SetProperty(ref hasta, value); }
        }

        string observacion = string.Empty;
        public string Observacion
        {
            get { return observacion; }
            set { SetProperty(ref observacion, value); }
        }

        ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }

        SistemaPrefijoEnt selectedTiposRegistro;
        /// <summary>
        /// For example, on load auxTipo is null, so only Opciones is rebuilt. If the user later
        /// picks a type other than 262, Opciones is rebuilt and SelectedOpcion jumps to its first
        /// entry, which navigates if that entry differs from aux.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);

                if (SelectedTiposRegistro != null)
                {
                    Opciones = Prefijos.Where(x => x.iIdSistemaPrefijoPadre == SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();

                    if (auxTipo != null && auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                        SelectedOpcion = opciones.FirstOrDefault();
                }
            }
        }

        ObservableCollection<SistemaPrefijoEnt> opciones;
        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get { return opciones; }
            set { SetProperty(ref opciones, value); }
        }

        SistemaPrefijoEnt selectedOpcion;
        public SistemaPrefijoEnt SelectedOpcion
        {
            get { return selectedOpcion; }
            set
            {
                SetProperty(ref selectedOpcion, value);

                // On load aux already equals option 2689, so nothing happens. Picking another
                // option updates aux and calls NavigateTo.ToSondajePage with the current hole;
                // picking 2689 again afterwards navigates too, because aux is no longer 2689.
                if (aux != SelectedOpcion && SelectedOpcion != null)
                {
                    aux = SelectedOpcion;

                    if (CurrentSondaje != null)
                        NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                }
            }
        }

        string vSondaje = string.Empty;
        public string VSondaje
        {
            get { return vSondaje; }
            set { SetProperty(ref vSondaje, value); }
        }

        /// <summary>
        /// Set only in edit mode, and only when a user matching the stored name was found.
        /// </summary>
        public string geologoText = string.Empty;
        public string GeologoText
        {
            get { return geologoText; }
            set { SetProperty(ref geologoText, value); }
        }

        /// <summary>
        /// Labels append ": " for read-only captions and "(*)" for Desde, Hasta and Geologo, the
        /// three fields validation requires.
        /// </summary>
        public string TitOpciones
        {
            get { return string.Format("{0}: ", Idiomas.TitOpciones); }
        }

        public string TitNroSondaje
        {
            get { return string.Format("{0}: ", Idiomas.TitNroSondaje); }
        }

        public string TitDesde
        {
            get { return string.Format("{0} (*)", Idiomas.TitDesde); }
        }

        public string TitHasta
        {
            get { return string.Format("{0} (*)", Idiomas.TitHasta); }
        }

        public string TitGeologo
        {
            get { return string.Format("{0} (*)", Idiomas.TitGeologo); }
        }

        public string TitSelGeologo
        {
            get { return Idiomas.TitSelGeologo; }
        }

        public string TitObservacion
        {
            get { return Idiomas.TitObservacion; }
        }

        /// <summary>
        /// Both version flags are fixed at false, so any version control bound to them stays hidden
        /// and disabled.
        /// </summary>
        public bool IsVisibleVersion
        {
            get { return false; }
        }

        public bool IsEnabledVersion
        {
            get { return false; }
        }
    }
}
