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
using Xamarin.Forms;

namespace DrameVia.ViewModels
{
    /// <summary>
    /// One assay sample of CurrentCanal: a regular channel sample (with its lithology row), a blank
    /// or standard control, or a duplicate control. Loads its catalogues from the server when
    /// online and from SQLite otherwise, and saves or deletes the same way.
    /// </summary>
    public partial class EnvioCanalesAssayViewModel : BaseViewModel
    {
        #region Miembros

        /// <summary>
        /// Re-entry guard of SaveCommandExecute.
        /// </summary>
        bool EnEjecucion = false;

        public CanalEnt CurrentCanal { get; set; }
        public MuestraEnt CurrentMuestra { get; set; }
        /// <summary>
        /// Lithology row of CurrentMuestra, loaded in OnAppearing when an existing sample is edited.
        /// </summary>
        public CanalLitologiaEnt CurrentCanalLitologia { get; set; }

        public event DelegateOptionMenu onOptionsMenu;

        //Servicios Solicitados
        SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        SqliteServiceMuestraControlEnt _sqliteServiceMuestraControlEnt;
        SqliteServiceCanalLitologiaEnt _sqliteServiceCanalLitologiaEnt;
        SqliteServiceDespachoTramoEnt _sqliteServiceDespachoTramoEnt;
        SqliteServiceLitologiaEnt _sqliteServiceLitologiaEnt;
        SqliteServiceLitologiaSubtipoEnt _sqliteServiceLitologiaSubtipoEnt;
        SqliteServiceLitologiaComposicionEnt _sqliteServiceLitologiaComposicionEnt;
        SqliteServiceMetodoMuestreoEnt _sqliteServiceMetodoMuestreoEnt;
        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        SqliteServiceSubTipoMuestraEnt _sqliteServiceSubTipoMuestraEnt;
        SqliteServiceTipoMuestraEnt _sqliteServiceTipoMuestraEnt;
        SqliteServiceTipoMuestreoEnt _SqliteServiceTipoMuestreoEnt;

        ProcessAllDataServer processDataServer;

        //Control
        string auxMuestra = String.Empty;
        string auxDesde = String.Empty;
        string auxHasta = String.Empty;

        //Combos
        /// <summary>
        /// The record type this page represents; SelectedTiposRegistro navigates only when it
        /// differs from this.
        /// </summary>
        SistemaPrefijoEnt aux;

        // Full lists; the bound lists receive the subset of the chosen lithology or sample type.
        ObservableCollection<LitologiaComposicionEnt> _litologiasComposicion;
        ObservableCollection<LitologiaSubtipoEnt> _litologiasSubTipo;
        ObservableCollection<SubTipoMuestraEnt> _tiposQAQC;

        ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        SistemaPrefijoEnt selectedTiposRegistro;
        ObservableCollection<TipoMuestraEnt> tiposMuestra;
        TipoMuestraEnt selectedTipoMuestra;
        ObservableCollection<SubTipoMuestraEnt> tiposQAQC;
        SubTipoMuestraEnt selectedTiposQAQC;
        ObservableCollection<LitologiaEnt> litologias;
        LitologiaEnt selectedLitologia;
        ObservableCollection<LitologiaSubtipoEnt> subTipos;
        LitologiaSubtipoEnt selectedSubTipo;
        ObservableCollection<LitologiaComposicionEnt> composiciones;
        LitologiaComposicionEnt selectedComposicion;
        ObservableCollection<MetodoMuestreoEnt> metodosMuestreo;
        MetodoMuestreoEnt selectedMetodoMuestreo;
        ObservableCollection<SistemaPrefijoEnt> prospectos;
        SistemaPrefijoEnt selectedProspecto;
        ObservableCollection<SistemaPrefijoEnt> destinos;
        SistemaPrefijoEnt selecteddestino;

        bool isVisibleCanal;
        bool isVisibleDuplicado;
        bool isVisibleQaqcBlanco;
        bool isVisibleNext;

        string vCanal = String.Empty;
        string muestra = String.Empty;
        string desde = String.Empty;
        string hasta = String.Empty;
        string potencia = String.Empty;
        string observacion = String.Empty;
        string muestraPrecedente = String.Empty;
        string original = String.Empty;
        string comentario = String.Empty;

