/*
 * Backs a Xamarin.Forms page that creates, edits or deletes one structure interval of a channel
 * (canal), working against the server when Variables.OnLine is true and against local SQLite
 * otherwise. OnAppearing loads the record-type, structure-type and fill-type lists from the
 * matching source and, when CurrentCanalEstructura is set, copies its values into the bound
 * properties. SaveCommandExecute runs ValidateCanalEstructura, which also sets CurrentMuestra, and
 * only then calls FillCanalEstructura, which reads that sample and the selections. That order is
 * required. Online saves and deletes rebuild the channel's whole child data set and resend it;
 * offline ones touch only the single SQLite row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Plugin.Permissions.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using DrameVia.Services;
using DrameVia.ViewModels.Base;
using DrameVia.Services.Sqlite;
using DrameVia.Models.Administracion;
namespace DrameVia.ViewModels
{
    public class EnvioCanalesEstructuraViewModel: BaseViewModel
    {

        /// <summary>
        /// Re-entry guard for SaveCommandExecute: while true, another save request returns false at
        /// once, so a repeated tap cannot send or insert the record twice.
        /// </summary>
        private bool EnEjecucion = false;
        #region Services
        private SqliteServiceTipoRellenoEnt _sqliteServiceTipoRellenoEnt;
        private SqliteServiceEstructuraEnt _sqliteServiceEstructuraEnt;
        private SqliteServiceCanalEstructuraEnt _sqliteServiceCanalEstructuraEnt;
        private SqliteServiceCanalLitologiaBrechaEnt _sqliteServiceCanalLitologiaBrechaEnt;
        private SqliteServiceCanalLitologiaEnt _sqliteServiceCanalLitologiaEnt;
        private SqliteServiceLitologiaEnt _sqliteServiceLitologiaEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        /// <summary>
        /// Holds the record type chosen as default during loading; the SelectedTiposRegistro setter
        /// navigates only when the new value differs from this one.
        /// </summary>
        private SistemaPrefijoEnt aux;
        #endregion

        #region Commands
        //Commands
        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;
        #endregion

        #region Fields

        private ObservableCollection<EstructuraEnt> tiposEstrustura;
        private EstructuraEnt selectedTipoEstructura;

        private ObservableCollection<TipoRellenoEnt> tiposRelleno;
        private TipoRellenoEnt selectedTipoRelleno;

        private bool isVisibleLitologia;
        private bool isVisibleTerminar;
        /// <summary>
        /// Desde and Hasta as they were when an existing record was loaded; ValidateCanalEstructura
        /// skips the overlap check when the parsed values still format to these strings. For a new
        /// record they stay empty, so the check always runs.
        /// </summary>
        private string auxDesde = string.Empty;
        private string auxHasta = string.Empty;
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        private SistemaPrefijoEnt selectedTiposRegistro;

        /// <summary>
        /// Set by OnValidaRangos to the message naming the first overlapping interval;
        /// ValidateCanalEstructura shows it right after a true result.
        /// </summary>
        private string MsgValidacionTramos = string.Empty;



        /// <summary>
        /// Source of all server lists used online: lookup tables and the channel's child records.
        /// </summary>
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        #endregion
        /// <summary>
        /// Raised while loading with 1 when no record is being edited and 2 when one is, so the
        /// page can choose its menu options.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;

        public delegate void DelegateOptionMenu(int value);
        public CanalEnt CurrentCanal { get; set; }
        /// <summary>
        /// Set by ValidateCanalEstructura to the sample whose from/to match the interval exactly;
        /// FillCanalEstructura takes iIdMuestra from it.
        /// </summary>
        public MuestraEnt CurrentMuestra { get; set; }
        public CanalEstructuraEnt CurrentCanalEstructura { get; set; }

        private string desde = string.Empty;
        private string hasta = string.Empty;
        private string dipDirection = string.Empty;
        private string dip = string.Empty;
        private string observacion = string.Empty;

        private string vCanal = string.Empty;


        public string tipoEstructuraText = string.Empty;
        public string tipoRellenoText = string.Empty;

        /// <summary>
        /// Creates one SQLite service per table and starts with empty pick lists and both
        /// visibility flags off; no data is loaded until OnAppearing.
        /// </summary>
        public EnvioCanalesEstructuraViewModel(Xamarin.Forms.Page page) : base(page)
        {
            //--Idiomas
            Title = Idiomas.TitCanales;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;

            _sqliteServiceTipoRellenoEnt = new SqliteServiceTipoRellenoEnt();
            _sqliteServiceEstructuraEnt = new SqliteServiceEstructuraEnt();
            _sqliteServiceCanalEstructuraEnt = new SqliteServiceCanalEstructuraEnt();
            _sqliteServiceCanalLitologiaBrechaEnt = new SqliteServiceCanalLitologiaBrechaEnt();
            _sqliteServiceCanalLitologiaEnt = new SqliteServiceCanalLitologiaEnt();
            _sqliteServiceLitologiaEnt = new SqliteServiceLitologiaEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            TiposRelleno = new ObservableCollection<TipoRellenoEnt>();
            TiposEstrustura = new ObservableCollection<EstructuraEnt>();
            IsVisibleLitologia = false;
            IsVisibleTerminar = false;


        }

        /// <summary>
        /// onAppering
        /// </summary>
        /// <param name="navigationContext"></param>

        public override async void OnAppearing(object navigationContext)
        {
            // The marker check below runs after the base call, so the base logic runs on every
            // appearance.
            base.OnAppearing(navigationContext);

            // Returns when the shared page marker already names this view model. Loading then runs
            // once and repeats only after another page has changed Variables.CurrentPage.
            if (Variables.CurrentPage == "EnvioCanalesEstructuraViewModel")
            { return; }


            Variables.CurrentPage = "EnvioCanalesEstructuraViewModel";


            // Busy state covers the whole load and is cleared in finally, even when loading fails.
            IsBusy = true;

            try
            {
                #region Inicializa componentes
                if (CurrentCanalEstructura == null)
                { onOptionsMenu?.Invoke(1); }
                else
                { onOptionsMenu?.Invoke(2); }

                // CurrentCanal must be set before the page appears; if it is null, the exception
                // is caught below and shown as an alert.
                VCanal = CurrentCanal.vCanal;


                if (Variables.OnLine == true)
                {
                    // The server result is filtered again by iIdSistemaEntidad 81, the same filter
                    // FillTiposRegistro uses offline, so both sources list the same kind of
                    // entries.
                    List<SistemaPrefijoEnt> lstSistemaPrefijoEnt = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 81, "es-PE");
                    lstSistemaPrefijoEnt = lstSistemaPrefijoEnt.Where(x => x.iIdSistemaEntidad == 81).ToList();

                    TiposRegistro = lstSistemaPrefijoEnt.ToObservableCollection();
                    await Task.Delay(500);
                    // aux is assigned the same item before SelectedTiposRegistro, so the setter
                    // sees no change and does not navigate away during loading.
                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2670).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2670).FirstOrDefault();

                    var lst = await processDataServer.GetAllEstructura(Variables.CurrentSede, "es-PE");
                    TiposEstrustura = lst.Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    var lst3 = await processDataServer.GetAllTipoRelleno(Variables.CurrentSede, "es-PE");
                    // Adds an active placeholder entry with no id. It is sorted with the real
                    // entries by description, and choosing it saves a null fill type.
                    lst3.Add(new TipoRellenoEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    TiposRelleno = lst3.Where(x => x.bActivo == true).OrderBy(r => r.vDescripcion).ToObservableCollection();

                    // Edit mode: numbers are shown through ToString, and the pickers are matched
                    // by id. If an id is not in the active lists, the picker stays null and its
                    // text is left unchanged.
                    if (CurrentCanalEstructura != null)
                    {
                        Desde = CurrentCanalEstructura.fDesde.ToString();
                        Hasta = CurrentCanalEstructura.fHasta.ToString();
                        // Remembers the loaded interval so an unchanged from/to skips the overlap
                        // check on save.
                        auxDesde = Desde;
                        auxHasta = Hasta;
                        SelectedTipoEstructura = TiposEstrustura.Where(x => x.iIdEstructura == CurrentCanalEstructura.iIdEstructura).FirstOrDefault();
                        SelectedTipoRelleno = TiposRelleno.Where(x => x.iIdTipoRelleno == CurrentCanalEstructura.iIdTipoRelleno).FirstOrDefault();
                        DipDirection = CurrentCanalEstructura.fDipDirection.ToString();
                        Dip = CurrentCanalEstructura.fDip.ToString();
                        Observacion = CurrentCanalEstructura.vObservacion;
                        if (SelectedTipoEstructura != null)
                        {
                            if (SelectedTipoEstructura.iIdEstructura.HasValue)
                            {
                                TipoEstructuraText = SelectedTipoEstructura.vDescripcion;
                            }
                        }
                        if (SelectedTipoRelleno != null)
                        {
                            if (SelectedTipoRelleno.iIdTipoRelleno.HasValue)
                            {
                                TipoRellenoText = SelectedTipoRelleno.vDescripcion;
                            }
                        }
                    }
                }
                else
                {
                    // Offline path with the same steps as the online branch, but the lists come
                    // from SQLite through the Fill methods.
                    await FillTiposRegistro();
                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2670).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2670).FirstOrDefault();
                    await FillTiposRelleno();
                    await FillTiposEstructura();
                    if (CurrentCanalEstructura != null)
                    {
                        Desde = CurrentCanalEstructura.fDesde.ToString();
                        Hasta = CurrentCanalEstructura.fHasta.ToString();
                        auxDesde = Desde;
                        auxHasta = Hasta;
                        SelectedTipoEstructura = TiposEstrustura.Where(x => x.iIdEstructura == CurrentCanalEstructura.iIdEstructura).FirstOrDefault();
                        SelectedTipoRelleno = TiposRelleno.Where(x => x.iIdTipoRelleno == CurrentCanalEstructura.iIdTipoRelleno).FirstOrDefault();
                        DipDirection = CurrentCanalEstructura.fDipDirection.ToString();
                        Dip = CurrentCanalEstructura.fDip.ToString();
                        Observacion = CurrentCanalEstructura.vObservacion;
                        if (SelectedTipoEstructura != null)
                        {
                            if (SelectedTipoEstructura.iIdEstructura.HasValue)
                            {
                                TipoEstructuraText = SelectedTipoEstructura.vDescripcion;
                            }
                        }
                        if (SelectedTipoRelleno != null)
                        {
                            if (SelectedTipoRelleno.iIdTipoRelleno.HasValue)
                            {
                                TipoRellenoText = SelectedTipoRelleno.vDescripcion;
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any failure while loading, from the server, SQLite or a missing channel, is
                // reported as an alert with the exception message.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Command for finish
        /// </summary>
        /// <returns></returns>
        private async Task FinishCommandExecute()
        {
            // Pops every page above the navigation root.
            await page.Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Execute command save
        /// </summary>
        /// <returns></returns>
        public async Task<bool> SaveCommandExecute()
        {
            // Returns true only after a successful save and navigation back. Validation failures,
            // server rejections and exceptions all return false after their alert.
            if (EnEjecucion)
                return false;
            try
            {
                EnEjecucion = true;
                IsBusyPopUp = true;
                CanalEstructuraEnt estructura = new CanalEstructuraEnt();
                // Validation runs before any record is built because it sets CurrentMuestra and
                // guarantees the values FillCanalEstructura parses.
                if (await ValidateCanalEstructura())
                {
                    string sentReadeOk = string.Empty;
                    if (Variables.OnLine)
                    {
                        SynchronizationViewModel sync = new SynchronizationViewModel(null);
                        // The server receives the channel with all its child lists, so each list
                        // is fetched fresh and only the structure list is changed before sending.
                        EnviarCanalesEnt sendEnviar = new EnviarCanalesEnt();
                        CanalEnt enviarCanalEnt = new CanalEnt();
                        sendEnviar.Sede = Variables.CurrentSede;
                        enviarCanalEnt = CurrentCanal;
                        enviarCanalEnt.Status = true;
                        enviarCanalEnt.SendTask = -2; // inicia proceso
                        sendEnviar.Canal = enviarCanalEnt;
                        sendEnviar.CanalesSurvey = await processDataServer.GetAllCanalSurvey(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                        sendEnviar.CanalesLitologia = await processDataServer.GetAllCanalLitologia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                        sendEnviar.CanalesLitologiaBrecha = await processDataServer.GetAllCanalLitologiaBrecha(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                        sendEnviar.CanalesAssay = await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                        sendEnviar.CanalesAlteracion = await processDataServer.GetAllCanalAlteracion(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                        sendEnviar.CanalesMineralogia = await processDataServer.GetAllCanalMineralogia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                        sendEnviar.CanalesEstructura = await processDataServer.GetAllCanalEstructura(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");

                        // A new record gets a fresh Guid and the current user as creator. An edit
                        // keeps the original id, creator and creation date and adds the current
                        // user and date as modifier.
                        if (CurrentCanalEstructura == null)
                        {
                            estructura = FillCanalEstructura(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);

                            sendEnviar.CanalesEstructura.Add(estructura);
                        }
                        else
                        {
                            estructura = FillCanalEstructura(CurrentCanalEstructura.iIdCanalEstructura.Value,
                                                                     CurrentCanalEstructura.vUsuarioCreacion,
                                                                     CurrentCanalEstructura.dFechaCreacion,
                                                                     Variables.CurrentUsuario.vUsuario,
                                                                     new General().GetCurrentDate());
                            // Replaces the server entry that has the same id with the edited one.
                            // If no entry matches, the list is sent without the edited record.
                            for (int i = 0; i < sendEnviar.CanalesEstructura.Count; i++)
                            {
                                if (sendEnviar.CanalesEstructura[i].iIdCanalEstructura == estructura.iIdCanalEstructura)
                                {
                                    sendEnviar.CanalesEstructura.RemoveAt(i);
                                    sendEnviar.CanalesEstructura.Add(estructura);
                                    break;
                                }
                            }
                        }

                        // The reply is a string: "true" means success. A reply starting with "-1"
                        // carries its message after a '|', for example "-1|text" shows "text". Any
                        // other reply of two or more characters shows a generic error.
                        sentReadeOk = await sync.ServiceSendDataCanalGetString(sendEnviar);
                        // A reply shorter than two characters shows no alert, but it is still not
                        // "true", so the method returns false below.
                        if (sentReadeOk.Length >= 2)
                        {
                            IsBusyPopUp = false;
                            if (sentReadeOk == "true")
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitCanal, Idiomas.TitEstructura), Idiomas.MsgOk);
                            }
                            else if (sentReadeOk.Substring(0, 2) == "-1")
                            {
                                // Takes the second field of the pipe-split reply as the server's
                                // message.
                                string[] desMensaje = sentReadeOk.Split('|');
                                await page.DisplayAlert(Idiomas.TitPelbefenError, desMensaje[1], Idiomas.MsgOk);
                            }
                            else
                            { await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk); }

                        }
                        // The page is left only after a "true" reply; on any other reply the user
                        // stays on the form with the data entered.
                        if (sentReadeOk != "true")
                            return false;
                        await page.Navigation.PopAsync();
                        return true;
                    }
                    else
                    {
                        // Offline, only the single row changes: a new record is inserted and an
                        // edit updates the row with the same id.
                        if (CurrentCanalEstructura == null)
                        {
                            estructura = FillCanalEstructura(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                            await _sqliteServiceCanalEstructuraEnt.Insert(estructura);
                        }
                        else
                        {
                            estructura = FillCanalEstructura(CurrentCanalEstructura.iIdCanalEstructura.Value, CurrentCanalEstructura.vUsuarioCreacion, CurrentCanalEstructura.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                            await _sqliteServiceCanalEstructuraEnt.Update(estructura);
                        }
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitCanal, Idiomas.TitEstructura), Idiomas.MsgOk);
                        // After a local save, UpdateExportado is called on the parent channel by
                        // its id before the page is popped.
                        var canalexportado = new SqliteServiceCanalEnt();
                        await canalexportado.UpdateExportado(CurrentCanal.iIdCanal.Value);
                        await page.Navigation.PopAsync();
                        return true;
                    }
                }
                // Reached when validation failed; ValidateCanalEstructura has already shown its
                // own alert.
                return false;
            }
            catch (Exception ex)
            {
                // The popup is hidden before the error alert so the alert is not covered.
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                // Runs on every exit, including returns from inside try, so a failed or finished
                // save never leaves the guard set.
                EnEjecucion = false;
                IsBusyPopUp = false;
            }
            // Reached only after an exception has been caught and reported.
            return false;
        }


        /// <summary>
        /// Builds the record from the bound fields. It assumes validation has passed:
        /// SelectedTipoEstructura and CurrentMuestra must be non-null, and all four numeric strings
        /// must parse, or this throws.
        /// </summary>
        private CanalEstructuraEnt FillCanalEstructura(Guid idCanalEstruc, string usuarioCreacion, DateTime fechaCreacion, string usuarioModif, DateTime? fechaModif)
        {
            // The fill type may be null; it is read with ?. below so no fill type is stored as a
            // null id.
            var estructura = SelectedTipoEstructura;
            var tipoRelleno = SelectedTipoRelleno;
            CanalEstructuraEnt canalEstructura;
            // Each build starts at version 1, not exported and active; the modifier fields stay
            // null for new records because the caller passes null.
            canalEstructura = new CanalEstructuraEnt()
            {
                iIdCanalEstructura = idCanalEstruc,
                iIdCanal = CurrentCanal.iIdCanal,
                iIdMuestra = CurrentMuestra.iIdMuestra,
                fDesde = double.Parse(Extensions.ParseCultureString(Desde)),
                fHasta = double.Parse(Extensions.ParseCultureString(Hasta)),
                iIdEstructura = estructura.iIdEstructura,
                iIdTipoRelleno = tipoRelleno?.iIdTipoRelleno,
                fDipDirection = double.Parse(Extensions.ParseCultureString(DipDirection)),
                fDip = double.Parse(Extensions.ParseCultureString(Dip)),
                fVersion = 1,
                bExportado = false,
                bActivo = true,
                vObservacion = Observacion,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModif,
            };

            return canalEstructura;
        }


        /// <summary>
        /// Command for delete
        /// </summary>
        /// <returns></returns>
        public async Task DeleteCommandExecute()
        {


            try
            {
                // Deleting applies only to an existing record and only after the user confirms in
                // a yes/no dialog.
                if (CurrentCanalEstructura != null)
                {
                    if (await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitEstructura), Idiomas.MsgSi, Idiomas.MsgNo))
                    {
                        if (Variables.OnLine)
                        {
                            // Online deletion sends the channel's structure list without this
                            // record, so the server gets the full remaining set instead of a
                            // single delete request.
                            var lstDelete = await processDataServer.GetAllCanalEstructura(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            // Every remaining interval is flagged as not exported before
                            // resending.
                            lstDelete.ForEach(x => x.bExportado = false);
                            // If no server entry has this id, FirstOrDefault yields null, Remove
                            // finds nothing, and the list is sent unchanged.
                            CanalEstructuraEnt estrucDelete = lstDelete.Where(x => x.iIdCanalEstructura == CurrentCanalEstructura.iIdCanalEstructura).FirstOrDefault();
                            lstDelete.Remove(estrucDelete);

                            SynchronizationViewModel sync = new SynchronizationViewModel(null);
                            EnviarCanalesEnt sendEnviar = new EnviarCanalesEnt();
                            CanalEnt enviarCanalEnt = new CanalEnt();
                            sendEnviar.Sede = Variables.CurrentSede;
                            enviarCanalEnt = CurrentCanal;
                            enviarCanalEnt.Status = true;
                            enviarCanalEnt.SendTask = -2; // inicia proceso
                            sendEnviar.Canal = enviarCanalEnt;
                            sendEnviar.CanalesSurvey = await processDataServer.GetAllCanalSurvey(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesLitologia = await processDataServer.GetAllCanalLitologia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesLitologiaBrecha = await processDataServer.GetAllCanalLitologiaBrecha(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesAssay = await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesAlteracion = await processDataServer.GetAllCanalAlteracion(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesMineralogia = await processDataServer.GetAllCanalMineralogia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            // The other child lists are fetched fresh so the package sent matches
                            // the server's current data except for the removed structure.
                            sendEnviar.CanalesEstructura = lstDelete;
                            // Unlike the save path, this send returns a bool; on false the user
                            // stays on the page and sees a not-deleted alert.
                            var resultado = await sync.ServiceSendDataCanal(sendEnviar);
                            if (resultado == true)
                            {
                                await page.Navigation.PopAsync();
                            }
                            else
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                        }
                        else
                        {
                            // Offline deletion removes only the local row; the page is popped
                            // right after.
                            await _sqliteServiceCanalEstructuraEnt.Remove(CurrentCanalEstructura);
                            await page.Navigation.PopAsync();
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Returns true when the new interval overlaps any given interval and stores a message
        /// naming the first one. Shared end points are allowed. For example, existing 2–4 and new
        /// 3–5 hit the first test (2 &lt;= 3 and 4 &gt; 3). Existing 5–7 and new 3–6 hit the second
        /// (5 &lt; 6 and 7 &gt; 3). Existing 4–6 and new 0–4 pass, because 4 &lt; 4 is false.
        /// </summary>
        private bool OnValidaRangos(double? desde, double? hasta, List<CanalEstructuraEnt> tramos)
        {
            var rango = false;
            foreach (var item in tramos)
            {
                // First test: an existing interval that starts at or before the new start and ends
                // after it contains the new start.
                if (item.fDesde <= desde)
                {
                    if (item.fHasta > desde)
                    {
                        rango = true;
                        MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta);
                        break;
                    }
                }
                // Second test: the existing interval starts before the new end and ends after the
                // new start, meaning the two ranges intersect.
                if (item.fDesde < hasta)
                {
                    if (item.fHasta > desde)
                    {
                        rango = true;
                        MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta);
                        break;
                    }
                }
            }
            // An empty list returns false, so the first interval of a channel always passes.
            return rango;
        }

        /// <summary>
        /// Validate canal estructura
        /// </summary>
        /// <returns></returns>
        private async Task<bool> ValidateCanalEstructura()
        {
            // Checks run in order and stop at the first failure, each showing its own alert after
            // hiding the popup. The order is: numeric from, numeric to, to > from, no overlap, a
            // matching sample, a selected structure type, numeric dip direction and numeric dip.
            try
            {
                double _desde;
                double _hasta;

                // These TryParse calls use the current culture, while FillCanalEstructura parses
                // through Extensions.ParseCultureString.
                if (!double.TryParse(Desde, out _desde))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDesde), Idiomas.MsgOk);
                    return false;
                }

                if (!double.TryParse(Hasta, out _hasta))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitHasta), Idiomas.MsgOk);
                    return false;
                }
                // Empty or reversed intervals are rejected. For example, 3 to 3 fails and 3 to 3.5
                // passes.
                if (_hasta <= _desde) { IsBusyPopUp = false; await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidacionHasta, Idiomas.MsgOk); return false; }
                // The overlap check runs only when the parsed from or to, formatted again, differs
                // from the loaded values. For example, a record loaded as 2.5–4 and saved
                // unchanged skips it.
                if (auxDesde != _desde.ToString() ||
                   auxHasta != _hasta.ToString())
                {

                    List<CanalEstructuraEnt> _lstCanalEstructuraEnt = new List<CanalEstructuraEnt>();
                    if (Variables.OnLine == true)
                    {
                        _lstCanalEstructuraEnt = await processDataServer.GetAllCanalEstructura(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                    }
                    else
                    {
                        _lstCanalEstructuraEnt = await _sqliteServiceCanalEstructuraEnt.GetByCanal(CurrentCanal.iIdCanal.Value);
                    }
                    // When editing, the record's own stored copy is excluded so it does not count
                    // as overlapping itself.
                    if (CurrentCanalEstructura != null)
                    {
                        _lstCanalEstructuraEnt = _lstCanalEstructuraEnt.Where(x => x.iIdCanalEstructura != CurrentCanalEstructura.iIdCanalEstructura).ToList();
                    }

                    // Intervals are compared against the server list online and the SQLite list
                    // offline, matching where the save will go.
                    if (OnValidaRangos(_desde, _hasta, _lstCanalEstructuraEnt.ToList()))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionTramos, Idiomas.MsgOk);
                        return false;
                    }
                }
                MuestraEnt MentFound = null;

                // An interval can be saved only when a sample of the same channel has exactly the
                // same from and to values, compared with double equality.
                if (Variables.OnLine == true)
                {
                    var lstMuestra = await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                    MentFound = lstMuestra.Where(x => x.fDesde == _desde && x.fHasta == _hasta && x.iIdCanal == CurrentCanal.iIdCanal).FirstOrDefault();
                }
                else
                {
                    // Offline, the sample is found by from, to and channel id in SQLite.
                    MentFound = await _sqliteServiceMuestraEnt.GetByFromTo(_desde, _hasta, CurrentCanal.iIdCanal.Value);
                }
                if (MentFound == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgTramoSinMuestra, _desde, _hasta), Idiomas.MsgOk);
                    return false;
                }
                else
                {
                    // Kept for FillCanalEstructura, which reads its iIdMuestra.
                    CurrentMuestra = MentFound;
                }

                // The structure type is required, while the fill type is optional and is not
                // checked.
                if (SelectedTipoEstructura == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoEstructura, Idiomas.MsgOk);
                    return false;
                }

                double _dd;

                // Dip direction and dip are only checked to be numeric here; no range is enforced.
                if (!double.TryParse(DipDirection, out _dd))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDipDireccion), Idiomas.MsgOk);
                    return false;
                }

                double _d;

                if (!double.TryParse(Dip, out _d))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDip), Idiomas.MsgOk);
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception during validation blocks the save without an alert of its own.
                return false;
            }

        }


        /// <summary>
        /// Fill binding TypeDocument
        /// </summary>
        private async Task FillTiposRegistro()
        {
            // Keeps only entries with iIdSistemaEntidad 81, the same filter the online load
            // applies.
            IList<SistemaPrefijoEnt> lstSistemaPrefijoEnt = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            lstSistemaPrefijoEnt = lstSistemaPrefijoEnt.Where(x => x.iIdSistemaEntidad == 81).ToList();
            TiposRegistro = lstSistemaPrefijoEnt.ToObservableCollection();
        }

        /// <summary>
        /// Fill Tipo Estructura
        /// </summary>
        private async Task FillTiposEstructura()
        {
            // Only active structure types are listed, ordered by abbreviation.
            IList<EstructuraEnt> _lstTipoEstructura = await _sqliteServiceEstructuraEnt.GetAll();
            TiposEstrustura = _lstTipoEstructura.Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// Fill Tipo Relleno
        /// </summary>
        private async Task FillTiposRelleno()
        {
            // Creates a new SQLite service before reading, replacing the one made in the
            // constructor.
            _sqliteServiceTipoRellenoEnt = new SqliteServiceTipoRellenoEnt();
            IList<TipoRellenoEnt> _lstTipoRelleno = await _sqliteServiceTipoRellenoEnt.GetAll();
            // Adds the same id-less placeholder as the online load; it stays in the list because
            // it is marked active.
            _lstTipoRelleno.Add(new TipoRellenoEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            TiposRelleno = _lstTipoRelleno.Where(x => x.bActivo == true).OrderBy(r => r.vDescripcion).ToObservableCollection();
        }

        #region Controls

        /// <summary>
        /// The commands are created on first access and then reused, so bindings always get the
        /// same instance.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Xamarin.Forms.Command(async () => await SaveCommandExecute()));
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Xamarin.Forms.Command(async () => await DeleteCommandExecute()));
        /// <summary>
        /// Finish pushes the channel search page on top of the stack; it does not use
        /// FinishCommandExecute.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Xamarin.Forms.Command(async () => await page.Navigation.PushAsync(new Views.ListSearchCanalesPage())));

        public string Desde
        {
            get => desde;
            set => SetProperty(ref desde, value);
        }

        public string Hasta
        {
            get => hasta;
            set => SetProperty(ref hasta, value);
        }

        /// <summary>
        /// Replacing the whole collection raises a property change so bound pickers pick up the new
        /// list.
        /// </summary>
        public ObservableCollection<EstructuraEnt> TiposEstrustura
        {
            get => tiposEstrustura;
            set => SetProperty(ref tiposEstrustura, value);
        }

        /// <summary>
        /// Read by FillCanalEstructura for iIdEstructura; validation requires it to be non-null.
        /// </summary>
        public EstructuraEnt SelectedTipoEstructura
        {
            get => selectedTipoEstructura;
            set => SetProperty(ref selectedTipoEstructura, value);
        }

        public ObservableCollection<TipoRellenoEnt> TiposRelleno
        {
            get => tiposRelleno;
            set => SetProperty(ref tiposRelleno, value);
        }

        /// <summary>
        /// May be null or the id-less placeholder; either way the saved fill type id is null.
        /// </summary>
        public TipoRellenoEnt SelectedTipoRelleno
        {
            get => selectedTipoRelleno;
            set => SetProperty(ref selectedTipoRelleno, value);
        }

        public string DipDirection
        {
            get => dipDirection;
            set => SetProperty(ref dipDirection, value);
        }

        public string Dip
        {
            get => dip;
            set => SetProperty(ref dip, value);
        }

        public string Observacion
        {
            get => observacion;
            set => SetProperty(ref observacion, value);
        }

        public bool IsVisibleLitologia
        {
            get => isVisibleLitologia;
            set => SetProperty(ref isVisibleLitologia, value);
        }

        public bool IsVisibleTerminar
        {
            get => isVisibleTerminar;
            set => SetProperty(ref isVisibleTerminar, value);
        }

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get => tiposRegistro;
            set => SetProperty(ref tiposRegistro, value);
        }

        /// <summary>
        /// Choosing a record type other than the default held in aux opens that type's channel page
        /// for CurrentCanal. Clearing the selection to null does nothing.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro;
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                // Compares against aux, so assigning the default during loading never triggers
                // navigation.
                if (aux != SelectedTiposRegistro)
                {
                    if (SelectedTiposRegistro != null)
                    {
                        if (CurrentCanal != null)
                        {
                            NavigateTo.ToCanalPage(page, SelectedTiposRegistro, CurrentCanal);
                        }
                        else
                        {
                            // Without a current channel an error alert is shown instead of
                            // navigating; it is not awaited because setters cannot await.
                            page.DisplayAlert(Idiomas.TitPelbefenError, string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitCollar), Idiomas.MsgOk);
                        }

                    }
                }
            }
        }

        public string VCanal
        {
            get => vCanal;
            set => SetProperty(ref vCanal, value);
        }

        /// <summary>
        /// Set during loading from the matched structure type, only when that item has an id.
        /// </summary>
        public string TipoEstructuraText
        {
            get => tipoEstructuraText;
            set => SetProperty(ref tipoEstructuraText, value);
        }

        public string TipoRellenoText
        {
            get => tipoRellenoText;
            set => SetProperty(ref tipoRellenoText, value);
        }
        #endregion
        #region Titles
        public string TitNroCanal => $"{Idiomas.TitNroCanal}: ";
        public string TitOpciones => $"{Idiomas.TitOpciones}: ";
        /// <summary>
        /// The "(*)" suffix marks the fields that ValidateCanalEstructura requires: from, to,
        /// structure type, dip direction and dip.
        /// </summary>
        public string TitDesde => $"{Idiomas.TitDesde} (*)";
        public string TitHasta => $"{Idiomas.TitHasta} (*)";
        public string TitTipoEstructura => $"{Idiomas.TitTipoEstructura} (*)";
        public string TitSelTipoEstructura => $"{Idiomas.TitSelTipoEstructura}";
        public string TitTipoRelleno => $"{Idiomas.TitTipoRelleno}";
        public string TitSelTipoRelleno => $"{Idiomas.TitSelTipoRelleno}";
        public string TitDipDireccion => $"{Idiomas.TitDipDireccion} (*)";
        public string TitDip => $"{Idiomas.TitDip} (*)";
        public string TitObservacion => $"{Idiomas.TitObservacion}";
        #endregion
    }
}
