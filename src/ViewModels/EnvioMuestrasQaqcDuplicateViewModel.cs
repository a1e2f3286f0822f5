/*
 * Backs a page for creating, editing and deleting a QAQC duplicate control sample that links a
 * sample number to an original sample inside one dispatch (envío). OnAppearing fills the
 * record-type and sample-type pick lists. When currentMuestraControl is set, it also copies that
 * record into the form; the caller must set currentDespacho first, and set currentMuestraControl
 * only for an edit. SaveCommand runs ValidateMuestraControlDuplicate and then writes the record,
 * and DeleteCommand removes it. Each of these branches on Common.Variables.OnLine: online it reads
 * through ProcessAllDataServer and resends the whole dispatch through SynchronizationViewModel,
 * and offline it reads and writes the local SQLite services.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using Xamarin.Forms;

namespace DrameVia.ViewModels
{
    /// <summary>
    /// auxMuestra and aux carry state from OnAppearing into validation and into the record-type
    /// setter, so they are only meaningful after the page has loaded.
    /// </summary>
    public class EnvioMuestrasQaqcDuplicateViewModel : BaseViewModel
    {
        /// <summary>
        /// Re-entry guard for SaveCommandExecute. It is set at the start and cleared in its finally
        /// block, so a second tap during a running save returns false and does nothing.
        /// </summary>
        private bool EnEjecucion;
        /// <summary>
        /// Raised by OnAppearing with 1 when no currentMuestraControl is set (new record) and with
        /// 2 when a record is being edited, so the page can adjust its options menu.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;
        private SqliteServiceTipoMuestraEnt _sqliteServiceTipoMuestraEnt;
        private SqliteServiceSubTipoMuestraEnt _sqliteServiceSubTipoMuestraEnt;
        private SqliteServiceMuestraControlEnt _sqliteServiceMuestraControlEnt;
        private SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        private SqliteServiceDespachoTramoEnt _SqliteServiceDespachoTramoEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        /// <summary>
        /// Holds the record-type entry preselected on load. The SelectedTiposRegistro setter
        /// compares against it by reference and navigates only when a different entry is picked.
        /// </summary>
        private SistemaPrefijoEnt aux;
        /// <summary>
        /// Must be set before the page appears: OnAppearing reads vDespacho from it, and every
        /// validation, save and delete path uses its iIdDespacho.
        /// </summary>
        public DespachoEnt currentDespacho { get; set; }
        public DespachoTramoEnt currentDespachoTramo { get; set; }
        /// <summary>
        /// Null for a new duplicate. When set, its values are loaded into the form, Save keeps its
        /// iIdMuestraControl and creator data, and Delete becomes active.
        /// </summary>
        public MuestraControlEnt currentMuestraControl { get; set; }
        /// <summary>
        /// Sample number of the edited record, empty for a new one. Validation skips the
        /// duplicate-number lookups when the typed number still equals it, so an edited record is
        /// not reported as colliding with itself.
        /// </summary>
        private string auxMuestra = string.Empty;
        /// <summary>
        /// Client for every server read on the online paths.
        /// </summary>
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        /// <summary>
        /// Only creates the SQLite services and an empty sample-type list; nothing is loaded until
        /// OnAppearing runs.
        /// </summary>
        public EnvioMuestrasQaqcDuplicateViewModel(Page page) : base(page)
        {
            Title = Helpers.Idiomas.TitEnvios;
            IsBusyMessage = Helpers.Idiomas.MsgEspereUnMomento;
            _sqliteServiceTipoMuestraEnt = new SqliteServiceTipoMuestraEnt();
            _sqliteServiceSubTipoMuestraEnt = new SqliteServiceSubTipoMuestraEnt();
            _sqliteServiceMuestraControlEnt = new SqliteServiceMuestraControlEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _SqliteServiceDespachoTramoEnt = new SqliteServiceDespachoTramoEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            TiposMuestraDuplicate = new ObservableCollection<TipoMuestraEnt>();
        }

        /// <summary>
        /// Online and offline loading fill the same properties from different sources. The online
        /// branch returns early, so the local loading further down never runs while OnLine is true.
        /// </summary>
        public override async void OnAppearing(object navigationContext) // sobrescribiendo el método OnAppearing del BaseViewModel
        {
            base.OnAppearing(navigationContext);

            // Returns at once when CurrentPage already names this view model, so coming back to
            // the page does not reload lists or overwrite typed values. The name is stored before
            // loading starts.
            if (Common.Variables.CurrentPage == "EnvioMuestrasQaqcDuplicateViewModel")
            {
                return;
            }
            Common.Variables.CurrentPage = "EnvioMuestrasQaqcDuplicateViewModel";
            this.IsBusy = true;

            try
            {
                // Tells the view which menu to show: 1 for a new duplicate, 2 for an edit.
                if (currentMuestraControl == null)
                {
                    onOptionsMenu?.Invoke(1);
                }
                else
                {
                    onOptionsMenu?.Invoke(2);
                }

                // Throws if currentDespacho is null; the catch below then shows the exception
                // message in an alert.
                this.VEnvio = this.currentDespacho.vDespacho;

                if (Common.Variables.OnLine)
                {
                    // Requests the prefixes of entity 84 from the server and filters the result to
                    // that entity again, so entries of any other entity returned by the call are
                    // dropped.
                    List<SistemaPrefijoEnt> tempTiposRegistro = await this.processDataServer.GetAllSistemaPrefijo(Common.Variables.CurrentSede, 84, "es-PE");
                    tempTiposRegistro = tempTiposRegistro.Where(x => x.iIdSistemaEntidad == 84).ToList();
                    TiposRegistro = tempTiposRegistro.ToObservableCollection();
                    await Task.Delay(100);

                    // aux receives the same entry before SelectedTiposRegistro is assigned, so the
                    // setter sees no change against aux and does not navigate. Swapping these two
                    // lines would open the dispatch page on every load. FirstOrDefault yields null
                    // when no entry has id 2693.
                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2693).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2693).FirstOrDefault();
                    List<TipoMuestraEnt> tempTiposMuestraDuplicate = await processDataServer.GetAllTipoMuestra(Common.Variables.CurrentSede, "es-PE");

                    // Keeps sample types whose iIdTipoMuestraIngreso is 71 and leaves out ids 12
                    // and 13; FillAllTiposMuestrasDuplicate applies the same filter offline.
                    tempTiposMuestraDuplicate = tempTiposMuestraDuplicate.Where(
                        x => x.iIdTipoMuestraIngreso == 71
                        && x.iIdTipoMuestra != 12
                        && x.iIdTipoMuestra != 13).ToList();
                    TiposMuestraDuplicate = tempTiposMuestraDuplicate.ToObservableCollection();

                    if (currentMuestraControl != null)
                    {
                        MuestraDuplicate = currentMuestraControl.vMuestraControl;

                        // The original number is found by fetching every control sample of the
                        // dispatch and taking the one with the same iIdMuestra. If none matches,
                        // Original keeps its previous value.
                        List<MuestraControlEnt> tempListaMuestras = await processDataServer.GetAllMuestraControlByDespacho(Common.Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");

                        MuestraControlEnt muestraOriginal = tempListaMuestras.Where(x => x.iIdMuestra == currentMuestraControl.iIdMuestra).FirstOrDefault();

                        if (muestraOriginal != null)
                        {
                            Original = muestraOriginal.Muestra;
                        }
                        // Remembers the loaded number so ValidateMuestraControlDuplicate can tell
                        // whether the user changed it.
                        auxMuestra = currentMuestraControl.vMuestraControl;

                        // Looks up the stored control type in the filtered list. A stored type
                        // that the filter left out (for example id 12) leaves the selection null
                        // and TipoMuestraText unchanged.
                        SelectedTiposMuestraDuplicate = TiposMuestraDuplicate.Where(x => x.iIdTipoMuestra == currentMuestraControl.iIdTipoMuestraControl).FirstOrDefault();
                        ComentDuplicate = currentMuestraControl.vObservacion;
                        Interlab = currentMuestraControl.bInterlab;

                        if (SelectedTiposMuestraDuplicate != null)
                        {
                            if (SelectedTiposMuestraDuplicate.iIdTipoMuestra != null)
                            {
                                TipoMuestraText = SelectedTiposMuestraDuplicate.vDescripcion;
                            }
                        }

                    }
                    // Ends the online load here; finally still clears IsBusy.
                    return;
                }

                // Offline load: the same two lists come from SQLite instead of the server.
                await FillTiposRegistro();

                aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2693).FirstOrDefault();
                SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2693).FirstOrDefault();

                await FillAllTiposMuestrasDuplicate();

                if (currentMuestraControl != null)
                {
                    MuestraDuplicate = currentMuestraControl.vMuestraControl;
                    // Offline, the original number is read from the local sample table by
                    // iIdMuestra and taken from vMuestra, while the online path reads the Muestra
                    // field of a control sample.
                    MuestraEnt muestraOriginal = await _sqliteServiceMuestraEnt.GetByID(new MuestraEnt { iIdMuestra = currentMuestraControl.iIdMuestra });
                    if (muestraOriginal != null)
                    {
                        Original = muestraOriginal.vMuestra;
                    }
                    auxMuestra = currentMuestraControl.vMuestraControl;

                    SelectedTiposMuestraDuplicate = TiposMuestraDuplicate.Where(x => x.iIdTipoMuestra == currentMuestraControl.iIdTipoMuestraControl).FirstOrDefault();
                    ComentDuplicate = currentMuestraControl.vObservacion;
                    Interlab = currentMuestraControl.bInterlab;
                    if (SelectedTiposMuestraDuplicate != null)
                    {
                        if (SelectedTiposMuestraDuplicate.iIdTipoMuestra != null)
                        {
                            TipoMuestraText = SelectedTiposMuestraDuplicate.vDescripcion;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing dispatch or a failed server call, is shown as an
                // alert instead of escaping this async void method.
                await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenError, ex.Message, Helpers.Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task<bool> ValidateMuestraControlDuplicate_Old()
        {
            try
            {
                int muestraReview = 0;
                int muestraOriginal = 0;
                if (!int.TryParse(MuestraDuplicate.Trim(), out muestraReview))
                {
                    await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgValidaCampoNumerico, Helpers.Idiomas.TitMuestra), Helpers.Idiomas.MsgOk);
                    return false;
                }
                if (!int.TryParse(Original.Trim(), out muestraOriginal))
                {
                    await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgValidaCampoNumerico, Helpers.Idiomas.TitMuestraOriginal), Helpers.Idiomas.MsgOk);
                    return false;
                }
                if (muestraReview == muestraOriginal)
                {
                    await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgValidaMuestraDiferente, Helpers.Idiomas.TitMuestra, Helpers.Idiomas.TitMuestraOriginal), Helpers.Idiomas.MsgOk);
                    return false;
                }

                if (currentMuestraControl != null)
                {
                    if (currentMuestraControl.vMuestraControl.Trim() == MuestraDuplicate.Trim())
                    {
                        return true;
                    }
                }

                MuestraEnt currentMuestra = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = muestraReview.ToString() });

                if (currentMuestra == null)
                {
                    await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgRegistroNoExiste, Helpers.Idiomas.TitLamuestra), Helpers.Idiomas.MsgOk);
                    return false;
                }

                if (currentMuestra != null)
                {
                    if (muestraReview.ToString() != auxMuestra)
                    {
                        if (await _sqliteServiceMuestraEnt.GetByIdDespachoAndMuestra(currentMuestra.vMuestra, currentDespacho.iIdDespacho.Value) != null)
                        {
                            await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgMuestraExisteEnEnvio, currentMuestra.vMuestra, currentDespacho.vDespacho), Helpers.Idiomas.MsgOk);

                            return false;
                        }
                    }
                }


                MuestraEnt currentMuestraOriginal = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = muestraOriginal.ToString() });
                if (currentMuestraOriginal == null)
                {
                    await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgRegistroNoExiste, Helpers.Idiomas.TitMuestraOriginal), Helpers.Idiomas.MsgOk);
                    return false;
                }
                var ListDespachoTramo = await _SqliteServiceDespachoTramoEnt.GetAll();
                ListDespachoTramo = ListDespachoTramo.Where(x => x.iIdDespacho == currentDespacho.iIdDespacho.Value).ToList();

                if (!Validation.OnValidaRangos(muestraReview, ListDespachoTramo.ToList()))
                {
                    await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgValidaMuestraEnRango, muestraReview), Helpers.Idiomas.MsgOk);
                    return false;
                }
                var list = await _sqliteServiceMuestraControlEnt.GetAllByDespacho(currentDespacho.iIdDespacho.Value);

                var listaMuestraQaqcEstandar = list.Where(x => x.iIdSubTipoMuestraControl != null).ToList();
                var listaMuestraQaqcDuplicado = list.Where(x => x.iIdSubTipoMuestraControl == null).ToList();

                if (Validation.ExisteMuestraQaQcDuplicado(muestraOriginal.ToString(), listaMuestraQaqcDuplicado))
                {
                    MuestraControlEnt muestraControlExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = muestraOriginal.ToString() });
                    if (muestraControlExist != null)
                    {
                        TipoMuestraEnt currentTipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlExist.iIdTipoMuestraControl });
                        await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgMuestraYaExisteComo, muestraOriginal, currentTipoMuestra.vDescripcion), Helpers.Idiomas.MsgOk);
                    }
                    return false;
                }

                if (Validation.ExisteMuestraQaQcEstandar(muestraOriginal.ToString(), listaMuestraQaqcEstandar))
                {
                    MuestraControlEnt muestraControlExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = muestraOriginal.ToString() });
                    if (muestraControlExist != null)
                    {
                        TipoMuestraEnt currentTipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlExist.iIdTipoMuestraControl });
                        SubTipoMuestraEnt currentSubTipoMuestra = await _sqliteServiceSubTipoMuestraEnt.Get(new SubTipoMuestraEnt { iIdSubTipoMuestra = muestraControlExist.iIdSubTipoMuestraControl.Value });
                        await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgMuestraYaExisteComoQaqc, muestraOriginal, currentTipoMuestra.vDescripcion, currentSubTipoMuestra.vDescripcion), Helpers.Idiomas.MsgOk);
                    }
                    return false;
                }

                var currentMuestraControlExist = await _sqliteServiceMuestraControlEnt.GetByIdMuestra(currentMuestra.iIdMuestra.Value);

                if (currentMuestraControlExist != null)
                {
                    string queEs = string.Empty;

                    if (currentMuestraControlExist.iIdSubTipoMuestraControl == null)
                    {
                        queEs = Helpers.Idiomas.TitDuplicado; ;
                    }
                    else
                    {
                        queEs = Helpers.Idiomas.TitEstandarBlanco;
                    }

                    await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgValidaMuestraUsadaComo,
                        currentMuestra.vMuestra, queEs, currentMuestraControlExist.vMuestraControl), Helpers.Idiomas.MsgOk);
                    return false;
                }

                if (SelectedTiposMuestraDuplicate == null)
                {
                    await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, Helpers.Idiomas.TitSelTipoDeMuestra, Helpers.Idiomas.MsgOk);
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
        /// Validates, saves the duplicate on the server or locally, shows a result alert and pops
        /// the page. Returns true once a save went through to navigation. Returns false when a save
        /// is already running, when validation fails or when an exception occurs.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {

            // A second call while the first is still awaiting returns false immediately.
            if (EnEjecucion)
            {
                return false;
            }

            try
            {
                EnEjecucion = true;
                IsBusyPopUp = true;


                // Validation shows its own alerts. The finally block below resets EnEjecucion and
                // IsBusyPopUp on every exit, including this early return.
                bool rs = await ValidateMuestraControlDuplicate();

                if (rs == false)
                    return false;

                // Both parses follow a successful TryParse on the trimmed text, and int.Parse with
                // default styles accepts surrounding white space, so they succeed here. Example:
                // MuestraDuplicate " 1050" gives 1050.
                int muestraReview = int.Parse(MuestraDuplicate);
                Int32 muestraOriginal = Int32.Parse(Original);

                // Online saving sends the whole dispatch (header, tramos, samples and both control
                // lists) rebuilt from the server, with the new or changed duplicate merged into
                // it.
                if (DrameVia.Common.Variables.OnLine)
                {
                    SynchronizationViewModel sync = new SynchronizationViewModel(null);
                    EnviarMuestrasEnt send = new EnviarMuestrasEnt();
                    DespachoEnt currentD = new DespachoEnt();
                    send.Sede = DrameVia.Common.Variables.CurrentSede;
                    // The dispatch sent is currentDespacho with Status set to true and SendTask
                    // set to -2.
                    currentD = currentDespacho;
                    currentD.Status = true;
                    currentD.SendTask = -2;
                    send.Despacho = currentD;
                    send.DespachoTramos = await this.processDataServer.GetAllDespachoTramo(DrameVia.Common.Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");

                    send.Muestras = await this.processDataServer.GetAllMuestraByDespacho(DrameVia.Common.Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                    List<MuestraControlEnt> ListaMuestras = await this.processDataServer.GetAllMuestraControlByDespacho(DrameVia.Common.Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");

                    // Control samples are split by iIdSubTipoMuestraControl. Those with a subtype
                    // go to MuestrasControlEstandar and those without go to
                    // MuestrasControlDuplicadas. This record belongs to the second list because
                    // FillMuestraControlDuplicate leaves the subtype null.
                    send.MuestrasControlEstandar = ListaMuestras.Where(x => x.iIdSubTipoMuestraControl != null).ToList();
                    send.MuestrasControlDuplicadas = ListaMuestras.Where(x => x.iIdSubTipoMuestraControl == null).ToList();




                    // muestraEnt is the server sample whose number is Original, and its iIdMuestra
                    // becomes the record's link. If the server returns nothing, muestraEnt is
                    // null, FillMuestraControlDuplicate throws, and the catch reports it.
                    var muestraReviewReal = await this.processDataServer.GetAllMuestra(DrameVia.Common.Variables.CurrentSede, muestraOriginal.ToString(), "es-PE");
                    MuestraEnt muestraEnt = muestraReviewReal.FirstOrDefault();

                    // Looks for a sample already registered under the duplicate number. If it
                    // exists with iIdTipoMuestra 5, it is removed from send.Muestras, so that
                    // number is not sent both as a sample and as a control sample.
                    var muestraOriginalenviar = await this.processDataServer.GetAllMuestra(DrameVia.Common.Variables.CurrentSede, MuestraDuplicate.ToString(), "es-PE");
                    MuestraEnt muestraOriginalEnt = muestraOriginalenviar.FirstOrDefault();

                    if (muestraOriginalEnt != null)
                    {
                        if (muestraOriginalEnt.iIdTipoMuestra == 5)
                        {
                            var muestraEliminar = send.Muestras.Where(x => x.iIdMuestra == muestraOriginalEnt.iIdMuestra).FirstOrDefault();
                            send.Muestras.Remove(muestraEliminar);
                        }
                    }

                    // New record: a fresh Guid, the current user and date as creator, and no
                    // modification data. The local declared here hides the currentMuestraControl
                    // property inside this block.
                    if (currentMuestraControl == null)
                    {
                        MuestraControlEnt currentMuestraControl = FillMuestraControlDuplicate(Guid.NewGuid(), muestraEnt, Common.Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, (DateTime?)null);
                        send.MuestrasControlDuplicadas.Add(currentMuestraControl);
                    }
                    else
                    {
                        // Edit: keeps the record's id, creator and creation date, and stamps the
                        // current user and date as modifier. The cast throws if iIdMuestraControl
                        // is null.
                        Guid idMuestraControl = (Guid)currentMuestraControl.iIdMuestraControl;
                        MuestraControlEnt currentMuestraControlNew = FillMuestraControlDuplicate(idMuestraControl, muestraEnt, currentMuestraControl.vUsuarioCreacion, currentMuestraControl.dFechaCreacion, Common.Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());

                        // Replaces the server copy that has the same id by removing it and
                        // appending the new one at the end. If no entry has that id, the list is
                        // sent without the edited record.
                        for (int i = 0; i < send.MuestrasControlDuplicadas.Count; i++)
                        {
                            if (send.MuestrasControlDuplicadas[i].iIdMuestraControl == currentMuestraControlNew.iIdMuestraControl)
                            {
                                send.MuestrasControlDuplicadas.RemoveAt(i);
                                send.MuestrasControlDuplicadas.Add(currentMuestraControlNew);
                                break;
                            }
                        }
                    }

                    // Whichever alert is shown, the page is then popped and true is returned, so a
                    // failed send also closes the page.
                    bool valor = await sync.ServiceSendDataDespacho(send);
                    IsBusyPopUp = false;
                    if (valor)
                    {
                        await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenRegistro,
                                 String.Format(Helpers.Idiomas.MsgGuardarRegistroTipoOk, Helpers.Idiomas.TitDespacho, "QAQC"),
                                 Helpers.Idiomas.MsgOk);
                    }
                    else
                    {
                        await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenError, Helpers.Idiomas.MsgOcurrioError, Helpers.Idiomas.MsgOk);
                    }

                    await this.page.Navigation.PopAsync();
                    return true;
                }
                else
                {
                    // Offline, the record links to the local sample numbered Original. If none
                    // exists, FillMuestraControlDuplicate throws and the catch reports it.
                    MuestraEnt muestraEnt = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = muestraOriginal.ToString() });

                    // A local sample already stored under the duplicate number with iIdTipoMuestra
                    // 5 is deleted by name; this is the local counterpart of removing it from
                    // send.Muestras online.
                    MuestraEnt muestraReviewReal = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = MuestraDuplicate });
                    if (muestraReviewReal != null)
                    {
                        if (muestraReviewReal.iIdTipoMuestra == 5)
                        {
                            await _sqliteServiceMuestraEnt.RemoveByNameMuestra(muestraReviewReal.vMuestra);
                        }
                    }

                    if (currentMuestraControl != null)
                    {
                        Guid idMuestraControl = (Guid)currentMuestraControl.iIdMuestraControl;
                        MuestraControlEnt currentMuestraControlNew = FillMuestraControlDuplicate(idMuestraControl, muestraEnt, currentMuestraControl.vUsuarioCreacion, currentMuestraControl.dFechaCreacion, Common.Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                        await _sqliteServiceMuestraControlEnt.Update(currentMuestraControlNew);
                    }
                    else
                    {
                        MuestraControlEnt currentMuestraControlNew = FillMuestraControlDuplicate(Guid.NewGuid(), muestraEnt, Common.Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, (DateTime?)null);

                        await _sqliteServiceMuestraControlEnt.Insert(currentMuestraControlNew);
                    }

                    // Runs UpdateExportado for the dispatch after the control row is written.
                    await new SqliteServiceDespachoEnt().UpdateExportado(currentDespacho.iIdDespacho.Value);

                    IsBusyPopUp = false;
                    await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenRegistro,
                         String.Format(Helpers.Idiomas.MsgGuardarRegistroTipoOk, Helpers.Idiomas.TitDespacho, "QAQC"),
                         Helpers.Idiomas.MsgOk);

                    await this.page.Navigation.PopAsync();
                    return true;
                }
            }
            catch (Exception Ex)
            {
                IsBusyPopUp = false;
                await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenError, Ex.Message, Helpers.Idiomas.MsgOk);
            }
            finally
            {
                EnEjecucion = false;
                IsBusyPopUp = false;
            }

            // Reached only after an exception, since every other path returns inside the try.
            return false;
        }

        /// <summary>
        /// Builds the record from the form fields and the audit values passed in. A null
        /// iIdSubTipoMuestraControl is what places it among the duplicates when control lists are
        /// split in this class. It needs currentMuestra, SelectedTiposMuestraDuplicate and
        /// currentDespacho, with iIdProyecto and iIdDespacho holding values: a null object throws
        /// NullReferenceException and an empty nullable throws InvalidOperationException. The
        /// number is stored trimmed and bExportado starts false.
        /// </summary>
        private MuestraControlEnt FillMuestraControlDuplicate(Guid idMuestraControl, MuestraEnt currentMuestra, string usuarioCreacion, DateTime fechaCreacion, string usuarioModif, DateTime? fechaModif)
        {
            return new MuestraControlEnt
            {
                iIdMuestraControl = idMuestraControl,
                iIdSede = DrameVia.Common.Variables.CurrentSede.iIdSede,
                iIdProyecto = currentDespacho.iIdProyecto.Value,
                iIdMuestra = currentMuestra.iIdMuestra,
                iIdTipoMuestraControl = SelectedTiposMuestraDuplicate.iIdTipoMuestra,
                iIdSubTipoMuestraControl = null,
                iIdDespacho = currentDespacho.iIdDespacho.Value,
                vMuestraControl = MuestraDuplicate.Trim(),
                bExportado = false,
                bActivo = true,
                bInterlab = Interlab,
                vObservacion = ComentDuplicate,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModif
            };
        }

        /// <summary>
        /// Does nothing when no record is being edited or when the user answers No to the
        /// confirmation.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (currentMuestraControl != null)
                {
                    if (await this.page.DisplayAlert(
                        Helpers.Idiomas.TitPelbefenEliminacion,
                        String.Format(Helpers.Idiomas.MsgConfirmaEliminarRegistro, "QAQC " + Helpers.Idiomas.TitDuplicado),
                        Helpers.Idiomas.MsgSi,
                        Helpers.Idiomas.MsgNo))
                    {
                        if (Common.Variables.OnLine)
                        {
                            // Online deletion resends the dispatch without this record. All
                            // control samples of the dispatch are fetched, each is marked not
                            // exported, and the one with the edited id is removed. If none
                            // matches, Remove receives null and the list is left unchanged.
                            List<MuestraControlEnt> lstDelete = await this.processDataServer.GetAllMuestraControlByDespacho(DrameVia.Common.Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                            lstDelete.ForEach(x => x.bExportado = false);
                            var muestraControlDelete = lstDelete.Where(x => x.iIdMuestraControl == currentMuestraControl.iIdMuestraControl).FirstOrDefault();

                            lstDelete.Remove(muestraControlDelete);
                            SynchronizationViewModel sync = new SynchronizationViewModel(null);
                            EnviarMuestrasEnt send = new EnviarMuestrasEnt();
                            DespachoEnt currentDes = new DespachoEnt();
                            send.Sede = DrameVia.Common.Variables.CurrentSede;
                            currentDes = currentDespacho;
                            currentDes.Status = true;
                            currentDes.SendTask = -2;
                            send.Despacho = currentDes;
                            send.DespachoTramos = await this.processDataServer.GetAllDespachoTramo(DrameVia.Common.Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");

                            send.Muestras = await this.processDataServer.GetAllMuestraByDespacho(DrameVia.Common.Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                            List<MuestraControlEnt> ListaMuestras = lstDelete;
                            send.MuestrasControlEstandar = ListaMuestras.Where(x => x.iIdSubTipoMuestraControl != null).ToList();
                            send.MuestrasControlDuplicadas = ListaMuestras.Where(x => x.iIdSubTipoMuestraControl == null).ToList();
                            // Sack and sample counts are recomputed from the dispatch tramos with
                            // the Validation helpers before the send.
                            send.Despacho.iCantidadSaco = (int?)Validation.OnObtenerNroSaco(send.DespachoTramos);
                            send.Despacho.iCantidadMuestra = (int?)Validation.OnObtenerNroMuestras(send.DespachoTramos);
                            bool valor = await sync.ServiceSendDataDespacho(send);

                            // The page closes only when the send succeeds; on failure the error
                            // alert is shown and the user stays on the page.
                            if (valor)
                            {
                                await this.page.Navigation.PopAsync();

                            }
                            else
                            {
                                await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenError, Helpers.Idiomas.MsgOcurrioError, Helpers.Idiomas.MsgOk);
                            }

                            return;
                        }
                        else
                        {
                            // Offline deletion only removes the local row and closes the page.
                            await _sqliteServiceMuestraControlEnt.Remove(currentMuestraControl);
                            await this.page.Navigation.PopAsync();
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any exception, including one from the server calls, ends in an alert with its
                // message.
                await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenError, Ex.Message, Helpers.Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Offline counterpart of the server prefix load: reads every local prefix and keeps those
        /// of entity 84.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            IList<SistemaPrefijoEnt> list = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            list = list.Where(x => x.iIdSistemaEntidad == 84).ToList();
            TiposRegistro = list.ToObservableCollection();
        }

        /// <summary>
        /// Same filter as the online load: ingreso type 71 without ids 12 and 13. The collection is
        /// replaced so the picker refreshes.
        /// </summary>
        private async Task FillAllTiposMuestrasDuplicate()
        {
            IList<TipoMuestraEnt> list = await _sqliteServiceTipoMuestraEnt.GetAll();
            list = list.Where(x => x.iIdTipoMuestraIngreso == 71 && x.iIdTipoMuestra != 12 && x.iIdTipoMuestra != 13).ToList();
            TiposMuestraDuplicate = list.ToObservableCollection();
        }

        ICommand _deleteCommand;
        public ICommand DeleteCommand
        {
            get
            {
                // Created on first read and cached, so the binding always receives the same
                // Command instance.
                return _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandExecute()));
            }
        }


        ICommand _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandExecute()));
            }
        }
        ICommand _finishCommand;
        public ICommand FinishCommand
        {
            get
            {
                // Pushes the dispatch search page onto the navigation stack instead of popping
                // back.
                return _finishCommand ?? (_finishCommand = new Command(async () =>
                {
                    await this.page.Navigation.PushAsync(new ListSearchEnvioMuestrasPage());

                }));
            }
        }

        //Lista de Tipo Muestras duplicados
        private ObservableCollection<TipoMuestraEnt> tiposMuestraDuplicate;
        public ObservableCollection<TipoMuestraEnt> TiposMuestraDuplicate
        {
            get { return tiposMuestraDuplicate; }
            // Both load paths replace this collection instead of editing it; SetProperty then
            // notifies the picker.
            set { SetProperty(ref tiposMuestraDuplicate, value); }
        }

        //Tipo Muestra Ent
        private TipoMuestraEnt selectedTiposMuestraDuplicate;
        public TipoMuestraEnt SelectedTiposMuestraDuplicate
        {
            get { return selectedTiposMuestraDuplicate; }
            // Validation rejects a save while this is null; its iIdTipoMuestra is stored as
            // iIdTipoMuestraControl.
            set { SetProperty(ref selectedTiposMuestraDuplicate, value); }
        }

        //Numero de muestra duplicado
        private string muestraDuplicate = string.Empty;
        public string MuestraDuplicate
        {
            get { return muestraDuplicate; }
            // Kept as the entered text; validation and save parse it as an integer after trimming.
            set { SetProperty(ref muestraDuplicate, value); }
        }

        //Muestra original
        private string original = string.Empty;
        public string Original
        {
            get { return original; }
            // Must name an existing sample different from MuestraDuplicate; save links the record
            // to that sample's iIdMuestra.
            set { SetProperty(ref original, value); }
        }

        //Comentario duplicado
        private string comentDuplicate = string.Empty;
        public string ComentDuplicate
        {
            get { return comentDuplicate; }
            // Stored as vObservacion on the control record.
            set { SetProperty(ref comentDuplicate, value); }
        }

        //Lista de tipos de registro
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }

        //Tipo de Registro Ent
        private SistemaPrefijoEnt selectedTiposRegistro;
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            // Picking a record type other than the preselected one leaves this page. After storing
            // the value, a non-null choice different from aux opens the dispatch page for that
            // type through NavigateTo.ToDespachoPage, but only when currentDespacho is loaded.
            // Example: aux holds the entry with id 2693, so picking any other entry navigates and
            // picking 2693 again does not.
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if (aux != SelectedTiposRegistro && SelectedTiposRegistro != null)
                {
                    if (currentDespacho != null)
                    {
                        NavigateTo.ToDespachoPage(this.page, SelectedTiposRegistro, currentDespacho);
                    }
                }
        }
        }

        //Tipo de Envío
        string vEnvio = string.Empty;
        public string VEnvio
        {
            get { return vEnvio; }
            // Shows currentDespacho.vDespacho, set on load.
            set { SetProperty(ref vEnvio, value); }
        }

        //Interlab
        private bool interlab;
        public bool Interlab
        {
            get { return interlab; }
            // Stored as bInterlab on the control record.
            set { SetProperty(ref interlab, value); }
        }

        /// <summary>
        /// Returns "desde-hasta" for the tramo containing iMuestra, or an empty string if none
        /// does. When several tramos match, the last one in the list wins. Example: tramos 100-199
        /// and 200-299 with iMuestra 250 give "200-299".
        /// </summary>
        public String getTramos(long? iMuestra, List<DespachoTramoEnt> tramos)
        {
            string txt = string.Empty;
            foreach (DespachoTramoEnt currentTramo in tramos)
            {
                // Both bounds are inclusive. A null iMuestra never matches, because comparisons
                // with a null nullable are false.
                if (currentTramo.iDesde <= iMuestra && currentTramo.iHasta >= iMuestra)
                {
                    txt = currentTramo.iDesde + "-" + currentTramo.iHasta;
                }
            }
            return txt;
        }
        /// <summary>
        /// Returns true only when every check passes, and shows an alert for each failure it
        /// explains. The online and offline branches apply the same order: the duplicate number
        /// first (only if changed), then the original, then the dispatch range, then the type
        /// selection.
        /// </summary>
        private async Task<bool> ValidateMuestraControlDuplicate()
        {
            try
            {
                int muestraReview = 0;
                int muestraOriginal = 0;
                // Both numbers must be integers after trimming. Example: "10A5" fails here before
                // any lookup.
                if (!int.TryParse(MuestraDuplicate.Trim(), out muestraReview))
                {
                    IsBusyPopUp = false;
                    await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgValidaCampoNumerico, Helpers.Idiomas.TitMuestra), Helpers.Idiomas.MsgOk);
                    return false;
                }
                if (!int.TryParse(Original.Trim(), out muestraOriginal))
                {
                    IsBusyPopUp = false;
                    await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgValidaCampoNumerico, Helpers.Idiomas.TitMuestraOriginal), Helpers.Idiomas.MsgOk);
                    return false;
                }
                // A sample cannot duplicate itself: equal numbers such as 1050 and 1050 fail.
                if (muestraReview == muestraOriginal)
                {
                    IsBusyPopUp = false;
                    await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgValidaMuestraDiferente, Helpers.Idiomas.TitMuestraControl, Helpers.Idiomas.TitMuestraOriginal), Helpers.Idiomas.MsgOk);
                    return false;
                }
                if (Common.Variables.OnLine)
                {
                    // For a new record auxMuestra is empty, so this check always runs. For an edit
                    // it runs only when the number was changed.
                    if (auxMuestra != muestraReview.ToString())
                    {
                        List<ValidaMuestraEnt> responseDuplicate = await this.processDataServer.GetValidateMuestra(DrameVia.Common.Variables.CurrentSede, MuestraDuplicate, "es-PE");
                        if (responseDuplicate.Count > 0)
                        {
                            // A result of type 5 does not block the number; any other type means
                            // the number is already in use.
                            if (responseDuplicate[0].IIdTipoMuestra != 5)
                            {
                                string vRespuesta = Helpers.Idiomas.MsgMuestraYaExisteTramo;
                                IsBusyPopUp = false;

                                if (responseDuplicate[0].IIdTipoMuestra != null)
                                {
                                    // Types 2 and 3 use the tramo template with the channel or the
                                    // drill hole plus the from and to values. Other or null types
                                    // use the shorter already-exists message.
                                    switch (responseDuplicate[0].IIdTipoMuestra)
                                    {
                                        case 2:
                                            await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(vRespuesta, responseDuplicate[0].VMuestra, responseDuplicate[0].VTipoMuestra, responseDuplicate[0].VCanal, responseDuplicate[0].FDesde, responseDuplicate[0].FHasta), Helpers.Idiomas.MsgOk);
                                            break;
                                        case 3:
                                            await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(vRespuesta, responseDuplicate[0].VMuestra, responseDuplicate[0].VTipoMuestra, responseDuplicate[0].VSondaje, responseDuplicate[0].FDesde, responseDuplicate[0].FHasta), Helpers.Idiomas.MsgOk);
                                            break;
                                        default:
                                            await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgMuestraYaExiste, responseDuplicate[0].VMuestra, responseDuplicate[0].VTipoMuestra), Helpers.Idiomas.MsgOk);
                                            break;
                                    }
                                }
                                else
                                {
                                    await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgMuestraYaExiste, responseDuplicate[0].VMuestra, responseDuplicate[0].VTipoMuestra), Helpers.Idiomas.MsgOk);
                                }
                                return false;
                            }

                            // For a type 5 hit, the general helper checks the dispatch's control
                            // list, and a non-empty message fails. The dispatch id is passed as a
                            // Guid parsed from its string form.
                            string msgValidation = await new General().VerificarMuestraEnListaMuestrasControl(Guid.Parse(currentDespacho.iIdDespacho.ToString()), MuestraDuplicate);
                            if (!string.IsNullOrEmpty(msgValidation))
                            {
                                await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, msgValidation, Helpers.Idiomas.MsgOk);
                                return false;
                            }
                        }
                    }
                    List<ValidaMuestraEnt> responseOriginal = await this.processDataServer.GetValidateMuestra(DrameVia.Common.Variables.CurrentSede, Original, "es-PE");
                    if (responseOriginal.Count > 0)
                    {
                        // Passes when the first hit has type 5 or comes from the table named
                        // "Muestra". Anything else means the original number is used elsewhere,
                        // and that use is reported.
                        if (responseOriginal[0].IIdTipoMuestra != 5 && responseOriginal[0].VTabla != "Muestra")
                        {
                            string vRespuesta = Helpers.Idiomas.MsgMuestraYaExisteTramo;
                            IsBusyPopUp = false;

                            if (responseOriginal[0].IIdTipoMuestra != null)
                            {
                                switch (responseOriginal[0].IIdTipoMuestra)
                                {
                                    case 2:
                                        await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(vRespuesta, responseOriginal[0].VMuestra, responseOriginal[0].VTipoMuestra, responseOriginal[0].VCanal, responseOriginal[0].FDesde, responseOriginal[0].FHasta), Helpers.Idiomas.MsgOk);
                                        break;
                                    case 3:
                                        await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(vRespuesta, responseOriginal[0].VMuestra, responseOriginal[0].VTipoMuestra, responseOriginal[0].VSondaje, responseOriginal[0].FDesde, responseOriginal[0].FHasta), Helpers.Idiomas.MsgOk);
                                        break;
                                    default:
                                        await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgMuestraYaExiste, responseOriginal[0].VMuestra, responseOriginal[0].VTipoMuestra), Helpers.Idiomas.MsgOk);
                                        break;
                                }
                            }
                            else
                            {
                                await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgMuestraYaExiste, responseOriginal[0].VMuestra, responseOriginal[0].VTipoMuestra), Helpers.Idiomas.MsgOk);
                            }
                            return false;
                        }
                    }
                    // Second lookup with the parsed number; an empty result means the original
                    // sample does not exist. Example: Original "0049" is queried here as "49".
                    var currentMuestraOriginal = await this.processDataServer.GetValidateMuestra(DrameVia.Common.Variables.CurrentSede, muestraOriginal.ToString(), "es-PE");
                    if (currentMuestraOriginal != null && currentMuestraOriginal.Count == 0)
                    {
                        IsBusyPopUp = false;
                        await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgRegistroNoExiste, Helpers.Idiomas.TitMuestraOriginal), Helpers.Idiomas.MsgOk);
                        return false;
                    }

                    // Checks the duplicate number against the dispatch tramos read from the
                    // server; the message names the rejected number.
                    var DespachoTramos = await this.processDataServer.GetAllDespachoTramo(DrameVia.Common.Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");

                    if (!Validation.OnValidaRangos(muestraReview, DespachoTramos.ToList()))
                    {
                        IsBusyPopUp = false;
                        await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgValidaMuestraEnRango, muestraReview), Helpers.Idiomas.MsgOk);
                        return false;
                    }
                    // Checked last, so number problems are reported before a missing type.
                    if (SelectedTiposMuestraDuplicate == null)
                    {
                        IsBusyPopUp = false;
                        await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, Helpers.Idiomas.TitSelTipoDeMuestra, Helpers.Idiomas.MsgOk);
                        return false;
                    }
                    return true;
                }

                // Offline checks use the local tables, again only when the number differs from the
                // loaded one.
                if (auxMuestra != muestraReview.ToString())
                {
                    // The duplicate number must not already be a control sample. One with a
                    // subtype is reported with its type and subtype, one without with its type
                    // only, and both fail.
                    MuestraControlEnt muestraControlExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = MuestraDuplicate });
                    if (muestraControlExist != null)
                    {
                        if (muestraControlExist.iIdSubTipoMuestraControl != null)
                        {
                            TipoMuestraEnt currentTipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlExist.iIdTipoMuestraControl });
                            SubTipoMuestraEnt currrentSubTipoMestra = await new SqliteServiceSubTipoMuestraEnt().Get(new SubTipoMuestraEnt { iIdSubTipoMuestra = muestraControlExist.iIdSubTipoMuestraControl.Value });
                            IsBusyPopUp = false;
                            await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgMuestraYaExisteComoQaqc, MuestraDuplicate, currentTipoMuestra.vDescripcion, currrentSubTipoMestra.vDescripcion), Helpers.Idiomas.MsgOk);
                        }
                        if (muestraControlExist.iIdSubTipoMuestraControl == null)
                        {
                            TipoMuestraEnt currentTipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlExist.iIdTipoMuestraControl });
                            IsBusyPopUp = false;
                            await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgMuestraYaExisteComo, MuestraDuplicate, currentTipoMuestra.vDescripcion), Helpers.Idiomas.MsgOk);
                        }
                        return false;
                    }

                    // An existing local sample with this number fails unless its type is 5. The
                    // message appends the sample's tramo when the sample belongs to a dispatch,
                    // for example "(100-199)".
                    MuestraEnt muestraEnt = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = MuestraDuplicate });
                    if (muestraEnt != null)
                    {
                        if (muestraEnt.iIdTipoMuestra != 5)
                        {

                            TipoMuestraEnt currentTipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraEnt.iIdTipoMuestra });
                            IList<DespachoTramoEnt> ListDespachoTramo = await _SqliteServiceDespachoTramoEnt.GetAll();
                            string vTramo = string.Empty;
                            if (muestraEnt.iIdDespacho != null)
                            {
                                ListDespachoTramo = ListDespachoTramo.Where(x => x.iIdDespacho == muestraEnt.iIdDespacho.Value).ToList();
                                // MuestraDuplicate already parsed as an int, so this conversion
                                // succeeds.
                                vTramo = getTramos(Convert.ToInt64(MuestraDuplicate), ListDespachoTramo.ToList());
                            }

                            // If the type description is not found, the check still fails but
                            // shows no alert.
                            if (currentTipoMuestra != null)
                            {
                                IsBusyPopUp = false;
                                await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, String.Format(Helpers.Idiomas.MsgMuestraYaExisteComo, MuestraDuplicate, currentTipoMuestra.vDescripcion + (string.IsNullOrEmpty(vTramo) ? "" : "(" + vTramo + ")")), Helpers.Idiomas.MsgOk);
                            }
                            return false;
                        }

                        // A type 5 sample passes only if the general helper finds no conflict in
                        // this dispatch's control list.
                        string msgValidation = await new General().VerificarMuestraEnListaMuestrasControl(Guid.Parse(currentDespacho.iIdDespacho.ToString()), MuestraDuplicate);
                        if (!string.IsNullOrEmpty(msgValidation))
                        {
                            await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, msgValidation, Helpers.Idiomas.MsgOk);
                            return false;
                        }
                    }
                }

                // The original must not itself be a control sample; the message depends on whether
                // that control sample has a subtype.
                MuestraControlEnt muestraControlOriginalExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = Original });
                if (muestraControlOriginalExist != null)
                {
                    if (muestraControlOriginalExist.iIdSubTipoMuestraControl != null)
                    {
                        TipoMuestraEnt currentTipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlOriginalExist.iIdTipoMuestraControl });
                        SubTipoMuestraEnt currrentSubTipoMestra = await new SqliteServiceSubTipoMuestraEnt().Get(new SubTipoMuestraEnt { iIdSubTipoMuestra = muestraControlOriginalExist.iIdSubTipoMuestraControl.Value });
                        IsBusyPopUp = false;
                        await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgMuestraYaExisteComoQaqc, Original, currentTipoMuestra.vDescripcion, currrentSubTipoMestra.vDescripcion), Helpers.Idiomas.MsgOk);
                    }
                    if (muestraControlOriginalExist.iIdSubTipoMuestraControl == null)
                    {
                        TipoMuestraEnt currentTipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlOriginalExist.iIdTipoMuestraControl });
                        IsBusyPopUp = false;
                        await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgMuestraYaExisteComo, Original, currentTipoMuestra.vDescripcion), Helpers.Idiomas.MsgOk);
                    }
                    return false;
                }
                // The original must exist in the local sample table.
                MuestraEnt currentMuestraOriginalControl = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = muestraOriginal.ToString() });
                if (currentMuestraOriginalControl == null)
                {
                    IsBusyPopUp = false;
                    await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgRegistroNoExiste, Helpers.Idiomas.TitMuestraOriginal), Helpers.Idiomas.MsgOk);
                    return false;
                }

                // Only the tramos of the current dispatch take part in the range check.
                var ListDespachoTramos = await _SqliteServiceDespachoTramoEnt.GetAll();
                ListDespachoTramos = ListDespachoTramos.Where(x => x.iIdDespacho == currentDespacho.iIdDespacho.Value).ToList();

                if (!Validation.OnValidaRangos(muestraReview, ListDespachoTramos.ToList()))
                {
                    IsBusyPopUp = false;
                    await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, string.Format(Helpers.Idiomas.MsgValidaMuestraEnRango, muestraReview), Helpers.Idiomas.MsgOk);
                    return false;
                }

                if (SelectedTiposMuestraDuplicate == null)
                {
                    IsBusyPopUp = false;
                    await this.page.DisplayAlert(Helpers.Idiomas.TitPelbefenValidacion, Helpers.Idiomas.TitSelTipoDeMuestra, Helpers.Idiomas.MsgOk);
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
        /// Description of the stored control type, set on load when editing. Validation and save
        /// never read it.
        /// </summary>
        public string TipoMuestraText
        {
            get { return tipoMuestraText; }
            set { SetProperty(ref tipoMuestraText, value); }
        }
        public string tipoMuestraText = string.Empty;


        /// <summary>
        /// Removes every "De " from the localized text and appends ": ". Example: "Nro De Envío"
        /// becomes "Nro Envío: ".
        /// </summary>
        public string TitNroEnvio => $"{Helpers.Idiomas.TitNroEnvio.Replace("De ", string.Empty)}: ";
        public string TitOpciones => $"{Helpers.Idiomas.TitOpciones}: ";
        /// <summary>
        /// "(*)" marks the three inputs validation requires: sample, original and sample type.
        /// </summary>
        public string TitMuestra => $"{Helpers.Idiomas.TitMuestra} (*)";
        public string TitOriginal => $"{Helpers.Idiomas.TitOriginal} (*)";
        public string TitTipoDeMuestra => $"{Helpers.Idiomas.TitTipoDeMuestra} (*)";
        public string TitSelTipoDeMuestra => Helpers.Idiomas.TitSelTipoDeMuestra;
        public string TitInterlab => $"{Helpers.Idiomas.TitInterlab}";
        public string TitComentario => $"{Helpers.Idiomas.TitComentario}";

        /// <summary>
        /// Signature of onOptionsMenu; the value is 1 for a new record and 2 for an edit.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);

    }
}
