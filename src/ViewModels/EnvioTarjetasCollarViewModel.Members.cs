using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using Plugin.Geolocator;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Position = Plugin.Geolocator.Abstractions.Position;

namespace DrameVia.ViewModels
{
    /// <summary>
    /// View model of the card header (Collar tarjeta, option 2683): the sample record itself
    /// (MuestraEnt with iIdTipoMuestra 1) plus, for soil cards, its horizon descriptors. Online it
    /// reads the catalogs from the server and sends the whole card through
    /// SynchronizationViewModel.ServiceSendDataTarjeta; offline it uses SQLite.
    /// </summary>
    public partial class EnvioTarjetasCollarViewModel : BaseViewModel
    {
        #region Constantes

        /// <summary>
        /// SistemaEntidad of the card record types, and the prefix of this page (Collar).
        /// </summary>
        private const long EntidadTiposRegistro = 83;
        private const long PrefijoCollar = 2683;

        /// <summary>
        /// SistemaEntidad of the sampling origin (as the canal header) and of the card types (as
        /// the dispatch screen). Card type 79 is soil and 80 sediment; any other is a rock card.
        /// </summary>
        private const long EntidadOrigen = 21;
        private const long EntidadTipoTarjeta = 26;
        private const long TipoTarjetaSuelo = 79;
        private const long TipoTarjetaSedimento = 80;

        /// <summary>
        /// SistemaEntidad of the sediment and soil prefix pickers. No other screen loads them, so
        /// these ids are chosen here; the server's SistemaPrefijo rows must use the same ones.
        /// </summary>
        private const long EntidadFlujo = 91;
        private const long EntidadHumedoSeco = 92;
        private const long EntidadPresenciaMaterialOrganico = 93;
        private const long EntidadFeO3 = 94;
        private const long EntidadMnO3 = 95;
        private const long EntidadAlO3 = 96;

        #endregion

        #region Variables

        private readonly ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        /// <summary>
        /// Receives 1 when the page opens without a card, and 2 when a card is loaded or has just
        /// been saved.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);

        public event DelegateOptionMenu onOptionsMenu;

        /// <summary>
        /// Representa la tarjeta (muestra) actual; null for a new card.
        /// </summary>
        public MuestraEnt CurrentTarjeta { get; set; }

        /// <summary>
        /// Horizon descriptors of the current soil card; null when it has none.
        /// </summary>
        private TarjetaHorizonteDescriptorEnt CurrentTarjetaDescriptor;

        /// <summary>
        /// Set while SaveCommandExecute runs, so overlapping save requests are ignored.
        /// </summary>
        private bool EnEjecucion;

        /// <summary>
        /// Record type chosen during load; SelectedTiposRegistro navigates only when the new value
        /// differs from it.
        /// </summary>
        private SistemaPrefijoEnt aux;

        private readonly SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        private readonly SqliteServiceTarjetaHorizonteDescriptorEnt _sqliteServiceTarjetaHorizonteDescriptorEnt;
        private readonly SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private readonly SqliteServiceProyectoDatumEnt _sqliteServiceProyectoDatumEnt;
        private readonly SqliteServiceDatumEnt _sqliteServiceDatumEnt;
        private readonly SqliteServiceProspectoEnt _sqliteServiceProspectoEnt;
        private readonly SqliteServiceTipoMuestreoEnt _sqliteServiceTipoMuestreoEnt;
        private readonly SqliteServiceMetodoMuestreoEnt _sqliteServiceMetodoMuestreoEnt;
        private readonly SqliteServiceMaterialMuestreoEnt _sqliteServiceMaterialMuestreoEnt;
        private readonly SqliteServiceHorizonteEnt _sqliteServiceHorizonteEnt;
        private readonly SqliteServiceHorizonteDescriptorEnt _sqliteServiceHorizonteDescriptorEnt;
        private readonly SqliteServiceTamizEnt _sqliteServiceTamizEnt;
        private readonly SqliteServiceTipoSuperficieEnt _sqliteServiceTipoSuperficieEnt;

        /// <summary>
        /// Full catalogs; the pickers show the subsets of the chosen project, card type and
        /// sampling type.
        /// </summary>
        private List<ProyectoDatumEnt> _ProyectosDatum;
        private List<DatumEnt> _Datum;
        private List<ProspectoEnt> _Prospectos;
        private List<TipoMuestreoEnt> _TiposMuestreo;
        private List<MetodoMuestreoEnt> _MetodosMuestreo;
        private List<MaterialMuestreoEnt> _MaterialesMuestreo;

        #endregion

        #region Constructor

        public EnvioTarjetasCollarViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitTarjetas;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _sqliteServiceTarjetaHorizonteDescriptorEnt = new SqliteServiceTarjetaHorizonteDescriptorEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceProyectoDatumEnt = new SqliteServiceProyectoDatumEnt();
            _sqliteServiceDatumEnt = new SqliteServiceDatumEnt();
            _sqliteServiceProspectoEnt = new SqliteServiceProspectoEnt();
            _sqliteServiceTipoMuestreoEnt = new SqliteServiceTipoMuestreoEnt();
            _sqliteServiceMetodoMuestreoEnt = new SqliteServiceMetodoMuestreoEnt();
            _sqliteServiceMaterialMuestreoEnt = new SqliteServiceMaterialMuestreoEnt();
            _sqliteServiceHorizonteEnt = new SqliteServiceHorizonteEnt();
            _sqliteServiceHorizonteDescriptorEnt = new SqliteServiceHorizonteDescriptorEnt();
            _sqliteServiceTamizEnt = new SqliteServiceTamizEnt();
            _sqliteServiceTipoSuperficieEnt = new SqliteServiceTipoSuperficieEnt();

            // The full lists start empty so the selection setters can filter before any data has
            // loaded.
            _ProyectosDatum = new List<ProyectoDatumEnt>();
            _Datum = new List<DatumEnt>();
            _Prospectos = new List<ProspectoEnt>();
            _TiposMuestreo = new List<TipoMuestreoEnt>();
            _MetodosMuestreo = new List<MetodoMuestreoEnt>();
            _MaterialesMuestreo = new List<MaterialMuestreoEnt>();

            Proyectos = new ObservableCollection<ProyectoEnt>();
            Vetas = new ObservableCollection<ProspectoEnt>();
            Datums = new ObservableCollection<DatumEnt>();
            Origenes = new ObservableCollection<SistemaPrefijoEnt>();
            TiposTarjeta = new ObservableCollection<SistemaPrefijoEnt>();
            Muestreos = new ObservableCollection<TipoMuestreoEnt>();
            Metodos = new ObservableCollection<MetodoMuestreoEnt>();
            Materiales = new ObservableCollection<MaterialMuestreoEnt>();
            Flujos = new ObservableCollection<SistemaPrefijoEnt>();
            HSecos = new ObservableCollection<SistemaPrefijoEnt>();
            Presencias = new ObservableCollection<SistemaPrefijoEnt>();
            Fe03 = new ObservableCollection<SistemaPrefijoEnt>();
            Mn03 = new ObservableCollection<SistemaPrefijoEnt>();
            Al03 = new ObservableCollection<SistemaPrefijoEnt>();
            Horizontes = new ObservableCollection<HorizonteEnt>();
            Descriptores = new ObservableCollection<HorizonteDescriptorEnt>();
            TamizCampos = new ObservableCollection<TamizEnt>();
            TiposSuperficie = new ObservableCollection<TipoSuperficieEnt>();
            TiposRegistro = new ObservableCollection<SistemaPrefijoEnt>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// async void because it overrides a lifecycle hook. Errors are shown as an alert and
        /// IsBusy is cleared in finally. Loading runs only on the first appearance after another
        /// page changed Variables.CurrentPage, so coming back keeps the values entered so far.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            if (Variables.CurrentPage == nameof(EnvioTarjetasCollarViewModel))
                return;

            Variables.CurrentPage = nameof(EnvioTarjetasCollarViewModel);
            NavigateTo.ClearPages(page);