        string tipoMuestraText = String.Empty;
        string tipoQAQCText = String.Empty;
        string litologiaText = String.Empty;
        string subTipoText = String.Empty;
        string composicionText = String.Empty;
        string metodoMuestreoText = String.Empty;
        string vetaText = String.Empty;
        string destinoText = String.Empty;

        #region Command
        ICommand _saveCommand;

        ICommand _deleteCommand;

        ICommand _finishCommand;
        #endregion

        #endregion

        #region Constructors
        public EnvioCanalesAssayViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitCanales;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;

            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _sqliteServiceMuestraControlEnt = new SqliteServiceMuestraControlEnt();
            _sqliteServiceCanalLitologiaEnt = new SqliteServiceCanalLitologiaEnt();
            _sqliteServiceDespachoTramoEnt = new SqliteServiceDespachoTramoEnt();
            _sqliteServiceLitologiaEnt = new SqliteServiceLitologiaEnt();
            _sqliteServiceLitologiaSubtipoEnt = new SqliteServiceLitologiaSubtipoEnt();
            _sqliteServiceLitologiaComposicionEnt = new SqliteServiceLitologiaComposicionEnt();
            _sqliteServiceMetodoMuestreoEnt = new SqliteServiceMetodoMuestreoEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceSubTipoMuestraEnt = new SqliteServiceSubTipoMuestraEnt();
            _sqliteServiceTipoMuestraEnt = new SqliteServiceTipoMuestraEnt();
            _SqliteServiceTipoMuestreoEnt = new SqliteServiceTipoMuestreoEnt();

            processDataServer = new ProcessAllDataServer();

            _litologiasComposicion = new ObservableCollection<LitologiaComposicionEnt>();
            _litologiasSubTipo = new ObservableCollection<LitologiaSubtipoEnt>();
            _tiposQAQC = new ObservableCollection<SubTipoMuestraEnt>();

            // The setters of SelectedTipoMuestra and SelectedLitologia clear these lists before
            // replacing them, so they must never be null.
            TiposRegistro = new ObservableCollection<SistemaPrefijoEnt>();
            TiposMuestra = new ObservableCollection<TipoMuestraEnt>();
            TiposQAQC = new ObservableCollection<SubTipoMuestraEnt>();
            Litologias = new ObservableCollection<LitologiaEnt>();
            SubTipos = new ObservableCollection<LitologiaSubtipoEnt>();
            Composiciones = new ObservableCollection<LitologiaComposicionEnt>();
            MetodosMuestreo = new ObservableCollection<MetodoMuestreoEnt>();
            Prospectos = new ObservableCollection<SistemaPrefijoEnt>();
            Destinos = new ObservableCollection<SistemaPrefijoEnt>();
        }
        #endregion

        #region "Asignacion valores en Controles"

