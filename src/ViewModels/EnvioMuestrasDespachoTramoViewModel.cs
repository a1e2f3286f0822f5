/*
 * Backs the page that adds, edits and deletes one numbered sample range (a DespachoTramoEnt)
 * inside a shipment (currentDespacho), writing either to the server or to the local Sqlite store
 * depending on Variables.OnLine. The caller sets currentDespacho, and currentDespachoTramo when
 * editing, before the page appears. OnAppearing then loads the register-type list and copies an
 * edited range into the bound text fields. SaveCommandExecute runs ValidateDespachoTramo first and
 * then links every sample number in Desde..Hasta to the shipment. Online it sends the whole
 * shipment package through SynchronizationViewModel; offline it updates the Muestra, DespachoTramo
 * and MuestraControl tables. DeleteCommandExecute removes the range, and the page is popped after
 * a save, and after a delete except when the online send fails.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DrameVia.ViewModels
{
    /// <summary>
    /// The Page passed to the constructor is the target of every alert and navigation call in this
    /// class, so the view model is tied to the page that created it.
    /// </summary>
    public class EnvioMuestrasDespachoTramoViewModel : Base.BaseViewModel
    {
        #region ATRIBUTOS

        /// <summary>
        /// Re-entry guard for SaveCommandExecute. A second tap while a save is still awaiting
        /// returns false at once, and the finally block of that method clears the flag on every
        /// path.
        /// </summary>
        private bool EnEjecucion = false;

        /// <summary>
        /// Interfaz de comunicación con la BD Sqlite(Dispostivo, Mobile)
        /// para la entidad DespachoTramoEnt
        /// </summary>
        SqliteServiceDespachoTramoEnt _sqliteServiceDespachoTramoEnt;

        /// <summary>
        /// Interfaz de comunicación con la BD Sqlite(Dispostivo, Mobile)
        /// para la entidad MuestraEnt
        /// </summary>
        SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;

        /// <summary>
        /// Interfaz de comunicación con la BD Sqlite(Dispostivo, Mobile)
        /// para la entidad DespachoEnt
        /// </summary>
        SqliteServiceDespachoEnt _sqliteServiceDespachoEnt;

        /// <summary>
        /// Interfaz de comunicación con la BD Sqlite(Dispostivo, Mobile)
        /// para la entidad MuestraControlEnt
        /// </summary> 
        SqliteServiceMuestraControlEnt _sqliteServiceMuestraControlEnt;

        /// <summary>
        /// Interfaz de comunicación con la BD Sqlite(Dispostivo, Mobile)
        /// para la entidad SistemaPrefijoEnt
        /// </summary>
        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;

        /// <summary>
        /// Snapshot of the register-type entry chosen by default in OnAppearing. The
        /// SelectedTiposRegistro setter compares against it, so only a selection that differs from
        /// this entry triggers navigation.
        /// </summary>
        private SistemaPrefijoEnt aux;

        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;

        public delegate void DelegateOptionMenu(int value);
        /// <summary>
        /// Raised once per arrival in OnAppearing, with 1 when no range is being edited and 2 when
        /// currentDespachoTramo is set.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;

        /// <summary>
        /// onOptionsMenu values: 1 new record.
        /// </summary>
        public enum EnumValueOpcionesMenu
        {
            ModoNew = 1,
        }

        /// <summary>
        /// The shipment that owns the range. It must be set before the page appears: OnAppearing
        /// reads vDespacho from it, and a null value throws there and ends in the error alert.
        /// </summary>
        public Models.Geologia.DespachoEnt currentDespacho { get; set; }
        /// <summary>
        /// Null means new-range mode; a value means edit mode. This choice drives the branches in
        /// OnAppearing, SaveCommandExecute, DeleteCommandExecute and ValidateDespachoTramo.
        /// </summary>
        public Models.DespachoTramoEnt currentDespachoTramo { get; set; }

        /// <summary>
        /// Bounds of the range as it was loaded for editing. They stay empty in new mode, so any
        /// typed range counts as changed and every range check in ValidateDespachoTramo runs.
        /// </summary>
        private string auxInit = string.Empty;
        private string auxEnd = string.Empty;
        /// <summary>
        /// Written by OnValidaRangos when it finds an overlap and read by ValidateDespachoTramo
        /// right after it returns true. The message is only meaningful in that order.
        /// </summary>
        private string MsgValidacionTramos = string.Empty;

        /// <summary>
        /// Gateway for every server read used in online mode. Each call passes the current sede and
        /// the culture "es-PE".
        /// </summary>
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        #endregion

        /// <summary>
        /// Only builds the Sqlite services and empty collections. No data is loaded until
        /// OnAppearing.
        /// </summary>
        public EnvioMuestrasDespachoTramoViewModel(Page page): base(page)
        {
            Title = Idiomas.TitEnvios;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            _sqliteServiceDespachoTramoEnt = new SqliteServiceDespachoTramoEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _sqliteServiceDespachoEnt = new SqliteServiceDespachoEnt();
            _sqliteServiceMuestraControlEnt = new SqliteServiceMuestraControlEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            Items = new System.Collections.ObjectModel.ObservableCollection<DespachoTramoEnt>();
        }

        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Variables.CurrentPage records the last view model that loaded. Returning early here
            // keeps a repeated OnAppearing, for example on return from a pushed page, from
            // reloading the list and overwriting the fields the user has already edited.
            if (Variables.CurrentPage == "EnvioMuestrasDespachoTramoViewModel") return;
            Variables.CurrentPage = "EnvioMuestrasDespachoTramoViewModel";

            IsBusy = true;
            try
            {
                // Es 1 Nuevo registro
                if (currentDespachoTramo == null) onOptionsMenu?.Invoke(1);
                // Es 2 Editar Registro
                else onOptionsMenu?.Invoke(2);

                // The shipment name shown on screen. This line throws when currentDespacho is
                // null, and the catch below turns that into an alert.
                VEnvio = currentDespacho.vDespacho;

                if (Variables.OnLine)
                {
                    // Online, the register types come from the server and are filtered again by
                    // entity id 84. This keeps the list the same as the offline list built by
                    // FillTiposRegistro.
                    List<SistemaPrefijoEnt> list = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 84, "es-PE");
                    list = list.Where(x => x.iIdSistemaEntidad == 84).ToList();

                    TiposRegistro = list.ToObservableCollection();

                    await Task.Delay(100);
                    // aux must be set before SelectedTiposRegistro. If the setter ran first, it
                    // would see a selection different from aux and navigate away while the page is
                    // still loading. When no entry has id 2691, both values are null and the
                    // setter does nothing.
                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2691).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2691).FirstOrDefault();

                    if (currentDespachoTramo != null)
                    {
                        // Edit mode shows the stored bounds as text. auxInit and auxEnd keep the
                        // same text so that ValidateDespachoTramo can tell whether the user
                        // changed the range.
                        Desde = currentDespachoTramo.iDesde.ToString();
                        Hasta = currentDespachoTramo.iHasta.ToString();

                        auxInit = Desde;
                        auxEnd = Hasta;

                        NumeroSaco = currentDespachoTramo.iNumeroSaco.ToString();
                        Comentario = currentDespachoTramo.vObservacion;
                    }
                }
                else
                {
                    // Offline path: same default selection and field loading as the online branch,
                    // but the types come from the local table.
                    await FillTiposRegistro();

                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2691).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2691).FirstOrDefault();

                    if (currentDespachoTramo != null)
                    {
                        Desde = currentDespachoTramo.iDesde.ToString();
                        Hasta = currentDespachoTramo.iHasta.ToString();

                        auxInit = Desde;
                        auxEnd = Hasta;

                        NumeroSaco = currentDespachoTramo.iNumeroSaco.ToString();
                        Comentario = currentDespachoTramo.vObservacion;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading ends here with the exception message. The finally
                // block still clears IsBusy.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #region METODOS

        public async Task<bool> SaveCommandExecute()
        {
            // Returns false without any alert while a previous save is still running.
            if (EnEjecucion) return false;
            try
            {
                EnEjecucion = true;
                IsBusyPopUp = true;
                // The validation clears IsBusyPopUp and shows its own alert before returning
                // false. On false, this method skips to the final return false without a second
                // message.
                bool validate = await ValidateDespachoTramo();
                if (validate)
                {
                    // The validation has already parsed these with int.TryParse, so these parses
                    // see the same valid text.
                    int init = int.Parse(Desde);
                    int end = int.Parse(Hasta);

                    if (Variables.OnLine)
                    {
                        #region MODO ONLINE

                        SynchronizationViewModel sync = new SynchronizationViewModel(null);
                        EnviarMuestrasEnt sendEnviar = new EnviarMuestrasEnt();

                        DespachoEnt sendDespacho = new DespachoEnt();
                        sendEnviar.Sede = Variables.CurrentSede;

                        // sendDespacho is replaced by currentDespacho, so Status, SendTask and the
                        // counts set below are written on the page's own shipment object, and that
                        // object is what gets sent.
                        sendDespacho = currentDespacho;
                        sendDespacho.Status = true;
                        sendDespacho.SendTask = -2;
                        sendEnviar.Despacho = sendDespacho;

                        // The package sends the shipment's full range list as the server holds it.
                        // The new or edited range is merged into this list below, so the server
                        // receives every range and not just this one.
                        sendEnviar.DespachoTramos = await processDataServer.GetAllDespachoTramo(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                        sendEnviar.Muestras = new List<MuestraEnt>();

                        List<MuestraControlEnt> controls = await processDataServer.GetAllMuestraControlByDespacho(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                        // Control samples with a subtype go into MuestrasControlEstandar and those
                        // without one go into MuestrasControlDuplicadas. Every control of the
                        // shipment lands in exactly one of the two lists.
                        sendEnviar.MuestrasControlEstandar = controls.Where(x => x.iIdSubTipoMuestraControl != null).ToList();
                        sendEnviar.MuestrasControlDuplicadas = controls.Where(x => x.iIdSubTipoMuestraControl == null).ToList();

                        #region EN EDICION

                        if (currentDespachoTramo != null)
                        {
                            Guid id = currentDespachoTramo.iIdDespachoTramo.Value;
                            // The rebuilt range keeps its id and its original creation user and
                            // date, and takes the current user and date as the modification stamp.
                            DespachoTramoEnt tramo = FillDespachoTramo(id, currentDespachoTramo.vUsuarioCreacion, currentDespachoTramo.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                            // Swaps the server copy for the rebuilt range by matching id. When no
                            // id matches, the list is left unchanged.
                            for (int i = 0; i < sendEnviar.DespachoTramos.Count; i++)
                            {
                                if (sendEnviar.DespachoTramos[i].iIdDespachoTramo == tramo.iIdDespachoTramo)
                                {
                                    sendEnviar.DespachoTramos.RemoveAt(i);
                                    sendEnviar.DespachoTramos.Add(tramo);
                                    break;
                                }
                            }
                            // One server lookup per number, so a range of 100..102 makes three
                            // GetAllMuestra calls. Only this range's samples are placed in
                            // Muestras.
                            for (int i = init; i <= end; i++)
                            {
                                MuestraEnt muestraEnt = (await processDataServer.GetAllMuestra(Variables.CurrentSede, i.ToString(), "es-PE")).FirstOrDefault();
                                if (muestraEnt == null)
                                {
                                    // A number with no server sample becomes a new sample of type
                                    // 5. In edit mode it inherits the range's creation stamp and
                                    // gets the current user as modifier.
                                    MuestraEnt muestraEntCreate = FillMuestra(Guid.NewGuid(), i.ToString(), currentDespachoTramo.vUsuarioCreacion, currentDespachoTramo.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                    sendEnviar.Muestras.Add(muestraEntCreate);
                                }
                                else
                                {
                                    muestraEnt.iIdDespacho = currentDespacho.iIdDespacho.Value;
                                    sendEnviar.Muestras.Add(muestraEnt);
                                }
                            }
                        }

                        #endregion

                        #region PRIMERO

                        else
                        {
                            // In new mode the range gets a fresh Guid and a creation stamp only.
                            // Its modification fields stay null.
                            DespachoTramoEnt tramo = FillDespachoTramo(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                            sendEnviar.DespachoTramos.Add(tramo);

                            for (int i = init; i <= end; i++)
                            {
                                MuestraEnt muestraEnt = (await processDataServer.GetAllMuestra(Variables.CurrentSede, i.ToString(), "es-PE")).FirstOrDefault();
                                if (muestraEnt == null)
                                {
                                    MuestraEnt muestraEntCreate = FillMuestra(Guid.NewGuid(), i.ToString(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                                    sendEnviar.Muestras.Add(muestraEntCreate);
                                }
                                else
                                {
                                    muestraEnt.iIdDespacho = currentDespacho.iIdDespacho.Value;

                                    sendEnviar.Muestras.Add(muestraEnt);
                                }
                            }
                        }

                        #endregion

                        // Both totals are computed from the complete range list after the merge,
                        // so they include the range being saved.
                        sendDespacho.iCantidadSaco = (int)Validation.OnObtenerNroSaco(sendEnviar.DespachoTramos);
                        sendDespacho.iCantidadMuestra = (int)Validation.OnObtenerNroMuestras(sendEnviar.DespachoTramos); 

                        // On success and on failure alike, the busy popup is cleared before the
                        // alert and the page is popped afterwards.
                        if (await sync.ServiceSendDataDespacho(sendEnviar))
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitDespacho, Idiomas.TitTramo), Idiomas.MsgOk);
                            await page.Navigation.PopAsync();
                        }
                        else
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                            await page.Navigation.PopAsync();
                        }
                        // Returns true once the send was attempted, even when the server reported
                        // failure.
                        return true;

                        #endregion
                    }
                    else
                    {
                        #region MODO OFFLINE

                        // New range offline: each number in Desde..Hasta is linked to the
                        // shipment, and a type 5 sample is created for any number not yet stored.
                        if (currentDespachoTramo == null)
                        {
                            DespachoTramoEnt tramo = FillDespachoTramo(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                            for (int i = init; i <= end; i++)
                            {
                                MuestraEnt muestraEnt = await _sqliteServiceMuestraEnt.Get(new MuestraEnt() { vMuestra = i.ToString() });
                                if (muestraEnt == null)
                                {
                                    MuestraEnt ent = FillMuestra(Guid.NewGuid(), i.ToString(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                                    await _sqliteServiceMuestraEnt.InsertByMuestra(ent);
                                }
                                else
                                {
                                    muestraEnt.iIdDespacho = currentDespacho.iIdDespacho.Value;
                                    await _sqliteServiceMuestraEnt.UpdateByIdMuestra(muestraEnt);
                                }
                            }
                            // The range row is inserted only after all of its samples are written.
                            // An exception inside the loop therefore leaves no range row behind.
                            await _sqliteServiceDespachoTramoEnt.Insert(tramo);
                        }
                        else
                        {
                            Guid id = currentDespachoTramo.iIdDespachoTramo.Value;
                            DespachoTramoEnt tramo = FillDespachoTramo(id, currentDespachoTramo.vUsuarioCreacion, currentDespachoTramo.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());

                            // Edit offline starts by releasing every number in the range as it was
                            // stored, not as typed. The new bounds are linked in the second loop.
                            long swInit = long.Parse(currentDespachoTramo.iDesde.ToString());
                            long swEnd = long.Parse(currentDespachoTramo.iHasta.ToString());
                            for (long i = swInit; i <= swEnd; i++)
                            {
                                MuestraEnt muestraEnt = await _sqliteServiceMuestraEnt.Get(new MuestraEnt() { vMuestra = i.ToString() });
                                if (muestraEnt == null) continue;
                                // A stored sample of type 5 that has a control-sample row is kept
                                // and only unlinked. One without a control row is deleted by name.
                                if (muestraEnt.iIdTipoMuestra == 5)
                                {
                                    bool exists = false;
                                    if (muestraEnt.iIdMuestra != null)
                                    {
                                        MuestraControlEnt control = await _sqliteServiceMuestraControlEnt.GetByIdMuestra(Guid.Parse(muestraEnt.iIdMuestra.ToString()));
                                        if (control != null) exists = true;
                                    }
                                    if (exists)
                                    {
                                        muestraEnt.iIdDespacho = null;
                                        await _sqliteServiceMuestraEnt.UpdateByIdMuestra(muestraEnt);
                                        continue;
                                    }
                                    // RemoveByNameMuestra deletes the sample by its number text,
                                    // which matches the i used in the lookup above.
                                    await _sqliteServiceMuestraEnt.RemoveByNameMuestra(muestraEnt.vMuestra);
                                    continue;
                                }
                                // Samples of any other type are kept and only lose their shipment
                                // link.
                                muestraEnt.iIdDespacho = null;
                                await _sqliteServiceMuestraEnt.UpdateByIdMuestra(muestraEnt);
                            }

                            // Linking the new bounds after the release keeps shared numbers
                            // linked. For example, going from 10..15 to 12..20 unlinks 10 and 11,
                            // releases and then relinks 12..15, and links or creates 16..20.
                            for (int i = init; i <= end; i++)
                            {
                                MuestraEnt muestraEnt = await _sqliteServiceMuestraEnt.Get(new MuestraEnt() { vMuestra = i.ToString() });
                                if (muestraEnt == null)
                                {
                                    MuestraEnt muestraEntCreate = FillMuestra(Guid.NewGuid(), i.ToString(), currentDespachoTramo.vUsuarioCreacion, currentDespachoTramo.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                    await _sqliteServiceMuestraEnt.InsertByMuestra(muestraEntCreate);
                                }
                                else
                                {
                                    muestraEnt.iIdDespacho = currentDespacho.iIdDespacho.Value;
                                    await _sqliteServiceMuestraEnt.UpdateByIdMuestra(muestraEnt);
                                }
                            }
                            // Updates the range row in place under its original id.
                            await _sqliteServiceDespachoTramoEnt.Update(tramo);
                        }

                        // ASOCIA LA MUESTRA DESPACHO A LA TABLA MUESTRA CONTROL
                        await AsociarMuestraControlByDespacho();

                        // UPDATE LA COLUMNA BEXPORTADO A FALSE
                        await new SqliteServiceDespachoEnt().UpdateExportado((Guid)currentDespacho.iIdDespacho);
                        
                        // The offline save always reports success here. Errors thrown above go to
                        // the catch instead.
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitDespacho, Idiomas.TitTramo), Idiomas.MsgOk);
                        await page.Navigation.PopAsync();
                        return true;

                        #endregion
                    }
                }
            }
            catch (Exception ex) 
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally { EnEjecucion = false; IsBusyPopUp = false; }
            // Reached after a validation failure or a caught exception. A save that completes
            // returns true inside the try, and the finally block still runs.
            return false;
        }

        /// <summary>
        /// Links unassigned control samples to the shipment when their number lies inside any of
        /// the shipment's ranges. It runs after the range insert or update, so the saved range is
        /// already part of the list.
        /// </summary>
        private async Task AsociarMuestraControlByDespacho()
        {
            // Reads the ranges from Sqlite rather than from memory, so it sees every range of the
            // shipment, including the one just written.
            List<DespachoTramoEnt> tramos = await _sqliteServiceDespachoTramoEnt.GetByDespacho((Guid)currentDespacho.iIdDespacho);

            IList<MuestraControlEnt> muestraControl = await _sqliteServiceMuestraControlEnt.GetAll();
            // Only control samples that have no shipment are considered. Controls already linked
            // to this or another shipment are left alone.
            muestraControl = muestraControl.Where(x => x.iIdDespacho == null).ToList();

            foreach (MuestraControlEnt mstc in muestraControl)
            {
                // long.Parse throws on a non-numeric control name. That exception reaches the
                // catch in SaveCommandExecute after the sample and range rows were already
                // written.
                if (Validation.OnValidaRangos(long.Parse(mstc.vMuestraControl), tramos.ToList()))
                {
                    // The control is read again by name before the update, and the update is
                    // skipped if it is no longer found.
                    MuestraControlEnt mstCtrl = await _sqliteServiceMuestraControlEnt.GetByMuestra(mstc.vMuestraControl);
                    if (mstCtrl != null)
                    {
                        mstCtrl.iIdDespacho = currentDespacho.iIdDespacho;
                        await _sqliteServiceMuestraControlEnt.Update(mstCtrl);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a range from the current text fields. bExportado is false, so the row counts as
        /// not yet exported. The caller chooses the id and the creation and modification stamps,
        /// which lets one method serve both new and edit saves.
        /// </summary>
        private DespachoTramoEnt FillDespachoTramo(Guid id, string usuarioCreacion, DateTime fechaCreacion, string usuarioModif, DateTime? fechaModif)
        {
            int init = int.Parse(Desde.ParseCultureString());
            int end = int.Parse(Hasta.ParseCultureString());
            int nroSaco = int.Parse(NumeroSaco.ParseCultureString());

            return new DespachoTramoEnt { iIdDespachoTramo = id, iIdDespacho = currentDespacho.iIdDespacho.Value, iDesde = init, iHasta = end, iNumeroSaco = nroSaco, bExportado = false, bActivo = true, vObservacion = Comentario, vUsuarioCreacion = usuarioCreacion, dFechaCreacion = fechaCreacion, vUsuarioModificacion = usuarioModif, dFechaModificacion = fechaModif };
        }

        /// <summary>
        /// Creates the sample row for a number that is not stored yet. It always uses type 5 and
        /// version 1.0, is linked to the current shipment and its sede, and has bExportado set to
        /// false.
        /// </summary>
        private MuestraEnt FillMuestra(Guid id, string vMuestra, string usuarioCreacion, DateTime fechaCreacion, string usuarioModif, DateTime? fechaModif)
        {
            return new MuestraEnt()
            {
                iIdMuestra = id,
                iIdSede = currentDespacho.iIdSede,
                iIdDespacho = currentDespacho.iIdDespacho.Value,
                iIdTipoMuestra = 5,
                vMuestra = vMuestra,
                fVersion = 1.0,
                bExportado = false,
                bActivo = true,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModif
            };
        }

        /// <summary>
        /// Deletes the range being edited after a yes/no confirmation. In new mode, with no range,
        /// it does nothing.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (currentDespachoTramo == null) return;
                // Choosing no returns without changes.
                if (!await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitTramo), Idiomas.MsgSi, Idiomas.MsgNo)) return;
                if (Variables.OnLine)
                {
                    #region MODO ONLINE

                    List<DespachoTramoEnt> listDespacoTramoEnt = await processDataServer.GetAllDespachoTramo(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                    // Every remaining range is marked not exported before the shipment is resent
                    // without the deleted one.
                    listDespacoTramoEnt.ForEach(x => x.bExportado = false);

                    // The range to drop is found by id in the server list. If it is absent, Remove
                    // gets null and the list stays as it is.
                    DespachoTramoEnt tramo = listDespacoTramoEnt.Where(x => x.iIdDespachoTramo == currentDespachoTramo.iIdDespachoTramo).FirstOrDefault();
                    listDespacoTramoEnt.Remove(tramo);

                    SynchronizationViewModel sync = new SynchronizationViewModel(null);
                    EnviarMuestrasEnt sendEnviar = new EnviarMuestrasEnt();
                    Models.Geologia.DespachoEnt sendDespacho = new Models.Geologia.DespachoEnt();
                    sendEnviar.Sede = Variables.CurrentSede;

                    sendDespacho = currentDespacho;
                    sendDespacho.Status = true;
                    sendDespacho.SendTask = -2;
                    sendEnviar.Despacho = sendDespacho;

                    // The package carries only the ranges that remain, so the totals below no
                    // longer count the deleted range.
                    sendEnviar.DespachoTramos = listDespacoTramoEnt;

                    // Online delete resends all of the shipment's samples as the server currently
                    // holds them. Nothing in this branch unlinks the samples of the deleted range.
                    sendEnviar.Muestras = await processDataServer.GetAllMuestraByDespacho(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                    List<MuestraControlEnt> controls = await processDataServer.GetAllMuestraControlByDespacho(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                    sendEnviar.MuestrasControlEstandar = controls.Where(x => x.iIdSubTipoMuestraControl != null).ToList();
                    sendEnviar.MuestrasControlDuplicadas = controls.Where(x => x.iIdSubTipoMuestraControl == null).ToList();

                    sendDespacho.iCantidadSaco = (int)Validation.OnObtenerNroSaco(sendEnviar.DespachoTramos);
                    sendDespacho.iCantidadMuestra = (int)Validation.OnObtenerNroMuestras(sendEnviar.DespachoTramos);

                    // The page closes only on success. On failure the alert is shown and the page
                    // stays open.
                    if (await sync.ServiceSendDataDespacho(sendEnviar))
                    {
                        await page.Navigation.PopAsync();
                    }
                    else
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                    }

                    #endregion
                }
                else
                {
                    #region MODO OFFLINE

                    // Offline delete unlinks the samples and control samples of the shipment whose
                    // numbers fall inside this range. Then it removes the range row.
                    var rango = new List<DespachoTramoEnt> { currentDespachoTramo };
                    // Only samples already linked to this shipment are examined. The one-element
                    // list rango lets the shared Validation.OnValidaRangos test a number against
                    // this single range.
                    List<MuestraEnt> listMuestraEnt = await _sqliteServiceMuestraEnt.GetByIdDespacho(currentDespacho.iIdDespacho.Value);
                    foreach (MuestraEnt ent in listMuestraEnt)
                    {
                        if (!long.TryParse(ent.vMuestra, out long nMuestra) || !Validation.OnValidaRangos(nMuestra, rango)) continue;
                        await _sqliteServiceMuestraEnt.DesasociarDespacho(ent);
                    }
                    var listMuestra = await _sqliteServiceMuestraControlEnt.GetAllByDespacho((Guid)currentDespacho.iIdDespacho);
                    foreach (MuestraControlEnt ctrol in listMuestra)
                    {
                        if (!long.TryParse(ctrol.vMuestraControl, out long nControl) || !Validation.OnValidaRangos(nControl, rango)) continue;
                        await _sqliteServiceMuestraControlEnt.DesasociarDespacho(ctrol);
                    }
                    // The range row is removed after its samples and controls are unlinked, and
                    // the page then closes.
                    await _sqliteServiceDespachoTramoEnt.Remove(currentDespachoTramo);
                    await page.Navigation.PopAsync();

                    #endregion
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Returns true only when all three fields are integers, Hasta is not below Desde, and, if
        /// the range changed, no number belongs to another shipment and the range does not overlap
        /// another range of this shipment. Each failure shows its own alert.
        /// </summary>
        private async Task<bool> ValidateDespachoTramo()
        {
            try
            {
                int init = 0;
                if (!int.TryParse(Desde, out init))
                {
                    // The busy popup is cleared before each alert so the alert is not covered by
                    // it.
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDesde), Idiomas.MsgOk);
                    return false;
                }

                int end = 0;
                if (!int.TryParse(Hasta, out end))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitHasta), Idiomas.MsgOk);
                    return false;
                }

                int nroSaco = 0;
                if (!int.TryParse(NumeroSaco, out nroSaco))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitNroSaco), Idiomas.MsgOk);
                    return false;
                }

                // Equal bounds are accepted, so 5..5 is a one-sample range.
                if (end < init)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidacionHasta, Idiomas.MsgOk);
                    return false;
                }

                // Compares normalized numbers as text: typing "007" over a stored 7 gives
                // init.ToString() of "7", which counts as unchanged. An edit that touches only the
                // bag number or comment therefore skips both range checks.
                if ((auxInit != init.ToString()) || (auxEnd != end.ToString()))
                {
                    if (Variables.OnLine)
                    {
                        for (int i = init; i <= end; i++)
                        {
                            // One server check per number. The first result's VMuestra text is
                            // shown as the alert message and stops the loop.
                            List<ValidaMuestraEnt> listValidaMuestraEntity = await processDataServer.GetValidateMuestraInAllMuestra(Variables.CurrentSede, null, i.ToString(), "SampleInDespatch", currentDespacho.vDespacho, "es-PE");
                            if (listValidaMuestraEntity.Count > 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, listValidaMuestraEntity[0].VMuestra, Idiomas.MsgOk);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        for (int i = init; i <= end; i++)
                        {
                            MuestraEnt ent = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = i.ToString() });
                            if (ent != null)
                            {
                                // Offline, a number is rejected only when its stored sample
                                // belongs to a shipment whose name differs ignoring case. Samples
                                // of this shipment, or whose shipment row is missing, pass.
                                DespachoEnt entDespacho = await _sqliteServiceDespachoEnt.Get(new DespachoEnt { iIdDespacho = ent.iIdDespacho });
                                if (entDespacho != null)
                                {
                                    if (entDespacho.vDespacho.ToUpper() != currentDespacho.vDespacho.ToUpper())
                                    {
                                        IsBusyPopUp = false;
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraExisteEnEnvio, i, entDespacho.vDespacho), Idiomas.MsgOk);
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }

                // The overlap test uses the same changed-range condition as the sample check
                // above.
                if ((auxInit != init.ToString()) || (auxEnd != end.ToString()))
                {
                    List<DespachoTramoEnt> tramos = new List<DespachoTramoEnt>();
                    if (Variables.OnLine)
                    {
                        tramos = await processDataServer.GetAllDespachoTramo(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                    }
                    else
                    {
                        tramos = await _sqliteServiceDespachoTramoEnt.GetByDespacho((Guid)currentDespacho.iIdDespacho);
                    }

                    if (currentDespachoTramo != null)
                    {
                        // The range being edited is removed from the comparison list, so moving
                        // 10..20 to 10..25 is not reported as clashing with its own old bounds.
                        tramos = tramos.Where(x => x.iIdDespachoTramo != currentDespachoTramo.iIdDespachoTramo).ToList();
                    }

                    // On true, OnValidaRangos has already placed the clashing range's bounds in
                    // MsgValidacionTramos.
                    if (OnValidaRangos(init, end, tramos))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionTramos, Idiomas.MsgOk);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception during validation is swallowed and treated as invalid, without an
                // alert.
                return false;
            }
        }

        /// <summary>
        /// Reports whether Desde..Hasta overlaps any listed range, with both ends inclusive, and
        /// stops at the first clash. For example, 10..20 clashes with 15..30 because 20 lies in it,
        /// with 12..18 because 12 lies inside 10..20, and with 20..25 because the endpoint is
        /// shared.
        /// </summary>
        private bool OnValidaRangos(double? desde, double? hasta, List<DespachoTramoEnt> tramos)
        {
            bool ok = false;
            foreach(DespachoTramoEnt ent in tramos)
            {
                // First test: one of the new bounds lies inside the existing range.
                if((desde >= ent.iDesde && desde <= ent.iHasta) ||
                    (hasta >= ent.iDesde && hasta <= ent.iHasta))
                {
                    ok = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, ent.iDesde, ent.iHasta);
                    break;
                }
                else if ((ent.iDesde >= desde && ent.iDesde <= hasta) ||
                    (ent.iHasta >= desde && ent.iHasta <= hasta))
                {
                    // Second test: one of the existing bounds lies inside the new range. This
                    // catches an existing range fully enclosed by the new one, which the first
                    // test misses.
                    ok = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, ent.iDesde, ent.iHasta);
                    break;
                }
            }
            return ok;
        }

        /// <summary>
        /// Offline source for the register types: every stored entry with entity id 84, the same
        /// filter used online.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            IList<SistemaPrefijoEnt> enti = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            enti = enti.Where(x => x.iIdSistemaEntidad == 84).ToList();
            TiposRegistro = enti.ToObservableCollection();
        }

        #endregion

        #region PROPIEDADES

        /// <summary>
        /// Propiedad vinculable para el command "SaveCommand"
        /// <seealso cref="SaveCommandExecute"/>
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandExecute()));

        /// <summary>
        /// Propiedad vinculable para el command "DeleteCommand"
        /// <seealso cref="DeleteCommandExecute"/>
        /// </summary>
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandExecute()));

        /// <summary>
        /// Propiedad vinculable para el command "FinishCommand"
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchEnvioMuestrasPage())));

        /// <summary>
        /// Created empty in the constructor so bindings never see null.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<DespachoTramoEnt> items;
        public System.Collections.ObjectModel.ObservableCollection<DespachoTramoEnt> Items
        {
            get { return items; }
            set { SetProperty(ref items, value); }
        }

        /// <summary>
        /// Desde, Hasta and NumeroSaco are kept as text for the entry fields. ValidateDespachoTramo
        /// checks that they parse before any save reads them as numbers.
        /// </summary>
        private string desde = String.Empty;
        public string Desde
        {
            get { return desde; }
            set { SetProperty(ref desde, value); }
        }

        private string hasta = String.Empty;
        public string Hasta
        {
            get { return hasta; }
            set { SetProperty(ref hasta, value); }
        }

        private string numeroSaco = String.Empty;
        public string NumeroSaco
        {
            get { return numeroSaco; }
            set { SetProperty(ref numeroSaco, value); }
        }

        private string comentario = String.Empty;
        public string Comentario
        {
            get { return comentario; }
            set { SetProperty(ref comentario, value); }
        }

        private string titleMuestra = String.Empty;
        public string TitleMuestra
        {
            get { return titleMuestra; }
            set { SetProperty(ref titleMuestra, value); }
        }

        private System.Collections.ObjectModel.ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public System.Collections.ObjectModel.ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }

        private SistemaPrefijoEnt selectedTiposRegistro;
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                // Picking any type other than the default snapshot in aux opens the shipment page
                // for that type through NavigateTo.ToDespachoPage. Null selections, and those made
                // before currentDespacho is set, do nothing.
                if (aux != SelectedTiposRegistro)
                    if (SelectedTiposRegistro != null)
                        if (currentDespacho != null)
                            NavigateTo.ToDespachoPage(page, SelectedTiposRegistro, currentDespacho);
            }
        }

        private string vEnvio = String.Empty;
        public string VEnvio
        {
            get { return vEnvio; }
            set { SetProperty(ref vEnvio, value); }
        }

        #endregion

        #region TITLE

        /// <summary>
        /// The localized shipment-number title is shown with "De " removed and a colon appended.
        /// </summary>
        public string TitNroEnvio => $"{Idiomas.TitNroEnvio.Replace("De ", string.Empty)}: ";
        public string TitOpciones => $"{Idiomas.TitOpciones}: ";

        /// <summary>
        /// The three fields that ValidateDespachoTramo requires as numbers carry the (*) mark. The
        /// comment field does not.
        /// </summary>
        public string TitDesde => $"{Idiomas.TitDesde} (*)";
        public string TitHasta => $"{Idiomas.TitHasta} (*)";
        public string TitNroSaco => $"{Idiomas.TitNroSaco} (*)";
        public string TitComentario => Idiomas.TitComentario;

        #endregion
    }
}