            IsBusy = true;
            try
            {
                if (CurrentTarjeta == null)
                    onOptionsMenu?.Invoke(1);
                else
                    onOptionsMenu?.Invoke(2);

                TextGps = Idiomas.TitCoordenadas;
                VTarjeta = CurrentTarjeta?.vMuestra;

                List<SistemaPrefijoEnt> prefijos;
                if (Variables.OnLine)
                {
                    // Entity 0 returns the prefixes of every entity; each picker keeps its own.
                    prefijos = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 0, "es-PE");
                    _ProyectosDatum = await processDataServer.GetAllProyectoDatum(Variables.CurrentSede, "es-PE");
                    _Datum = await processDataServer.GetAllDatum(Variables.CurrentSede, "es-PE");
                    _Prospectos = await processDataServer.GetAllProspecto(Variables.CurrentSede, "es-PE");
                    _TiposMuestreo = await processDataServer.GetAllTipoMuestreo(Variables.CurrentSede, "es-PE");
                    _MetodosMuestreo = await processDataServer.GetAllMetodoMuestreo(Variables.CurrentSede, "es-PE");

                    if (CurrentTarjeta != null)
                    {
                        var descriptores = await processDataServer.GetAllTarjetaHorizonteDescriptor(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                        CurrentTarjetaDescriptor = descriptores.FirstOrDefault();
                    }
                }
                else
                {
                    prefijos = (await _sqliteServiceSistemaPrefijoEnt.GetAll()).ToList();
                    _ProyectosDatum = (await _sqliteServiceProyectoDatumEnt.GetAll()).ToList();
                    _Datum = (await _sqliteServiceDatumEnt.GetAll()).ToList();
                    _Prospectos = (await _sqliteServiceProspectoEnt.GetAll()).ToList();
                    _TiposMuestreo = (await _sqliteServiceTipoMuestreoEnt.GetAll()).ToList();
                    _MetodosMuestreo = (await _sqliteServiceMetodoMuestreoEnt.GetAll()).ToList();

                    if (CurrentTarjeta != null)
                        CurrentTarjetaDescriptor = await _sqliteServiceTarjetaHorizonteDescriptorEnt.GetByMuestra(CurrentTarjeta.iIdMuestra.Value);
                }

                // These catalogs have no server query in ProcessAllDataServer; they come with the
                // master tables downloaded at login, so both modes read them from SQLite.
                _MaterialesMuestreo = (await _sqliteServiceMaterialMuestreoEnt.GetAll()).ToList();
                var horizontes = await _sqliteServiceHorizonteEnt.GetAll();
                var descriptoresHorizonte = await _sqliteServiceHorizonteDescriptorEnt.GetAll();
                var tamices = await _sqliteServiceTamizEnt.GetAll();
                var tiposSuperficie = await _sqliteServiceTipoSuperficieEnt.GetAll();

                // aux is assigned before SelectedTiposRegistro so the setter sees the same entry
                // and does not navigate away while the page is loading.
                TiposRegistro = prefijos.Where(x => x.iIdSistemaEntidad == EntidadTiposRegistro).ToObservableCollection();
                aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == PrefijoCollar).FirstOrDefault();
                SelectedTiposRegistro = aux;

                Origenes = prefijos.Where(x => x.iIdSistemaEntidad == EntidadOrigen).ToObservableCollection();
                TiposTarjeta = prefijos.Where(x => x.iIdSistemaEntidad == EntidadTipoTarjeta && x.bActivo).ToObservableCollection();
                Flujos = FiltrarPrefijos(prefijos, EntidadFlujo);
                HSecos = FiltrarPrefijos(prefijos, EntidadHumedoSeco);
                Presencias = FiltrarPrefijos(prefijos, EntidadPresenciaMaterialOrganico);
                Fe03 = FiltrarPrefijos(prefijos, EntidadFeO3);
                Mn03 = FiltrarPrefijos(prefijos, EntidadMnO3);
                Al03 = FiltrarPrefijos(prefijos, EntidadAlO3);

                Horizontes = horizontes.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                Descriptores = descriptoresHorizonte.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                TamizCampos = tamices.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                TiposSuperficie = tiposSuperficie.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                _TiposMuestreo = _TiposMuestreo.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToList();
                _MetodosMuestreo = _MetodosMuestreo.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToList();
                _MaterialesMuestreo = _MaterialesMuestreo.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToList();

                // The project setter rebuilds the datums and vetas of that project from the lists
                // above, so it runs after they are loaded. It also sets Variables.CurrentProyecto,
                // which FillMuestra stores in the card.
                Proyectos = Variables.Proyectos.ToObservableCollection();
                if (CurrentTarjeta != null)
                    SelectedProyectos = Proyectos.Where(x => x.iIdProyecto == CurrentTarjeta.iIdProyecto).FirstOrDefault();
                if (SelectedProyectos == null)
                    SelectedProyectos = Proyectos.FirstOrDefault();
                ProyectoText = SelectedProyectos?.vDescripcion;