        /// <summary>
        /// When muestraExistente is given, that same object is updated in place and keeps its
        /// iIdMuestra and iIdDespacho; iIdMuestra and iIdDespacho are then ignored. Every other
        /// field is overwritten, including creation user and date, so the caller must pass the
        /// stored values when editing. Desde and Hasta are parsed here, so ValidateMuestraCanal
        /// must have returned true first.
        /// </summary>
        MuestraEnt FillMuestra(Guid iIdMuestra, Guid? iIdDespacho, string vUsuarioCreacion, DateTime dFechaCreacion, string vUsuarioModificacion, DateTime? dFechaModificacion, MuestraEnt muestraExistente)
        {
            MuestraEnt muestraEnt = muestraExistente;
            if (muestraEnt == null)
            {
                muestraEnt = new MuestraEnt();
                muestraEnt.iIdMuestra = iIdMuestra;
                muestraEnt.iIdDespacho = iIdDespacho;
            }
            muestraEnt.iIdSede = Variables.CurrentSede.iIdSede.Value;
            // The sample takes the channel's project and location.
            muestraEnt.iIdProyecto = CurrentCanal.iIdProyecto;
            muestraEnt.iIdProspecto = CurrentCanal.iIdProspecto;
            muestraEnt.iIdNivel = CurrentCanal.iIdNivel;
            muestraEnt.iIdLabor = CurrentCanal.iIdLabor;
            muestraEnt.iIdCorte = CurrentCanal.iIdCorte;
            muestraEnt.iIdCanal = CurrentCanal.iIdCanal;
            muestraEnt.iIdDatum = CurrentCanal.iIdDatum;
            muestraEnt.iIdOrigenMuestreo = CurrentCanal.iIdOrigenMuestreo;
            // Channel samples are the default type of this screen (ingreso 70, tipo 2), the type
            // the sample checks report with its channel.
            muestraEnt.iIdTipoMuestra = (long)EnumTipoMuestra.Primaria;
            muestraEnt.iIdMetodoMuestreo = SelectedMetodoMuestreo?.iIdMetodoMuestreo;
            muestraEnt.iIdTipoMuestreo = SelectedMetodoMuestreo?.iIdTipoMuestreo;
            // OnAppearing reads the veta back from iIdCajaVeta and the destination from iIdDestino.
            muestraEnt.iIdCajaVeta = SelectedProspecto?.iIdSistemaPrefijo;
            muestraEnt.iIdDestino = Selecteddestino?.iIdSistemaPrefijo;

            muestraEnt.vMuestra = Muestra.Trim();
            muestraEnt.fDesde = double.Parse(Desde.ParseCultureString());
            muestraEnt.fHasta = double.Parse(Hasta.ParseCultureString());
            muestraEnt.fPotencia = muestraEnt.fHasta - muestraEnt.fDesde;
            // The sampler interval is set to the same values as the sample interval.
            muestraEnt.fDesdeMuestrero = muestraEnt.fDesde;
            muestraEnt.fHastaMuestreo = muestraEnt.fHasta;
            muestraEnt.fVersion = 1;
            // Any save resets bExportado, so an edited record is exported again.
            muestraEnt.bExportado = false;
            muestraEnt.bActivo = true;
            muestraEnt.vObservacion = Observacion;
            muestraEnt.vUsuarioCreacion = vUsuarioCreacion;
            muestraEnt.dFechaCreacion = dFechaCreacion;
            muestraEnt.vUsuarioModificacion = vUsuarioModificacion;
            muestraEnt.dFechaModificacion = dFechaModificacion;
            return muestraEnt;
        }

        /// <summary>
        /// The lithology row of a channel sample: same interval as the sample, with the chosen
        /// lithology, subtype and composition.
        /// </summary>
        CanalLitologiaEnt FillCanalLitologia(Guid iIdCanalLitologia, MuestraEnt muestra, string vUsuarioCreacion, DateTime dFechaCreacion, string vUsuarioModificacion, DateTime? dFechaModificacion)
        {
            return new CanalLitologiaEnt
            {
                iIdCanalLitologia = iIdCanalLitologia,
                iIdCanal = CurrentCanal.iIdCanal,
                iIdMuestra = muestra.iIdMuestra,
                MuestraName = muestra.vMuestra,
                fDesde = muestra.fDesde.Value,
                fHasta = muestra.fHasta.Value,
                iIdLitologia = SelectedLitologia?.iIdLitologia,
                iIdLitologiaSubtipo = SelectedSubTipo?.iIdLitologiaSubtipo,
                iIdLitologiaComposicion = SelectedComposicion?.iIdLitologiaComposicion,
                vObservacion = Observacion,
                fVersion = 1,
                bExportado = false,
                bActivo = true,
                vUsuarioCreacion = vUsuarioCreacion,
                dFechaCreacion = dFechaCreacion,
                vUsuarioModificacion = vUsuarioModificacion,
                dFechaModificacion = dFechaModificacion
            };
        }

        /// <summary>
        /// The (Guid) casts throw when the sample id or the selected QAQC subtype is null. A
        /// selected subtype is therefore required for a standard.
        /// </summary>
        MuestraControlEnt FillMuestraControlEstandar(Guid id, MuestraEnt muestra, string vUsuarioCreacion, DateTime dFechaCreacion, string vUsuarioModificacion, DateTime? dFechaModificacion, Guid? iIdDespacho)
        {
            return FillMuestraControl(id, muestra, vUsuarioCreacion, dFechaCreacion, vUsuarioModificacion, dFechaModificacion, iIdDespacho, true);
        }

