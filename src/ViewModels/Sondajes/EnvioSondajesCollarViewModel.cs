/*
 * Drives the screen that creates, edits and deletes one collar (coordinate) record of a drill hole
 * and then sends it. OnAppearing loads the prefix catalogs, either from the server when
 * Variables.OnLine is set or from SQLite, and fills the pickers and text fields.
 * SaveCommandExecute and DeleteCommandExecute then follow one of two paths. Online, they rebuild
 * the hole's full collar list from the server, change it, and post it through
 * SynchronizationViewModel. Offline, they write SQLite and recompute the hole's coordinates and
 * its depth-0 survey. The aux, auxTipo and coordenadaAux fields remember earlier selections so
 * that property setters can tell a user change from an initial load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameVia.Helpers;
using Xamarin.Forms;
using DrameVia.Views;
using DrameVia.Models.Geologia;
using DrameVia.Common;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Services.Sqlite;
using System.Collections.ObjectModel;
using DrameVia.ViewModels.Base;

namespace DrameVia.ViewModels.Sondajes
{
    public class EnvioSondajesCollarViewModel : BaseViewModel
    {
        /// <summary>
        /// Re-entrancy flag for SaveCommandExecute. It is set while a save runs so that a second
        /// tap returns false at once, and the finally block always clears it.
        /// </summary>
        private bool EnEjecucion = false;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private SqliteServiceSondajeCollarEnt _sqliteServiceSondajeCollarEnt;
        private SqliteServiceSondajeSurveyEnt _sqliteServiceSondajeSurveyEnt;
        private SqliteServiceSondajeEnt _sqliteServiceSondajeEnt;
        public SondajeEnt CurrentSondaje { get; set; }
        public SondajeCollarEnt CurrentSondajeCollar { get; set; }
        /// <summary>
        /// Server gateway shared by loading, validation, saving and deletion on the online path.
        /// Each call passes the current site and the fixed culture "es-PE".
        /// </summary>
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        /// <summary>
        /// Combined catalog of every prefix this screen filters on. Online it holds the four entity
        /// groups fetched one by one; offline it holds the whole local table. The
        /// SelectedTiposRegistro setter and the Fill methods all read it, so it must be filled
        /// before they run.
        /// </summary>
        private List<SistemaPrefijoEnt> Prefijos { set; get; }
        /// <summary>
        /// Last option that caused navigation, or was preset to block it. SelectedOpcion only
        /// navigates when a new value differs from this one.
        /// </summary>
        private SistemaPrefijoEnt aux = null;
        /// <summary>
        /// Record type that was selected when the screen loaded. SelectedTiposRegistro resets the
        /// option only when the user picks a different type.
        /// </summary>
        private SistemaPrefijoEnt auxTipo = null;
        /// <summary>
        /// Coordinate type the collar had when it was loaded. For a new collar it stays an empty
        /// entity, so the duplicate-type check in ValidateSondajeCollar still runs.
        /// </summary>
        private SistemaPrefijoEnt coordenadaAux = null;
        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;

        /// <summary>
        /// All SQLite services are created here once and reused by every load, save and delete on
        /// this instance.
        /// </summary>
        public EnvioSondajesCollarViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceSondajeCollarEnt = new SqliteServiceSondajeCollarEnt();
            _sqliteServiceSondajeEnt = new SqliteServiceSondajeEnt();
            _sqliteServiceSondajeSurveyEnt = new SqliteServiceSondajeSurveyEnt();
            coordenadaAux = new SistemaPrefijoEnt();
        }

        /// <summary>
        /// Runs on every appearance but initialises only once per visit. Variables.CurrentPage is
        /// set to this view model's name, so a later call that finds that name already set returns
        /// early and keeps the user's edits.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            if (Variables.CurrentPage == "EnvioSondajesCollarViewModel")
                return;

            Variables.CurrentPage = "EnvioSondajesCollarViewModel";

            IsBusy = true;

            try
            {
                // The hole's version is refreshed here because FillSondajeCollar copies
                // CurrentSondaje.fVersion into every collar it builds.
                if (CurrentSondaje != null)
                {
                    CurrentSondaje.fVersion = await (new General()).obtenerVersionActualSondaje(CurrentSondaje);
                    CurrentSondaje.bEsRelogueo = false;
                }

                // Tells the page which menu to show: 1 when no collar was passed in (create mode)
                // and 2 when an existing collar is being edited.
                if (CurrentSondajeCollar == null)
                    onOptionsMenu?.Invoke(1);
                else
                    onOptionsMenu?.Invoke(2);

                VSondaje = CurrentSondaje.vSondaje;

                // Online, each entity group is requested separately and appended to one list. The
                // later filters then separate them again by iIdSistemaEntidad.
                if (Variables.OnLine)
                {
                    Prefijos = new List<SistemaPrefijoEnt>();
                    foreach (SistemaPrefijoEnt item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (int)SistemaPrefijoEnt.Entidad.SistemaCoordenadas, "es-PE"))
                    {
                        Prefijos.Add(item);
                    }
                    foreach (SistemaPrefijoEnt item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (int)SistemaPrefijoEnt.Entidad.TipoSondaje, "es-PE"))
                    {
                        Prefijos.Add(item);
                    }
                    foreach (SistemaPrefijoEnt item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (int)SistemaPrefijoEnt.Entidad.TipoCoordenada, "es-PE"))
                    {
                        Prefijos.Add(item);
                    }
                    foreach (SistemaPrefijoEnt item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (int)SistemaPrefijoEnt.Entidad.Metodo, "es-PE"))
                    {
                        Prefijos.Add(item);
                    }

                    await Task.Delay(500);
                    TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == (int)SistemaPrefijoEnt.Entidad.SistemaCoordenadas).ToObservableCollection();
                    TiposCoordenadas = Prefijos.Where(x => x.iIdSistemaEntidad == (int)SistemaPrefijoEnt.Entidad.TipoCoordenada).ToObservableCollection();
                    List<SistemaPrefijoEnt> prefijos1 = Prefijos.Where(x => x.iIdSistemaEntidad == (int)SistemaPrefijoEnt.Entidad.Metodo).ToList();
                    // Adds a placeholder entry with the init-picker text and no prefix id, so the
                    // method picker has a neutral choice. Sorting by vDescripcion places it among
                    // the real methods alphabetically.
                    prefijos1.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = (int)SistemaPrefijoEnt.Entidad.Metodo });
                    Metodos = prefijos1.OrderBy(e => e.vDescripcion).ToObservableCollection();
                    // The order of the next lines matters. Setting SelectedTiposRegistro fills
                    // Opciones while auxTipo still holds its old value, so the option is not
                    // reset. Then aux is preset to the collar option before SelectedOpcion is
                    // assigned, which makes the SelectedOpcion setter see no change and not
                    // navigate away from this screen.
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)SistemaPrefijoEnt.TipoRegistroSondaje.CollarCoordenadas).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == (int)SistemaPrefijoEnt.OpcionSondaje.SondajeCollar).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == (int)SistemaPrefijoEnt.OpcionSondaje.SondajeCollar).FirstOrDefault();
                }
                else
                {
                    // Offline, FillTiposRegistro must run first because it loads Prefijos.
                    // FillTiposCoordenadas and FillMetodos then only filter that list.
                    await FillTiposRegistro();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)SistemaPrefijoEnt.TipoRegistroSondaje.CollarCoordenadas).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == (int)SistemaPrefijoEnt.OpcionSondaje.SondajeCollar).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == (int)SistemaPrefijoEnt.OpcionSondaje.SondajeCollar).FirstOrDefault();
                    FillTiposCoordenadas();
                    FillMetodos();
                }
                
                // Edit mode copies the stored collar into the bindable fields. coordenadaAux keeps
                // the original coordinate type so that saving without changing the type does not
                // fail the duplicate check.
                if (CurrentSondajeCollar != null)
                {
                    SelectedTipoCoordenada = tiposCoordenadas.Where(x => x.iIdSistemaPrefijo == CurrentSondajeCollar.iIdTipoCoordenada).FirstOrDefault();
                    coordenadaAux = SelectedTipoCoordenada;
                    // Numbers are shown with ToString in the current culture. On save they are
                    // parsed back through ParseCultureString.
                    Este = CurrentSondajeCollar.fEste.ToString();
                    Norte = CurrentSondajeCollar.fNorte.ToString();
                    Elevacion = CurrentSondajeCollar.fCota.ToString();
                    Azimuth = CurrentSondajeCollar.fAzimuth.ToString();
                    Dip = CurrentSondajeCollar.fDip.ToString();
                    SelectedMetodo = metodos.Where(x => x.iIdSistemaPrefijo == CurrentSondajeCollar.iIdMetodo).FirstOrDefault();

                    // The picker captions are set separately from the selected items so the page
                    // can show the chosen descriptions as text.
                    if (SelectedTipoCoordenada != null)
                        if (SelectedTipoCoordenada.iIdSistemaPrefijo != null)
                            TipoCoordenadaText = SelectedTipoCoordenada.vDescripcion;

                    if (SelectedMetodo != null)
                        if (SelectedMetodo.iIdSistemaPrefijo != null)
                            MetodoText = SelectedMetodo.vDescripcion;
                }
            }
            catch (Exception ex)
            {
                // Any load failure is shown as an alert with the exception message. The finally
                // block still clears IsBusy, so the screen never stays in its busy state.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns false when a save is already running, when validation fails, or when an
        /// exception occurs. Returns true after the online send has been attempted, or after an
        /// offline save has finished. In every case the finally block clears the busy popup and the
        /// re-entrancy flag.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            if (EnEjecucion)
                return false;

            try
            {
                EnEjecucion = true;
                IsBusyPopUp = true;
                // Validation shows its own alerts. An early return here still passes through
                // finally.
                bool isSave = await ValidateSondajeCollar();
                if (isSave == false)
                    return false;

                SondajeCollarEnt sondajeCollarEnt = new SondajeCollarEnt();

                if (Variables.OnLine)
                {
                    // Online, nothing is written locally. The server's current hole and its full
                    // collar list are loaded, and the whole set is sent back as one payload.
                    await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");

                    SynchronizationViewModel syncViewModel = new SynchronizationViewModel(null);
                    EnviarSondajesEnt enviarSondajesEnt = new EnviarSondajesEnt();
                    SondajeEnt sondajeEnt = new SondajeEnt();
                    enviarSondajesEnt.Sede = Variables.CurrentSede;
                    sondajeEnt = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                    // Status and SendTask mark the payload as a collar-level send for this hole.
                    sondajeEnt.Status = true;
                    sondajeEnt.SendTask = (int)SondajeEnt.CollarSendCollar.BySondajeCollar;
                    enviarSondajesEnt.Sondaje = sondajeEnt;
                    enviarSondajesEnt.SondajesCollar = await processDataServer.GetAllSondajeCollar(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");

                    // A new collar gets a fresh Guid and creation stamps. An edited one keeps its
                    // id and creation user and date and gains modification stamps.
                    if (CurrentSondajeCollar == null)
                    {
                        sondajeCollarEnt = FillSondajeCollar(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, default(DateTime?));
                        enviarSondajesEnt.SondajesCollar.Add(sondajeCollarEnt);
                    }
                    else
                    {
                        sondajeCollarEnt = FillSondajeCollar(CurrentSondajeCollar.iIdSondajeCollar.Value, CurrentSondajeCollar.vUsuarioCreacion, CurrentSondajeCollar.dFechaCreacion.Value,
                            Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());

                        // The edited collar replaces the server copy with the same id by removing
                        // it and appending the new one, so it ends up last in the list. If no
                        // server entry matches, the list is sent without it.
                        for (int i = 0; i < enviarSondajesEnt.SondajesCollar.Count; i++)
                        {
                            if (enviarSondajesEnt.SondajesCollar[i].iIdSondajeCollar == sondajeCollarEnt.iIdSondajeCollar)
                            {
                                enviarSondajesEnt.SondajesCollar.RemoveAt(i);
                                enviarSondajesEnt.SondajesCollar.Add(sondajeCollarEnt);
                                break;
                            }
                        }
                    }

                    // The online branch returns true whether or not this send succeeded. The
                    // result is only reported through the alert, and navigation to the list
                    // happens only on success.
                    bool synced = await syncViewModel.ServiceSendDataSondajeVersion(enviarSondajesEnt);
                    IsBusyPopUp = false;

                    if (synced)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitCollar), Idiomas.MsgOk);
                        await page.Navigation.PushAsync(new ListEnvioSondajesCollarPage(CurrentSondaje));
                    }
                    else
                        await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);

                    return true;
                }

                // Offline path: the collar is inserted or updated in SQLite with the same id and
                // stamp rules as the online path.
                if (CurrentSondajeCollar == null)
                {
                    sondajeCollarEnt = FillSondajeCollar(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, default(DateTime?));
                    await _sqliteServiceSondajeCollarEnt.Insert(sondajeCollarEnt);
                }
                else
                {
                    sondajeCollarEnt = FillSondajeCollar(CurrentSondajeCollar.iIdSondajeCollar.Value, CurrentSondajeCollar.vUsuarioCreacion, CurrentSondajeCollar.dFechaCreacion.Value,
                        Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                    await _sqliteServiceSondajeCollarEnt.Update(sondajeCollarEnt);
                }

                // The hole is marked as not exported, both in memory and through UpdateExportado,
                // so that it is picked up by a later sync. UpdatecoordenadaAndSurvey must run
                // after the collar write because it reads the stored collars.
                CurrentSondaje.bExportado = false;
                await new SqliteServiceSondajeEnt().UpdateExportado(CurrentSondaje.iIdSondaje.Value);
                await UpdatecoordenadaAndSurvey();

                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitCollar), Idiomas.MsgOk);
                await page.Navigation.PushAsync(new ListEnvioSondajesCollarPage(CurrentSondaje));

                return true;
            }
            catch (Exception ex)
            {
                // Closes the popup before the alert so the error message is visible.
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                return false;
            }
            finally
            {
                EnEjecucion = false;
                IsBusyPopUp = false;
            }
        }

        /// <summary>
        /// Recomputes the hole's stored position from its local collars. The collar with the
        /// highest iIdTipoCoordenada wins. For example, with collars of type ids 3 and 5, the
        /// type-5 collar gives Este, Norte and Cota. Its Azimuth and Dip then go onto the depth-0
        /// survey. If the hole has no collars left, nothing changes.
        /// </summary>
        private async Task UpdatecoordenadaAndSurvey()
        {
            List<SondajeCollarEnt> sondajeCollares = await _sqliteServiceSondajeCollarEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
            SondajeCollarEnt coordenadaValid = sondajeCollares.OrderByDescending(x => x.iIdTipoCoordenada).FirstOrDefault();

            if(coordenadaValid != null)
            {
                CurrentSondaje.fEste = coordenadaValid.fEste;
                CurrentSondaje.fNorte = coordenadaValid.fNorte;
                CurrentSondaje.fCota = coordenadaValid.fCota;

                await _sqliteServiceSondajeEnt.Update(CurrentSondaje);

                //Actualiza el azimuth y dip del primer survey del sondaje
                var sondajesSurvey = await _sqliteServiceSondajeSurveyEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                // Makes sure a depth-0 survey exists. If the hole has no surveys, an empty one is
                // inserted first so that the next step always finds a row to update.
                if (sondajesSurvey.Count == 0)
                {
                    SondajeSurveyEnt sondajeSurveyInit = FillSondajeSurvey(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, default(DateTime?));
                    sondajesSurvey.Add(sondajeSurveyInit);
                    await _sqliteServiceSondajeSurveyEnt.Insert(sondajesSurvey[0]);
                }

                // Only a survey at depth exactly 0 receives the collar's azimuth and dip. If
                // surveys exist but none is at depth 0, no survey is changed.
                var sondajeSurvey = sondajesSurvey.Where(x => x.fProfundidad == 0).FirstOrDefault();
                if (sondajeSurvey != null)
                {
                    sondajeSurvey.fAzimuth = coordenadaValid.fAzimuth;
                    sondajeSurvey.fDip = coordenadaValid.fDip;

                    await _sqliteServiceSondajeSurveyEnt.Update(sondajeSurvey);
                }
            }
        }

        /// <summary>
        /// Builds the initial survey row: depth 0, no instrument, azimuth or dip, version 1, active
        /// and not exported. The hole id comes from CurrentSondaje.
        /// </summary>
        private SondajeSurveyEnt FillSondajeSurvey(Guid id, string usuarioCreacion, DateTime fechaCreacion, string usuarioModificacion, DateTime? fechaModificacion)
        {
            SondajeSurveyEnt surveyAceEnt = new SondajeSurveyEnt
            {
                iIdSondajeSurvey = id,
                iIdEquipoMedicion = null,
                iIdSondaje = CurrentSondaje.iIdSondaje,
                fProfundidad = 0.0,
                fAzimuth = null,
                fDip = null,
                fVersion = 1,
                bExportado = false,
                bActivo = true,
                vObservacion = null,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModificacion,
                dFechaModificacion = fechaModificacion
            };

            return surveyAceEnt;
        }

        /// <summary>
        /// Runs only for an existing collar and only after the user confirms. Navigation to the
        /// list page happens only when the delete succeeded. A locked hole, a failed send or an
        /// exception leaves the user on this screen with an alert.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentSondajeCollar != null)
                {
                    if (await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitCollar), Idiomas.MsgSi, Idiomas.MsgNo))
                    {
                        if (Variables.OnLine)
                        {
                            // Online, a hole that the server reports as locked (bBloqueado) is not
                            // changed, and the user is told which hole it is.
                            List<SondajeEnt> sondajes = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                            if (sondajes.Count > 0 && sondajes.FirstOrDefault().bBloqueado)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                return;
                            }

                            SondajeEnt sondajeEnt = new SondajeEnt();
                            EnviarSondajesEnt enviarSondajesEnt = new EnviarSondajesEnt();
                            enviarSondajesEnt.Sede = Variables.CurrentSede;
                            sondajeEnt = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                            sondajeEnt.Status = true;
                            sondajeEnt.SendTask = (int)SondajeEnt.CollarSendCollar.BySondajeCollar;
                            enviarSondajesEnt.Sondaje = sondajeEnt;
                            enviarSondajesEnt.Sondaje.bDeleteCollar = false;
                            // The payload carries every remaining server collar, each marked as
                            // not exported. A deletion is signalled by leaving the current collar
                            // out of the list and setting bDeleteCollar. That flag stays false if
                            // the collar was not found on the server.
                            enviarSondajesEnt.SondajesCollar = await processDataServer.GetAllSondajeCollar(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                            enviarSondajesEnt.SondajesCollar.ForEach(x => {
                                x.bExportado = false;
                            });

                            for (int i = 0; i < enviarSondajesEnt.SondajesCollar.Count; i++)
                            {
                                if (enviarSondajesEnt.SondajesCollar[i].iIdSondajeCollar == CurrentSondajeCollar.iIdSondajeCollar)
                                {
                                    enviarSondajesEnt.SondajesCollar.RemoveAt(i);
                                    enviarSondajesEnt.Sondaje.bDeleteCollar = true;
                                    break;
                                }
                            }

                            SynchronizationViewModel syncViewModel = new SynchronizationViewModel(null);
                            bool synced = await syncViewModel.ServiceSendDataSondajeVersion(enviarSondajesEnt);
                            enviarSondajesEnt = null;
                            if (!synced)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                                return;
                            }
                        }
                        else
                        {
                            // Offline, after removing the row, the hole's coordinates and its
                            // depth-0 survey are recomputed from the collars that remain, and the
                            // hole is flagged for export.
                            await _sqliteServiceSondajeCollarEnt.Remove(CurrentSondajeCollar);
                            await UpdatecoordenadaAndSurvey();
                            await new SqliteServiceSondajeEnt().UpdateExportado(CurrentSondaje.iIdSondaje.Value);
                        }

                        await page.Navigation.PushAsync(new ListEnvioSondajesCollarPage(CurrentSondaje));
                    }

                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Builds a collar entity from the bound fields. It relies on ValidateSondajeCollar having
        /// already checked that SelectedTipoCoordenada is set and that the text fields are numeric.
        /// Method is optional: null when nothing is selected, or the placeholder entry's own id if
        /// the placeholder is picked.
        /// </summary>
        private SondajeCollarEnt FillSondajeCollar(Guid id, string usuarioCreacion, DateTime fechaCreacion, string usuarioModificacion, DateTime? fechaModificacion)
        {
            SondajeCollarEnt sondajeCollarEnt = new SondajeCollarEnt
            {
                iIdSondajeCollar = id,
                iIdTipoCoordenada = SelectedTipoCoordenada.iIdSistemaPrefijo,
                iIdMetodo = SelectedMetodo == null ? new long?() : SelectedMetodo.iIdSistemaPrefijo,
                iIdSondaje = CurrentSondaje.iIdSondaje,
                fEste = double.Parse(Este.ParseCultureString()),
                fNorte = double.Parse(Norte.ParseCultureString()),
                fCota = double.Parse(Elevacion.ParseCultureString()),
                fAzimuth = double.Parse(Azimuth.ParseCultureString()),
                fDip = double.Parse(Dip.ParseCultureString()),
                fVersion = CurrentSondaje.fVersion,
                bExportado = false,
                bActivo = true,
                vObservacion = string.Empty,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModificacion,
                dFechaModificacion = fechaModificacion
            };
            return sondajeCollarEnt;
        }

        /// <summary>
        /// Checks the fields in a fixed order and stops at the first failure, with one alert for
        /// that field. Este, Norte and Elevacion must be numeric and non-zero. Azimuth must lie in
        /// 0 to 360 and Dip in -90 to 90, both inclusive: 360 and -90 pass, 360.5 and -90.1 fail.
        /// Any exception returns false without an alert.
        /// </summary>
        private async Task<bool> ValidateSondajeCollar()
        {
            try
            {
                double result1 = 0.0;
                // TryParse here reads the raw text in the current culture, while the values
                // actually saved are parsed from the ParseCultureString form.
                if (!(double.TryParse(Este, out result1)))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitEste), Idiomas.MsgOk);
                    return false;
                }

                if (result1 == 0.0)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoDistintoCero, Idiomas.TitEste), Idiomas.MsgOk);
                    return false;
                }

                double result2 = 0.0;
                if (!(double.TryParse(Norte, out result2)))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitNorte), Idiomas.MsgOk);
                    return false;
                }

                if (result2 == 0.0)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoDistintoCero, Idiomas.TitNorte), Idiomas.MsgOk);
                    return false;
                }

                double result3 = 0.0;
                if (!(double.TryParse(Elevacion, out result3)))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitElevacion), Idiomas.MsgOk);
                    return false;
                }

                if (result3 == 0.0)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoDistintoCero, Idiomas.TitElevacion), Idiomas.MsgOk);
                    return false;
                }

                double completeAzimuth = 0.0;
                if (!(double.TryParse(Azimuth, out completeAzimuth)))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitAzimuth), Idiomas.MsgOk);
                    return false;
                }

                if (completeAzimuth > 360 || completeAzimuth < 0)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoRangoPermitido, Idiomas.TitAzimuth, 0, 360), Idiomas.MsgOk);
                    return false;
                }

                double completeDip = 0.0;
                if (!(double.TryParse(Dip, out completeDip)))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDip), Idiomas.MsgOk);
                    return false;
                }

                if (completeDip > 90 || completeDip < -90)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoRangoPermitido, Idiomas.TitDip, -90, 90), Idiomas.MsgOk);
                    return false;
                }

                // Coordinate type is required because it becomes the collar's iIdTipoCoordenada
                // and takes part in the uniqueness rule below.
                if (SelectedTipoCoordenada == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, TitSelTipoCoordenada, Idiomas.MsgOk);
                    return false;
                }

                // Each coordinate type may appear only once per hole. The check runs when the type
                // differs from the one loaded, which is always true for a new collar. It reads
                // existing collars from the server when online and from SQLite otherwise.
                if (coordenadaAux.iIdSistemaPrefijo != SelectedTipoCoordenada.iIdSistemaPrefijo)
                {
                    List<SondajeCollarEnt> coordenadas = new List<SondajeCollarEnt>();
                    if (Variables.OnLine)
                        coordenadas = await processDataServer.GetAllSondajeCollar(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                    else 
                        coordenadas = await _sqliteServiceSondajeCollarEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                    SondajeCollarEnt coordenada = coordenadas.Where(x => x.iIdTipoCoordenada == SelectedTipoCoordenada.iIdSistemaPrefijo).FirstOrDefault();
                    if (coordenada != null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoYaExiste, Idiomas.TitTipoCoordenada, SelectedTipoCoordenada.vAbreviatura), Idiomas.MsgOk);
                        return false;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Loads the full prefix table from SQLite into Prefijos and exposes only the
        /// coordinate-system entries as record types. The two Fill methods that follow depend on
        /// this having run.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            IList<SistemaPrefijoEnt> listPrefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = listPrefijos as List<SistemaPrefijoEnt>;

            List<SistemaPrefijoEnt> prefijos = Prefijos.Where(x => x.iIdSistemaEntidad == (int)SistemaPrefijoEnt.Entidad.SistemaCoordenadas).ToList();
            TiposRegistro = prefijos.ToObservableCollection();
        }

        private void FillTiposCoordenadas()
        {
            List<SistemaPrefijoEnt> prefijos = Prefijos.Where(x => x.iIdSistemaEntidad == (int)SistemaPrefijoEnt.Entidad.TipoCoordenada).ToList();
            TiposCoordenadas = prefijos.ToObservableCollection();
        }

        /// <summary>
        /// Same method list as the online path: the method entries plus a placeholder with no
        /// prefix id, ordered by description.
        /// </summary>
        private void FillMetodos()
        {
            List<SistemaPrefijoEnt> prefijos = Prefijos.Where(x => x.iIdSistemaEntidad == (int)SistemaPrefijoEnt.Entidad.Metodo).ToList();
            prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = (int)SistemaPrefijoEnt.Entidad.Metodo });
            Metodos = prefijos.OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        /// <summary>
        /// Each command is created on first access and cached, so bindings reuse one instance. The
        /// async lambda does not pass on the Task, so errors are handled inside the Execute
        /// methods.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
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
        /// Leaves the collar flow and goes to the hole search page.
        /// </summary>
        public ICommand FinishCommand
        {
            get
            {
                return _finishCommand ?? (_finishCommand = new Command(async () =>
                {
                    await this.page.Navigation.PushAsync(new ListSearchSondajePage());
                }));
            }
        }

        private ObservableCollection<DrameVia.Models.Administracion.SistemaPrefijoEnt> tiposCoordenadas;
        public ObservableCollection<DrameVia.Models.Administracion.SistemaPrefijoEnt> TiposCoordenadas
        {
            get
            {
                return tiposCoordenadas;
            }
            set
            {
                SetProperty(ref tiposCoordenadas, value);
            }
        }

        private SistemaPrefijoEnt selectedTipoCoordenada;
        public SistemaPrefijoEnt SelectedTipoCoordenada
        {
            get { return selectedTipoCoordenada; }
            set { SetProperty(ref selectedTipoCoordenada, value); }
        }

        string este = string.Empty;
        public string Este
        {
            get { return este; }
            set { SetProperty(ref este, value); }
        }

        string norte = string.Empty;
        public string Norte
        {
            get { return norte; }
            set { SetProperty(ref norte, value); }
        }

        string elevacion = string.Empty;
        public string Elevacion
        {
            get { return elevacion; }
            set { SetProperty(ref elevacion, value); }
        }

        string azimuth = string.Empty;
        public string Azimuth
        {
            get { return azimuth; }
            set { SetProperty(ref azimuth, value); }
        }

        string dip = string.Empty;
        public string Dip
        {
            get { return dip; }
            set { SetProperty(ref dip, value); }
        }

        private ObservableCollection<DrameVia.Models.Administracion.SistemaPrefijoEnt> metodos;
        public ObservableCollection<DrameVia.Models.Administracion.SistemaPrefijoEnt> Metodos
        {
            get
            {
                return metodos;
            }
            set
            {
                SetProperty(ref metodos, value);
            }
        }

        private SistemaPrefijoEnt selectedMetodo;
        public SistemaPrefijoEnt SelectedMetodo
        {
            get { return selectedMetodo; }
            set { SetProperty(ref selectedMetodo, value); }
        }

        private ObservableCollection<DrameVia.Models.Administracion.SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<DrameVia.Models.Administracion.SistemaPrefijoEnt> TiposRegistro
        {
            get
            {
                return tiposRegistro;
            }
            set
            {
                SetProperty(ref tiposRegistro, value);
            }
        }

        private SistemaPrefijoEnt selectedTiposRegistro;
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            // When a record type is chosen, Opciones is rebuilt from the Prefijos children whose
            // parent id is the selected type. If the type differs from auxTipo, the first option
            // is selected, and the SelectedOpcion setter may then navigate. Prefijos must already
            // be loaded.
            set
            {
                SetProperty(ref selectedTiposRegistro, value);

                if (SelectedTiposRegistro != null)
                {
                    Opciones = Prefijos.Where(x => x.iIdSistemaPrefijoPadre == SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();

                    if (auxTipo != null)
                        if (auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                            SelectedOpcion = opciones.FirstOrDefault();
                }
            }
        }

        private ObservableCollection<DrameVia.Models.Administracion.SistemaPrefijoEnt> opciones;
        public ObservableCollection<DrameVia.Models.Administracion.SistemaPrefijoEnt> Opciones
        {
            get
            {
                return opciones;
            }
            set
            {
                SetProperty(ref opciones, value);
            }
        }

        private SistemaPrefijoEnt selectedOpcion;
        public SistemaPrefijoEnt SelectedOpcion
        {
            get { return selectedOpcion; }
            // Navigates only when the new option is not null, differs from aux, and a hole is
            // loaded. aux is updated before navigation, so assigning the same option again does
            // nothing.
            set
            {
                SetProperty(ref selectedOpcion, value);

                if (aux != SelectedOpcion)
                {
                    if (SelectedOpcion != null)
                    {
                        aux = SelectedOpcion;

                        if (CurrentSondaje != null)
                        {
                            NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                        }
                    }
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
        /// Captions shown for the chosen coordinate type and method. OnAppearing sets them only
        /// when editing an existing collar.
        /// </summary>
        public string tipoCoordenadaText = string.Empty;
        public string TipoCoordenadaText
        {
            get { return tipoCoordenadaText; }
            set { SetProperty(ref tipoCoordenadaText, value); }
        }

        public string metodoText = string.Empty;
        public string MetodoText
        {
            get { return metodoText; }
            set { SetProperty(ref metodoText, value); }
        }

        public string TitOpciones { get { return $"{Idiomas.TitOpciones}: "; } }
        public string TitNroSondaje { get { return $"{Idiomas.TitNroSondaje}: "; } }
        /// <summary>
        /// The "(*)" suffix marks the fields that ValidateSondajeCollar requires. The method field
        /// has no suffix because a collar may be saved without a method.
        /// </summary>
        public string TitTipoCoordenada { get { return $"{Idiomas.TitTipoCoordenada} (*)"; } }
        public string TitSelTipoCoordenada { get { return Idiomas.TitSelTipoCoordenada; } }
        public string TitEste { get { return $"{ Idiomas.TitEste} (*)"; } }
        public string TitNorte { get { return $"{Idiomas.TitNorte} (*)"; } }
        public string TitElevacion { get { return $"{Idiomas.TitElevacion} (*)"; } }
        public string TitAzimuth { get { return $"{Idiomas.TitAzimuth} (*)"; } }
        public string TitDip { get { return $"{Idiomas.TitDip} (*)"; } }
        public string TitMetodo { get { return Idiomas.TitMetodo; } }     
        public string TitSelMetodo { get { return Idiomas.TitSelMetodo; } }
        /// <summary>
        /// Both version flags are constant false, so the page binds the version controls as hidden
        /// and disabled.
        /// </summary>
        public bool IsVisibleVersion { get { return false; } }
        public bool IsEnabledVersion { get { return false; } }

        /// <summary>
        /// Raised once per initial load with 1 in create mode and 2 in edit mode. The ?. call means
        /// nothing happens when no page has subscribed.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;

        public delegate void DelegateOptionMenu(int value);
    }
}
