/*
 * Backs a form that creates, edits and deletes one CanalEnt record, using the server when
 * Variables.OnLine is true and local SQLite services otherwise. OnAppearing fills the lookup lists
 * and keeps full copies in the underscore-prefixed caches; if CurrentCanal is set, it copies that
 * record into the string and selection properties. The selection setters cascade: project rebuilds
 * datums and vetas, veta rebuilds niveles, nivel rebuilds labores, and labor rebuilds cortes, each
 * reading those caches or SQLite. Saving runs ValidateCanal, builds the entity with FillCanal,
 * then sends an EnviarCanalesEnt package through SynchronizationViewModel or writes SQLite. The
 * GPS command turns a device fix into UTM coordinates using spheroid axes read from the selected
 * datum.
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
using DrameVia.Models.General;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Position = Plugin.Geolocator.Abstractions.Position;

namespace DrameVia.ViewModels
{
    public class EnvioCanalesCollarViewModel : BaseViewModel
    {
        /// <summary>
        /// Server access for the online path; the same instance serves the lookups, the
        /// duplicate-name search and the child-record fetch done before an online update.
        /// </summary>
        private readonly ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        /// <summary>
        /// Signature of the menu notification; the integer is the option number the subscriber
        /// receives.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);

        /// <summary>
        /// Raised with 1 when OnAppearing finds no CurrentCanal, and with 2 when it finds one or
        /// after either save path succeeds; the null-conditional call makes having no subscriber
        /// harmless.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;

        /// <summary>
        /// Re-entrancy flag for SaveCommandExecute: set before validation and cleared in its
        /// finally, so a second tap while a save is still awaiting returns false without doing
        /// anything.
        /// </summary>
        private bool EnEjecucion;

        #region Variables/Columns of the table Canal/View" vwCanales"
        /// <summary>
        /// Null means the form is creating a record; OnAppearing, ValidateCanal, SaveCommandExecute
        /// and DeleteCommandExecute all branch on it. Each save replaces it with the entity just
        /// built, so the next save takes the update path with the same iIdCanal.
        /// </summary>
        public CanalEnt CurrentCanal { get; set; }
        #endregion

        #region Variables/Controls Selected

        /// <summary>
        /// Stays true until OnAppearing reaches its end; while true, the SelectedProyectos setter
        /// skips GetFirstValues so the load's own selections are not replaced by the first datum
        /// and veta.
        /// </summary>
        private bool firstLoad = true;
        /// <summary>
        /// Numeric inputs are held as text for the entry bindings; ValidateCanal checks them with
        /// double.TryParse and FillCanal converts them through
        /// Helpers.Extensions.ParseCultureString.
        /// </summary>
        private string canal = string.Empty;
        private string alias = string.Empty;
        private string azimutVeta = string.Empty;
        private string anguloVeta = string.Empty;
        private string anchoLabor = string.Empty;
        private string anchoVeta = string.Empty;
        private string comment = string.Empty;
        private string este = string.Empty;
        private string norte = string.Empty;
        private string cota = string.Empty;
        private string vCanal = string.Empty;
        private string textGps = string.Empty;

        /// <summary>
        /// Public fields behind the *Text properties; assigning a field directly bypasses
        /// SetProperty, so only writes through the properties reach the bindings.
        /// </summary>
        public string proyectoText = string.Empty;
        public string metodoCalculoText = string.Empty;
        public string origenText = string.Empty;
        public string datumText = string.Empty;
        public string vetaText = string.Empty;
        public string nivelText = string.Empty;
        public string laborText = string.Empty;
        public string corteText = string.Empty;

        /// <summary>
        /// Each list pairs with a Selected* property; the cascading setters replace these lists
        /// wholesale rather than editing them in place.
        /// </summary>
        private ObservableCollection<SistemaPrefijoEnt> origenes;
        private SistemaPrefijoEnt selectedOrigen;
        private ObservableCollection<DatumEnt> datums;
        private DatumEnt selectedDatum;
        private ObservableCollection<ProspectoEnt> vetas;
        private ProspectoEnt selectedVeta;
        private ObservableCollection<NivelEnt> niveles;
        private NivelEnt selectedNivel;
        private ObservableCollection<LaborEnt> labores;
        private LaborEnt selectedLabor;
        private ObservableCollection<CorteEnt> cortes;
        private CorteEnt selectedCorte;
        private ObservableCollection<MetodoCalculoEnt> metodosCalculo;
        private ObservableCollection<ProyectoEnt> proyectos;
        private ProyectoEnt selectedProyectos;
        private MetodoCalculoEnt selectedMetodoCalculo;
        /// <summary>
        /// True while the selected calculation method's abbreviation contains "CSUP"; it decides
        /// whether ValidateCanal checks Este, Norte and Cota.
        /// </summary>
        private bool isVisibleMetodoCalculo;
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        private SistemaPrefijoEnt selectedTiposRegistro;
        /// <summary>
        /// Cleared while GpsCommandExecute waits for a position, and set back to true in that
        /// method's finally.
        /// </summary>
        private bool isEnabledGps;

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor creates every SQLite service and gives all collections except
        /// _MetodosCalculo an empty instance. That way the SelectedProyectos join and the cascading
        /// setters have something to enumerate before any data is loaded.
        /// </summary>
        public EnvioCanalesCollarViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitCanales;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceProyectoDatumEnt = new SqliteServiceProyectoDatumEnt();
            _sqliteServiceDatumEnt = new SqliteServiceDatumEnt();
            _sqliteServiceProspectoEnt = new SqliteServiceProspectoEnt();
            _sqliteServiceNivelEnt = new SqliteServiceNivelEnt();
            _sqliteServiceLaborEnt = new SqliteServiceLaborEnt();
            _sqliteServiceCorteEnt = new SqliteServiceCorteEnt();
            _sqliteServiceMetodoCalculoEnt = new SqliteServiceMetodoCalculoEnt();
            _sqliteServiceCanalEnt = new SqliteServiceCanalEnt();
            _sqliteServiceCanalSurveyEnt = new SqliteServiceCanalSurveyEnt();
            // The caches start empty, so the first SelectedProyectos assignment in OnAppearing
            // joins empty collections and leaves Datums and Vetas empty until the real data
            // arrives.
            _Niveles = new ObservableCollection<NivelEnt>();
            _Labores = new ObservableCollection<LaborEnt>();
            _Cortes = new ObservableCollection<CorteEnt>();
            _ProyectosDatum = new ObservableCollection<ProyectoDatumEnt>();
            _Prospectos = new ObservableCollection<ProspectoEnt>();
            _Datum = new ObservableCollection<DatumEnt>();

            // Assigned through the properties rather than the fields so that bound pickers receive
            // a change notification.
            Origenes = new ObservableCollection<SistemaPrefijoEnt>();
            Datums = new ObservableCollection<DatumEnt>();
            Vetas = new ObservableCollection<ProspectoEnt>();
            Niveles = new ObservableCollection<NivelEnt>();
            Labores = new ObservableCollection<LaborEnt>();
            Cortes = new ObservableCollection<CorteEnt>();
            MetodosCalculo = new ObservableCollection<MetodoCalculoEnt>();
            Proyectos = new ObservableCollection<ProyectoEnt>();
            // Coordinates stay hidden until a method whose abbreviation contains "CSUP" is
            // selected.
            IsVisibleMetodoCalculo = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The load runs as async void, so callers cannot await it; exceptions in the body are
        /// shown as an alert, and IsBusy is cleared in the finally on every exit.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // If Variables.CurrentPage already holds this name, the whole load is skipped and the
            // form keeps its current values. This method never resets the name, so a later reload
            // needs Variables.CurrentPage to have been changed elsewhere.
            if (Variables.CurrentPage == "EnvioCanalesCollarViewModel")
            {
                return;
            }

            // The name is stored before loading, so an appearance that arrives while the load is
            // still awaiting returns at the guard.
            Variables.CurrentPage = "EnvioCanalesCollarViewModel";
            IsBusy = true;

            try
            {
                try
                {
                    // Tells the subscriber whether the form opened on a new record (1) or an
                    // existing one (2).
                    if (CurrentCanal == null)
                    {
                        onOptionsMenu?.Invoke(1);
                    }
                    else
                    {
                        onOptionsMenu?.Invoke(2);
                    }

                    // Picks the active project whose iIdOrigenProyecto is 63, or else the first
                    // active project. Setting SelectedProyectos also writes
                    // Variables.CurrentProyecto, which every later project filter in this load
                    // reads.
                    Proyectos = Variables.Proyectos.ToObservableCollection();
                    // On this first assignment the caches are still empty, so the setter leaves
                    // Datums and Vetas empty and clears the datum and veta selections.
                    SelectedProyectos = proyectos.Where(x => x.iIdOrigenProyecto == 63 && x.bActivo).FirstOrDefault();
                    if (SelectedProyectos == null)
                    {
                        SelectedProyectos = proyectos.Where(x => x.bActivo).FirstOrDefault();
                    }

                    // With no active project the method returns here; the finally still clears
                    // IsBusy, but firstLoad stays true because the last statement is never
                    // reached.
                    ProyectoText = SelectedProyectos?.vDescripcion;
                    if (SelectedProyectos == null)
                    {
                        return;
                    }

                    // The online branch fetches every lookup from the server with the "es-PE"
                    // culture code; the offline branch below fills the same properties from SQLite
                    // through the Fill* methods.
                    if (Variables.OnLine)
                    {
                        // The server is asked for entity 81 and the result is filtered again on
                        // iIdSistemaEntidad == 81 on the client, so rows of other entities never
                        // reach TiposRegistro.
                        var prefijos = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 81, "es-PE");
                        prefijos = prefijos.Where(x => x.iIdSistemaEntidad == 81).ToList();
                        TiposRegistro = prefijos.ToObservableCollection();
                        // aux must be set before SelectedTiposRegistro: the setter navigates only
                        // when the new value differs from aux, so this default pick (prefix 2665)
                        // does not trigger navigation.
                        aux = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2665).FirstOrDefault();
                        SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2665).FirstOrDefault();

                        // Origenes holds the prefixes of entity 21, again filtered on the client
                        // after the request.
                        prefijos = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 21, "es-PE");
                        prefijos = prefijos.Where(x => x.iIdSistemaEntidad == 21).ToList();
                        Origenes = prefijos.ToObservableCollection();

                        // _currentProyectoDatum is the first project-datum link of the current
                        // project; the new-record branch uses it to preselect a datum.
                        var proyectosDatum = await processDataServer.GetAllProyectoDatum(Variables.CurrentSede, "es-PE");
                        _ProyectosDatum = proyectosDatum.ToObservableCollection();
                        _currentProyectoDatum = _ProyectosDatum.Where(x => x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto)
                            .FirstOrDefault();

                        var datumServer = await processDataServer.GetAllDatum(Variables.CurrentSede, "es-PE");
                        _Datum = datumServer.ToObservableCollection();
                        // An inner join of all datums with the current project's link rows,
                        // copying the listed fields into new DatumEnt objects. Example: datums 1
                        // and 2 with one link row (project P, datum 2) give a one-item list
                        // holding datum 2. A datum linked twice to the project appears twice.
                        var datosDatum = (from m in _Datum
                            join t in _ProyectosDatum.Where(x => x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto) on m.iIdDatum equals
                                t.iIdDatum
                            select new { m, t }).Select(a => new DatumEnt
                        {
                            iIdDatum = a.m.iIdDatum,
                            iIdPais = a.m.iIdPais,
                            iIdTipoDatum = a.m.iIdTipoDatum,
                            vAbreviatura = a.m.vAbreviatura,
                            vDescripcion = a.m.vDescripcion,
                            vTextoSistemaCoordenada = a.m.vTextoSistemaCoordenada,
                            vDescripcionIdioma1 = a.m.vDescripcionIdioma1,
                            bExportado = a.m.bExportado,
                            bActivo = a.m.bActivo,
                            vUsuarioCreacion = a.m.vUsuarioCreacion,
                            dFechaCreacion = a.m.dFechaCreacion,
                            vUsuarioModificacion = a.m.vUsuarioModificacion
                        }).ToList();
                        // Assigning Datums does not change SelectedDatum; each branch below sets
                        // it explicitly.
                        Datums = datosDatum.ToObservableCollection();

                        var prospectos = await processDataServer.GetAllProspecto(Variables.CurrentSede, "es-PE");
                        _Prospectos = prospectos.ToObservableCollection();
                        // Vetas keeps only the active prospects of the current project, ordered by
                        // abbreviation; assigning the list does not run the SelectedVeta cascade.
                        Vetas = _Prospectos
                            .Where(y => y.iIdProyecto == Variables.CurrentProyecto.iIdProyecto)
                            .Where(x => x.bActivo)
                            .OrderBy(e => e.vAbreviatura)
                            .ToObservableCollection();

                        // Niveles and _Niveles are both built from the full server list; the
                        // SelectedVeta setter later narrows Niveles to one veta using _Niveles.
                        var nivelesServer = await processDataServer.GetAllNivel(Variables.CurrentSede, "es-PE");
                        Niveles = nivelesServer.ToObservableCollection();
                        _Niveles = nivelesServer.ToObservableCollection();

                        // Only active methods whose abbreviation, upper-cased, is PMM, CSUP or
                        // PICPFC are kept. A method with a null vAbreviatura throws inside the
                        // filter and the load ends in the error alert.
                        var metodosServer = await processDataServer.GetAllMetodoCalculo(Variables.CurrentSede, "es-PE");
                        _MetodosCalculo = metodosServer.Where(x => x.bActivo &&
                                                                   (x.vAbreviatura.ToUpper() == "PMM" ||
                                                                    x.vAbreviatura.ToUpper() == "CSUP" ||
                                                                    x.vAbreviatura.ToUpper() == "PICPFC")).OrderBy(e => e.vAbreviatura)
                            .ToObservableCollection();

                        // Labores are requested with an empty second argument and held only in
                        // _Labores; the SelectedNivel setter filters them by nivel when online.
                        var laboresServer = await processDataServer.GetAllLabor(Variables.CurrentSede, "", "es-PE");
                        _Labores = laboresServer.OrderBy(e => e.vDescripcion).ToObservableCollection();

                        // Only active cortes are kept in _Cortes; the SelectedLabor setter filters
                        // them by labor when online.
                        var cortesServer = await processDataServer.GetAllCorte(Variables.CurrentSede, "es-PE");
                        _Cortes = cortesServer.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                        // Editing an existing record: the project is set again now that the caches
                        // are loaded, so the setter rebuilds Datums and Vetas for the record's
                        // project. If that project is not in Proyectos, the next line throws and
                        // the error alert is shown.
                        if (CurrentCanal != null)
                        {
                            SelectedProyectos = proyectos.Where(x => x.iIdProyecto == CurrentCanal.iIdProyecto).FirstOrDefault();
                            ProyectoText = SelectedProyectos.vDescripcion;
                            VCanal = CurrentCanal.vCanal;

                            // When the record has a labor or a nivel, a placeholder entry carrying
                            // Idiomas.MsgInitPicker and no id is appended before the cache is
                            // rebuilt; because it has no id, the *Text checks below never take
                            // their text from it.
                            if (CurrentCanal.iIdLabor.HasValue)
                            {
                                cortesServer.Add(new CorteEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                                _Cortes = cortesServer.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                            }

                            if (CurrentCanal.iIdNivel.HasValue)
                            {
                                laboresServer.Add(new LaborEnt { vAbreviatura = Idiomas.MsgInitPicker, bActivo = true });
                                _Labores = laboresServer.OrderBy(e => e.vDescripcion).ToObservableCollection();
                            }

                            Canal = CurrentCanal.vCanal;
                            Alias = CurrentCanal.vAlias;
                            // Origen is matched by iIdSistemaPrefijo against the record's
                            // iIdOrigenMuestreo; no match leaves it null and ValidateCanal will
                            // ask for it again.
                            SelectedOrigen = origenes.Where(x => x.iIdSistemaPrefijo == CurrentCanal.iIdOrigenMuestreo).FirstOrDefault();

                            // The remaining selections are made after a 500 ms pause.
                            await Task.Delay(500);

                            SelectedDatum = datosDatum.Where(x => x.iIdDatum == CurrentCanal.iIdDatum).FirstOrDefault();
                            // The order veta, nivel, labor, corte is required: the SelectedVeta
                            // setter replaces Niveles and clears SelectedNivel, and the
                            // SelectedNivel setter replaces Labores and clears SelectedLabor and
                            // SelectedCorte. Setting them in another order would wipe the later
                            // choices.
                            SelectedVeta = vetas.Where(x => x.iIdProspecto == CurrentCanal.iIdProspecto).FirstOrDefault();
                            SelectedNivel = niveles.Where(x => x.iIdNivel == CurrentCanal.iIdNivel).FirstOrDefault();
                            // Online, labor and corte are looked up in the full server lists
                            // rather than in the filtered Labores and Cortes the setters just
                            // built.
                            SelectedLabor = laboresServer.Where(x => x.iIdLabor == CurrentCanal.iIdLabor).FirstOrDefault();
                            SelectedCorte = cortesServer.Where(x => x.iIdCorte == CurrentCanal.iIdCorte).FirstOrDefault();
                            // Numbers are formatted with the current culture's ToString; FillCanal
                            // later parses them back through ParseCultureString.
                            AzimutVeta = CurrentCanal.fAzimuthVeta.ToString();
                            AnguloVeta = CurrentCanal.fAnguloVeta.ToString();
                            AnchoLabor = CurrentCanal.fAnchoLabor.ToString();
                            AnchoVeta = CurrentCanal.fAnchoVeta.ToString();
                            Comment = CurrentCanal.vObservacion;

                            // Clear empties whichever instance MetodosCalculo referred to, and the
                            // property then points at the cache itself.
                            MetodosCalculo.Clear();
                            MetodosCalculo = _MetodosCalculo;
                            SelectedMetodoCalculo = metodosCalculo.Where(x => x.iIdMetodoCalculo == CurrentCanal.iIdMetodoCalculo).FirstOrDefault();
                            // The SelectedMetodoCalculo setter has already applied the same CSUP
                            // rule; this repeats it for the record's method.
                            if (SelectedMetodoCalculo != null && SelectedMetodoCalculo.vAbreviatura.Contains("CSUP"))
                            {
                                IsVisibleMetodoCalculo = true;
                            }

                            // The coordinates must be set after SelectedMetodoCalculo, because
                            // that setter sets Este, Norte and Cota to null for non-CSUP methods.
                            // A null fEste formats as an empty string.
                            Este = CurrentCanal.fEste.ToString();
                            Norte = CurrentCanal.fNorte.ToString();
                            Cota = CurrentCanal.fCota.ToString();

                            // Each display text is filled only when its selection exists and
                            // carries an id, so a placeholder or a missing match leaves the
                            // previous text in place.
                            if (SelectedMetodoCalculo != null && SelectedMetodoCalculo.iIdMetodoCalculo.HasValue)
                            {
                                MetodoCalculoText = SelectedMetodoCalculo.vDescripcion;
                            }

                            if (SelectedOrigen != null && SelectedOrigen.iIdSistemaPrefijo.HasValue)
                            {
                                OrigenText = SelectedOrigen.vDescripcion;
                            }

                            if (SelectedDatum != null && SelectedDatum.iIdDatum.HasValue)
                            {
                                DatumText = SelectedDatum.vDescripcion;
                            }

                            if (SelectedVeta != null && SelectedVeta.iIdProspecto.HasValue)
                            {
                                VetaText = SelectedVeta.vDescripcion;
                            }

                            if (SelectedNivel != null && SelectedNivel.iIdNivel.HasValue)
                            {
                                NivelText = SelectedNivel.vDescripcion;
                            }

                            // Online, the labor text uses the abbreviation; the offline branch
                            // uses the description.
                            if (SelectedLabor != null && SelectedLabor.iIdLabor.HasValue)
                            {
                                LaborText = SelectedLabor.vAbreviatura;
                            }

                            if (SelectedCorte != null && SelectedCorte.iIdCorte.HasValue)
                            {
                                CorteText = SelectedCorte.vDescripcion;
                            }
                        }
                        else
                        {
                            // For a new record online, only the method list and a default datum
                            // are set. If the project has no datum link, _currentProyectoDatum is
                            // null, the lambda throws, and the error alert is shown.
                            MetodosCalculo.Clear();
                            MetodosCalculo = _MetodosCalculo;
                            // The default datum is matched in datosDatum, the same list Datums was
                            // built from.
                            SelectedDatum = datosDatum.Where(x => x.iIdDatum == _currentProyectoDatum.iIdDatum).FirstOrDefault();
                            if (SelectedDatum != null)
                            {
                                DatumText = SelectedDatum.vDescripcion;
                            }
                        }
                    }
                    else
                    {
                        // Offline, the Fill* methods read SQLite; FillNiveles fills only _Niveles,
                        // so Niveles gets its contents only through the SelectedVeta cascade.
                        await FillTiposRegistro();
                        // aux is assigned first, as in the online branch, so the default pick
                        // (2665) does not navigate.
                        aux = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2665).FirstOrDefault();
                        SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2665).FirstOrDefault();
                        await FillOrigenes();
                        await FillDatum();
                        await FillProspectos();
                        await FillNiveles();
                        // FillMetodosCalculo only fills _MetodosCalculo; it is copied into
                        // MetodosCalculo in both branches below.
                        await FillMetodosCalculo();

                        if (CurrentCanal != null)
                        {
                            SelectedProyectos = proyectos.Where(x => x.iIdProyecto == CurrentCanal.iIdProyecto).FirstOrDefault();
                            ProyectoText = SelectedProyectos.vDescripcion;
                            VCanal = CurrentCanal.vCanal;

                            // FillCortes and FillLabores run synchronously and only write the
                            // caches; the pickers receive them later in this block.
                            if (CurrentCanal.iIdLabor.HasValue)
                            {
                                FillCortes(CurrentCanal.iIdLabor.Value);
                            }

                            if (CurrentCanal.iIdNivel.HasValue)
                            {
                                FillLabores(CurrentCanal.iIdNivel.Value);
                            }

                            Canal = CurrentCanal.vCanal;
                            Alias = CurrentCanal.vAlias;
                            SelectedOrigen = origenes.Where(x => x.iIdSistemaPrefijo == CurrentCanal.iIdOrigenMuestreo).FirstOrDefault();

                            await Task.Delay(500);

                            // Datum is matched in datums, which FillDatum rebuilt for the current
                            // project.
                            SelectedDatum = datums.Where(x => x.iIdDatum == CurrentCanal.iIdDatum).FirstOrDefault();
                            SelectedVeta = vetas.Where(x => x.iIdProspecto == CurrentCanal.iIdProspecto).FirstOrDefault();
                            SelectedNivel = niveles.Where(x => x.iIdNivel == CurrentCanal.iIdNivel).FirstOrDefault();

                            // The SQLite labor list for the record's nivel, with its placeholder,
                            // replaces the list the SelectedNivel setter just built. Without a
                            // nivel on the record, _Labores is whatever it held before, at first
                            // the constructor's empty collection.
                            Labores.Clear();
                            Labores = _Labores;
                            SelectedLabor = labores.Where(x => x.iIdLabor == CurrentCanal.iIdLabor).FirstOrDefault();

                            // After a second 500 ms pause, Cortes is swapped for the cache that
                            // FillCortes built, replacing the list the SelectedLabor setter
                            // produced.
                            await Task.Delay(500);

                            // Selecting the corte happens after Cortes is replaced, so the match
                            // is made against _Cortes.
                            Cortes.Clear();
                            Cortes = _Cortes;
                            SelectedCorte = cortes.Where(x => x.iIdCorte == CurrentCanal.iIdCorte).FirstOrDefault();
                            AzimutVeta = CurrentCanal.fAzimuthVeta.ToString();
                            AnguloVeta = CurrentCanal.fAnguloVeta.ToString();
                            AnchoLabor = CurrentCanal.fAnchoLabor.ToString();
                            AnchoVeta = CurrentCanal.fAnchoVeta.ToString();
                            Comment = CurrentCanal.vObservacion;

                            MetodosCalculo.Clear();
                            MetodosCalculo = _MetodosCalculo;
                            // The method must be selected before the coordinates are set, because
                            // a non-CSUP method nulls them.
                            SelectedMetodoCalculo = metodosCalculo.Where(x => x.iIdMetodoCalculo == CurrentCanal.iIdMetodoCalculo).FirstOrDefault();
                            if (SelectedMetodoCalculo != null && SelectedMetodoCalculo.vAbreviatura.Contains("CSUP"))
                            {
                                IsVisibleMetodoCalculo = true;
                            }

                            // As online, null coordinates become empty strings.
                            Este = CurrentCanal.fEste.ToString();
                            Norte = CurrentCanal.fNorte.ToString();
                            Cota = CurrentCanal.fCota.ToString();

                            if (SelectedMetodoCalculo != null && SelectedMetodoCalculo.iIdMetodoCalculo.HasValue)
                            {
                                MetodoCalculoText = SelectedMetodoCalculo.vDescripcion;
                            }

                            if (SelectedOrigen != null && SelectedOrigen.iIdSistemaPrefijo.HasValue)
                            {
                                OrigenText = SelectedOrigen.vDescripcion;
                            }

                            if (SelectedDatum != null && SelectedDatum.iIdDatum.HasValue)
                            {
                                DatumText = SelectedDatum.vDescripcion;
                            }

                            if (SelectedVeta != null && SelectedVeta.iIdProspecto.HasValue)
                            {
                                VetaText = SelectedVeta.vDescripcion;
                            }

                            if (SelectedNivel != null && SelectedNivel.iIdNivel.HasValue)
                            {
                                NivelText = SelectedNivel.vDescripcion;
                            }

                            // Offline, the labor text uses the description.
                            if (SelectedLabor != null && SelectedLabor.iIdLabor.HasValue)
                            {
                                LaborText = SelectedLabor.vDescripcion;
                            }

                            if (SelectedCorte != null && SelectedCorte.iIdCorte.HasValue)
                            {
                                CorteText = SelectedCorte.vDescripcion;
                            }
                        }
                        else
                        {
                            // The new-record default datum is taken from the SQLite link row; a
                            // project without one throws here and the error alert is shown.
                            MetodosCalculo.Clear();
                            MetodosCalculo = _MetodosCalculo;
                            SelectedDatum = datums.Where(x => x.iIdDatum == _currentProyectoDatum.iIdDatum).FirstOrDefault();
                            if (SelectedDatum != null)
                            {
                                DatumText = SelectedDatum.vDescripcion;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure during loading shows the exception message; selections made
                    // before the failure are kept.
                    await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                }
            }
            finally
            {
                IsBusy = false;
            }

            // Reached only when the load runs to its end, including after a caught error; the
            // early returns leave firstLoad unchanged.
            firstLoad = false;
        }

        /// <summary>
        /// Does nothing when no record is loaded. After the user confirms, it either sends a delete
        /// request or removes the local rows, then pops the page; a failure shows the message and
        /// keeps the page open.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                // There is no prompt when CurrentCanal is null.
                if (CurrentCanal != null)
                {
                    var confirmar = await page.DisplayAlert(Idiomas.TitPelbefenEliminacion,
                        string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitPrefijoEl.ToLower() + " " + Idiomas.TitCanal),
                        Idiomas.MsgSi, Idiomas.MsgNo);

                    if (confirmar)
                    {
                        // Online deletion is only a send: the record goes to the synchronization
                        // service with Status true and SendTask -3, and no SQLite row is touched.
                        if (Variables.OnLine)
                        {
                            var sync = new SynchronizationViewModel(null);
                            var enviar = new EnviarCanalesEnt();
                            enviar.Sede = Variables.CurrentSede;
                            // canalEliminar refers to the same object as CurrentCanal, so the
                            // Status, SendTask and modifier changes also appear on CurrentCanal.
                            var canalEliminar = CurrentCanal;
                            canalEliminar.Status = true;
                            canalEliminar.SendTask = -3;
                            enviar.Canal = canalEliminar;
                            enviar.Canal.vUsuarioModificacion = Variables.CurrentUsuario.vUsuario;
                            await sync.ServiceSendDataCanal(enviar);
                            await page.Navigation.PopAsync();
                            return;
                        }

                        // Offline, the canal row is removed first and its child rows after it,
                        // keyed by iIdCanal. If any step throws, the earlier deletions are kept
                        // and the page stays open with the error alert.
                        await _sqliteServiceCanalEnt.Remove(CurrentCanal);
                        await _sqliteServiceCanalSurveyEnt.DeleteByCanal(CurrentCanal.iIdCanal.Value);
                        await new SqliteServiceCanalAlteracionEnt().DeleteByCanal(CurrentCanal.iIdCanal.Value);
                        await new SqliteServiceCanalLitologiaEnt().DeleteByCanal(CurrentCanal.iIdCanal.Value);
                        await new SqliteServiceCanalLitologiaBrechaEnt().DeleteByCanal(CurrentCanal.iIdCanal.Value);
                        await new SqliteServiceCanalEstructuraEnt().DeleteByCanal(CurrentCanal.iIdCanal.Value);
                        await new SqliteServiceCanalMineralogiaEnt().DeleteByCanal(CurrentCanal.iIdCanal.Value);
                        await new SqliteServiceMuestraEnt().DeleteByCanal(CurrentCanal.iIdCanal.Value);
                        await page.Navigation.PopAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Returns true after either save path completes, and false when a save is already running,
        /// validation fails, or an exception is caught. The command wrapper discards this result.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            // The check and the set of EnEjecucion happen on the calling thread before the first
            // await, which is what stops a double tap from starting two saves.
            if (!EnEjecucion)
            {
                try
                {
                    EnEjecucion = true;
                    IsBusyPopUp = true;

                    // ValidateCanal clears IsBusyPopUp itself before showing each validation
                    // message.
                    if (await ValidateCanal())
                    {
                        CanalEnt canalEnt;

                        if (Variables.OnLine)
                        {
                            var sync = new SynchronizationViewModel(null);
                            var sendEnviar = new EnviarCanalesEnt();
                            sendEnviar.Sede = Variables.CurrentSede;
                            sendEnviar.CanalesSurvey = new List<CanalSurveyEnt>();
                            sendEnviar.CanalesLitologia = new List<CanalLitologiaEnt>();
                            sendEnviar.CanalesLitologiaBrecha = new List<CanalLitologiaBrechaEnt>();
                            sendEnviar.CanalesAssay = new List<MuestraEnt>();
                            sendEnviar.CanalesAlteracion = new List<CanalAlteracionEnt>();
                            sendEnviar.CanalesMineralogia = new List<CanalMineralogiaEnt>();
                            sendEnviar.CanalesEstructura = new List<CanalEstructuraEnt>();

                            // A new record gets a fresh Guid, the current user as creator and
                            // SendTask 1; the child lists go out empty.
                            if (CurrentCanal == null)
                            {
                                // CurrentCanal is replaced before the server answers, so the next
                                // save takes the update path whatever this response turns out to
                                // be.
                                canalEnt = FillCanal(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new Common.General().GetCurrentDate(), null, null);
                                canalEnt.Status = true;
                                canalEnt.SendTask = 1;
                                sendEnviar.Canal = canalEnt;
                                CurrentCanal = canalEnt;
                            }
                            else
                            {
                                // An update first fetches all seven child collections of the
                                // record from the server and sends them along with the header,
                                // with SendTask -2. Creation data is carried over from
                                // CurrentCanal, and the current user and date become the
                                // modification fields.
                                sendEnviar.CanalesSurvey = await processDataServer.GetAllCanalSurvey(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                                sendEnviar.CanalesLitologia = await processDataServer.GetAllCanalLitologia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                                sendEnviar.CanalesLitologiaBrecha = await processDataServer.GetAllCanalLitologiaBrecha(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                                sendEnviar.CanalesAssay = await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                                sendEnviar.CanalesAlteracion = await processDataServer.GetAllCanalAlteracion(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                                sendEnviar.CanalesMineralogia = await processDataServer.GetAllCanalMineralogia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                                sendEnviar.CanalesEstructura = await processDataServer.GetAllCanalEstructura(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");

                                // FillCanal reads the form, so typed changes replace the stored
                                // values while the id and creation fields are kept.
                                canalEnt = FillCanal(CurrentCanal.iIdCanal.Value, CurrentCanal.vUsuarioCreacion, CurrentCanal.dFechaCreacion,
                                    Variables.CurrentUsuario.vUsuario, new Common.General().GetCurrentDate());
                                canalEnt.Status = true;
                                canalEnt.SendTask = -2;
                                sendEnviar.Canal = canalEnt;
                                CurrentCanal = canalEnt;
                            }

                            // VCanal shows the saved name, taken from the entity just built rather
                            // than from the text box.
                            VCanal = CurrentCanal.vCanal;

                            // A reply of "true" means success. A reply starting "-1" is split on
                            // '|' and the second part is shown, so "-1|Duplicado" shows
                            // "Duplicado"; without a '|', the index throws and the generic catch
                            // reports it. Replies shorter than two characters show no alert at
                            // all, and the method still returns true.
                            var respuesta = await sync.ServiceSendDataCanalGetString(sendEnviar);
                            if (respuesta.Length >= 2)
                            {
                                IsBusyPopUp = false;
                                if (respuesta == "true")
                                {
                                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitCanal, Idiomas.TitCollar), Idiomas.MsgOk);
                                }
                                else if (respuesta.Substring(0, 2) == "-1")
                                {
                                    // Only the text between the first and second '|' is shown.
                                    var partes = respuesta.Split('|');
                                    await page.DisplayAlert(Idiomas.TitPelbefenError, partes[1], Idiomas.MsgOk);
                                }
                                else
                                {
                                    await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                                }
                            }

                            // Raised after any online reply, including an error reply.
                            onOptionsMenu?.Invoke(2);
                            return true;
                        }

                        // Offline, a new record is inserted with a fresh Guid and an existing one
                        // is updated in place with its original creation data.
                        if (CurrentCanal == null)
                        {
                            canalEnt = FillCanal(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new Common.General().GetCurrentDate(), null, null);
                            await _sqliteServiceCanalEnt.Insert(canalEnt);
                            CurrentCanal = canalEnt;
                        }
                        else
                        {
                            // The update keeps the original creator and creation date and stamps
                            // the current user and date as the modifier.
                            canalEnt = FillCanal(CurrentCanal.iIdCanal.Value, CurrentCanal.vUsuarioCreacion, CurrentCanal.dFechaCreacion,
                                Variables.CurrentUsuario.vUsuario, new Common.General().GetCurrentDate());
                            await _sqliteServiceCanalEnt.Update(canalEnt);
                            CurrentCanal = canalEnt;
                        }

                        VCanal = CurrentCanal.vCanal;
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitCanal, Idiomas.TitCollar), Idiomas.MsgOk);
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
                    // Cleared on every exit of the guarded block, so a save that throws can be
                    // retried.
                    EnEjecucion = false;
                    IsBusyPopUp = false;
                }
            }

            // Reached when the save is already running, when validation fails, or after a caught
            // exception.
            return false;
        }

        /// <summary>
        /// Checks the fields in a fixed order and stops at the first failure, showing a message for
        /// that field only. Nivel, labor, corte, alias and comment are optional. Any exception, for
        /// example a failed duplicate search, returns false with no message.
        /// </summary>
        private async Task<bool> ValidateCanal()
        {
            try
            {
                // An empty or null name fails; a name made of spaces passes this check.
                if (string.IsNullOrEmpty(Canal))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitIngresarCanal, Idiomas.MsgOk);
                    return false;
                }

                if (SelectedOrigen == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSeleccionarOrigen, Idiomas.MsgOk);
                    return false;
                }

                if (SelectedDatum == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSeleccionarDatum, Idiomas.MsgOk);
                    return false;
                }

                if (SelectedVeta == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelVeta, Idiomas.MsgOk);
                    return false;
                }

                // The four numeric fields must parse with double.TryParse in the current culture;
                // an empty string fails. Their range is not checked.
                if (!double.TryParse(AzimutVeta, out _))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitAzimutBuzVeta), Idiomas.MsgOk);
                    return false;
                }

                if (!double.TryParse(AnguloVeta, out _))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitAnguloBuzVeta), Idiomas.MsgOk);
                    return false;
                }

                if (!double.TryParse(AnchoLabor, out _))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitAnchoLabor), Idiomas.MsgOk);
                    return false;
                }

                if (!double.TryParse(AnchoVeta, out _))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitAnchoDeVeta), Idiomas.MsgOk);
                    return false;
                }

                if (SelectedMetodoCalculo == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelMetodoCalculo, Idiomas.MsgOk);
                    return false;
                }

                // Coordinates are checked only while the CSUP method is selected: each must parse
                // and be non-negative, so "-5" parses but fails with the non-negative message.
                if (IsVisibleMetodoCalculo)
                {
                    if (!double.TryParse(Este, out var valorEste))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitEste), Idiomas.MsgOk);
                        return false;
                    }

                    // Zero is accepted; only values below zero are rejected.
                    if (valorEste < 0)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNoNegativo, Idiomas.TitEste), Idiomas.MsgOk);
                        return false;
                    }

                    if (!double.TryParse(Norte, out var valorNorte))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitNorte), Idiomas.MsgOk);
                        return false;
                    }

                    if (valorNorte < 0)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNoNegativo, Idiomas.TitNorte), Idiomas.MsgOk);
                        return false;
                    }

                    if (!double.TryParse(Cota, out var valorCota))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitCota), Idiomas.MsgOk);
                        return false;
                    }

                    if (valorCota < 0)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNoNegativo, Idiomas.TitCota), Idiomas.MsgOk);
                        return false;
                    }
                }

                // The uniqueness check runs only when creating a record; an edit may keep or
                // change its name without this check.
                if (CurrentCanal == null)
                {
                    CanalEnt existente = null;
                    if (Variables.OnLine)
                    {
                        // Online, the first match of a server search by name counts as a
                        // duplicate.
                        var encontrados = await processDataServer.GetCanalSearch(Variables.CurrentSede, Canal, null, null, null, "es-PE");
                        existente = encontrados.FirstOrDefault();
                    }
                    else
                    {
                        // Offline, the lookup passes a template entity carrying only vCanal.
                        existente = await _sqliteServiceCanalEnt.Get(new CanalEnt { vCanal = Canal });
                    }

                    if (existente != null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoYaExiste, Idiomas.TitPrefijoEl, Idiomas.TitCanal), Idiomas.MsgOk);
                        return false;
                    }
                }

                // Passing validation is a precondition of FillCanal, which dereferences the
                // required selections without null checks.
                return true;
            }
            catch (Exception)
            {
                // Exceptions are swallowed here, so the caller sees a plain false and no alert.
                return false;
            }
        }

        /// <summary>
        /// Builds a fresh entity from the current form state; the caller supplies the id and the
        /// audit fields. It must run after ValidateCanal: a null SelectedOrigen, a null origen id,
        /// or text that double.Parse rejects throws here.
        /// </summary>
        private CanalEnt FillCanal(Guid idCanal, string usuarioCreacion, DateTime fechaCreacion, string usuarioModificacion, DateTime? fechaModificacion)
        {
            // Sede and project come from the global Variables, not from the form; the optional
            // selections use ?. and save as null when nothing is selected. The flags are set the
            // same way on every save: bBloqueado true, bExportado false, bActivo true. Empty
            // coordinates become null; a non-CSUP method sets them to null in its setter, so they
            // are stored as null.
            return new CanalEnt
            {
                iIdCanal = idCanal,
                iIdSede = Variables.CurrentSede.iIdSede,
                iIdProyecto = Variables.CurrentProyecto.iIdProyecto,
                vCanal = Canal,
                vAlias = Alias,
                iIdOrigenMuestreo = SelectedOrigen.iIdSistemaPrefijo.Value,
                iIdDatum = SelectedDatum.iIdDatum,
                iIdProspecto = SelectedVeta.iIdProspecto,
                iIdNivel = SelectedNivel?.iIdNivel,
                iIdLabor = SelectedLabor?.iIdLabor,
                iIdCorte = SelectedCorte?.iIdCorte,
                fAzimuthVeta = double.Parse(Helpers.Extensions.ParseCultureString(AzimutVeta)),
                fAnguloVeta = double.Parse(Helpers.Extensions.ParseCultureString(AnguloVeta)),
                fAnchoLabor = double.Parse(Helpers.Extensions.ParseCultureString(AnchoLabor)),
                fAnchoVeta = double.Parse(Helpers.Extensions.ParseCultureString(AnchoVeta)),
                bBloqueado = true,
                bExportado = false,
                bActivo = true,
                vObservacion = Comment,
                iIdMetodoCalculo = SelectedMetodoCalculo.iIdMetodoCalculo,
                fEste = !string.IsNullOrEmpty(Este) ? double.Parse(Helpers.Extensions.ParseCultureString(Este)) : default(double?),
                fNorte = !string.IsNullOrEmpty(Norte) ? double.Parse(Helpers.Extensions.ParseCultureString(Norte)) : default(double?),
                fCota = !string.IsNullOrEmpty(Cota) ? double.Parse(Helpers.Extensions.ParseCultureString(Cota)) : default(double?),
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModificacion,
                dFechaModificacion = fechaModificacion
            };
        }

        #endregion

        #region SqliteService

        /// <summary>
        /// Created once in the constructor; the canal service handles inserts, updates, removal and
        /// the offline duplicate search.
        /// </summary>
        private readonly SqliteServiceCanalEnt _sqliteServiceCanalEnt;
        private readonly SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private readonly SqliteServiceProyectoDatumEnt _sqliteServiceProyectoDatumEnt;
        private readonly SqliteServiceDatumEnt _sqliteServiceDatumEnt;
        private readonly SqliteServiceProspectoEnt _sqliteServiceProspectoEnt;
        private readonly SqliteServiceNivelEnt _sqliteServiceNivelEnt;
        private readonly SqliteServiceLaborEnt _sqliteServiceLaborEnt;
        private readonly SqliteServiceCorteEnt _sqliteServiceCorteEnt;
        private readonly SqliteServiceMetodoCalculoEnt _sqliteServiceMetodoCalculoEnt;
        private readonly SqliteServiceCanalSurveyEnt _sqliteServiceCanalSurveyEnt;

        #endregion

        #region Sqlite Data Collections

        /// <summary>
        /// Full lists held apart from the bound collections; the cascading setters filter them
        /// (online) to rebuild the dependent pickers.
        /// </summary>
        private ObservableCollection<ProyectoDatumEnt> _ProyectosDatum;
        private ObservableCollection<ProspectoEnt> _Prospectos;
        private ObservableCollection<DatumEnt> _Datum;
        private ObservableCollection<NivelEnt> _Niveles;
        private ObservableCollection<LaborEnt> _Labores;
        private ObservableCollection<CorteEnt> _Cortes;
        private ObservableCollection<MetodoCalculoEnt> _MetodosCalculo;
        /// <summary>
        /// The current project's first project-datum link, used only to preselect a datum for a new
        /// record.
        /// </summary>
        private ProyectoDatumEnt _currentProyectoDatum;
        /// <summary>
        /// The tipo-registro entry chosen by code during loading; the SelectedTiposRegistro setter
        /// compares against it so that only a different choice by the user navigates.
        /// </summary>
        private SistemaPrefijoEnt aux;

        #endregion

        #region ICommands

        /// <summary>
        /// Created lazily on first read by the matching ICommand property, then reused.
        /// </summary>
        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;
        private ICommand _gpsCommand;

        #endregion

        #region Methods for CollectionsItems

        /// <summary>
        /// Reads every prefix from SQLite and keeps entity 21 for the origen picker.
        /// </summary>
        private async Task FillOrigenes()
        {
            var origenes = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            origenes = origenes.Where(x => x.iIdSistemaEntidad == 21).ToList();
            Origenes = origenes.ToObservableCollection();
        }

        /// <summary>
        /// Reads every prefix from SQLite and keeps entity 81; OnAppearing then picks prefix 2665
        /// as the default.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var tiposRegistro = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            tiposRegistro = tiposRegistro.Where(x => x.iIdSistemaEntidad == 81).ToList();
            TiposRegistro = tiposRegistro.ToObservableCollection();
        }

        /// <summary>
        /// The offline counterpart of the online datum load: it stores the link rows, remembers the
        /// current project's first link, and joins datums to that project's links.
        /// </summary>
        private async Task FillDatum()
        {
            var data = await _sqliteServiceProyectoDatumEnt.GetAll();
            _ProyectosDatum = data.ToObservableCollection();
            _currentProyectoDatum = _ProyectosDatum.Where(x => x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto)
                .FirstOrDefault();

            var datum = await _sqliteServiceDatumEnt.GetAll();
            _Datum = datum.ToObservableCollection();
            // The inner join yields one copy per matching link row, so a datum never linked to the
            // project is left out.
            var data2 = (from m in _Datum
                join t in _ProyectosDatum.Where(x => x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto) on m.iIdDatum equals
                    t.iIdDatum
                select new { m, t }).Select(a => new DatumEnt
            {
                iIdDatum = a.m.iIdDatum,
                iIdPais = a.m.iIdPais,
                iIdTipoDatum = a.m.iIdTipoDatum,
                vAbreviatura = a.m.vAbreviatura,
                vDescripcion = a.m.vDescripcion,
                vTextoSistemaCoordenada = a.m.vTextoSistemaCoordenada,
                vDescripcionIdioma1 = a.m.vDescripcionIdioma1,
                bExportado = a.m.bExportado,
                bActivo = a.m.bActivo,
                vUsuarioCreacion = a.m.vUsuarioCreacion,
                dFechaCreacion = a.m.dFechaCreacion,
                vUsuarioModificacion = a.m.vUsuarioModificacion
            }).ToList();
            Datums = data2.ToObservableCollection();
        }

        /// <summary>
        /// Keeps every prospect in _Prospectos for the SelectedProyectos setter, and shows only the
        /// current project's active ones, ordered by abbreviation.
        /// </summary>
        private async Task FillProspectos()
        {
            var Prospectos = await _sqliteServiceProspectoEnt.GetAll();
            _Prospectos = Prospectos.ToObservableCollection();
            var data2 = _Prospectos
                .Where(y => y.iIdProyecto == Variables.CurrentProyecto.iIdProyecto)
                .Where(x => x.bActivo)
                .OrderBy(e => e.vAbreviatura);
            Vetas = data2.ToObservableCollection();
        }

        /// <summary>
        /// Fills only the cache; the SelectedVeta setter builds the visible list from it.
        /// </summary>
        private async Task FillNiveles()
        {
            var niveles = await _sqliteServiceNivelEnt.GetAll();
            _Niveles = niveles.ToObservableCollection();
        }

        /// <summary>
        /// Loads the labores of one nivel synchronously, appends the placeholder and sorts by
        /// description into _Labores; OnAppearing later moves that cache into Labores.
        /// </summary>
        private void FillLabores(Guid idNidel)
        {
            var labores = _sqliteServiceLaborEnt.GetByIdNivel(idNidel);
            // The placeholder sets only vAbreviatura and bActivo and carries no id.
            labores.Add(new LaborEnt { vAbreviatura = Idiomas.MsgInitPicker, bActivo = true });
            _Labores = labores.OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        /// <summary>
        /// Same pattern for cortes of one labor, but only active entries are kept and the sort is
        /// by abbreviation. The placeholder is active, so it survives the filter.
        /// </summary>
        private void FillCortes(Guid idLabor)
        {
            var cortes = _sqliteServiceCorteEnt.GetByIdLabor(idLabor);
            cortes.Add(new CorteEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            _Cortes = cortes.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// Offline counterpart of the online method filter: active entries whose upper-cased
        /// abbreviation is PMM, CSUP or PICPFC, ordered by abbreviation.
        /// </summary>
        private async Task FillMetodosCalculo()
        {
            var metodosCalculo = await _sqliteServiceMetodoCalculoEnt.GetAll();
            _MetodosCalculo = metodosCalculo.Where(x => x.bActivo &&
                                                        (x.vAbreviatura.ToUpper() == "PMM" ||
                                                         x.vAbreviatura.ToUpper() == "CSUP" ||
                                                         x.vAbreviatura.ToUpper() == "PICPFC")).OrderBy(e => e.vAbreviatura)
                .ToObservableCollection();
        }

        /// <summary>
        /// Called without await from the SelectedProyectos setter once the first load is over.
        /// After 500 ms it selects the first datum and the first veta of the lists it was given.
        /// Selecting the veta runs its cascade and replaces Niveles. The parameters hide the
        /// properties of the same names.
        /// </summary>
        public async void GetFirstValues(ObservableCollection<DatumEnt> Datums, ObservableCollection<ProspectoEnt> Vetas)
        {
            // The setter has already returned by the time these selections run.
            await Task.Delay(500);

            SelectedDatum = Datums.FirstOrDefault();
            SelectedVeta = Vetas.FirstOrDefault();

            if (SelectedDatum != null)
            {
                DatumText = SelectedDatum.vDescripcion;
            }

            if (SelectedVeta != null)
            {
                VetaText = SelectedVeta.vDescripcion;
            }
        }

        #endregion

        #region Properties ICommand

        public ICommand SaveCommand
        {
            // The bool returned by SaveCommandExecute is awaited and then discarded by the
            // command.
            get { return _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandExecute())); }
        }

        public ICommand DeleteCommand
        {
            get { return _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandExecute())); }
        }

        public ICommand GpsCommand
        {
            get { return _gpsCommand ?? (_gpsCommand = new Command(async () => await GpsCommandExecute())); }
        }

        /// <summary>
        /// Fills Este, Norte and Cota from the device position, and only while the selected
        /// method's abbreviation contains "CSUP". Every exit inside the try, including a denied
        /// permission, runs the finally that re-enables the button.
        /// </summary>
        public async Task GpsCommandExecute()
        {
            try
            {
                // With no method selected, or a non-CSUP method, the command does nothing except
                // reset the button state in the finally.
                if (SelectedMetodoCalculo != null)
                {
                    if (SelectedMetodoCalculo.vAbreviatura.Contains("CSUP"))
                    {
                        // Without location permission, the method returns before the coordinates
                        // are cleared.
                        var permission = await Helpers.Permissions.CheckPermissions(Permission.Location);
                        if (permission == false)
                        {
                            return;
                        }

                        // The old coordinates are cleared before the fix is requested, so a failed
                        // or null fix leaves them empty.
                        IsEnabledGps = false;
                        TextGps = $"{Idiomas.MsgObteniendoCoordenadas} ...";
                        Este = string.Empty;
                        Norte = string.Empty;
                        Cota = string.Empty;

                        // Waits up to 600 seconds for a position; a null result returns with the
                        // coordinates still cleared.
                        var locator = CrossGeolocator.Current;
                        Position position = await locator.GetPositionAsync(TimeSpan.FromSeconds(600.0));
                        if (position == null)
                        {
                            return;
                        }

                        // The datum is always re-read from SQLite using the selected datum, even
                        // when online; a null result throws and is reported by the catch.
                        var datum = await _sqliteServiceDatumEnt.Get(SelectedDatum);

                        var semiMajorAxis = 0.0;
                        var semiMinorAxis = 0.0;

                        // Both a missing coordinate-system text and one without "SPHEROID" after
                        // its first character show the same validation message.
                        var WideFormat = datum.vTextoSistemaCoordenada;
                        if (string.IsNullOrEmpty(WideFormat))
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgFaltaDefinirSistCoord, Idiomas.MsgOk);
                            return;
                        }
                        var indice1 = WideFormat.IndexOf("SPHEROID");
                        if (indice1 <= 0)
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgFaltaDefinirSistCoord, Idiomas.MsgOk);
                            return;
                        }
                        // Worked example: for ...SPHEROID["X",a,b]... the 40 characters after
                        // "SPHEROID[" are cut at the first ']' to give "X",a,b. Splitting on
                        // commas yields "X", a and b, and the second and third fields are read
                        // next. The block ends at the first ']' after the bracket (that of AUTHORITY
                        // when the spheroid has one); WKT numbers always use a decimal point.
                        WideFormat = WideFormat.Substring(indice1 + @"SPHEROID[".Length);
                        var indice2 = WideFormat.IndexOf("]");
                        WideFormat = WideFormat.Substring(0, indice2);
                        var datos = WideFormat.Trim().Split(',');
                        semiMajorAxis = Convert.ToDouble(datos[1], System.Globalization.CultureInfo.InvariantCulture);
                        semiMinorAxis = Convert.ToDouble(datos[2], System.Globalization.CultureInfo.InvariantCulture);
                        // The converter gets the datum's own axes under the label "WGS 84" and
                        // turns latitude and longitude into easting and northing.
                        var geo = new Helpers.LatLngUTMConverterDatum("WGS 84", semiMajorAxis, semiMinorAxis);
                        var result = geo.convertLatLngToUtm(position.Latitude, position.Longitude);

                        // Easting and northing are written with the current culture's ToString,
                        // and Cota is the raw altitude of the fix; FillCanal reads them back
                        // through ParseCultureString.
                        Este = result.Easting.ToString();
                        Norte = result.Northing.ToString();
                        Cota = position.Altitude.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try.
                IsEnabledGps = true;
                TextGps = Idiomas.TitCoordenadas;
            }
        }

        public ICommand FinishCommand
        {
            // Opens the search list page on top of this page without closing it.
            get { return _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchCanalesPage()))); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Required by ValidateCanal and checked for uniqueness only when creating a record.
        /// </summary>
        public string Canal
        {
            get => canal;
            set => SetProperty(ref canal, value, string.Empty);
        }

        public string Alias
        {
            get => alias;
            set => SetProperty(ref alias, value, string.Empty);
        }

        /// <summary>
        /// Replaced whole on each load; SelectedOrigen is then matched against the new list.
        /// </summary>
        public ObservableCollection<SistemaPrefijoEnt> Origenes
        {
            get => origenes;
            set => SetProperty(ref origenes, value, string.Empty);
        }

        public SistemaPrefijoEnt SelectedOrigen
        {
            get => selectedOrigen;
            set => SetProperty(ref selectedOrigen, value, string.Empty);
        }

        public ObservableCollection<DatumEnt> Datums
        {
            get => datums;
            set => SetProperty(ref datums, value, string.Empty);
        }

        public DatumEnt SelectedDatum
        {
            get => selectedDatum;
            set => SetProperty(ref selectedDatum, value, string.Empty);
        }

        public ObservableCollection<ProspectoEnt> Vetas
        {
            get => vetas;
            set => SetProperty(ref vetas, value, string.Empty);
        }

        /// <summary>
        /// Changing the veta narrows the niveles to that prospect and clears the nivel choice; a
        /// null veta leaves Niveles as it is.
        /// </summary>
        public ProspectoEnt SelectedVeta
        {
            get => selectedVeta;
            set
            {
                // The field is written first, so the filter below uses the new veta.
                SetProperty(ref selectedVeta, value, string.Empty);

                // The cascade runs only when Vetas is set and the new value is non-null.
                if (Vetas != null)
                {
                    if (selectedVeta != null)
                    {
                        // Filters the full cache by prospect and appends the placeholder. For
                        // example, cache N1(P1), N2(P2), N3(P1) with veta P1 gives N1, N3 and the
                        // placeholder, ordered by description.
                        var listLabores = _Niveles.ToList().Where(x => x.iIdProspecto == selectedVeta.iIdProspecto).ToList();
                        listLabores.Add(new NivelEnt
                        {
                            vDescripcion = Idiomas.MsgInitPicker,
                            bActivo = true
                        });
                        Niveles.Clear();
                        Niveles = listLabores.OrderBy(e => e.vDescripcion).ToObservableCollection();
                        // Setting SelectedNivel to null runs its setter, which does nothing for
                        // null, so Labores and Cortes keep their old contents.
                        SelectedNivel = null;
                        NivelText = string.Empty;
                    }
                }
            }
        }

        public ObservableCollection<NivelEnt> Niveles
        {
            get => niveles;
            set => SetProperty(ref niveles, value, string.Empty);
        }

        /// <summary>
        /// Changing the nivel reloads the labores (the online cache filtered by iIdNivel, or a
        /// SQLite query when offline), appends the placeholder, sorts by abbreviation, and clears
        /// the labor and corte choices and texts.
        /// </summary>
        public NivelEnt SelectedNivel
        {
            get => selectedNivel;
            set
            {
                SetProperty(ref selectedNivel, value, string.Empty);

                if (Niveles != null)
                {
                    if (selectedNivel != null)
                    {
                        // Offline, each change of nivel queries SQLite synchronously on the
                        // calling thread.
                        var listCortes = new List<LaborEnt>();
                        if (Variables.OnLine)
                        {
                            listCortes = _Labores.Where(x => x.iIdNivel == selectedNivel.iIdNivel).ToList();
                        }
                        else
                        {
                            listCortes = _sqliteServiceLaborEnt.GetByIdNivel(selectedNivel.iIdNivel);
                        }

                        listCortes.Add(new LaborEnt
                        {
                            vAbreviatura = Idiomas.MsgInitPicker,
                            bActivo = true
                        });

                        // Clear empties the old instance before Labores is pointed at the new
                        // list.
                        Labores.Clear();
                        Labores = listCortes.OrderBy(e => e.vAbreviatura).ToObservableCollection();
                        SelectedLabor = null;
                        LaborText = string.Empty;
                        SelectedCorte = null;
                        CorteText = string.Empty;
                    }
                }
            }
        }

        public ObservableCollection<LaborEnt> Labores
        {
            get => labores;
            set => SetProperty(ref labores, value, string.Empty);
        }

        /// <summary>
        /// Changing the labor reloads the cortes (the online cache filtered by iIdLabor, or SQLite
        /// when offline), appends the placeholder, and clears the corte choice and text.
        /// </summary>
        public LaborEnt SelectedLabor
        {
            get => selectedLabor;
            set
            {
                SetProperty(ref selectedLabor, value, string.Empty);

                if (Labores != null)
                {
                    if (selectedLabor != null)
                    {
                        // Online, _Cortes holds only active cortes, while the offline query
                        // returns whatever SQLite stores for that labor.
                        var cortes = new List<CorteEnt>();

                        if (Variables.OnLine)
                        {
                            cortes = _Cortes.Where(x => x.iIdLabor == selectedLabor.iIdLabor).ToList();
                        }
                        else
                        {
                            cortes = _sqliteServiceCorteEnt.GetByIdLabor(selectedLabor.iIdLabor);
                        }

                        cortes.Add(new CorteEnt
                        {
                            vDescripcion = Idiomas.MsgInitPicker,
                            bActivo = true
                        });

                        Cortes.Clear();
                        // Here cortes are sorted by description, while FillCortes and the online
                        // load sort them by abbreviation.
                        Cortes = cortes.OrderBy(e => e.vDescripcion).ToObservableCollection();
                        SelectedCorte = null;
                        CorteText = string.Empty;
                    }
                }
            }
        }

        public ObservableCollection<CorteEnt> Cortes
        {
            get => cortes;
            set => SetProperty(ref cortes, value, string.Empty);
        }

        /// <summary>
        /// The last link of the cascade; nothing depends on it apart from FillCanal and CorteText.
        /// </summary>
        public CorteEnt SelectedCorte
        {
            get => selectedCorte;
            set => SetProperty(ref selectedCorte, value, string.Empty);
        }

        /// <summary>
        /// Text that ValidateCanal requires to parse as a number.
        /// </summary>
        public string AzimutVeta
        {
            get => azimutVeta;
            set => SetProperty(ref azimutVeta, value, string.Empty);
        }

        public string AnguloVeta
        {
            get => anguloVeta;
            set => SetProperty(ref anguloVeta, value, string.Empty);
        }

        public string AnchoLabor
        {
            get => anchoLabor;
            set => SetProperty(ref anchoLabor, value, string.Empty);
        }

        public string AnchoVeta
        {
            get => anchoVeta;
            set => SetProperty(ref anchoVeta, value, string.Empty);
        }

        public string Comment
        {
            get => comment;
            set => SetProperty(ref comment, value, string.Empty);
        }

        /// <summary>
        /// Points at the _MetodosCalculo cache once OnAppearing finishes, not at a copy.
        /// </summary>
        public ObservableCollection<MetodoCalculoEnt> MetodosCalculo
        {
            get => metodosCalculo;
            set => SetProperty(ref metodosCalculo, value, string.Empty);
        }

        public ObservableCollection<ProyectoEnt> Proyectos
        {
            get => proyectos;
            set => SetProperty(ref proyectos, value, string.Empty);
        }

        /// <summary>
        /// Every non-null project choice is also written to Variables.CurrentProyecto, which
        /// FillCanal and all the project filters read. The setter rebuilds Datums and Vetas from
        /// the caches and clears both selections; after the first load it also auto-selects the
        /// first entries through GetFirstValues.
        /// </summary>
        public ProyectoEnt SelectedProyectos
        {
            get => selectedProyectos;
            set
            {
                SetProperty(ref selectedProyectos, value, string.Empty);

                // A null selection leaves the global project as it was, so the lists below are
                // rebuilt for the previous project.
                if (SelectedProyectos != null)
                {
                    Variables.CurrentProyecto = SelectedProyectos;
                }

                // The same inner join used while loading, repeated here because the project has
                // changed.
                var datos = (from m in _Datum
                    join t in _ProyectosDatum.Where(x => x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto) on
                        m.iIdDatum equals t.iIdDatum
                    select new { m, t }).Select(a => new DatumEnt
                {
                    iIdDatum = a.m.iIdDatum,
                    iIdPais = a.m.iIdPais,
                    iIdTipoDatum = a.m.iIdTipoDatum,
                    vAbreviatura = a.m.vAbreviatura,
                    vDescripcion = a.m.vDescripcion,
                    vTextoSistemaCoordenada = a.m.vTextoSistemaCoordenada,
                    vDescripcionIdioma1 = a.m.vDescripcionIdioma1,
                    bExportado = a.m.bExportado,
                    bActivo = a.m.bActivo,
                    vUsuarioCreacion = a.m.vUsuarioCreacion,
                    dFechaCreacion = a.m.dFechaCreacion,
                    vUsuarioModificacion = a.m.vUsuarioModificacion
                }).ToList();
                Datums = datos.ToObservableCollection();

                // The datum and veta choices of the old project are dropped, along with their
                // texts.
                SelectedDatum = null;
                DatumText = string.Empty;

                var data2 = _Prospectos
                    .Where(y => y.iIdProyecto == Variables.CurrentProyecto.iIdProyecto)
                    .Where(x => x.bActivo)
                    .OrderBy(e => e.vAbreviatura);
                Vetas = data2.ToObservableCollection();

                // Setting the veta to null skips the Niveles cascade, so the niveles of the old
                // veta stay in the picker.
                SelectedVeta = null;
                VetaText = string.Empty;

                // During the first load, firstLoad is true and the record's own selections are
                // kept; only later project changes pick defaults.
                if (SelectedProyectos != null && !firstLoad)
                {
                    GetFirstValues(Datums, Vetas);
                }
            }
        }

        /// <summary>
        /// A CSUP method shows the coordinate fields. Any other method hides them and nulls Este,
        /// Norte and Cota, which makes FillCanal save null coordinates. A null selection changes
        /// nothing.
        /// </summary>
        public MetodoCalculoEnt SelectedMetodoCalculo
        {
            get => selectedMetodoCalculo;
            set
            {
                SetProperty(ref selectedMetodoCalculo, value, string.Empty);

                if (SelectedMetodoCalculo != null)
                {
                    // Contains is case-sensitive, while the list filter compares upper-cased
                    // abbreviations.
                    if (SelectedMetodoCalculo.vAbreviatura.Contains("CSUP"))
                    {
                        IsVisibleMetodoCalculo = true;
                    }
                    else
                    {
                        // Nulling the coordinates here is why OnAppearing sets them only after the
                        // method.
                        IsVisibleMetodoCalculo = false;
                        Este = null;
                        Norte = null;
                        Cota = null;
                    }
                }
            }
        }

        /// <summary>
        /// Checked by ValidateCanal only while IsVisibleMetodoCalculo is true; filled by
        /// GpsCommandExecute.
        /// </summary>
        public string Este
        {
            get => este;
            set => SetProperty(ref este, value, string.Empty);
        }

        public string Norte
        {
            get => norte;
            set => SetProperty(ref norte, value, string.Empty);
        }

        public string Cota
        {
            get => cota;
            set => SetProperty(ref cota, value, string.Empty);
        }

        /// <summary>
        /// Shown state of the coordinate fields, and the switch for their validation.
        /// </summary>
        public bool IsVisibleMetodoCalculo
        {
            get => isVisibleMetodoCalculo;
            set => SetProperty(ref isVisibleMetodoCalculo, value, string.Empty);
        }

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get => tiposRegistro;
            set => SetProperty(ref tiposRegistro, value, string.Empty);
        }

        /// <summary>
        /// A user choice that differs from aux opens the record page for that tipo when a record is
        /// loaded; with no saved record, an error alert is shown instead and nothing opens.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro;
            set
            {
                SetProperty(ref selectedTiposRegistro, value, string.Empty);

                // The comparison is made with aux, the default set during loading, so selecting
                // that same entry again never navigates.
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
                            // The alert call is not awaited, because a property setter cannot
                            // await.
                            page.DisplayAlert(Idiomas.TitPelbefenError, string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitCollar), Idiomas.MsgOk);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the stored name of the loaded or last-saved record, which may differ from the
        /// Canal text still being edited.
        /// </summary>
        public string VCanal
        {
            get => vCanal;
            set => SetProperty(ref vCanal, value, string.Empty);
        }

        /// <summary>
        /// Bound to the GPS button; false while GpsCommandExecute waits for a fix.
        /// </summary>
        public bool IsEnabledGps
        {
            get => isEnabledGps;
            set => SetProperty(ref isEnabledGps, value, string.Empty);
        }

        public string TextGps
        {
            get => textGps;
            set => SetProperty(ref textGps, value, string.Empty);
        }

        /// <summary>
        /// Display texts of the current choices: set during loading and by GetFirstValues, and
        /// cleared by the cascading setters when a parent choice changes.
        /// </summary>
        public string ProyectoText
        {
            get => proyectoText;
            set => SetProperty(ref proyectoText, value, string.Empty);
        }

        public string MetodoCalculoText
        {
            get => metodoCalculoText;
            set => SetProperty(ref metodoCalculoText, value, string.Empty);
        }

        public string OrigenText
        {
            get => origenText;
            set => SetProperty(ref origenText, value, string.Empty);
        }

        public string DatumText
        {
            get => datumText;
            set => SetProperty(ref datumText, value, string.Empty);
        }

        public string VetaText
        {
            get => vetaText;
            set => SetProperty(ref vetaText, value, string.Empty);
        }

        public string NivelText
        {
            get => nivelText;
            set => SetProperty(ref nivelText, value, string.Empty);
        }

        public string LaborText
        {
            get => laborText;
            set => SetProperty(ref laborText, value, string.Empty);
        }

        public string CorteText
        {
            get => corteText;
            set => SetProperty(ref corteText, value, string.Empty);
        }

        #region Traducciones

        /// <summary>
        /// Label strings built from Idiomas on every read; the " (*)" suffix marks the project plus
        /// the fields that ValidateCanal requires.
        /// </summary>
        public string TitNroCanal => $"{Idiomas.TitNroCanal}: ";
        public string TitOpciones => $"{Idiomas.TitOpciones}: ";
        public string TitMina_Proyecto => $"{Idiomas.TitMina_Proyecto} (*)";
        public string TitSeleccionarMinaProy => $"{Idiomas.TitSeleccionarMinaProy}";
        public string TitNroCanalInput => $"{Idiomas.TitNroCanal} (*)";
        public string TitLector => $"{Idiomas.TitLector}";
        public string TitAlias => $"{Idiomas.TitAlias}";
        public string TitMetodoCalculo => $"{Idiomas.TitMetodoCalculo} (*)";
        public string TitSelMetodoCalculo => $"{Idiomas.TitSelMetodoCalculo}";
        public string TitEste => $"{Idiomas.TitEste}";
        public string TitNorte => $"{Idiomas.TitNorte}";
        public string TitCota => $"{Idiomas.TitCota}";
        public string TitOrigen => $"{Idiomas.TitOrigen} (*)";
        public string TitSeleccionarOrigen => $"{Idiomas.TitSeleccionarOrigen}";
        public string TitDatum => $"{Idiomas.TitDatum} (*)";
        public string TitSeleccionarDatum => $"{Idiomas.TitSeleccionarDatum}";
        public string TitVeta => $"{Idiomas.TitVeta} (*)";
        public string TitSelVeta => $"{Idiomas.TitSelVeta}";
        public string TitNivel => $"{Idiomas.TitNivel}";
        public string TitSelNivel => $"{Idiomas.TitSelNivel}";
        public string TitLabor => $"{Idiomas.TitLabor}";
        public string TitSelLabor => $"{Idiomas.TitSelLabor}";
        public string TitCorte => $"{Idiomas.TitCorte}";
        public string TitSelCorte => $"{Idiomas.TitSelCorte}";
        public string TitAzimutBuzVeta => $"{Idiomas.TitAzimutBuzVeta} (*)";
        public string TitAnguloBuzVeta => $"{Idiomas.TitAnguloBuzVeta} (*)";
        public string TitAnchoLabor => $"{Idiomas.TitAnchoLabor} (*)";
        public string TitAnchoDeVeta => $"{Idiomas.TitAnchoDeVeta} (*)";
        public string TitComentario => $"{Idiomas.TitComentario}";


        #endregion

        #endregion
    }
}