        /// <summary>
        /// Duplicate controls are stored with a null subtype. The offline checks rely on that null
        /// to choose MsgMuestraYaExisteComo over the QAQC message.
        /// </summary>
        MuestraControlEnt FillMuestraControlDuplicate(Guid id, MuestraEnt muestra, string vUsuarioCreacion, DateTime dFechaCreacion, string vUsuarioModificacion, DateTime? dFechaModificacion, Guid? iIdDespacho)
        {
            return FillMuestraControl(id, muestra, vUsuarioCreacion, dFechaCreacion, vUsuarioModificacion, dFechaModificacion, iIdDespacho, false);
        }

        /// <summary>
        /// Shared body of FillMuestraControlEstandar and FillMuestraControlDuplicate: only a
        /// standard (conSubTipo) takes the selected QAQC subtype, cast in the same place as the
        /// other fields.
        /// </summary>
        MuestraControlEnt FillMuestraControl(Guid id, MuestraEnt muestra, string vUsuarioCreacion, DateTime dFechaCreacion, string vUsuarioModificacion, DateTime? dFechaModificacion, Guid? iIdDespacho, bool conSubTipo)
        {
            MuestraControlEnt muestraControl = new MuestraControlEnt
            {
                iIdMuestraControl = id,
                iIdSede = Variables.CurrentSede.iIdSede,
                iIdProyecto = CurrentCanal.iIdProyecto,
                iIdMuestra = (Guid)muestra.iIdMuestra,
                iIdTipoMuestraControl = (long)SelectedTipoMuestra.iIdTipoMuestra,
                iIdSubTipoMuestraControl = conSubTipo ? (Guid)SelectedTiposQAQC.iIdSubTipoMuestra : (Guid?)null,
                iIdDespacho = iIdDespacho,

                vMuestraControl = Muestra.Trim(),
                vObservacion = Comentario,
                bExportado = false,
                bActivo = true,
                vUsuarioCreacion = vUsuarioCreacion,
                dFechaCreacion = dFechaCreacion,
                vUsuarioModificacion = vUsuarioModificacion,
                dFechaModificacion = dFechaModificacion
            };
            return muestraControl;
        }
        #endregion

        #region "Nuevas Validaciones"
        /// <summary>
        /// Checks in order: numeric sample number, number not already used, numeric Desde and
        /// Hasta, Hasta above Desde, no overlap with the channel's other samples, then the
        /// required selections. Each failure clears IsBusyPopUp before its alert and returns
        /// false. Any exception also yields false, with no alert.
        /// </summary>
        async Task<bool> ValidateMuestraCanal()
        {
            try
            {
                double m;
                if (!double.TryParse(Muestra, out m))
                    return await AlertaValidacion(String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestra));

                // The duplicate check is skipped while the number still equals auxMuestra, so a
                // sample being edited does not clash with itself.
                if (auxMuestra != Muestra)
                {
                    if (Variables.OnLine)
                    {
                        var dataa = await processDataServer.GetValidateMuestra(Variables.CurrentSede, Muestra, "es-PE");
                        if (dataa.Count > 0)
                        {
                            // A sample of type 5 (registered in a dispatch but not yet taken) does
                            // not block reuse of the number; any other type does.
                            if (dataa[0].IIdTipoMuestra != 5)
                            {
                                string msg = Idiomas.MsgMuestraYaExisteTramo;
                                switch (dataa[0].IIdTipoMuestra)
                                {
                                    case 2:
                                        return await AlertaValidacion(String.Format(msg, dataa[0].VMuestra, dataa[0].VTipoMuestra, dataa[0].VCanal, dataa[0].FDesde, dataa[0].FHasta));
                                    case 3:
                                        return await AlertaValidacion(String.Format(msg, dataa[0].VMuestra, dataa[0].VTipoMuestra, dataa[0].VSondaje, dataa[0].FDesde, dataa[0].FHasta));
                                    default:
                                        return await AlertaValidacion(String.Format(Idiomas.MsgMuestraYaExiste, dataa[0].VMuestra, dataa[0].VTipoMuestra));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Offline, control samples are searched before regular samples, so a
                        // number used as a control gets the control message.
                        var muestraControlExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = Muestra });

                        if (muestraControlExist != null)
                        {
                            var tipoMuestra = await _sqliteServiceTipoMuestraEnt.Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlExist.iIdTipoMuestraControl });
                            if (muestraControlExist.iIdSubTipoMuestraControl != null)
                            {
                                var subtipoQaqc = await _sqliteServiceSubTipoMuestraEnt.Get(new SubTipoMuestraEnt { iIdSubTipoMuestra = muestraControlExist.iIdSubTipoMuestraControl });
                                return await AlertaValidacion(String.Format(Idiomas.MsgMuestraYaExisteComoQaqc, Muestra, tipoMuestra.vDescripcion, subtipoQaqc.vDescripcion));
                            }
                            return await AlertaValidacion(String.Format(Idiomas.MsgMuestraYaExisteComo, Muestra, tipoMuestra.vDescripcion));
                        }

                        var muestraData = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = Muestra });