                if (CurrentTarjeta != null)
                {
                    CargarTarjeta();
                }
                else if (SelectedProyectos != null)
                {
                    // A new card defaults to the datum of the project's first ProyectoDatum link.
                    var proyectoDatum = _ProyectosDatum.Where(x => x.iIdProyecto == SelectedProyectos.iIdProyecto).FirstOrDefault();
                    if (proyectoDatum != null)
                    {
                        SelectedDatum = Datums.Where(x => x.iIdDatum == proyectoDatum.iIdDatum).FirstOrDefault();
                        if (SelectedDatum != null)
                            DatumText = SelectedDatum.vDescripcion;
                    }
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
        /// Active prefixes of one entity, sorted by abbreviation.
        /// </summary>
        private static ObservableCollection<SistemaPrefijoEnt> FiltrarPrefijos(IEnumerable<SistemaPrefijoEnt> prefijos, long entidad)
        {
            return prefijos.Where(x => x.bActivo && x.iIdSistemaEntidad == entidad).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// Fills the form from CurrentTarjeta and CurrentTarjetaDescriptor. The card type is set
        /// before any value, because its setter clears the fields of the other card types, and the
        /// sampling type before its method and material, because its setter rebuilds those lists.
        /// </summary>
        private void CargarTarjeta()
        {
            var t = CurrentTarjeta;

            SelectedVeta = Vetas.Where(x => x.iIdProspecto == t.iIdProspecto).FirstOrDefault();
            SelectedDatum = Datums.Where(x => x.iIdDatum == t.iIdDatum).FirstOrDefault();
            SelectedOrigen = Origenes.Where(x => x.iIdSistemaPrefijo == t.iIdOrigenMuestreo).FirstOrDefault();
            SelectedTipoTarjeta = TiposTarjeta.Where(x => x.iIdSistemaPrefijo == t.iIdTipoTarjeta).FirstOrDefault();
            SelectedMuestreo = Muestreos.Where(x => x.iIdTipoMuestreo == t.iIdTipoMuestreo).FirstOrDefault();
            SelectedMetodo = Metodos.Where(x => x.iIdMetodoMuestreo == t.iIdMetodoMuestreo).FirstOrDefault();
            SelectedMaterial = Materiales.Where(x => x.iIdMaterialMuestreo == t.iIdMaterialMuestreo).FirstOrDefault();

            Muestra = t.vMuestra;
            // A nullable value without a value becomes empty text, which FillMuestra saves back as
            // null.
            Este = t.fEsteUtm.ToString();
            Norte = t.fNorteUtm.ToString();
            Cota = t.fCotaUtm.ToString();
            Observacion = t.vObservacion;

            AnchoRoca = t.fAnchoRoca.ToString();
            LargoRoca = t.fLargoRoca.ToString();

            ProfundidadSedimento = t.fProfundidadSedimento.ToString();
            AnchoAgua = t.fAnchoSedimento.ToString();
            Longitud = t.fLongitudMuestreoSedimento.ToString();
            SelectedFlujo = Flujos.Where(x => x.iIdSistemaPrefijo == t.iIdFlujo).FirstOrDefault();
            AzimutFlujo = t.fAzimuthFlujoSedimento.ToString();
            IncPendiente = t.fInclinacionPendienteSedimento.ToString();
            PuntosAu = t.fPuntosAuSedimento.ToString();
            SelectedFe03 = Fe03.Where(x => x.iIdSistemaPrefijo == t.iIdFeO3).FirstOrDefault();
            SelectedMn03 = Mn03.Where(x => x.iIdSistemaPrefijo == t.iIdMnO3).FirstOrDefault();
            SelectedAl03 = Al03.Where(x => x.iIdSistemaPrefijo == t.iIdAlO3).FirstOrDefault();
            SelectedPresencia = Presencias.Where(x => x.iIdSistemaPrefijo == t.iIdPresenciaMaterialOrganico).FirstOrDefault();

            ProfundidadSuelo = t.fProfundidadSuelo.ToString();
            DMuestraAncho = t.fAnchoSuelo.ToString();
            DMuestraLargo = t.fLargoSuelo.ToString();
            SelectedHumedoSeco = HSecos.Where(x => x.iIdSistemaPrefijo == t.iIdHumedoSeco).FirstOrDefault();
            PrcGrava = t.fPorcentajeGravaSuelo.ToString();
            PrcArena = t.fPorcentajeArenaSuelo.ToString();
            PrcArenaFina = t.fPorcentajeArenaFinaSuelo.ToString();
            PrcArcilla = t.fPorcentajeArcillaSuelo.ToString();
            PrcOrganico = t.fPorcentajeOrganicoSuelo.ToString();
            SelectedHorizonte = Horizontes.Where(x => x.iIdHorizonte == t.iIdHorizonte).FirstOrDefault();

            // pH, surface type and sieve are one column each; they go back to the entries of the
            // card's own type, as FillMuestra reads them.
            var tipoTarjeta = SelectedTipoTarjeta?.iIdSistemaPrefijo;
            if (tipoTarjeta == TipoTarjetaSuelo)
            {
                Ph = t.fPH.ToString();
                SelectedTipoSuperficie = TiposSuperficie.Where(x => x.iIdTipoSuperficie == t.iIdTipoSuperficie).FirstOrDefault();
                SelectedTamiz = TamizCampos.Where(x => x.iIdTamiz == t.iIdTamiz).FirstOrDefault();
                TipoSuperficieSueloText = SelectedTipoSuperficie?.vDescripcion ?? string.Empty;
                TamizCampoSueloText = SelectedTamiz?.vDescripcion ?? string.Empty;
            }
            else if (tipoTarjeta == TipoTarjetaSedimento)
            {
                PhSedimento = t.fPH.ToString();
                SelectedTipoSuperficieSedimento = TiposSuperficie.Where(x => x.iIdTipoSuperficie == t.iIdTipoSuperficie).FirstOrDefault();
                SelectedTamizSedimento = TamizCampos.Where(x => x.iIdTamiz == t.iIdTamiz).FirstOrDefault();
                TipoSuperficieText = SelectedTipoSuperficieSedimento?.vDescripcion ?? string.Empty;
                TamizCampoText = SelectedTamizSedimento?.vDescripcion ?? string.Empty;
            }

            if (CurrentTarjetaDescriptor != null)
            {
                SelectedDescriptor1 = Descriptores.Where(x => x.iIdHorizonteDescriptor == CurrentTarjetaDescriptor.iIdHorizonteDescriptor1).FirstOrDefault();
                SelectedDescriptor2 = Descriptores.Where(x => x.iIdHorizonteDescriptor == CurrentTarjetaDescriptor.iIdHorizonteDescriptor2).FirstOrDefault();
                SelectedDescriptor3 = Descriptores.Where(x => x.iIdHorizonteDescriptor == CurrentTarjetaDescriptor.iIdHorizonteDescriptor3).FirstOrDefault();
                ObservacionSuelo = CurrentTarjetaDescriptor.vObservacion;
                Descriptor1Text = SelectedDescriptor1?.vDescripcion ?? string.Empty;
                Descriptor2Text = SelectedDescriptor2?.vDescripcion ?? string.Empty;
                Descriptor3Text = SelectedDescriptor3?.vDescripcion ?? string.Empty;
            }

            VetaText = SelectedVeta?.vDescripcion ?? string.Empty;
            DatumText = SelectedDatum?.vDescripcion ?? string.Empty;
            OrigenText = SelectedOrigen?.vDescripcion ?? string.Empty;
            TipoTarjetaText = SelectedTipoTarjeta?.vDescripcion ?? string.Empty;
            MuestreoText = SelectedMuestreo?.vDescripcion ?? string.Empty;
            MetodoText = SelectedMetodo?.vDescripcion ?? string.Empty;
            MaterialText = SelectedMaterial?.vDescripcion ?? string.Empty;
            FlujoText = SelectedFlujo?.vDescripcion ?? string.Empty;
            Fe03Text = SelectedFe03?.vDescripcion ?? string.Empty;
            Mn03Text = SelectedMn03?.vDescripcion ?? string.Empty;
            Al03Text = SelectedAl03?.vDescripcion ?? string.Empty;
            PresenciaText = SelectedPresencia?.vDescripcion ?? string.Empty;
            HSecoText = SelectedHumedoSeco?.vDescripcion ?? string.Empty;
            HorizonteText = SelectedHorizonte?.vDescripcion ?? string.Empty;
        }

        /// <summary>
        /// A second call while a save is running returns false at once; the flag is cleared in
        /// finally on every path. Returns true only when the card was stored: on a failed send
        /// the page stays open with the data entered.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            if (!EnEjecucion)
            {
                try
                {
                    EnEjecucion = true;
                    IsBusyPopUp = true;

                    if (await ValidateTarjeta())
                    {
                        MuestraEnt tarjeta;
                        var usuario = Variables.CurrentUsuario.vUsuario;
                        var fecha = new Common.General().GetCurrentDate();
                        var nueva = CurrentTarjeta == null;

                        if (Variables.OnLine)
                        {
                            var sync = new SynchronizationViewModel(null);
                            var sendEnviar = new EnviarTarjetasEnt();
                            sendEnviar.Sede = Variables.CurrentSede;

                            // A new card has no sections yet, so they all go as null. For an
                            // existing card the server replaces every section with what is
                            // posted, and a null section deletes it, so the sections of the other
                            // pages are fetched fresh and sent along unchanged.
                            if (!nueva)
                                await LlenarSeccionesServidor(sendEnviar);
                            tarjeta = FillTarjeta(usuario, fecha);
                            tarjeta.Status = true;
                            tarjeta.SendTask = nueva ? 1 : -2;

                            sendEnviar.Tarjeta = tarjeta;
                            // Only a soil card has horizon descriptors; for any other type the
                            // section goes as null, which removes descriptors left from a change
                            // of card type.
                            var descriptor = FillTarjetaDescriptor(tarjeta.iIdMuestra.Value, usuario, fecha);
                            sendEnviar.TarjetaDescriptor = descriptor;

                            // The card becomes current before the server answers, so a retry after
                            // a failed send keeps this Guid and takes the update branch.
                            CurrentTarjeta = tarjeta;
                            CurrentTarjetaDescriptor = descriptor;
                            VTarjeta = tarjeta.vMuestra;

                            var scc = await sync.ServiceSendDataTarjeta(sendEnviar);
                            IsBusyPopUp = false;
                            if (scc)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitTarjeta, Idiomas.TitCollar), Idiomas.MsgOk);
                                onOptionsMenu?.Invoke(2);
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                            }

                            return scc;
                        }

                        // Offline: a new card is inserted and an existing one updated; the
                        // descriptors follow the card type the same way as online.
                        tarjeta = FillTarjeta(usuario, fecha);
                        if (nueva)
                            await _sqliteServiceMuestraEnt.Insert(tarjeta);
                        else
                            await _sqliteServiceMuestraEnt.UpdateByIdMuestra(tarjeta);

                        CurrentTarjeta = tarjeta;
                        VTarjeta = tarjeta.vMuestra;

                        var descriptorLocal = FillTarjetaDescriptor(tarjeta.iIdMuestra.Value, usuario, fecha);
                        if (descriptorLocal == null)
                        {
                            if (CurrentTarjetaDescriptor != null)
                                await _sqliteServiceTarjetaHorizonteDescriptorEnt.DeleteByMuestra(tarjeta.iIdMuestra.Value);
                        }
                        else if (CurrentTarjetaDescriptor == null)
                        {
                            await _sqliteServiceTarjetaHorizonteDescriptorEnt.Insert(descriptorLocal);
                        }
                        else
                        {
                            await _sqliteServiceTarjetaHorizonteDescriptorEnt.Update(descriptorLocal);
                        }
                        CurrentTarjetaDescriptor = descriptorLocal;

                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitTarjeta, Idiomas.TitCollar), Idiomas.MsgOk);
                        onOptionsMenu?.Invoke(2);
                        return true;
                    }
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
            }

            return false;
        }

        /// <summary>
        /// Builds the card from the form: a new one gets a new Guid and the creation user and
        /// date; CurrentTarjeta is changed in place, keeping its id, dispatch and creation user
        /// and date, with the modification user and date.
        /// </summary>
        private MuestraEnt FillTarjeta(string usuario, DateTime fecha)
        {
            if (CurrentTarjeta == null)
                return FillMuestra(Guid.NewGuid(), null, usuario, fecha, null, null, null);

            return FillMuestra(CurrentTarjeta.iIdMuestra.Value, CurrentTarjeta.iIdDespacho, CurrentTarjeta.vUsuarioCreacion,
                CurrentTarjeta.dFechaCreacion, usuario, fecha, CurrentTarjeta);
        }

        /// <summary>
        /// Puts the card's current sections, as the server holds them, into the payload: brechas
        /// as the full list, the others as their first record.
        /// </summary>
        private async Task LlenarSeccionesServidor(EnviarTarjetasEnt sendEnviar)
        {
            List<TarjetaAlteracionEnt> tarjetaAlteraciones = await processDataServer.GetAllTarjetaAlteracion(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
            List<TarjetaLitologiaEnt> tarjetaLitologias = await processDataServer.GetAllTarjetaLitologia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
            List<TarjetaLitologiaBrechaEnt> tarjetaLitologiaBrechas = await processDataServer.GetAllTarjetaLitologiaBrecha(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
            List<TarjetaMineralogiaEnt> tarjetaMineralogias = await processDataServer.GetAllTarjetaMineralogia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
            List<TarjetaEstructuraEnt> tarjetaEstructuras = await processDataServer.GetAllTarjetaEstructura(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
            sendEnviar.TarjetaAlteracion = tarjetaAlteraciones.FirstOrDefault();
            sendEnviar.TarjetaLitologia = tarjetaLitologias.FirstOrDefault();
            sendEnviar.TarjetaLitologiaBrecha = tarjetaLitologiaBrechas;
            sendEnviar.TarjetaMineralogia = tarjetaMineralogias.FirstOrDefault();
            sendEnviar.TarjetaEstructura = tarjetaEstructuras.FirstOrDefault();
        }

        /// <summary>
        /// Builds the horizon descriptors of a soil card; null for any other card type. An
        /// existing record keeps its id and creation user and date.
        /// </summary>
        private TarjetaHorizonteDescriptorEnt FillTarjetaDescriptor(Guid idMuestra, string usuario, DateTime fecha)
        {
            if (SelectedTipoTarjeta?.iIdSistemaPrefijo != TipoTarjetaSuelo)
                return null;

            var existente = CurrentTarjetaDescriptor;
            return new TarjetaHorizonteDescriptorEnt
            {
                iIdTarjetaHorizonteDescriptor = existente?.iIdTarjetaHorizonteDescriptor ?? Guid.NewGuid(),
                iIdMuestra = idMuestra,
                iIdHorizonteDescriptor1 = SelectedDescriptor1?.iIdHorizonteDescriptor,
                iIdHorizonteDescriptor2 = SelectedDescriptor2?.iIdHorizonteDescriptor,
                iIdHorizonteDescriptor3 = SelectedDescriptor3?.iIdHorizonteDescriptor,
                vObservacion = ObservacionSuelo,
                fVersion = 1,
                bExportado = false,
                bActivo = true,
                vUsuarioCreacion = existente != null ? existente.vUsuarioCreacion : usuario,
                dFechaCreacion = existente != null ? existente.dFechaCreacion : fecha,
                vUsuarioModificacion = existente != null ? usuario : null,
                dFechaModificacion = existente != null ? fecha : (DateTime?)null
            };
        }

        /// <summary>
        /// Acts only when a card is loaded and the user confirms. Online the card is sent with
        /// SendTask -3, which deletes it with all its sections; offline the sections and the card
        /// are removed from SQLite. Afterwards the card search list opens.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentTarjeta == null)
                    return;

                var confirmar = await page.DisplayAlert(Idiomas.TitPelbefenEliminacion,
                    string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitPrefijoLa.ToLower() + " " + Idiomas.TitTarjeta),
                    Idiomas.MsgSi, Idiomas.MsgNo);
                if (!confirmar)
                    return;

                if (Variables.OnLine)
                {
                    var sync = new SynchronizationViewModel(null);
                    var sendEnviar = new EnviarTarjetasEnt();
                    sendEnviar.Sede = Variables.CurrentSede;
                    var tarjetaEliminar = CurrentTarjeta;
                    tarjetaEliminar.Status = true;
                    tarjetaEliminar.SendTask = -3;
                    tarjetaEliminar.vUsuarioModificacion = Variables.CurrentUsuario.vUsuario;
                    sendEnviar.Tarjeta = tarjetaEliminar;

                    IsBusyPopUp = true;
                    var scc = await sync.ServiceSendDataTarjeta(sendEnviar);
                    IsBusyPopUp = false;
                    if (scc)
                        await page.Navigation.PushAsync(new ListSearchTarjetasPage());
                    else
                        await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                    return;
                }

                // Offline the sections go first, then the card, one by one and without a
                // transaction; if a step throws, the card is still there to delete again.
                var iIdMuestra = CurrentTarjeta.iIdMuestra.Value;

                var sqliteLitologia = new SqliteServiceTarjetaLitologiaEnt();
                var litologia = await sqliteLitologia.GetByMuestra(iIdMuestra);
                if (litologia != null)
                    await sqliteLitologia.Remove(litologia);

                var sqliteAlteracion = new SqliteServiceTarjetaAlteracionEnt();
                var alteracion = await sqliteAlteracion.GetByMuestra(iIdMuestra);
                if (alteracion != null)
                    await sqliteAlteracion.Remove(alteracion);

                var sqliteMineralogia = new SqliteServiceTarjetaMineralogiaEnt();
                var mineralogia = await sqliteMineralogia.GetByMuestra(iIdMuestra);
                if (mineralogia != null)
                    await sqliteMineralogia.Remove(mineralogia);

                var sqliteEstructura = new SqliteServiceTarjetaEstructuraEnt();
                var estructura = await sqliteEstructura.GetByMuestra(iIdMuestra);
                if (estructura != null)
                    await sqliteEstructura.Remove(estructura);

                var sqliteBrecha = new SqliteServiceTarjetaLitologiaBrechaEnt();
                foreach (var brecha in await sqliteBrecha.GetByTarjeta(iIdMuestra))
                    await sqliteBrecha.Remove(brecha);

                await _sqliteServiceTarjetaHorizonteDescriptorEnt.DeleteByMuestra(iIdMuestra);
                await _sqliteServiceMuestraEnt.Remove(CurrentTarjeta);

                await page.Navigation.PushAsync(new ListSearchTarjetasPage());
            }
            catch (Exception ex)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Checks run in form order and stop at the first failure; each one hides the busy popup
        /// before its alert. Project, card type, sample number and the three coordinates are
        /// required (FillMuestra reads them without null checks); the other numbers may be empty
        /// but must be numeric, and the soil percentages lie between 0 and 100.
        /// </summary>
        private async Task<bool> ValidateTarjeta()
        {
            try
            {
                if (SelectedProyectos == null)
                    return await AlertaValidacion(Idiomas.TitSeleccionarMinaProy);

                if (SelectedTipoTarjeta == null)
                    return await AlertaValidacion(Idiomas.TitSelTipoDeTarjeta);

                if (string.IsNullOrWhiteSpace(Muestra))
                    return await AlertaValidacion(string.Format("{0} {1}", Idiomas.TitIngresar, Idiomas.TitNroMuestra));

                if (!await ValidarCoordenada(Este, Idiomas.TitEste))
                    return false;
                if (!await ValidarCoordenada(Norte, Idiomas.TitNorte))
                    return false;
                if (!await ValidarCoordenada(Cota, Idiomas.TitCota))
                    return false;

                // The fields of the other card types were cleared when the type was chosen, so
                // checking all of them only looks at what the user can see.
                var numeros = new List<Tuple<string, string>>
                {
                    Tuple.Create(AnchoRoca, Idiomas.TitAnchoRoca),
                    Tuple.Create(LargoRoca, Idiomas.TitLargoRoca),
                    Tuple.Create(ProfundidadSedimento, Idiomas.TitProfundidad),
                    Tuple.Create(AnchoAgua, Idiomas.TitAnchoAgua),
                    Tuple.Create(Longitud, Idiomas.TitLongitudMuestreo),
                    Tuple.Create(PhSedimento, Idiomas.TitPh),
                    Tuple.Create(AzimutFlujo, Idiomas.TitAzimuthFlujo),
                    Tuple.Create(IncPendiente, Idiomas.TitInclinacionPendiente),
                    Tuple.Create(PuntosAu, Idiomas.TitPuntosAu),
                    Tuple.Create(ProfundidadSuelo, Idiomas.TitProfundidad),
                    Tuple.Create(DMuestraAncho, Idiomas.TitDimMuestraAncho),
                    Tuple.Create(DMuestraLargo, Idiomas.TitDimMuestraLargo),
                    Tuple.Create(Ph, Idiomas.TitPh),
                };
                foreach (var numero in numeros)
                {
                    if (!string.IsNullOrEmpty(numero.Item1) && !numero.Item1.IsNumber())
                        return await AlertaValidacion(string.Format(Idiomas.MsgValidaCampoNumerico, numero.Item2));
                }

                var porcentajes = new List<Tuple<string, string>>
                {
                    Tuple.Create(PrcGrava, Idiomas.TitGrava),
                    Tuple.Create(PrcArena, Idiomas.TitArena),
                    Tuple.Create(PrcArenaFina, Idiomas.TitArenaFina),
                    Tuple.Create(PrcArcilla, Idiomas.TitArcilla),
                    Tuple.Create(PrcOrganico, Idiomas.TitOrganico),
                };
                foreach (var porcentaje in porcentajes)
                {
                    if (string.IsNullOrEmpty(porcentaje.Item1))
                        continue;
                    if (!double.TryParse(porcentaje.Item1, out var valor))
                        return await AlertaValidacion(string.Format(Idiomas.MsgValidaCampoNumerico, porcentaje.Item2));
                    if (valor < 0 || valor > 100)
                        return await AlertaValidacion(string.Format(Idiomas.MsgValidaCampoRangoPermitido, porcentaje.Item2, 0, 100));
                }

                // The page marks the three horizon descriptors of a soil card as required.
                if (SelectedTipoTarjeta.iIdSistemaPrefijo == TipoTarjetaSuelo)
                {
                    if (SelectedDescriptor1 == null)
                        return await AlertaValidacion($"{Idiomas.TitSelHorizonteDescriptor} 1");
                    if (SelectedDescriptor2 == null)
                        return await AlertaValidacion($"{Idiomas.TitSelHorizonteDescriptor} 2");
                    if (SelectedDescriptor3 == null)
                        return await AlertaValidacion($"{Idiomas.TitSelHorizonteDescriptor} 3");
                }

                // The sample number must not belong to another sample: online the server search
                // by number, offline the local table.
                var idActual = CurrentTarjeta?.iIdMuestra;
                bool existe;
                if (Variables.OnLine)
                {
                    var encontradas = await processDataServer.GetValidateMuestra(Variables.CurrentSede, Muestra, "es-PE");
                    existe = encontradas.Any(x => idActual == null || x.IIdMuestra != idActual);
                }
                else
                {
                    var encontrada = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = Muestra });
                    existe = encontrada != null && encontrada.iIdMuestra != idActual;
                }

                if (existe)
                    return await AlertaValidacion(string.Format(Idiomas.MsgValidaCampoYaExiste, Idiomas.TitPrefijoLa, Idiomas.TitMuestra));

                return true;
            }
            catch (Exception ex)
            {
                // A failed lookup (for example, no connection) counts as invalid, and its message
                // is shown so the user knows why nothing was saved.
                return await AlertaValidacion(ex.Message);
            }
        }

        /// <summary>
        /// A coordinate is required, numeric and not negative, as on the canal header.
        /// </summary>
        private async Task<bool> ValidarCoordenada(string valor, string titulo)
        {
            if (!double.TryParse(valor, out var numero))
                return await AlertaValidacion(string.Format(Idiomas.MsgValidaCampoNumerico, titulo));

            if (numero < 0)
                return await AlertaValidacion(string.Format(Idiomas.MsgValidaCampoNoNegativo, titulo));

            return true;
        }

        /// <summary>
        /// Fills Este, Norte and Cota from the device position, converted to UTM with the spheroid
        /// of the chosen datum. The old coordinates are cleared first, so a failed or cancelled fix
        /// leaves the fields empty rather than stale; TextGps shows the progress and is restored
        /// in finally on every exit.
        /// </summary>
        public async Task GpsCommandExecute()
        {
            try
            {
                if (SelectedDatum == null)
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSeleccionarDatum, Idiomas.MsgOk);
                    return;
                }

                var permission = await Helpers.Permissions.CheckPermissions(Permission.Location);
                if (permission == false)
                    return;

                TextGps = $"{Idiomas.MsgObteniendoCoordenadas} ...";
                Este = string.Empty;
                Norte = string.Empty;
                Cota = string.Empty;

                var locator = CrossGeolocator.Current;
                // Waits up to 600 seconds for a fix.
                Position position = await locator.GetPositionAsync(TimeSpan.FromSeconds(600.0));
                if (position == null)
                    return;

                // The coordinate-system text is read from the local datum table, as on the canal
                // header; the datum of the picker is used when the table does not hold it.
                var datum = await _sqliteServiceDatumEnt.Get(SelectedDatum) ?? SelectedDatum;

                // A missing text, or one without SPHEROID after its start, is rejected.
                var WideFormat = datum.vTextoSistemaCoordenada;
                var indice1 = string.IsNullOrEmpty(WideFormat) ? -1 : WideFormat.IndexOf("SPHEROID");
                if (indice1 <= 0)
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgFaltaDefinirSistCoord, Idiomas.MsgOk);
                    return;
                }

                // For ...SPHEROID["X",a,b]... the block after "SPHEROID[" is cut at the first ']'
                // and split on commas: a is the semi-major and b the semi-minor axis.
                WideFormat = WideFormat.Substring(indice1 + @"SPHEROID[".Length);
                var indice2 = WideFormat.IndexOf("]");
                WideFormat = WideFormat.Substring(0, indice2);
                var datos = WideFormat.Trim().Split(',');
                var semiMajorAxis = Convert.ToDouble(datos[1], System.Globalization.CultureInfo.InvariantCulture);
                var semiMinorAxis = Convert.ToDouble(datos[2], System.Globalization.CultureInfo.InvariantCulture);
                var geo = new Helpers.LatLngUTMConverterDatum("WGS 84", semiMajorAxis, semiMinorAxis);
                var result = geo.convertLatLngToUtm(position.Latitude, position.Longitude);

                Este = result.Easting.ToString();
                Norte = result.Northing.ToString();
                // Cota is the GPS altitude as reported, not converted.
                Cota = position.Altitude.ToString();
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                TextGps = Idiomas.TitCoordenadas;
            }
        }

        #endregion

        #region Properties: options template

        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        private SistemaPrefijoEnt selectedTiposRegistro;
        private string vTarjeta = string.Empty;

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get => tiposRegistro;
            set => SetProperty(ref tiposRegistro, value);
        }

        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro;
            set
            {
                SetProperty(ref selectedTiposRegistro, value);

                // Any non-null choice other than the one set during load opens that card page, or
                // tells the user the card has not been saved yet. The alert is not awaited because
                // a setter cannot be async.
                if (aux != SelectedTiposRegistro && SelectedTiposRegistro != null)
                {
                    if (CurrentTarjeta != null)
                        NavigateTo.ToTarjetaPage(page, SelectedTiposRegistro, CurrentTarjeta);
                    else
                        page.DisplayAlert(Idiomas.TitPelbefenError, string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitCollar), Idiomas.MsgOk);
                }
            }
        }

        /// <summary>
        /// Number of the saved card, shown in the options header.
        /// </summary>
        public string VTarjeta
        {
            get => vTarjeta;
            set => SetProperty(ref vTarjeta, value);
        }

        #endregion

        #region Properties: pickers

        private ObservableCollection<ProyectoEnt> proyectos;
        private ProyectoEnt selectedProyectos;
        private ObservableCollection<ProspectoEnt> vetas;
        private ProspectoEnt selectedVeta;
        private ObservableCollection<DatumEnt> datums;
        private DatumEnt selectedDatum;
        private ObservableCollection<SistemaPrefijoEnt> origenes;
        private SistemaPrefijoEnt selectedOrigen;
        private ObservableCollection<SistemaPrefijoEnt> tiposTarjeta;
        private SistemaPrefijoEnt selectedTipoTarjeta;
        private ObservableCollection<TipoMuestreoEnt> muestreos;
        private TipoMuestreoEnt selectedMuestreo;
        private ObservableCollection<MetodoMuestreoEnt> metodos;
        private MetodoMuestreoEnt selectedMetodo;
        private ObservableCollection<MaterialMuestreoEnt> materiales;
        private MaterialMuestreoEnt selectedMaterial;
        private ObservableCollection<SistemaPrefijoEnt> flujos;
        private SistemaPrefijoEnt selectedFlujo;
        private ObservableCollection<SistemaPrefijoEnt> fe03;
        private SistemaPrefijoEnt selectedFe03;
        private ObservableCollection<SistemaPrefijoEnt> mn03;
        private SistemaPrefijoEnt selectedMn03;
        private ObservableCollection<SistemaPrefijoEnt> al03;
        private SistemaPrefijoEnt selectedAl03;
        private ObservableCollection<SistemaPrefijoEnt> presencias;
        private SistemaPrefijoEnt selectedPresencia;
        private ObservableCollection<SistemaPrefijoEnt> hSecos;
        private SistemaPrefijoEnt selectedHumedoSeco;
        private ObservableCollection<TipoSuperficieEnt> tiposSuperficie;
        private TipoSuperficieEnt selectedTipoSuperficie;
        private TipoSuperficieEnt selectedTipoSuperficieSedimento;
        private ObservableCollection<TamizEnt> tamizCampos;
        private TamizEnt selectedTamiz;
        private TamizEnt selectedTamizSedimento;
        private ObservableCollection<HorizonteEnt> horizontes;
        private HorizonteEnt selectedHorizonte;
        private ObservableCollection<HorizonteDescriptorEnt> descriptores;
        private HorizonteDescriptorEnt selectedDescriptor1;
        private HorizonteDescriptorEnt selectedDescriptor2;
        private HorizonteDescriptorEnt selectedDescriptor3;

        public ObservableCollection<ProyectoEnt> Proyectos
        {
            get => proyectos;
            set => SetProperty(ref proyectos, value);
        }

        public ProyectoEnt SelectedProyectos
        {
            get => selectedProyectos;
            set
            {
                SetProperty(ref selectedProyectos, value);

                // Only a real project updates the shared Variables.CurrentProyecto; a null one
                // leaves the lists below on the previous project.
                if (SelectedProyectos != null)
                    Variables.CurrentProyecto = SelectedProyectos;

                if (Variables.CurrentProyecto == null)
                    return;

                // Datums linked to the project through ProyectoDatum, and its active vetas. The
                // datum and veta chosen for another project are cleared.
                var idProyecto = Variables.CurrentProyecto.iIdProyecto;
                Datums = (from m in _Datum
                          join t in _ProyectosDatum.Where(x => x.iIdProyecto == idProyecto) on m.iIdDatum equals t.iIdDatum
                          select m).ToObservableCollection();
                SelectedDatum = null;
                DatumText = string.Empty;

                Vetas = _Prospectos
                    .Where(y => y.iIdProyecto == idProyecto)
                    .Where(x => x.bActivo)
                    .OrderBy(e => e.vAbreviatura)
                    .ToObservableCollection();
                SelectedVeta = null;
                VetaText = string.Empty;
            }
        }

        public ObservableCollection<ProspectoEnt> Vetas
        {
            get => vetas;
            set => SetProperty(ref vetas, value);
        }

        public ProspectoEnt SelectedVeta
        {
            get => selectedVeta;
            set => SetProperty(ref selectedVeta, value);
        }

        public ObservableCollection<DatumEnt> Datums
        {
            get => datums;
            set => SetProperty(ref datums, value);
        }

        public DatumEnt SelectedDatum
        {
            get => selectedDatum;
            set => SetProperty(ref selectedDatum, value);
        }

        public ObservableCollection<SistemaPrefijoEnt> Origenes
        {
            get => origenes;
            set => SetProperty(ref origenes, value);
        }

        public SistemaPrefijoEnt SelectedOrigen
        {
            get => selectedOrigen;
            set => SetProperty(ref selectedOrigen, value);
        }

        public ObservableCollection<SistemaPrefijoEnt> TiposTarjeta
        {
            get => tiposTarjeta;
            set => SetProperty(ref tiposTarjeta, value);
        }

        /// <summary>
        /// Choosing a card type shows its section (79 soil, 80 sediment, any other rock), clears
        /// the entries of the other sections so FillMuestra does not store them, and rebuilds the
        /// sampling types of that card type. Picking the same type again changes nothing.
        /// </summary>
        public SistemaPrefijoEnt SelectedTipoTarjeta
        {
            get => selectedTipoTarjeta;
            set
            {
                if (selectedTipoTarjeta == value)
                    return;

                SetProperty(ref selectedTipoTarjeta, value);

                if (selectedTipoTarjeta == null)
                    return;

                var tipo = selectedTipoTarjeta.iIdSistemaPrefijo;
                IsVisibleSuelo = tipo == TipoTarjetaSuelo;
                IsVisibleSedimento = tipo == TipoTarjetaSedimento;
                IsVisibleRoca = !IsVisibleSuelo && !IsVisibleSedimento;

                if (!IsVisibleRoca)
                    ClearRoca();
                if (!IsVisibleSedimento)
                    ClearSedimento();
                if (!IsVisibleSuelo)
                    ClearSuelo();

                Muestreos = _TiposMuestreo.Where(x => x.iIdTipoTarjeta == tipo).ToObservableCollection();
                SelectedMuestreo = null;
                MuestreoText = string.Empty;
            }
        }

        public ObservableCollection<TipoMuestreoEnt> Muestreos
        {
            get => muestreos;
            set => SetProperty(ref muestreos, value);
        }

        /// <summary>
        /// Choosing a sampling type rebuilds its methods and materials and clears the ones chosen
        /// before. Picking the same type again changes nothing.
        /// </summary>
        public TipoMuestreoEnt SelectedMuestreo
        {
            get => selectedMuestreo;
            set
            {
                if (selectedMuestreo == value)
                    return;

                SetProperty(ref selectedMuestreo, value);

                var idTipoMuestreo = selectedMuestreo?.iIdTipoMuestreo;
                Metodos = idTipoMuestreo == null
                    ? new ObservableCollection<MetodoMuestreoEnt>()
                    : _MetodosMuestreo.Where(x => x.iIdTipoMuestreo == idTipoMuestreo).ToObservableCollection();
                Materiales = idTipoMuestreo == null
                    ? new ObservableCollection<MaterialMuestreoEnt>()
                    : _MaterialesMuestreo.Where(x => x.iIdTipoMuestreo == idTipoMuestreo).ToObservableCollection();
                SelectedMetodo = null;
                MetodoText = string.Empty;
                SelectedMaterial = null;
                MaterialText = string.Empty;
            }
        }

        public ObservableCollection<MetodoMuestreoEnt> Metodos
        {
            get => metodos;
            set => SetProperty(ref metodos, value);
        }

        public MetodoMuestreoEnt SelectedMetodo
        {
            get => selectedMetodo;
            set => SetProperty(ref selectedMetodo, value);
        }

        public ObservableCollection<MaterialMuestreoEnt> Materiales
        {
            get => materiales;
            set => SetProperty(ref materiales, value);
        }

        public MaterialMuestreoEnt SelectedMaterial
        {
            get => selectedMaterial;
            set => SetProperty(ref selectedMaterial, value);
        }

        public ObservableCollection<SistemaPrefijoEnt> Flujos
        {
            get => flujos;
            set => SetProperty(ref flujos, value);
        }

        public SistemaPrefijoEnt SelectedFlujo
        {
            get => selectedFlujo;
            set => SetProperty(ref selectedFlujo, value);
        }

        public ObservableCollection<SistemaPrefijoEnt> Fe03
        {
            get => fe03;
            set => SetProperty(ref fe03, value);
        }

        public SistemaPrefijoEnt SelectedFe03
        {
            get => selectedFe03;
            set => SetProperty(ref selectedFe03, value);
        }

        public ObservableCollection<SistemaPrefijoEnt> Mn03
        {
            get => mn03;
            set => SetProperty(ref mn03, value);
        }

        public SistemaPrefijoEnt SelectedMn03
        {
            get => selectedMn03;
            set => SetProperty(ref selectedMn03, value);
        }

        public ObservableCollection<SistemaPrefijoEnt> Al03
        {
            get => al03;
            set => SetProperty(ref al03, value);
        }

        public SistemaPrefijoEnt SelectedAl03
        {
            get => selectedAl03;
            set => SetProperty(ref selectedAl03, value);
        }

        public ObservableCollection<SistemaPrefijoEnt> Presencias
        {
            get => presencias;
            set => SetProperty(ref presencias, value);
        }

        public SistemaPrefijoEnt SelectedPresencia
        {
            get => selectedPresencia;
            set => SetProperty(ref selectedPresencia, value);
        }

        public ObservableCollection<SistemaPrefijoEnt> HSecos
        {
            get => hSecos;
            set => SetProperty(ref hSecos, value);
        }

        public SistemaPrefijoEnt SelectedHumedoSeco
        {
            get => selectedHumedoSeco;
            set => SetProperty(ref selectedHumedoSeco, value);
        }

        /// <summary>
        /// One list feeds both surface-type pickers; the soil and the sediment choice are kept
        /// apart.
        /// </summary>
        public ObservableCollection<TipoSuperficieEnt> TiposSuperficie
        {
            get => tiposSuperficie;
            set => SetProperty(ref tiposSuperficie, value);
        }

        public TipoSuperficieEnt SelectedTipoSuperficie
        {
            get => selectedTipoSuperficie;
            set => SetProperty(ref selectedTipoSuperficie, value);
        }

        public TipoSuperficieEnt SelectedTipoSuperficieSedimento
        {
            get => selectedTipoSuperficieSedimento;
            set => SetProperty(ref selectedTipoSuperficieSedimento, value);
        }

        /// <summary>
        /// One list feeds both sieve pickers; the soil and the sediment choice are kept apart.
        /// </summary>
        public ObservableCollection<TamizEnt> TamizCampos
        {
            get => tamizCampos;
            set => SetProperty(ref tamizCampos, value);
        }

        public TamizEnt SelectedTamiz
        {
            get => selectedTamiz;
            set => SetProperty(ref selectedTamiz, value);
        }

        public TamizEnt SelectedTamizSedimento
        {
            get => selectedTamizSedimento;
            set => SetProperty(ref selectedTamizSedimento, value);
        }

        public ObservableCollection<HorizonteEnt> Horizontes
        {
            get => horizontes;
            set => SetProperty(ref horizontes, value);
        }

        public HorizonteEnt SelectedHorizonte
        {
            get => selectedHorizonte;
            set => SetProperty(ref selectedHorizonte, value);
        }

        public ObservableCollection<HorizonteDescriptorEnt> Descriptores
        {
            get => descriptores;
            set => SetProperty(ref descriptores, value);
        }

        public HorizonteDescriptorEnt SelectedDescriptor1
        {
            get => selectedDescriptor1;
            set => SetProperty(ref selectedDescriptor1, value);
        }

        public HorizonteDescriptorEnt SelectedDescriptor2
        {
            get => selectedDescriptor2;
            set => SetProperty(ref selectedDescriptor2, value);
        }

        public HorizonteDescriptorEnt SelectedDescriptor3
        {
            get => selectedDescriptor3;
            set => SetProperty(ref selectedDescriptor3, value);
        }

        #endregion

        #region Properties: picker texts

        private string proyectoText = string.Empty;
        private string vetaText = string.Empty;
        private string datumText = string.Empty;
        private string origenText = string.Empty;
        private string tipoTarjetaText = string.Empty;
        private string muestreoText = string.Empty;
        private string metodoText = string.Empty;
        private string materialText = string.Empty;
        private string flujoText = string.Empty;
        private string fe03Text = string.Empty;
        private string mn03Text = string.Empty;
        private string al03Text = string.Empty;
        private string presenciaText = string.Empty;
        private string tipoSuperficieText = string.Empty;
        private string tamizCampoText = string.Empty;
        private string hSecoText = string.Empty;
        private string tipoSuperficieSueloText = string.Empty;
        private string tamizCampoSueloText = string.Empty;
        private string horizonteText = string.Empty;
        private string descriptor1Text = string.Empty;
        private string descriptor2Text = string.Empty;
        private string descriptor3Text = string.Empty;

        public string ProyectoText { get => proyectoText; set => SetProperty(ref proyectoText, value); }

        public string VetaText { get => vetaText; set => SetProperty(ref vetaText, value); }

        public string DatumText { get => datumText; set => SetProperty(ref datumText, value); }

        public string OrigenText { get => origenText; set => SetProperty(ref origenText, value); }

        public string TipoTarjetaText { get => tipoTarjetaText; set => SetProperty(ref tipoTarjetaText, value); }

        public string MuestreoText { get => muestreoText; set => SetProperty(ref muestreoText, value); }

        public string MetodoText { get => metodoText; set => SetProperty(ref metodoText, value); }

        public string MaterialText { get => materialText; set => SetProperty(ref materialText, value); }

        public string FlujoText { get => flujoText; set => SetProperty(ref flujoText, value); }

        public string Fe03Text { get => fe03Text; set => SetProperty(ref fe03Text, value); }

        public string Mn03Text { get => mn03Text; set => SetProperty(ref mn03Text, value); }

        public string Al03Text { get => al03Text; set => SetProperty(ref al03Text, value); }

        public string PresenciaText { get => presenciaText; set => SetProperty(ref presenciaText, value); }

        /// <summary>
        /// Text of the sediment surface-type picker (the soil one is TipoSuperficieSueloText).
        /// </summary>
        public string TipoSuperficieText { get => tipoSuperficieText; set => SetProperty(ref tipoSuperficieText, value); }

        /// <summary>
        /// Text of the sediment sieve picker (the soil one is TamizCampoSueloText).
        /// </summary>
        public string TamizCampoText { get => tamizCampoText; set => SetProperty(ref tamizCampoText, value); }

        public string HSecoText { get => hSecoText; set => SetProperty(ref hSecoText, value); }

        public string TipoSuperficieSueloText { get => tipoSuperficieSueloText; set => SetProperty(ref tipoSuperficieSueloText, value); }

        public string TamizCampoSueloText { get => tamizCampoSueloText; set => SetProperty(ref tamizCampoSueloText, value); }

        public string HorizonteText { get => horizonteText; set => SetProperty(ref horizonteText, value); }

        public string Descriptor1Text { get => descriptor1Text; set => SetProperty(ref descriptor1Text, value); }

        public string Descriptor2Text { get => descriptor2Text; set => SetProperty(ref descriptor2Text, value); }

        public string Descriptor3Text { get => descriptor3Text; set => SetProperty(ref descriptor3Text, value); }

        #endregion

        #region Properties: values

        private string muestra = string.Empty;
        private string este = string.Empty;
        private string norte = string.Empty;
        private string cota = string.Empty;
        private string observacion = string.Empty;
        private string textGps = string.Empty;
        private string anchoRoca = string.Empty;
        private string largoRoca = string.Empty;
        private string profundidadSedimento = string.Empty;
        private string anchoAgua = string.Empty;
        private string longitud = string.Empty;
        private string phSedimento = string.Empty;
        private string azimutFlujo = string.Empty;
        private string incPendiente = string.Empty;
        private string puntosAu = string.Empty;
        private string profundidadSuelo = string.Empty;
        private string dMuestraAncho = string.Empty;
        private string dMuestraLargo = string.Empty;
        private string ph = string.Empty;
        private string prcGrava = string.Empty;
        private string prcArena = string.Empty;
        private string prcArenaFina = string.Empty;
        private string prcArcilla = string.Empty;
        private string prcOrganico = string.Empty;
        private string observacionSuelo = string.Empty;

        /// <summary>
        /// Sample number of the card, typed or filled by the scanner.
        /// </summary>
        public string Muestra { get => muestra; set => SetProperty(ref muestra, value); }

        public string Este { get => este; set => SetProperty(ref este, value); }

        public string Norte { get => norte; set => SetProperty(ref norte, value); }

        public string Cota { get => cota; set => SetProperty(ref cota, value); }

        public string Observacion { get => observacion; set => SetProperty(ref observacion, value); }

        /// <summary>
        /// Heading of the coordinates; shows the progress while the GPS waits for a fix.
        /// </summary>
        public string TextGps { get => textGps; set => SetProperty(ref textGps, value); }

        public string AnchoRoca { get => anchoRoca; set => SetProperty(ref anchoRoca, value); }

        public string LargoRoca { get => largoRoca; set => SetProperty(ref largoRoca, value); }

        public string ProfundidadSedimento { get => profundidadSedimento; set => SetProperty(ref profundidadSedimento, value); }

        public string AnchoAgua { get => anchoAgua; set => SetProperty(ref anchoAgua, value); }

        public string Longitud { get => longitud; set => SetProperty(ref longitud, value); }

        public string PhSedimento { get => phSedimento; set => SetProperty(ref phSedimento, value); }

        public string AzimutFlujo { get => azimutFlujo; set => SetProperty(ref azimutFlujo, value); }

        public string IncPendiente { get => incPendiente; set => SetProperty(ref incPendiente, value); }

        public string PuntosAu { get => puntosAu; set => SetProperty(ref puntosAu, value); }

        public string ProfundidadSuelo { get => profundidadSuelo; set => SetProperty(ref profundidadSuelo, value); }

        public string DMuestraAncho { get => dMuestraAncho; set => SetProperty(ref dMuestraAncho, value); }

        public string DMuestraLargo { get => dMuestraLargo; set => SetProperty(ref dMuestraLargo, value); }

        public string Ph { get => ph; set => SetProperty(ref ph, value); }

        public string PrcGrava { get => prcGrava; set => SetProperty(ref prcGrava, value); }

        public string PrcArena { get => prcArena; set => SetProperty(ref prcArena, value); }

        public string PrcArenaFina { get => prcArenaFina; set => SetProperty(ref prcArenaFina, value); }

        public string PrcArcilla { get => prcArcilla; set => SetProperty(ref prcArcilla, value); }

        public string PrcOrganico { get => prcOrganico; set => SetProperty(ref prcOrganico, value); }

        /// <summary>
        /// Observation of the soil section; it is stored with the horizon descriptors.
        /// </summary>
        public string ObservacionSuelo { get => observacionSuelo; set => SetProperty(ref observacionSuelo, value); }

        #endregion

        #region Properties: visibility

        private bool isVisibleRoca;
        private bool isVisibleSedimento;
        private bool isVisibleSuelo;

        /// <summary>
        /// Shows the sample-number row, which can always be entered; the card-type sections stay
        /// hidden until a card type is chosen.
        /// </summary>
        public bool IsVisibleByDate => true;

        public bool IsVisibleRoca { get => isVisibleRoca; set => SetProperty(ref isVisibleRoca, value); }

        public bool IsVisibleSedimento { get => isVisibleSedimento; set => SetProperty(ref isVisibleSedimento, value); }

        public bool IsVisibleSuelo { get => isVisibleSuelo; set => SetProperty(ref isVisibleSuelo, value); }

        #endregion

        #region Texto de labels

        /// <summary>
        /// Labels ending in (*) mark the fields ValidateTarjeta requires.
        /// </summary>
        public string TitNroTarjeta => $"{Idiomas.TitNroTarjeta}: ";
        public string TitOpciones => $"{Idiomas.TitOpciones}: ";
        public string TitMina_Proyecto => $"{Idiomas.TitMina_Proyecto} (*)";
        public string TitSeleccionarMinaProy => $"{Idiomas.TitSeleccionarMinaProy}";
        public string TitVetaArea => $"{Idiomas.TitVetaArea}";
        public string TitSelVetaArea => $"{Idiomas.TitSelVetaArea}";
        public string TitTipoDeTarjeta => $"{Idiomas.TitTipoDeTarjeta} (*)";
        public string TitSelTipoDeTarjeta => $"{Idiomas.TitSelTipoDeTarjeta}";
        public string TitNroMuestra => $"{Idiomas.TitNroMuestra} (*)";
        public string TitLector => $"{Idiomas.TitLector}";
        public string TitOrigen => $"{Idiomas.TitOrigen}";
        public string TitSeleccionarOrigen => $"{Idiomas.TitSeleccionarOrigen}";
        public string TitDatum => $"{Idiomas.TitDatum}";
        public string TitSeleccionarDatum => $"{Idiomas.TitSeleccionarDatum}";
        public string TitTipoMuestreo => $"{Idiomas.TitTipoMuestreo}";
        public string TitSelTipoMuestreo => $"{Idiomas.TitSelTipoMuestreo}";
        public string TitMaterialMuestreo => $"{Idiomas.TitMaterialMuestreo}";
        public string TitSelMaterialMuestreo => $"{Idiomas.TitSelMaterialMuestreo}";
        public string TitMetodoMuestreo => $"{Idiomas.TitMetodoMuestreo}";
        public string TitSelMetodoMuestreo => $"{Idiomas.TitSelMetodoMuestreo}";
        public string TitEste => $"{Idiomas.TitEste} (*)";
        public string TitNorte => $"{Idiomas.TitNorte} (*)";
        public string TitCota => $"{Idiomas.TitCota} (*)";
        public string TitObservaciones => $"{Idiomas.TitObservaciones}";
        public string TitAnchoRoca => $"{Idiomas.TitAnchoRoca}";
        public string TitLargoRoca => $"{Idiomas.TitLargoRoca}";
        public string TitSedimento => $"{Idiomas.TitSedimento}";
        public string TitProfundidad => $"{Idiomas.TitProfundidad}";
        public string TitAnchoAgua => $"{Idiomas.TitAnchoAgua}";
        public string TitLongitudMuestreo => $"{Idiomas.TitLongitudMuestreo}";
        public string TitPh => $"{Idiomas.TitPh}";
        public string TitFlujo => $"{Idiomas.TitFlujo}";
        public string TitSelFlujo => $"{Idiomas.TitSelFlujo}";
        public string TitAzimuthFlujo => $"{Idiomas.TitAzimuthFlujo}";
        public string TitInclinacionPendiente => $"{Idiomas.TitInclinacionPendiente}";
        public string TitPuntosAu => $"{Idiomas.TitPuntosAu}";
        public string TitFeO3 => $"{Idiomas.TitFeO3}";
        public string TitSelFeO3 => $"{Idiomas.TitSelFeO3}";
        public string TitMnO3 => $"{Idiomas.TitMnO3}";
        public string TitSelMnO3 => $"{Idiomas.TitSelMnO3}";
        public string TitAlO3 => $"{Idiomas.TitAlO3}";
        public string TitSelAlO3 => $"{Idiomas.TitSelAlO3}";
        public string TitPresenciaMaterialOrg => $"{Idiomas.TitPresenciaMaterialOrg}";
        public string TitSelPresenciaMaterialOrg => $"{Idiomas.TitSelPresenciaMaterialOrg}";
        public string TitTipoSuperficie => $"{Idiomas.TitTipoSuperficie}";
        public string TitSelTipoSuperficie => $"{Idiomas.TitSelTipoSuperficie}";
        public string TitTamizCampo => $"{Idiomas.TitTamizCampo}";
        public string TitSelTamizCampo => $"{Idiomas.TitSelTamizCampo}";
        public string TitSuelo => $"{Idiomas.TitSuelo}";
        public string TitDimMuestraAncho => $"{Idiomas.TitDimMuestraAncho}";
        public string TitDimMuestraLargo => $"{Idiomas.TitDimMuestraLargo}";
        public string TitHumedoSeco => $"{Idiomas.TitHumedoSeco}";
        public string TitSelHumedoSeco => $"{Idiomas.TitSelHumedoSeco}";
        public string TitGrava => $"{Idiomas.TitGrava}";
        public string TitArena => $"{Idiomas.TitArena}";
        public string TitArenaFina => $"{Idiomas.TitArenaFina}";
        public string TitArcilla => $"{Idiomas.TitArcilla}";
        public string TitOrganico => $"{Idiomas.TitOrganico}";
        public string TitHorizonte => $"{Idiomas.TitHorizonte}";
        public string TitSelHorizonte => $"{Idiomas.TitSelHorizonte}";
        public string TitHorizonteDescriptor => $"{Idiomas.TitHorizonteDescriptor}";
        public string TitSelHorizonteDescriptor => $"{Idiomas.TitSelHorizonteDescriptor}";
        public string TitObservacion => $"{Idiomas.TitObservacion}";

        #endregion
    }
}
