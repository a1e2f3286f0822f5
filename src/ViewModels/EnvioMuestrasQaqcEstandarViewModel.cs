/*
 * Backs the page where a QAQC standard control sample is recorded against a dispatch
 * (currentDespacho), either as a new entry or as an edit of currentMuestraControl. OnAppearing
 * loads the lookup lists and, in edit mode, fills the form, reading from the server through
 * processDataServer when Variables.OnLine is set and from local SQLite services otherwise.
 * SaveCommand runs ValidateMuestraControlEstandar and then either sends the whole dispatch, with
 * this control added or replaced, through SynchronizationViewModel.ServiceSendDataDespacho, or
 * inserts or updates the local row. DeleteCommand follows the same online/offline split. The
 * caller must set currentDespacho, and currentMuestraControl when editing, before the page
 * appears; auxMuestra and EnEjecucion carry state between the load, validation and save steps.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.General;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Linq;

namespace DrameVia.ViewModels
{
    /// <summary>
    /// Form state for one standard control sample of a dispatch. OnAppearing reads
    /// currentDespacho.vDespacho with no null check, so a dispatch must be assigned before the page
    /// is shown.
    /// </summary>
    public class EnvioMuestrasQaqcEstandarViewModel : BaseViewModel
    {
        /// <summary>
        /// Signature of onOptionsMenu. OnAppearing passes 1 when no control sample is being edited
        /// and 2 when one is.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);

        /// <summary>
        /// Dispatch that owns the control sample. Validation, save and delete read its iIdDespacho
        /// and iIdProyecto through .Value, so both must hold values.
        /// </summary>
        public DespachoEnt currentDespacho { get; set; }
        public DespachoTramoEnt currentDespachoTramo { get; set; }
        /// <summary>
        /// Null means a new standard is being created. When set, save keeps its id, creation user
        /// and creation date and fills the modification fields, and delete becomes possible.
        /// </summary>
        public MuestraControlEnt currentMuestraControl { get; set; }

        /// <summary>
        /// Raised once per load in OnAppearing to tell the page which option set to show.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;
        /// <summary>
        /// Control sample number as loaded in edit mode. Both validation methods skip the
        /// already-registered checks for the standard when the parsed number, turned back into a
        /// string, still equals this value. Example: editing "1005" and saving "1005" skips the
        /// lookup. Saving "1006" runs it.
        /// </summary>
        private string auxMuestra = string.Empty;
        /// <summary>
        /// Server gateway used for every read and validation query while online. Each call passes
        /// the current sede and the culture string "es-PE".
        /// </summary>
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        /// <summary>
        /// Set at the start of SaveCommandExecute and cleared in its finally block, so a second tap
        /// while the first save is still awaiting returns false at once.
        /// </summary>
        private bool EnEjecucion = false; //Previene la ejecución del método 2 veces

        private SqliteServiceTipoMuestraEnt _sqliteServiceTipoMuestraEnt;
        private SqliteServiceSubTipoMuestraEnt _sqliteServiceSubTipoMuestraEnt;
        private SqliteServiceMuestraControlEnt _sqliteServiceMuestraControlEnt;
        private SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        private SqliteServiceDespachoTramoEnt _SqliteServiceDespachoTramoEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        /// <summary>
        /// Default registration type chosen in OnAppearing. SelectedTiposRegistro compares against
        /// it to decide whether a selection should navigate away.
        /// </summary>
        private SistemaPrefijoEnt aux;
        /// <summary>
        /// Full, unfiltered subtype list. The public TiposQAQC is rebuilt from it each time a
        /// standard type is selected.
        /// </summary>
        private ObservableCollection<SubTipoMuestraEnt> _tiposQAQC;
        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;
        private ObservableCollection<TipoMuestraEnt> tiposMuestraEstandar;
        private ObservableCollection<SubTipoMuestraEnt> tiposQAQC;
        private TipoMuestraEnt selectedTiposMuestraEstandar;
        private SubTipoMuestraEnt selectedTiposQAQC;
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        private SistemaPrefijoEnt selectedTiposRegistro;
        private bool interlab;
        private string muestraEstandar = string.Empty;
        private string muestraPrecedente = string.Empty;
        private string comentEstandar = string.Empty;
        /// <summary>
        /// Dispatch name shown on the form, copied from currentDespacho.vDespacho on load.
        /// </summary>
        private string vEnvio = string.Empty;
        /// <summary>
        /// Backing field of TipoMuestraText, filled with the selected type's description in edit
        /// mode.
        /// </summary>
        public string tipoMuestraText = string.Empty;
        /// <summary>
        /// Backing field of TipoQAQCText, filled with the subtype abbreviation in edit mode and
        /// cleared whenever the standard type changes.
        /// </summary>
        public string tipoQAQCText = string.Empty;

        /// <summary>
        /// Creates the SQLite services and empty collections. Nothing is loaded here; the lists
        /// stay empty until OnAppearing runs.
        /// </summary>
        public EnvioMuestrasQaqcEstandarViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitEnvios;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            _sqliteServiceTipoMuestraEnt = new SqliteServiceTipoMuestraEnt();
            _sqliteServiceSubTipoMuestraEnt = new SqliteServiceSubTipoMuestraEnt();
            _sqliteServiceMuestraControlEnt = new SqliteServiceMuestraControlEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _SqliteServiceDespachoTramoEnt = new SqliteServiceDespachoTramoEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _tiposQAQC = new ObservableCollection<SubTipoMuestraEnt>();
            TiposMuestraEstandar = new ObservableCollection<TipoMuestraEnt>();
            TiposQAQC = new ObservableCollection<SubTipoMuestraEnt>();
        }

        #region Validation

        /// <summary>
        /// Older validation sequence that works only against local SQLite. Both numbers must parse,
        /// and an unchanged edit passes at once. Otherwise the standard must already exist as a
        /// sample and must not already be in this dispatch, and the preceding sample must exist.
        /// The standard must fall inside the dispatch's ranges, the preceding sample must not
        /// already be a duplicate or QAQC control, and the standard sample must not be referenced
        /// by a control. Finally, both type selections must be made.
        /// </summary>
        private async Task<bool> ValidateMuestraControlEstandar_Old()
        {
            try
            {
                int muestraEstandar = 0;
                int muestraPrecedente = 0;

                // The out variables shadow the string fields of the same names, so later lines in
                // this method use the parsed integers.
                if (!int.TryParse(MuestraEstandar, out muestraEstandar))
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraEstandar), Idiomas.MsgOk);
                    return false;
                }

                if (!int.TryParse(MuestraPrecedente, out muestraPrecedente))
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraPrecedente), Idiomas.MsgOk);
                    return false;
                }

                if (currentMuestraControl != null)
                {
                    // In edit mode, an unchanged control number passes validation at once, before
                    // any database lookups.
                    if (currentMuestraControl.vMuestraControl.Trim() == MuestraEstandar.Trim())
                        return true;
                }

                // The lookup uses the parsed number's text, so "01005" is searched as "1005".
                MuestraEnt currentMuestra = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = muestraEstandar.ToString() });

                if (currentMuestra == null)
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitLamuestra), Idiomas.MsgOk);
                    return false;
                }

                // The check for the sample already being in this dispatch runs only when the
                // number differs from the one loaded for editing.
                if (muestraEstandar.ToString() != auxMuestra)
                {
                    if (await _sqliteServiceMuestraEnt.GetByIdDespachoAndMuestra(currentMuestra.vMuestra, currentDespacho.iIdDespacho.Value) != null)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraExisteEnEnvio, currentMuestra.vMuestra, currentDespacho.vDespacho), Idiomas.MsgOk);
                        return false;
                    }
                }

                var currentMuestraPrecedente = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = muestraPrecedente.ToString() });
                if (currentMuestraPrecedente == null)
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitMuestraPrecedente), Idiomas.MsgOk);
                    return false;
                }

                // Reads every range row and keeps those of the current dispatch.
                // Validation.OnValidaRangos then decides whether the standard number falls inside
                // them.
                var tramos = await _SqliteServiceDespachoTramoEnt.GetAll();
                tramos = tramos.Where(x => x.iIdDespacho == currentDespacho.iIdDespacho.Value).ToList();

                if (!Validation.OnValidaRangos(muestraEstandar, tramos.ToList()))
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaMuestraEnRango, muestraEstandar), Idiomas.MsgOk);
                    return false;
                }

                var lstMuestraControl = await _sqliteServiceMuestraControlEnt.GetAllByDespacho(currentDespacho.iIdDespacho.Value);

                // dupLst receives the entries that have a subtype id and estLst those without,
                // which is the reverse of what the names suggest. The send path files entries with
                // a subtype as MuestrasControlEstandar.
                var dupLst = lstMuestraControl.Where(x => x.iIdSubTipoMuestraControl.HasValue).ToList();
                var estLst = lstMuestraControl.Where(x => !x.iIdSubTipoMuestraControl.HasValue).ToList();

                if (Validation.ExisteMuestraQaQcDuplicado(muestraPrecedente.ToString(), estLst))
                {
                    // The alert is shown only if the control row can be fetched by name, but the
                    // method returns false either way.
                    var muestraControlExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = muestraPrecedente.ToString() });
                    if (muestraControlExist != null)
                    {
                        var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlExist.iIdTipoMuestraControl });
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, muestraPrecedente, tipoMuestra.vDescripcion), Idiomas.MsgOk);
                    }
                    return false;
                }

                if (Validation.ExisteMuestraQaQcEstandar(muestraPrecedente.ToString(), dupLst))
                {
                    var muestraControlExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = muestraPrecedente.ToString() });
                    if (muestraControlExist != null)
                    {
                        var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlExist.iIdTipoMuestraControl });
                        // iIdSubTipoMuestraControl.Value is safe here because dupLst holds only
                        // entries that have a subtype.
                        var subtipoMuestra = await _sqliteServiceSubTipoMuestraEnt.Get(new SubTipoMuestraEnt { iIdSubTipoMuestra = muestraControlExist.iIdSubTipoMuestraControl.Value });
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComoQaqc, muestraPrecedente,tipoMuestra.vDescripcion, subtipoMuestra.vDescripcion), Idiomas.MsgOk);
                    }
                    return false;
                }

                // Rejects a standard sample that some control already references. The label is the
                // duplicate title when that control has no subtype, and the standard/blank title
                // otherwise.
                var estandarExist = await _sqliteServiceMuestraControlEnt.GetByIdMuestra(currentMuestra.iIdMuestra.Value);
                if (estandarExist != null)
                {
                    string tipo = string.Empty;
                    if (!estandarExist.iIdSubTipoMuestraControl.HasValue)
                        tipo = Idiomas.TitDuplicado;
                    else
                        tipo = Idiomas.TitEstandarBlanco;

                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaMuestraUsadaComo, currentMuestra.vMuestra, tipo, estandarExist.vMuestraControl), Idiomas.MsgOk);
                    return false;
                }

                if (SelectedTiposMuestraEstandar == null)
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoDeMuestra, Idiomas.MsgOk);
                    return false;
                }

                if (SelectedTiposQAQC == null)
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoQAQC, Idiomas.MsgOk);
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Save flow: guard against re-entry, show the busy popup, validate, then write online or
        /// offline. Each successful path shows a confirmation alert, pops the page and returns
        /// true. A failed validation returns false; validation has already shown its own alert.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            int muestraPrecedente = 0;
            // Returning false here leaves EnEjecucion untouched, because the finally block belongs
            // to the try that follows.
            if (EnEjecucion) return false;
            try
            {
                EnEjecucion = true;

                IsBusyPopUp = true;
                if (await ValidateMuestraControlEstandar())
                {
                    // Both parses succeed, since ValidateMuestraControlEstandar already ran
                    // int.TryParse on the same two strings and returned false otherwise.
                    int muestraEstandar = int.Parse(MuestraEstandar);
                    muestraPrecedente = int.Parse(MuestraPrecedente);

                    if (Variables.OnLine)
                    {
                        SynchronizationViewModel synchronizationViewModel = new SynchronizationViewModel(null);

                        EnviarMuestrasEnt enviarMuestra = new EnviarMuestrasEnt();
                        DespachoEnt despacho = new DespachoEnt();
                        enviarMuestra.Sede = Variables.CurrentSede;
                        // The dispatch sent is currentDespacho with Status set to true and
                        // SendTask set to -2, the same values DeleteCommandExecute uses before its
                        // send.
                        despacho = currentDespacho;

                        despacho.Status = true;
                        despacho.SendTask = -2;
                        enviarMuestra.Despacho = despacho;


                        // The payload carries the dispatch's full current server state: ranges,
                        // samples and all control samples. This control is then added to or
                        // swapped within that snapshot.
                        enviarMuestra.DespachoTramos = await processDataServer.GetAllDespachoTramo(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                        enviarMuestra.Muestras = await processDataServer.GetAllMuestraByDespacho(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");

                        var muestrasControlDespacho = await processDataServer.GetAllMuestraControlByDespacho(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                        // Entries with a subtype id go to the standard list, and those without go
                        // to the duplicate list. The same split is used in DeleteCommandExecute.
                        enviarMuestra.MuestrasControlEstandar = muestrasControlDespacho.Where(x => x.iIdSubTipoMuestraControl.HasValue).ToList();
                        enviarMuestra.MuestrasControlDuplicadas = muestrasControlDespacho.Where(x => !x.iIdSubTipoMuestraControl.HasValue).ToList();

                        // The preceding sample is looked up on the server by its parsed number and
                        // the first match is taken. Its iIdMuestra becomes the link in the control
                        // row built below.
                        var muestrasExistentes = await processDataServer.GetAllMuestra(Variables.CurrentSede, muestraPrecedente.ToString(), "es-PE");
                        MuestraEnt currentMuestraPrecedente = muestrasExistentes.FirstOrDefault();
                        var muestraExistentesNag = await processDataServer.GetAllMuestra(Variables.CurrentSede, MuestraEstandar.ToString(), "es-PE");
                        MuestraEnt currentMuestraEstandar = muestraExistentesNag.FirstOrDefault();

                        // Online validation accepts an already-existing standard number only when
                        // its sample type is 5. That sample is therefore dropped from the
                        // payload's sample list. If it is not in this dispatch's list, elim is
                        // null and List.Remove simply returns false.
                        if (currentMuestraEstandar != null)
                        {
                            if (currentMuestraEstandar.iIdTipoMuestra == 5)
                            {
                                var elim = enviarMuestra.Muestras.FirstOrDefault(p => 
                                p.iIdMuestra == currentMuestraEstandar.iIdMuestra);
                                enviarMuestra.Muestras.Remove(elim);
                            }
                        }

                        // New entry: fresh Guid, the current user as creator, the current date as
                        // creation date, and no modification user or date.
                        if (currentMuestraControl == null)
                        {
                            var muestraControlNuevo = FillMuestraControlEstandar(Guid.NewGuid(), currentMuestraPrecedente, Variables.CurrentUsuario.vUsuario,
                                                                                 new General().GetCurrentDate(), null, null);
                            enviarMuestra.MuestrasControlEstandar.Add(muestraControlNuevo);


                        }
                        else
                        {
                            // Edit: keeps the existing id, creator and creation date, and records
                            // the current user and date as the modification.
                            Guid modi = currentMuestraControl.iIdMuestraControl.Value;

                            var muestraControlNuevo = FillMuestraControlEstandar(modi, currentMuestraPrecedente, currentMuestraControl.vUsuarioCreacion,
                                                        currentMuestraControl.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                            // Replaces the payload entry that has the same id with the rebuilt
                            // one. If no entry matches, the loop ends without adding it.
                            for (int item = 0; item < enviarMuestra.MuestrasControlEstandar.Count; item++)
                            {
                                if (enviarMuestra.MuestrasControlEstandar[item].iIdMuestraControl == muestraControlNuevo.iIdMuestraControl)
                                {
                                    enviarMuestra.MuestrasControlEstandar.RemoveAt(item);
                                    enviarMuestra.MuestrasControlEstandar.Add(muestraControlNuevo);
                                    break;
                                }
                            }                    
                        }

                        // Success and failure both close the popup, show an alert, pop the page
                        // and return true. Only the alert text differs.
                        if (await synchronizationViewModel.ServiceSendDataDespacho(enviarMuestra))
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitDespacho, Idiomas.TitEstandar), Idiomas.MsgOk);
                        }
                        else
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                        }
                        await page.Navigation.PopAsync();
                        return true;
                    }
                    else
                    {
                        // Offline path: the same lookups run against local SQLite by sample name.
                        // The standard is searched by its raw text, the preceding sample by its
                        // parsed number.
                        var muestrasExistentes = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = muestraPrecedente.ToString() });
                        MuestraEnt currentMuestraPrecedente = muestrasExistentes;
                        var muestraExistentesNag = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = MuestraEstandar });
                        MuestraEnt currentMuestraEstandar = muestraExistentesNag;

                        if (currentMuestraEstandar != null)
                        {
                            // Mirrors the online branch. A local type-5 sample under the
                            // standard's number is removed by name before the control row is
                            // written.
                            if (currentMuestraEstandar.iIdTipoMuestra == 5)
                            {
                                await _sqliteServiceMuestraEnt.RemoveByNameMuestra(currentMuestraEstandar.vMuestra);
                            }
                        }

                        // Edit mode updates the existing row in place under its original id. New
                        // mode inserts a row with a fresh Guid.
                        if (currentMuestraControl != null)
                        {
                            Guid modi = currentMuestraControl.iIdMuestraControl.Value;
                            var muestraControlNuevo = FillMuestraControlEstandar(modi, currentMuestraPrecedente, currentMuestraControl.vUsuarioCreacion,
                                                        currentMuestraControl.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                            await _sqliteServiceMuestraControlEnt.Update(muestraControlNuevo);
                        }
                        else
                        {
                            var muestraControlNuevo = FillMuestraControlEstandar(Guid.NewGuid(), currentMuestraPrecedente, Variables.CurrentUsuario.vUsuario,
                                new General().GetCurrentDate(), null, null);
                            await _sqliteServiceMuestraControlEnt.Insert(muestraControlNuevo);
                        }
                        // Runs after either the insert or the update, for the dispatch the control
                        // belongs to.
                        await new SqliteServiceDespachoEnt().UpdateExportado(currentDespacho.iIdDespacho.Value);

                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitDespacho, Idiomas.TitEstandar), Idiomas.MsgOk);
                        await page.Navigation.PopAsync();
                        return true;
                    }
                }
                // Reached only when validation failed; the reason has already been shown to the
                // user.
                return false;
            }
            catch (Exception ex)
            {
                // Any exception from the server calls or SQLite is shown as its raw message.
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                return false;
            }
            finally
            {
                // Runs on every exit path, including the early return after validation, so the
                // guard and the popup are always released.
                EnEjecucion = false;
                IsBusyPopUp = false;
            }
        }
        #endregion

        #region Metodos

        /// <summary>
        /// Builds the control row from the form state. iIdMuestra links it to the sample passed in
        /// (the preceding sample at both call sites), and vMuestraControl stores the standard
        /// number as typed. SelectedTiposMuestraEstandar, SelectedTiposQAQC, currentMuestra and
        /// currentDespacho must all be non-null, which validation ensures for the two selections.
        /// New and edited rows alike start with bExportado false and bActivo true.
        /// </summary>
        private MuestraControlEnt FillMuestraControlEstandar(Guid idMuestraControl, MuestraEnt currentMuestra, string usuarioCreacion, DateTime fechaCreacion
                                                            , string usuarioModif, DateTime? fechaModif)
        {
            return new MuestraControlEnt
            {
                iIdMuestraControl = idMuestraControl,
                iIdSede = Variables.CurrentSede.iIdSede,
                iIdProyecto = currentDespacho.iIdProyecto.Value,
                iIdMuestra = currentMuestra.iIdMuestra,
                iIdTipoMuestraControl = SelectedTiposMuestraEstandar.iIdTipoMuestra,
                iIdSubTipoMuestraControl = SelectedTiposQAQC.iIdSubTipoMuestra,
                iIdDespacho = currentDespacho.iIdDespacho.Value,
                vMuestraControl = MuestraEstandar,
                bExportado = false,
                bActivo = true,
                bInterlab = Interlab,
                vObservacion = ComentEstandar,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModif
            };
        }

        /// <summary>
        /// Does nothing unless an existing control is loaded and the user confirms. Online, it
        /// resends the whole dispatch without this control. Offline, it removes the local row.
        /// Either way, the page pops on success.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (currentMuestraControl != null)
                {
                    if (await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, string.Format(Idiomas.MsgConfirmaEliminarRegistro, "QAQC"), Idiomas.MsgSi, Idiomas.MsgNo))
                    {
                        if (Variables.OnLine)
                        {
                            // The control list is fetched fresh from the server, and every entry
                            // is marked not exported before the send.
                            var lstDelete = await processDataServer.GetAllMuestraControlByDespacho(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                            lstDelete.ForEach(x => { x.bExportado = false; });
                            // The entry being deleted is matched by id. If it is no longer on the
                            // server, uno is null and Remove does nothing, so the send goes ahead
                            // unchanged.
                            var uno = lstDelete.Where(x => x.iIdMuestraControl == currentMuestraControl.iIdMuestraControl).FirstOrDefault();
                            lstDelete.Remove(uno);

                            SynchronizationViewModel synchronizationViewModel = new SynchronizationViewModel(null);

                            EnviarMuestrasEnt enviarMuestra = new EnviarMuestrasEnt();

                            DespachoEnt despacho = new DespachoEnt();
                            enviarMuestra.Sede = Variables.CurrentSede;
                            despacho = currentDespacho;

                            despacho.Status = true;
                            despacho.SendTask = -2;
                            enviarMuestra.Despacho = despacho;

                            enviarMuestra.DespachoTramos = await processDataServer.GetAllDespachoTramo(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");

                            enviarMuestra.Muestras = await processDataServer.GetAllMuestraByDespacho(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                            enviarMuestra.MuestrasControlEstandar = lstDelete.Where(x => x.iIdSubTipoMuestraControl.HasValue).ToList();
                            enviarMuestra.MuestrasControlDuplicadas = lstDelete.Where(x => !x.iIdSubTipoMuestraControl.HasValue).ToList();

                            // The sack and sample counts come from the dispatch ranges through the
                            // Validation helpers and are cast to int before sending.
                            despacho.iCantidadSaco = (int)Validation.OnObtenerNroSaco(enviarMuestra.DespachoTramos);
                            despacho.iCantidadMuestra = (int)Validation.OnObtenerNroMuestras(enviarMuestra.DespachoTramos);

                            // Unlike the save path, a failed send leaves the page open and shows
                            // only the error.
                            if (await synchronizationViewModel.ServiceSendDataDespacho(enviarMuestra))
                            {
                                await page.Navigation.PopAsync();
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                            }
                        }
                        else
                        {
                            // Offline deletion removes the row and pops the page with no further
                            // confirmation message.
                            await _sqliteServiceMuestraControlEnt.Remove(currentMuestraControl);
                            await page.Navigation.PopAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from either branch surface as their raw message, and the page stays
                // open.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }


        /// <summary>
        /// Offline source for registration types. It keeps only prefixes whose iIdSistemaEntidad is
        /// 84, the same filter the online load applies.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var lsprefijo = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            lsprefijo = lsprefijo.Where(x => x.iIdSistemaEntidad == 84).ToList();
            TiposRegistro = lsprefijo.ToObservableCollection();
        }

        /// <summary>
        /// Offline source for the standard type list. It uses the same filter as the online load:
        /// type 12 with ingreso type 71, or type 13 with any ingreso type.
        /// </summary>
        private async Task FillAllTiposMuestrasEstandar()
        {
            var tiposMuestraEstandar = await _sqliteServiceTipoMuestraEnt.GetAll();
            tiposMuestraEstandar = tiposMuestraEstandar.Where(x => (x.iIdTipoMuestraIngreso == 71 && x.iIdTipoMuestra == 12) || x.iIdTipoMuestra == 13).ToList();
            TiposMuestraEstandar = tiposMuestraEstandar.ToObservableCollection();
        }

        /// <summary>
        /// Stores every subtype unfiltered. TiposQAQC is only narrowed when
        /// SelectedTiposMuestraEstandar is set.
        /// </summary>
        private async Task FillAllTiposQAQC()
        {
            _tiposQAQC = (await _sqliteServiceSubTipoMuestraEnt.GetAll()).ToObservableCollection();
        }

        #endregion

        #region Commands
        /// <summary>
        /// Each command is created once on first access and then reused. SaveCommand discards the
        /// boolean that SaveCommandExecute returns.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandExecute()));
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandExecute()));
        /// <summary>
        /// Pushes a new search list page on top of this one; this page stays on the navigation
        /// stack.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchEnvioMuestrasPage())));
        #endregion

        #region Properties

        public ObservableCollection<TipoMuestraEnt> TiposMuestraEstandar
        {
            get => tiposMuestraEstandar;
            set => SetProperty(ref tiposMuestraEstandar, value);
        }

        public ObservableCollection<SubTipoMuestraEnt> TiposQAQC
        {
            get => tiposQAQC;
            set => SetProperty(ref tiposQAQC, value);
        }

        /// <summary>
        /// Choosing a standard type rebuilds the subtype choices. It filters _tiposQAQC by the
        /// type's iIdTipoMuestra, empties the old collection, assigns a new one, and clears the
        /// selected subtype and its text. Setting null changes only the field and leaves the
        /// subtype list as it is.
        /// </summary>
        public TipoMuestraEnt SelectedTiposMuestraEstandar
        {
            get => selectedTiposMuestraEstandar;
            set
            {
                SetProperty(ref selectedTiposMuestraEstandar, value);
                if (TiposQAQC != null)
                {
                    var tipoMuestraEstandar = selectedTiposMuestraEstandar;
                    if (tipoMuestraEstandar != null)
                    {
                        // Example: selecting a type with iIdTipoMuestra 12 keeps only the subtypes
                        // whose iIdTipoMuestra is 12.
                        var result = _tiposQAQC.Where(x => x.iIdTipoMuestra == tipoMuestraEstandar.iIdTipoMuestra).ToList();

                        TiposQAQC.Clear();
                        TiposQAQC = result.ToObservableCollection();
                        SelectedTiposQAQC = null;
                        
                        TipoQAQCText = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Bound to the subtype picker. Validation requires it, and FillMuestraControlEstandar
        /// reads its iIdSubTipoMuestra.
        /// </summary>
        public SubTipoMuestraEnt SelectedTiposQAQC
        {
            get => selectedTiposQAQC;
            set => SetProperty(ref selectedTiposQAQC, value);
        }

        /// <summary>
        /// Standard number as typed. Validation parses it as an int, but FillMuestraControlEstandar
        /// stores the raw text.
        /// </summary>
        public string MuestraEstandar
        {
            get => muestraEstandar;
            set => SetProperty(ref muestraEstandar, value);
        }

        /// <summary>
        /// Preceding sample number as typed. In edit mode it is filled from the sample that the
        /// loaded control links to.
        /// </summary>
        public string MuestraPrecedente
        {
            get => muestraPrecedente;
            set => SetProperty(ref muestraPrecedente, value);
        }

        public string ComentEstandar
        {
            get => comentEstandar;
            set => SetProperty(ref comentEstandar, value);
        }

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get => tiposRegistro;
            set => SetProperty(ref tiposRegistro, value);
        }

        /// <summary>
        /// Any non-null choice other than the default held in aux navigates to the dispatch page
        /// for that registration type. OnAppearing assigns aux first and then selects the same
        /// object, so loading the default does not navigate.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro;
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                // The comparison is by reference. Both aux and the default selection come from
                // FirstOrDefault over the same list, so they match.
                if (aux != selectedTiposRegistro && selectedTiposRegistro != null && currentDespacho != null)
                {
                    NavigateTo.ToDespachoPage(page, selectedTiposRegistro, currentDespacho);
                }
            }
        }

        public string VEnvio
        {
            get => vEnvio;
            set => SetProperty(ref vEnvio, value);
        }

        public bool Interlab
        {
            get => interlab;
            set => SetProperty(ref interlab, value);
        }

        /// <summary>
        /// Returns the "desde-hasta" text of the last range that contains the number, or an empty
        /// string if none does. Example: ranges 1000-1099 and 1100-1199 with iMuestra 1150 give
        /// "1100-1199". A null iMuestra makes every lifted comparison false, which also yields an
        /// empty string.
        /// </summary>
        public string getTramos(long? iMuestra, List<DespachoTramoEnt> tramos)
        {
            string response = string.Empty;

            foreach (var tramo in tramos)
            {
                if (tramo.iDesde <= iMuestra && tramo.iHasta >= iMuestra)
                {
                    response = tramo.iDesde + "-" + tramo.iHasta;
                }
            }
            return response;
        }

        #endregion
        /// <summary>
        /// Validation used by SaveCommandExecute. Both numbers must parse and differ. The remaining
        /// checks run against the server when online or against local SQLite otherwise, covering
        /// standard number reuse, the preceding sample's existence and status, the dispatch ranges
        /// and both type selections. The first failing check shows its alert and returns false.
        /// </summary>
        private async Task<bool> ValidateMuestraControlEstandar()
        {
            try
            {
                int muestraEstandar = 0;
                int muestraPrecedente = 0;

                if (!int.TryParse(MuestraEstandar, out muestraEstandar))
                {
                    this.IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraEstandar), Idiomas.MsgOk);
                    return false;
                }

                if (!int.TryParse(MuestraPrecedente, out muestraPrecedente))
                {
                    this.IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraPrecedente), Idiomas.MsgOk);
                    return false;
                }

                // The standard and its preceding sample cannot share a number. Example: 1005 and
                // 1005 are rejected, and so are "1005" and "01005", because the comparison is on
                // the parsed values.
                if (muestraEstandar == muestraPrecedente)
                {
                    this.IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaMuestraDiferente, Idiomas.TitMuestraControl, Idiomas.TitMuestraPrecedente), Idiomas.MsgOk);
                    return false;
                }


                if (Variables.OnLine)
                {

                    // The standard-number checks run only when the number differs from the one
                    // loaded for editing.
                    if (auxMuestra != muestraEstandar.ToString())
                    {
                        // Only the first record the server returns for the number is examined.
                        var estandarEnv = await processDataServer.GetValidateMuestra(Variables.CurrentSede, MuestraEstandar, "es-PE");
                        if (estandarEnv.Count > 0)
                        {
                            // An existing record of any type other than 5 blocks the number. Types
                            // 2 and 3 use the range message, filled with the channel or the drill
                            // hole respectively; any other type gets the plain already-exists
                            // message.
                            if (estandarEnv[0].IIdTipoMuestra != 5)
                            {
                                string mensage = Idiomas.MsgMuestraYaExisteTramo;
                                this.IsBusyPopUp = false;
                                switch (estandarEnv[0].IIdTipoMuestra)
                                {
                                    case 2:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(mensage, estandarEnv[0].VMuestra, estandarEnv[0].VTipoMuestra, estandarEnv[0].VCanal, estandarEnv[0].FDesde, estandarEnv[0].FHasta), Idiomas.MsgOk);
                                        break;
                                    case 3:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(mensage, estandarEnv[0].VMuestra, estandarEnv[0].VTipoMuestra, estandarEnv[0].VSondaje, estandarEnv[0].FDesde, estandarEnv[0].FHasta), Idiomas.MsgOk);
                                        break;
                                    default:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExiste, estandarEnv[0].VMuestra, estandarEnv[0].VTipoMuestra), Idiomas.MsgOk);
                                        break;
                                }
                                return false;
                            }

                            // Even a type-5 record is checked against the dispatch's control list.
                            // A non-empty string is the message to show. This branch does not
                            // clear IsBusyPopUp before the alert.
                            var repetido = await new General().VerificarMuestraEnListaMuestrasControl(Guid.Parse(currentDespacho.iIdDespacho.ToString()), MuestraEstandar);
                            if (!String.IsNullOrEmpty(repetido))
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, repetido, Idiomas.MsgOk);
                                return false;
                            }

                        }

                    }


                    // The preceding sample is rejected only when its first record is neither type
                    // 5 nor from the "Muestra" table. A regular sample row therefore passes
                    // whatever its type.
                    var muestraPrecedenteEnv = await processDataServer.GetValidateMuestra(Variables.CurrentSede, MuestraPrecedente, "es-PE");
                    if (muestraPrecedenteEnv.Count > 0)
                    {
                        if (muestraPrecedenteEnv[0].IIdTipoMuestra != 5 && muestraPrecedenteEnv[0].VTabla != "Muestra")
                        {
                            string mensage = Idiomas.MsgMuestraYaExisteTramo;
                            this.IsBusyPopUp = false;
                            switch (muestraPrecedenteEnv[0].IIdTipoMuestra)
                            {
                                case 2:
                                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(mensage, muestraPrecedenteEnv[0].VMuestra, muestraPrecedenteEnv[0].VTipoMuestra, muestraPrecedenteEnv[0].VCanal, muestraPrecedenteEnv[0].FDesde, muestraPrecedenteEnv[0].FHasta), Idiomas.MsgOk);
                                    break;
                                case 3:
                                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(mensage, muestraPrecedenteEnv[0].VMuestra, muestraPrecedenteEnv[0].VTipoMuestra, muestraPrecedenteEnv[0].VSondaje, muestraPrecedenteEnv[0].FDesde, muestraPrecedenteEnv[0].FHasta), Idiomas.MsgOk);
                                    break;
                                default:
                                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExiste, muestraPrecedenteEnv[0].VMuestra, muestraPrecedenteEnv[0].VTipoMuestra), Idiomas.MsgOk);
                                    break;
                            }
                            return false;
                        }
                    }



                    // This repeat query uses the parsed number, not the raw text. Example: input
                    // "0123" was checked above as "0123" and is looked up here as "123". An empty
                    // list means the preceding sample does not exist; a null result lets the check
                    // pass.
                    var currentMuestraPrecedenteEnv = await processDataServer.GetValidateMuestra(Variables.CurrentSede, muestraPrecedente.ToString(), "es-PE");
                    if (currentMuestraPrecedenteEnv != null && currentMuestraPrecedenteEnv.Count == 0)
                    {
                        this.IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitMuestraPrecedente), Idiomas.MsgOk);
                        return false;
                    }


                    // Online range check: the ranges come from the server for this dispatch, not
                    // from local SQLite.
                    var tramosDesp = await processDataServer.GetAllDespachoTramo(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                    if (!Validation.OnValidaRangos(muestraEstandar, tramosDesp.ToList()))
                    {
                        this.IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaMuestraEnRango, muestraEstandar), Idiomas.MsgOk);
                        return false;
                    }

                    // The type selections are checked last, so missing selections are reported
                    // only after every number check has passed.
                    if (SelectedTiposMuestraEstandar == null)
                    {
                        this.IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoDeMuestra, Idiomas.MsgOk);
                        return false;
                    }

                    if (SelectedTiposQAQC == null)
                    {
                        this.IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoQAQC, Idiomas.MsgOk);
                        return false;
                    }


                    return true;
                }
                else
                {
                    // Offline branch. The standard-number checks are likewise skipped for an
                    // unchanged edit.
                    if (auxMuestra != muestraEstandar.ToString())
                    {
                        // A standard number already used by a local control row is rejected. The
                        // message names its type, plus its subtype when it has one.
                        var muestraControlExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = MuestraEstandar });
                        if (muestraControlExist != null)
                        {
                            if (muestraControlExist.iIdSubTipoMuestraControl != null)
                            {
                                var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlExist.iIdTipoMuestraControl });
                                var subtipoMuestra = await new SqliteServiceSubTipoMuestraEnt().Get(new SubTipoMuestraEnt { iIdSubTipoMuestra = muestraControlExist.iIdSubTipoMuestraControl.Value });
                                this.IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComoQaqc, MuestraEstandar, tipoMuestra.vDescripcion, subtipoMuestra.vDescripcion), Idiomas.MsgOk);
                            }

                            if (muestraControlExist.iIdSubTipoMuestraControl == null)
                            {
                                var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlExist.iIdTipoMuestraControl });
                                this.IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, MuestraEstandar, tipoMuestra.vDescripcion), Idiomas.MsgOk);
                            }
                            return false;
                        }

                        // A local sample under the standard number blocks it unless its type is 5.
                        var muestrasExistentes = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = MuestraEstandar });
                        var muestraEnt = muestrasExistentes;
                        if (muestraEnt != null)
                        {
                            if (muestraEnt.iIdTipoMuestra != 5)
                            {
                                var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraEnt.iIdTipoMuestra });
                                var lstDespachoTramo = await _SqliteServiceDespachoTramoEnt.GetAll();
                                var rangoTramos = String.Empty;

                                // The range text is added only when that sample belongs to a
                                // dispatch; it is computed from that dispatch's ranges. Example: a
                                // sample in range 1100-1199 produces its type description followed
                                // by "(1100-1199)".
                                if (muestraEnt.iIdDespacho != null)
                                {
                                    lstDespachoTramo = lstDespachoTramo.Where(x => x.iIdDespacho == muestraEnt.iIdDespacho.Value).ToList();
                                    rangoTramos = getTramos(long.Parse(MuestraEstandar), lstDespachoTramo.ToList());
                                }

                                // If the type lookup finds nothing, no alert is shown, but the
                                // method still returns false.
                                if (tipoMuestra != null)
                                {
                                    this.IsBusyPopUp = false;
                                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, MuestraEstandar, tipoMuestra.vDescripcion + (string.IsNullOrEmpty(rangoTramos) ? "" : "(" + rangoTramos + ")")), Idiomas.MsgOk);
                                }

                                return false;
                            }

                            var repetido = await new General().VerificarMuestraEnListaMuestrasControl(Guid.Parse(currentDespacho.iIdDespacho.ToString()), MuestraEstandar);
                            if (!String.IsNullOrEmpty(repetido))
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, repetido, Idiomas.MsgOk);
                                return false;
                            }
                        }
                    }


                    // The preceding sample must not itself be a control sample. This check runs
                    // even in edit mode.
                    var muestraControlPrecedenteExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = MuestraPrecedente });
                    if (muestraControlPrecedenteExist != null)
                    {
                        if (muestraControlPrecedenteExist.iIdSubTipoMuestraControl != null)
                        {
                            var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlPrecedenteExist.iIdTipoMuestraControl });
                            var subtipoMuestra = await new SqliteServiceSubTipoMuestraEnt().Get(new SubTipoMuestraEnt { iIdSubTipoMuestra = muestraControlPrecedenteExist.iIdSubTipoMuestraControl.Value });
                            this.IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComoQaqc, MuestraPrecedente, tipoMuestra.vDescripcion, subtipoMuestra.vDescripcion), Idiomas.MsgOk);
                        }

                        if (muestraControlPrecedenteExist.iIdSubTipoMuestraControl == null)
                        {
                            var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlPrecedenteExist.iIdTipoMuestraControl });
                            this.IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, MuestraPrecedente, tipoMuestra.vDescripcion), Idiomas.MsgOk);
                        }
                        return false;
                    }

                    // The preceding sample must exist locally, looked up by its parsed number.
                    if (await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = muestraPrecedente.ToString() }) == null)
                    {
                        this.IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitMuestraPrecedente), Idiomas.MsgOk);
                        return false;
                    }

                    // Local ranges are read in full and then narrowed to this dispatch before the
                    // range check.
                    var tramos = await _SqliteServiceDespachoTramoEnt.GetAll();
                    tramos = tramos.Where(x => x.iIdDespacho == currentDespacho.iIdDespacho.Value).ToList();


                    if (!Validation.OnValidaRangos(muestraEstandar, tramos.ToList()))
                    {
                        this.IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaMuestraEnRango, muestraEstandar), Idiomas.MsgOk);
                        return false;
                    }

                    if (SelectedTiposMuestraEstandar == null)
                    {
                        this.IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoDeMuestra, Idiomas.MsgOk);
                        return false;
                    }

                    if (SelectedTiposQAQC == null)
                    {
                        this.IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoQAQC, Idiomas.MsgOk);
                        return false;
                    }


                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

        }


        /// <summary>
        /// Loads the page once per visit, as marked in the global Variables.CurrentPage. If the
        /// marker already names this view model, nothing reloads, for example when returning from a
        /// pushed page. Both branches load the registration types with their default, the standard
        /// types and all subtypes, and then, in edit mode, prefill the form. Being async void, its
        /// errors are handled only by the catch below.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            if (Variables.CurrentPage == "EnvioMuestrasQaqcEstandarViewModel")
                return;
            else
                Variables.CurrentPage = "EnvioMuestrasQaqcEstandarViewModel";

            IsBusy = true;

            try
            {
                // Signals the menu mode: 1 for a new entry, 2 when editing an existing control.
                if (currentMuestraControl == null)
                {
                    onOptionsMenu?.Invoke(1);
                }
                else
                {
                    onOptionsMenu?.Invoke(2);
                }

                // Throws if currentDespacho is null; the catch below turns that into an error
                // alert.
                VEnvio = currentDespacho.vDespacho;

                if (Variables.OnLine)
                {
                    // The server is asked for entity 84, and the result is filtered to 84 again
                    // locally.
                    var tipoRegistro = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 84, "es-PE");
                    tipoRegistro = tipoRegistro.Where(x => x.iIdSistemaEntidad == 84).ToList();
                    TiposRegistro = tipoRegistro.ToObservableCollection();

                    await Task.Delay(100);

                    // aux must be assigned before SelectedTiposRegistro so the setter recognises
                    // the default and does not navigate.
                    aux = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2692).FirstOrDefault();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2692).FirstOrDefault();


                
                    var tiposMuestraEnv = await processDataServer.GetAllTipoMuestra(Variables.CurrentSede, "es-PE");
                    tiposMuestraEnv = tiposMuestraEnv.Where(x => (x.iIdTipoMuestraIngreso == 71 && x.iIdTipoMuestra == 12) || x.iIdTipoMuestra == 13).ToList();
                    TiposMuestraEstandar = tiposMuestraEnv.ToObservableCollection();

                    var tiposSubTipos = await processDataServer.GetAllSubTipoMuestra(Variables.CurrentSede, "es-PE");
                    // Every subtype is kept; the setter of SelectedTiposMuestraEstandar narrows
                    // the visible list.
                    _tiposQAQC = tiposSubTipos.ToObservableCollection();

                    if (currentMuestraControl != null)
                    {
                        MuestraEstandar = currentMuestraControl.vMuestraControl;

                        // The preceding sample's number is found on the server by matching the
                        // control's iIdMuestra in the dispatch's control list. If there is no
                        // match, MuestraPrecedente stays empty.
                        var muestraControlDespachoList = await processDataServer.GetAllMuestraControlByDespacho(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");

                        var controlPress = muestraControlDespachoList.Where(x => x.iIdMuestra == currentMuestraControl.iIdMuestra).FirstOrDefault();

                        if (controlPress != null)
                        {
                            MuestraPrecedente = controlPress.Muestra;
                        }

                        // Storing the loaded number lets validation skip the reuse checks while
                        // the standard number stays unchanged.
                        auxMuestra = currentMuestraControl.vMuestraControl;
                        // Order matters: setting the type rebuilds TiposQAQC and clears
                        // SelectedTiposQAQC. The subtype is therefore looked up afterwards, in the
                        // filtered list.
                        SelectedTiposMuestraEstandar = TiposMuestraEstandar.Where(x => x.iIdTipoMuestra == currentMuestraControl.iIdTipoMuestraControl).FirstOrDefault();
                        SelectedTiposQAQC = TiposQAQC.Where(x => x.iIdSubTipoMuestra == currentMuestraControl.iIdSubTipoMuestraControl).FirstOrDefault();
                        ComentEstandar = currentMuestraControl.vObservacion;
                        Interlab = currentMuestraControl.bInterlab;

                        // The picker labels are the type's description and the subtype's
                        // abbreviation.
                        if (SelectedTiposMuestraEstandar != null)
                        {
                            if (SelectedTiposMuestraEstandar.iIdTipoMuestra != null)
                            {
                                TipoMuestraText = SelectedTiposMuestraEstandar.vDescripcion;
                            }
                        }

                        if (SelectedTiposQAQC != null)
                        {
                            if (SelectedTiposQAQC.iIdSubTipoMuestra != null)
                            {
                                TipoQAQCText = SelectedTiposQAQC.vAbreviatura;
                            }
                        }
                    }

                }
                else
                {
                    // Offline load: the same steps as the online branch, with every list read from
                    // local SQLite.
                    await FillTiposRegistro();

                    aux = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2692).FirstOrDefault();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2692).FirstOrDefault();

                    await FillAllTiposMuestrasEstandar();
                    await FillAllTiposQAQC();

                    if (currentMuestraControl != null)
                    {
                        MuestraEstandar = currentMuestraControl.vMuestraControl;

                        // Offline, the preceding sample is read from the local sample table by the
                        // id the control links to.
                        MuestraEnt muestraEnt = await _sqliteServiceMuestraEnt.GetByID(new MuestraEnt { iIdMuestra = currentMuestraControl.iIdMuestra });

                        if (muestraEnt != null)
                        {
                            MuestraPrecedente = muestraEnt.vMuestra;
                        }

                        auxMuestra = currentMuestraControl.vMuestraControl;
                        // The same ordering rule as online: type first, then subtype from the
                        // rebuilt list.
                        SelectedTiposMuestraEstandar = TiposMuestraEstandar.Where(x => x.iIdTipoMuestra == currentMuestraControl.iIdTipoMuestraControl).FirstOrDefault();
                        SelectedTiposQAQC = TiposQAQC.Where(x => x.iIdSubTipoMuestra == currentMuestraControl.iIdSubTipoMuestraControl).FirstOrDefault();
                        ComentEstandar = currentMuestraControl.vObservacion;
                        Interlab = currentMuestraControl.bInterlab;

                        if (SelectedTiposMuestraEstandar != null)
                        {
                            if (SelectedTiposMuestraEstandar.iIdTipoMuestra != null)
                            {
                                TipoMuestraText = SelectedTiposMuestraEstandar.vDescripcion;
                            }
                        }

                        if (SelectedTiposQAQC != null)
                        {
                            if (SelectedTiposQAQC.iIdSubTipoMuestra != null)
                            {
                                TipoQAQCText = SelectedTiposQAQC.vAbreviatura;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any load failure is shown as its raw message. The finally block still clears
                // IsBusy.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Text shown for the chosen standard type. It is set only in edit mode on load.
        /// </summary>
        public string TipoMuestraText
        {
            get => tipoMuestraText;
            set => SetProperty(ref tipoMuestraText, value);
        }

        /// <summary>
        /// Text shown for the chosen subtype. It is cleared when the standard type changes and set
        /// from the subtype's abbreviation in edit mode.
        /// </summary>
        public string TipoQAQCText
        {
            get => tipoQAQCText;
            set => SetProperty(ref tipoQAQCText, value);
        }

        #region Idiomas

        /// <summary>
        /// Field labels come from the localized resources. " (*)" marks the fields that validation
        /// requires. The dispatch number label drops every "De " and appends ": ", so "X De Y"
        /// becomes "X Y: ".
        /// </summary>
        public string TitNroEnvio => string.Format("{0}: ", Idiomas.TitNroEnvio.Replace("De ", string.Empty));
        public string TitOpciones => string.Format("{0}: ", Idiomas.TitOpciones);
        public string TitMuestra => string.Format("{0} (*)", Idiomas.TitMuestra);
        public string TitMuestraPrecedente => string.Format("{0} (*)", Idiomas.TitMuestraPrecedente);
        public string TitTipoDeMuestra => string.Format("{0} (*)", Idiomas.TitTipoDeMuestra);
        public string TitSelTipoDeMuestra => Idiomas.TitSelTipoDeMuestra;
        public string TitTipoQAQC => string.Format("{0} (*)", Idiomas.TitTipoQAQC);
        public string TitSelTipoQAQC => Idiomas.TitSelTipoQAQC;
        public string TitInterlab => Idiomas.TitInterlab;
        public string TitComentario => Idiomas.TitComentario;
        #endregion
    }
}