                        if (muestraData != null)
                        {
                            if (muestraData.iIdTipoMuestra != 5)
                            {
                                var tipoMuestra = await _sqliteServiceTipoMuestraEnt.Get(new TipoMuestraEnt { iIdTipoMuestra = muestraData.iIdTipoMuestra });
                                var despachosAll = await _sqliteServiceDespachoTramoEnt.GetAll();
                                string tramos = String.Empty;
                                // Only the bag ranges of the dispatch the existing sample belongs
                                // to are shown.
                                if (muestraData.iIdDespacho != null)
                                {
                                    despachosAll = despachosAll.Where(x => x.iIdDespacho == muestraData.iIdDespacho).ToList();
                                    // long.Parse accepts only whole numbers; "12.5" throws and the
                                    // catch returns false.
                                    tramos = getTramos(long.Parse(Muestra), despachosAll.ToList());
                                }
                                if (tipoMuestra != null)
                                    return await AlertaValidacion(String.Format(Idiomas.MsgMuestraYaExisteComo, Muestra, tipoMuestra.vDescripcion + (String.IsNullOrEmpty(tramos) ? "" : "(" + tramos + ")")));
                                return false;
                            }
                        }
                    }
                }

                double desdeValue;
                if (!double.TryParse(Desde, out desdeValue))
                    return await AlertaValidacion(String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDesde));
                double hastaValue;
                if (!double.TryParse(Hasta, out hastaValue))
                    return await AlertaValidacion(String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitHasta));

                // Hasta must be strictly greater than Desde.
                if (hastaValue <= desdeValue)
                    return await AlertaValidacion(Idiomas.MsgValidacionHasta);

                // The overlap check runs only when the interval differs from the stored one, so
                // saving an edited sample with its interval unchanged skips it.
                if (auxDesde != desdeValue.ToString() || auxHasta != hastaValue.ToString())
                {
                    List<MuestraEnt> muestras;
                    if (Variables.OnLine)
                        muestras = await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                    else
                        muestras = await _sqliteServiceMuestraEnt.GetByCanal(CurrentCanal.iIdCanal);

                    // The sample being edited is left out, so it cannot overlap with itself.
                    if (CurrentMuestra != null)
                        muestras = muestras.Where(x => x.iIdMuestra != CurrentMuestra.iIdMuestra).ToList();

                    // Intervals that only touch are allowed: with 10-11 stored, 11-11.5 passes,
                    // 10.5-12 and 9-12 do not. The first overlapping interval is reported.
                    foreach (var item in muestras)
                    {
                        if ((desdeValue >= item.fDesde && desdeValue < item.fHasta)
                            || (hastaValue > item.fDesde && hastaValue <= item.fHasta)
                            || (item.fDesde >= desdeValue && item.fDesde < hastaValue)
                            || (item.fHasta > desdeValue && item.fHasta <= hastaValue))
                        {
                            return await AlertaValidacion(String.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta));
                        }
                    }
                }

                // The selections are checked last, in the order of the form; each is marked (*).
                if (SelectedTipoMuestra == null)
                    return await AlertaValidacion(Idiomas.TitSelTipoDeMuestra);
                if (SelectedLitologia == null)
                    return await AlertaValidacion(Idiomas.TitSelLitologia);
                if (SelectedSubTipo == null)
                    return await AlertaValidacion(Idiomas.TitSelSubTipo);
                if (SelectedComposicion == null)
                    return await AlertaValidacion(Idiomas.TitSelComposicion);
                if (SelectedMetodoMuestreo == null)
                    return await AlertaValidacion(Idiomas.TitSelMetodoMuestreo);
                if (SelectedProspecto == null)
                    return await AlertaValidacion(Idiomas.TitSelCajaVeta);
                if (Selecteddestino == null)
                    return await AlertaValidacion(Idiomas.TitSelDestino);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Deletes CurrentMuestra after confirmation; nothing happens for a new sample. Online the
        /// channel is posted again with its sample and lithology lists minus this sample; offline
        /// the sample, its lithology row and the control samples that reference it are removed
        /// locally and the channel is marked for export.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentMuestra != null)
                {
                    var confirmacion = await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, String.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitAssay), Idiomas.MsgSi, Idiomas.MsgNo);
                    if (confirmacion)
                    {
                        if (Variables.OnLine)
                        {
                            // Online, the sample is deleted by leaving it out of the lists sent
                            // with the whole channel. Every remaining row is sent as not exported.
                            var lstAssay = await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            lstAssay.ForEach(x => x.bExportado = false);
                            var eliminarMuestra = lstAssay.Where(x => x.iIdMuestra == CurrentMuestra.iIdMuestra).FirstOrDefault();
                            lstAssay.Remove(eliminarMuestra);

                            var lstLitologia = await processDataServer.GetAllCanalLitologia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            lstLitologia.ForEach(x => x.bExportado = false);
                            lstLitologia.RemoveAll(x => x.iIdMuestra == CurrentMuestra.iIdMuestra);

                            SynchronizationViewModel sync = new SynchronizationViewModel(null);
                            EnviarCanalesEnt sendEnviar = new EnviarCanalesEnt();
                            sendEnviar.Sede = Variables.CurrentSede;
                            CanalEnt canal = CurrentCanal;
                            canal.Status = true;
                            canal.SendTask = -2;
                            sendEnviar.Canal = canal;
                            sendEnviar.CanalesSurvey = await processDataServer.GetAllCanalSurvey(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesLitologia = lstLitologia;
                            sendEnviar.CanalesLitologiaBrecha = await processDataServer.GetAllCanalLitologiaBrecha(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesAssay = lstAssay;
                            sendEnviar.CanalesAlteracion = await processDataServer.GetAllCanalAlteracion(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesMineralogia = await processDataServer.GetAllCanalMineralogia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesEstructura = await processDataServer.GetAllCanalEstructura(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            if (await sync.ServiceSendDataCanal(sendEnviar))
                            {
                                await page.Navigation.PopAsync();
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                            }
                        }
                        else
                        {
                            await _sqliteServiceMuestraEnt.Remove(CurrentMuestra);

                            var canalLitologia = CurrentCanalLitologia ?? await _sqliteServiceCanalLitologiaEnt.GetByCanalAndMuestra(CurrentCanal.iIdCanal, CurrentMuestra.iIdMuestra);
                            if (canalLitologia != null)
                                await _sqliteServiceCanalLitologiaEnt.Remove(canalLitologia);

                            // Duplicates and standards that name this sample as their original or
                            // preceding sample are removed with it.
                            var muestraControl = await _sqliteServiceMuestraControlEnt.GetByIdMuestra(CurrentMuestra.iIdMuestra.Value);
                            while (muestraControl != null)
                            {
                                await _sqliteServiceMuestraControlEnt.Remove(muestraControl);
                                muestraControl = await _sqliteServiceMuestraControlEnt.GetByIdMuestra(CurrentMuestra.iIdMuestra.Value);
                            }

                            // Marks the channel as pending export, so the deletion is sent on the
                            // next synchronization.
                            await new SqliteServiceCanalEnt().UpdateExportado(CurrentCanal.iIdCanal.Value);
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
        #endregion
    }
}
