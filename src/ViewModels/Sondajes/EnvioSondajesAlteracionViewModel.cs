/*
 * Runs the form for one alteration log interval of the current sondaje version, where the user can
 * create, edit or delete the interval. It works against the server through ProcessAllDataServer
 * when Variables.OnLine is true, and against the local SQLite services otherwise. OnAppearing
 * loads the picker catalogs and preselects the record type and option. It then either fills the
 * form from CurrentLogueoAlteracion or proposes the next Desde from the deepest stored interval.
 * SaveCommandExecute checks the input with ValidateLogueoAlteracion, builds the record with
 * FillLogueoAlteracion, and then sends the version's whole interval list or writes the record
 * locally. DeleteCommandExecute mirrors that flow, and both end by opening the alteration list
 * page or the digital log page.
 */
using DrameVia.Common;
using DrameVia.Converters;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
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
    /// View model bound to one alteration logging page. The caller must set CurrentSondaje, and
    /// CurrentLogueoAlteracion when editing, before OnAppearing runs, because nearly every path
    /// dereferences CurrentSondaje. The page handed to the base constructor is used for alerts and
    /// for navigation.
    /// </summary>
    public class EnvioSondajesAlteracionViewModel : BaseViewModel
    {
        #region "INICIALIZACIÓN DE VARIABLES"
        /// <summary>
        /// Re-entrancy guard for SaveCommandExecute. It is set to true before any work and cleared
        /// in the finally block. A second tap on save while a save is still awaiting the server or
        /// SQLite returns false at once and does nothing.
        /// </summary>
        private bool EnEjecucion = false;
        /// <summary>
        /// Local SQLite services, one per entity, used only on the offline paths. They are created
        /// once in the constructor and reused by the Fill methods, by the save and delete flows,
        /// and by the code that rebuilds the digital log bundle.
        /// </summary>
        private SqliteServiceSondajeFotoEnt _sqliteServiceSondajeFotoEnt;
        private SqliteServiceSondajeFotoParticionEnt _sqliteServiceSondajeFotoParticionEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private SqliteServiceAlteracionEnt _sqliteServiceAlteracionEnt;
        private SqliteServiceMineralEnt _sqliteServiceMineralEnt;
        private SqliteServiceAlteracionIntensidadEnt _sqliteServiceAlteracionIntensidadEnt;
        private SqliteServiceAlteracionEstiloEnt _sqliteServiceAlteracionEstiloEnt;
        private SqliteServiceLogueoAlteracionEnt _sqliteServiceLogueoAlteracionEnt;
        /// <summary>
        /// Shared pool of SistemaPrefijoEnt. Online it is rebuilt in OnAppearing from two server
        /// entity groups; offline it is replaced by every local prefix. The SelectedTiposRegistro
        /// setter passes it to obtenerOpcionesSondajeLogueo. FillMagneticoAndDensidades appends
        /// placeholder items to it, and FillMeteorizacion then reads it, so the order of those
        /// calls matters.
        /// </summary>
        private List<SistemaPrefijoEnt> Prefijos;
        /// <summary>
        /// Last option for which navigation already happened. The SelectedOpcion setter navigates
        /// only when a new value differs from it. OnAppearing stores the alteration option here
        /// just before assigning SelectedOpcion, so that preselecting the page's own option does
        /// not navigate away from it.
        /// </summary>
        private SistemaPrefijoEnt aux;
        /// <summary>
        /// Record type chosen when the page appeared. While it is still null, as on the first
        /// assignment in OnAppearing, the SelectedTiposRegistro setter only rebuilds Opciones. Once
        /// it is set, choosing a type with a different iIdSistemaPrefijo also selects the first
        /// option, and that selection navigates.
        /// </summary>
        private SistemaPrefijoEnt auxTipo;
        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;
        /// <summary>
        /// Desde and Hasta texts as they were when an existing interval was loaded; for a new
        /// interval they stay empty. ValidateLogueoAlteracion compares them with the re-formatted
        /// parsed bounds and skips the overlap check when neither bound changed.
        /// </summary>
        private string auxDesde = string.Empty;
        private string auxHasta = string.Empty;
        /// <summary>
        /// Message written by OnValidaRangos for the first interval that overlaps, and shown by
        /// ValidateLogueoAlteracion when the overlap check fails.
        /// </summary>
        private string MsgValidacionTramos = string.Empty;
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        private string desde = string.Empty;
        /// <summary>
        /// Start depth as entered text. It is parsed with double.TryParse during validation and
        /// with ParseCultureString plus double.Parse when the record is built. For a new interval
        /// OnAppearing proposes it from the existing intervals.
        /// </summary>
        public string Desde{ get { return desde; } set { SetProperty(ref desde, value); } }
        private string hasta = string.Empty;
        /// <summary>
        /// End depth as entered text. Validation requires it to be strictly greater than Desde, so
        /// equal bounds such as 5 and 5 are rejected.
        /// </summary>
        public string Hasta{ get { return hasta; } set { SetProperty(ref hasta, value); } }
        private ObservableCollection<AlteracionEnt> alteraciones;
        /// <summary>
        /// Active alterations sorted by vDescripcion, with no placeholder item. It feeds the picker
        /// for the first alteration, which validation makes mandatory.
        /// </summary>
        public ObservableCollection<AlteracionEnt> Alteraciones{ get { return alteraciones; } set { SetProperty(ref alteraciones, value); } }
        private ObservableCollection<AlteracionEnt> alteracionesAux;
        /// <summary>
        /// Same active alterations plus a placeholder item whose vDescripcion is
        /// Idiomas.MsgInitPicker and whose id is never set. It serves the optional second and third
        /// alteration pickers. The intensity, style and mineral pairs below follow the same
        /// two-list pattern.
        /// </summary>
        public ObservableCollection<AlteracionEnt> AlteracionesAux{ get { return alteracionesAux; } set { SetProperty(ref alteracionesAux, value); } }
        private AlteracionEnt selectedAlteracion1;
        /// <summary>
        /// Mandatory first alteration. FillLogueoAlteracion reads its iIdAlteracion without a null
        /// check, so it relies on ValidateLogueoAlteracion having rejected null beforehand.
        /// </summary>
        public AlteracionEnt SelectedAlteracion1{ get { return selectedAlteracion1; } set { SetProperty(ref selectedAlteracion1, value); } }
        private AlteracionEnt selectedAlteracion2;
        /// <summary>
        /// Optional second and third alterations. A null selection, or the placeholder with no id,
        /// is stored as a null iIdAlteracion2 or iIdAlteracion3.
        /// </summary>
        public AlteracionEnt SelectedAlteracion2{ get { return selectedAlteracion2; } set { SetProperty(ref selectedAlteracion2, value); } }
        private AlteracionEnt selectedAlteracion3;
        public AlteracionEnt SelectedAlteracion3{ get { return selectedAlteracion3; } set { SetProperty(ref selectedAlteracion3, value); } }
        private ObservableCollection<AlteracionIntensidadEnt> intensidades;
        /// <summary>
        /// Intensities. Intensidades has no placeholder and serves slot 1, while IntensidadesAux
        /// adds the MsgInitPicker item for slots 2 and 3. All three intensity slots are optional
        /// when saving.
        /// </summary>
        public ObservableCollection<AlteracionIntensidadEnt> Intensidades{ get { return intensidades; } set { SetProperty(ref intensidades, value); } }
        private ObservableCollection<AlteracionIntensidadEnt> intensidadesAux;
        public ObservableCollection<AlteracionIntensidadEnt> IntensidadesAux{ get { return intensidadesAux; } set { SetProperty(ref intensidadesAux, value); } }
        private AlteracionIntensidadEnt selectedIntensidad1;
        public AlteracionIntensidadEnt SelectedIntensidad1{ get { return selectedIntensidad1; } set { SetProperty(ref selectedIntensidad1, value); } }
        private AlteracionIntensidadEnt selectedIntensidad2;
        public AlteracionIntensidadEnt SelectedIntensidad2{ get { return selectedIntensidad2; } set { SetProperty(ref selectedIntensidad2, value); } }
        private AlteracionIntensidadEnt selectedIntensidad3;
        public AlteracionIntensidadEnt SelectedIntensidad3{ get { return selectedIntensidad3; } set { SetProperty(ref selectedIntensidad3, value); } }
        private ObservableCollection<AlteracionEstiloEnt> estilos;
        /// <summary>
        /// Styles in the same two-list arrangement: Estilos for the first slot, EstilosAux with the
        /// placeholder for the second and third. None of the style slots is required by validation.
        /// </summary>
        public ObservableCollection<AlteracionEstiloEnt> Estilos{ get { return estilos; } set { SetProperty(ref estilos, value); } }
        private ObservableCollection<AlteracionEstiloEnt> estilosAux;
        public ObservableCollection<AlteracionEstiloEnt> EstilosAux{ get { return estilosAux; } set { SetProperty(ref estilosAux, value); } }
        private AlteracionEstiloEnt selectedEstilo1;
        public AlteracionEstiloEnt SelectedEstilo1{ get { return selectedEstilo1; } set { SetProperty(ref selectedEstilo1, value); } }
        private AlteracionEstiloEnt selectedEstilo2;
        public AlteracionEstiloEnt SelectedEstilo2{ get { return selectedEstilo2; } set { SetProperty(ref selectedEstilo2, value); } }
        private AlteracionEstiloEnt selectedEstilo3;
        public AlteracionEstiloEnt SelectedEstilo3{ get { return selectedEstilo3; } set { SetProperty(ref selectedEstilo3, value); } }
        private ObservableCollection<MineralEnt> minerales;
        /// <summary>
        /// Minerals in the same arrangement as the lists above. MineralesAux holds the placeholder,
        /// and every mineral slot is optional when saving.
        /// </summary>
        public ObservableCollection<MineralEnt> Minerales{ get { return minerales; } set { SetProperty(ref minerales, value); } }
        private ObservableCollection<MineralEnt> mineralesAux;
        public ObservableCollection<MineralEnt> MineralesAux{ get { return mineralesAux; } set { SetProperty(ref mineralesAux, value); } }
        private MineralEnt selectedMineral1;
        public MineralEnt SelectedMineral1{ get { return selectedMineral1; } set { SetProperty(ref selectedMineral1, value); } }
        private MineralEnt selectedMineral2;
        public MineralEnt SelectedMineral2{ get { return selectedMineral2; } set { SetProperty(ref selectedMineral2, value); } }
        private MineralEnt selectedMineral3;
        public MineralEnt SelectedMineral3{ get { return selectedMineral3; } set { SetProperty(ref selectedMineral3, value); } }
        private ObservableCollection<SistemaPrefijoEnt> magneticos;
        /// <summary>
        /// Magnetic options, sorted by vAbreviatura. The placeholder has no abbreviation, and the
        /// default string comparer orders null first, so the placeholder heads the list. The
        /// selected iIdSistemaPrefijo is stored as iIdMagnetico.
        /// </summary>
        public ObservableCollection<SistemaPrefijoEnt> Magneticos{ get { return magneticos; } set { SetProperty(ref magneticos, value); } }
        private SistemaPrefijoEnt selectedMagnetico;
        public SistemaPrefijoEnt SelectedMagnetico{ get { return selectedMagnetico; } set { SetProperty(ref selectedMagnetico, value); } }
        private ObservableCollection<SistemaPrefijoEnt> densidadesF;
        /// <summary>
        /// Fracture density options, built like Magneticos with a placeholder that sorts first. The
        /// selected prefix id is stored as iIdDensidadFracturacion.
        /// </summary>
        public ObservableCollection<SistemaPrefijoEnt> DensidadesF{ get { return densidadesF; } set { SetProperty(ref densidadesF, value); } }
        private SistemaPrefijoEnt selectedDensidadFractu;
        public SistemaPrefijoEnt SelectedDensidadFractu{ get { return selectedDensidadFractu; } set { SetProperty(ref selectedDensidadFractu, value); } }
        private ObservableCollection<SistemaPrefijoEnt> meteorizaciones;
        /// <summary>
        /// Weathering options. The selected prefix id is stored as iIdMeteorizacion, or null when
        /// nothing is selected.
        /// </summary>
        public ObservableCollection<SistemaPrefijoEnt> Meteorizaciones{ get { return meteorizaciones; } set { SetProperty(ref meteorizaciones, value); } }
        private SistemaPrefijoEnt selectedMeteorizacion;
        public SistemaPrefijoEnt SelectedMeteorizacion{ get { return selectedMeteorizacion; } set { SetProperty(ref selectedMeteorizacion, value); } }
        private string observacion = string.Empty;
        public string Observacion{ get { return observacion; } set { SetProperty(ref observacion, value); } }
        private string susceptibi = string.Empty;
        /// <summary>
        /// Magnetic susceptibility as text. It is optional; when blank, the saved
        /// fSusceptibilidadMagnetica is 0 rather than null.
        /// </summary>
        public string Susceptibi{ get { return susceptibi; } set { SetProperty(ref susceptibi, value); } }
        private string porcentajeVenilla = string.Empty;
        /// <summary>
        /// Vein percentage as text. When blank it is saved as null. When filled, it must parse and
        /// lie in (0, 100].
        /// </summary>
        public string PorcentajeVenilla{ get { return porcentajeVenilla; } set { SetProperty(ref porcentajeVenilla, value); } }
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        /// <summary>
        /// Record types from the CONTROL_CALIDAD_SONDAJE_PERFORACION entity. They are taken from
        /// Prefijos after Prefijos is loaded.
        /// </summary>
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro { get { return tiposRegistro; } set { SetProperty(ref tiposRegistro, value); } }

        private SistemaPrefijoEnt selectedTiposRegistro;
        /// <summary>
        /// Setting a non-null type rebuilds Opciones from Prefijos for that type's
        /// iIdSistemaPrefijo. Setting null leaves Opciones unchanged.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null)
                {
                    Opciones = Helpers.Extensions.ToObservableCollection(new General().obtenerOpcionesSondajeLogueo(Prefijos, SelectedTiposRegistro.iIdSistemaPrefijo));
                    // Resets the option only for a real change of type. Example: auxTipo is
                    // SONDAJE_LOGUEO and the user picks another type, so the first option of the
                    // new list is selected, and the SelectedOpcion setter then navigates to it.
                    if (auxTipo != null && auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                    {
                        SelectedOpcion = Opciones.FirstOrDefault();
                    }
                }
            }
        }
        private ObservableCollection<SistemaPrefijoEnt> opciones;
        /// <summary>
        /// Options of the chosen record type, produced by obtenerOpcionesSondajeLogueo. OnAppearing
        /// reads the backing field right after setting SelectedTiposRegistro, so that setter must
        /// have run by then.
        /// </summary>
        public ObservableCollection<SistemaPrefijoEnt> Opciones { get { return opciones; } set { SetProperty(ref opciones, value); } }

        private SistemaPrefijoEnt selectedOpcion;
        /// <summary>
        /// Selecting an option opens the page for that option through NavigateTo.ToSondajePage,
        /// passing the current page and CurrentSondaje along with it.
        /// </summary>
        public SistemaPrefijoEnt SelectedOpcion
        {
            get { return selectedOpcion; }
            set
            {
                SetProperty(ref selectedOpcion, value);
                // aux is updated before navigating. A later assignment of the same value therefore
                // fails the != test, and the same page is not pushed twice.
                if (aux != SelectedOpcion && SelectedOpcion != null)
                {
                    aux = SelectedOpcion;
                    NavigateTo.ToSondajePage(this.page, SelectedOpcion, CurrentSondaje);
                }                
            }
        }
        private ObservableCollection<AlteracionInterpretadaEnt> alteracionesInterpretadas;
        /// <summary>
        /// Interpreted alterations. The placeholder is added before filtering, so this single list
        /// already contains it and no separate Aux list exists.
        /// </summary>
        public ObservableCollection<AlteracionInterpretadaEnt> AlteracionesInterpretadas { get { return alteracionesInterpretadas; } set { SetProperty(ref alteracionesInterpretadas, value); } }

        private AlteracionInterpretadaEnt selectedInterpretada;
        /// <summary>
        /// Optional interpreted alteration. A null selection, or the placeholder, gives a null
        /// iIdAlteracionInterpretada.
        /// </summary>
        public AlteracionInterpretadaEnt SelectedInterpretada
        {
            get { return selectedInterpretada; }
            set { SetProperty(ref selectedInterpretada, value); }
        }

        /// <summary>
        /// Sondaje being logged. It supplies iIdSondaje, vSondaje, fVersion, bEsRelogueo,
        /// PreviusPage and the scale fields that the save and delete flows read and update.
        /// </summary>
        public SondajeEnt CurrentSondaje { get; set; }
        /// <summary>
        /// Null means a new interval: menu code 1 is raised and Desde is proposed. Non-null means
        /// editing: menu code 2 is raised, the form is filled, updates keep this record's id, and
        /// delete becomes possible.
        /// </summary>
        public LogueoAlteracionEnt CurrentLogueoAlteracion { get; set; }
        /// <summary>
        /// Bundle of intervals, photos and photo partitions for the current version. It is handed
        /// to ListEnvioSondajesAlteracionDigitalPage. OnAppearing builds it only when editing, and
        /// save and delete rebuild it before opening that page.
        /// </summary>
        public EnviarSondajesEnt CurrentEnvioSondaje { get; set; }
        private string vSondaje = string.Empty;
        /// <summary>
        /// Sondaje code for display, copied from CurrentSondaje.vSondaje in OnAppearing.
        /// </summary>
        public string VSondaje { get { return vSondaje; } set { SetProperty(ref vSondaje, value); } }

        /// <summary>
        /// Description texts of the loaded selections, set only when editing an existing interval.
        /// Each is assigned only when the selected item exists and has a non-null id. A slot
        /// resolved to the placeholder, or to nothing, therefore keeps an empty text.
        /// </summary>
        public string alteracion1Text = string.Empty;
        public string Alteracion1Text { get { return alteracion1Text; } set { SetProperty(ref alteracion1Text, value); } }
        public string intensidad1Text = string.Empty;
        public string Intensidad1Text { get { return intensidad1Text; } set { SetProperty(ref intensidad1Text, value); } }
        public string estilo1Text = string.Empty;
        public string Estilo1Text { get { return estilo1Text; } set { SetProperty(ref estilo1Text, value); } }
        public string mineral1Text = string.Empty;
        public string Mineral1Text { get { return mineral1Text; } set { SetProperty(ref mineral1Text, value); } }
        public string alteracion2Text = string.Empty;
        public string Alteracion2Text { get { return alteracion2Text; } set { SetProperty(ref alteracion2Text, value); } }
        public string intensidad2Text = string.Empty;
        public string Intensidad2Text { get { return intensidad2Text; } set { SetProperty(ref intensidad2Text, value); } }
        public string estilo2Text = string.Empty;
        public string Estilo2Text { get { return estilo2Text; } set { SetProperty(ref estilo2Text, value); } }
        public string mineral2Text = string.Empty;
        public string Mineral2Text { get { return mineral2Text; } set { SetProperty(ref mineral2Text, value); } }
        public string alteracion3Text = string.Empty;
        public string Alteracion3Text { get { return alteracion3Text; } set { SetProperty(ref alteracion3Text, value); } }
        public string intensidad3Text = string.Empty;
        public string Intensidad3Text { get { return intensidad3Text; } set { SetProperty(ref intensidad3Text, value); } }
        public string estilo3Text = string.Empty;
        public string Estilo3Text { get { return estilo3Text; } set { SetProperty(ref estilo3Text, value); } }
        public string mineral3Text = string.Empty;
        public string Mineral3Text { get { return mineral3Text; } set { SetProperty(ref mineral3Text, value); } }
        public string magneticoText = string.Empty;
        public string MagneticoText { get { return magneticoText; } set { SetProperty(ref magneticoText, value); } }
        public string densidadText = string.Empty;
        public string DensidadText { get { return densidadText; } set { SetProperty(ref densidadText, value); } }
        public string meteorizacionText = string.Empty;
        public string MeteorizacionText { get { return meteorizacionText; } set { SetProperty(ref meteorizacionText, value); } }
        public string alteracionInterpretadaText = string.Empty;
        public string AlteracionInterpretadaText { get { return alteracionInterpretadaText; } set { SetProperty(ref alteracionInterpretadaText, value); } }

        #endregion
        #region "PROPIEDADES DE TEXTO"
        /// <summary>
        /// Localized labels from Idiomas. Opciones and NroSondaje get a trailing ": ", while Desde
        /// and Hasta get " (*)" because they are the required numeric fields.
        /// </summary>
        public string TitOpciones { get { return string.Concat($"{Idiomas.TitOpciones}", ": "); } }
        public string TitNroSondaje { get { return string.Concat($"{Idiomas.TitNroSondaje}", ": "); } }
        public string TitDesde { get { return string.Concat($"{Idiomas.TitDesde}", " (*)"); } }
        public string TitHasta { get { return string.Concat($"{Idiomas.TitHasta}", " (*)"); } }
        public string TitAlteracion { get { return string.Concat($"{ Idiomas.TitAlteracion }"); } }
        public string TitSelAlteracion { get { return string.Concat($"{ Idiomas.TitSelAlteracion }"); } }
        public string TitIntensidad { get { return string.Concat($"{ Idiomas.TitIntensidad }"); } }
        public string TitSelIntensidad { get { return string.Concat($"{ Idiomas.TitSelIntensidad }"); } }
        public string TitEstilon { get { return string.Concat($"{ Idiomas.TitEstilon }"); } }
        public string TitSelEstilo { get { return string.Concat($"{ Idiomas.TitSelEstilo }"); } }
        public string TitMineral { get { return string.Concat($"{ Idiomas.TitMineral }"); } }
        public string TitSelMineral { get { return string.Concat($"{ Idiomas.TitSelMineral }"); } }
        public string TitMagnetico { get { return string.Concat($"{ Idiomas.TitMagnetico }"); } }
        public string TitSelMagnetico { get { return string.Concat($"{ Idiomas.TitSelMagnetico }"); } }
        public string TitSusceptibilidadMagnetica { get { return string.Concat($"{ Idiomas.TitSusceptibilidadMagnetica }"); } }
        public string TitDensidadFracturacion { get { return string.Concat($"{ Idiomas.TitDensidadFracturacion }"); } }
        public string TitSelDensidadFracturacion { get { return string.Concat($"{ Idiomas.TitSelDensidadFracturacion }"); } }
        public string TitMeteorizacion { get { return string.Concat($"{ Idiomas.TitMeteorizacion }"); } }
        public string TitSelMeteorizacion { get { return string.Concat($"{ Idiomas.TitSelMeteorizacion }"); } }
        public string TitVenilla { get { return string.Concat($"{ Idiomas.TitVenilla }"); } }
        public string TitObservacion { get { return string.Concat($"{ Idiomas.TitObservacion }"); } }
        public string TitAlteracionInterpretada { get { return Idiomas.TitAlteracionInterpretada; } }
        public string TitSelAlteracionInterpretada { get { return Idiomas.TitSelAlteracionInterpretada; } }
        /// <summary>
        /// IsEnabledVersion is constant false, so this label always takes the first branch and
        /// shows "Versión: " followed by CurrentSondaje.fVersion. It therefore needs CurrentSondaje
        /// to be set before the view binds to it.
        /// </summary>
        public string TitVersionSondaje { get { return !IsEnabledVersion ? string.Concat($"Versión: {CurrentSondaje.fVersion}") : string.Concat($"Versión: "); } }
        /// <summary>
        /// Constant flags for the version field: it is always visible and never editable.
        /// </summary>
        public bool IsVisibleVersion { get { return true; } }
        public bool IsEnabledVersion { get { return false; } }
        #endregion
        #region "CONSTRUCTOR"
        /// <summary>
        /// Creates the SQLite services and empty instances of several picker collections, so those
        /// bindings see empty lists before OnAppearing loads data. Minerales, the Aux lists,
        /// TiposRegistro and Opciones stay null until loading.
        /// </summary>
        public EnvioSondajesAlteracionViewModel(Page page) : base(page)
        {
            Title = Helpers.Idiomas.TitSondajes;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            _sqliteServiceSondajeFotoEnt = new SqliteServiceSondajeFotoEnt();
            _sqliteServiceSondajeFotoParticionEnt = new SqliteServiceSondajeFotoParticionEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceAlteracionEnt = new SqliteServiceAlteracionEnt();
            _sqliteServiceMineralEnt = new SqliteServiceMineralEnt();
            _sqliteServiceAlteracionIntensidadEnt = new SqliteServiceAlteracionIntensidadEnt();
            _sqliteServiceAlteracionEstiloEnt = new SqliteServiceAlteracionEstiloEnt();
            _sqliteServiceLogueoAlteracionEnt = new SqliteServiceLogueoAlteracionEnt();
            Prefijos = new List<SistemaPrefijoEnt>();
            Meteorizaciones = new ObservableCollection<SistemaPrefijoEnt>();
            Alteraciones = new ObservableCollection<AlteracionEnt>();
            Intensidades = new ObservableCollection<AlteracionIntensidadEnt>();
            Estilos = new ObservableCollection<AlteracionEstiloEnt>();
            Magneticos = new ObservableCollection<SistemaPrefijoEnt>();
            DensidadesF = new ObservableCollection<SistemaPrefijoEnt>();
        }
        #endregion

        #region "VIEW MODEL FUNCTIONS"

        /// <summary>
        /// Loads everything the form needs each time the page appears, unless the early-return
        /// guard below applies. It is async void, so callers cannot await it; errors are caught
        /// inside and shown in an alert. IsBusy covers the whole load and is cleared in finally.
        /// </summary>
        public async override void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // Returns at once when Variables.CurrentPage already holds this view model's name. An
            // appearance that follows without that value having changed therefore neither reloads
            // the catalogs nor overwrites what the user has typed.
            if (Variables.CurrentPage == nameof(EnvioSondajesAlteracionViewModel)) return;
            Variables.CurrentPage = nameof(EnvioSondajesAlteracionViewModel);

            IsBusy = true;
            try
            {
                // Colour scratch values, used only by the offline edit path when it turns an
                // alteration's RGB components into a hex string.
                int r = 0, g = 0, b = 0;
                string colorHexa = string.Empty;
                // Tells subscribers which menu to show: 1 for a new interval, 2 for editing an
                // existing one. With no subscriber the null-conditional call does nothing.
                if(CurrentLogueoAlteracion == null)
                {
                    onOptionsMenu?.Invoke(1);
                }
                else
                {
                    onOptionsMenu?.Invoke(2);
                }
                VSondaje = CurrentSondaje.vSondaje;
                EnviarSondajesEnt envioSondaje;
                if (Variables.OnLine)
                {
                    // Online, Prefijos is rebuilt from the quality-control record types plus the
                    // UNIDAD_LITHOLOGICA prefixes. obtenerOpcionesSondajeLogueo then receives both
                    // groups when the type is selected.
                    Prefijos = new List<SistemaPrefijoEnt>();
                    var resultPrefijoSistemaEntidad = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (long)SistemaEntidadEnt.EnumSistemaEntidad.CONTROL_CALIDAD_SONDAJE_PERFORACION, "es-PE");
                    foreach (var item in resultPrefijoSistemaEntidad)
                    {
                        Prefijos.Add(item);
                    }
                    resultPrefijoSistemaEntidad = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (long)SistemaEntidadEnt.EnumSistemaEntidad.UNIDAD_LITHOLOGICA, "es-PE");
                    foreach (var item in resultPrefijoSistemaEntidad)
                    {
                        Prefijos.Add(item);
                    }
                    await Task.Delay(500);
                    // Order matters here. The type is set first, while auxTipo may still be null,
                    // which fills Opciones without resetting the option. auxTipo then remembers
                    // the type. aux is set to the alteration option before SelectedOpcion, so that
                    // assignment finds aux equal to the value and stays on this page.
                    TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == (long)SistemaEntidadEnt.EnumSistemaEntidad.CONTROL_CALIDAD_SONDAJE_PERFORACION).ToObservableCollection();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (long)SistemaPrefijoEnt.EnumSistemaPrefijo.SONDAJE_LOGUEO).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;
                    // If SelectedTiposRegistro found no SONDAJE_LOGUEO entry on the first
                    // appearance, the setter never filled opciones. This call then throws, the
                    // catch below shows the message, and loading ends.
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == (long)SistemaPrefijoEnt.EnumSistemaPrefijo.SONDAJE_LOGUEO_ALTERACION).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == (long)SistemaPrefijoEnt.EnumSistemaPrefijo.SONDAJE_LOGUEO_ALTERACION).FirstOrDefault();

                    // Alteraciones is built before the placeholder is appended, and
                    // AlteracionesAux after, so only the Aux list shows the MsgInitPicker item.
                    // This local list keeps inactive items and the placeholder, and the edit
                    // branch looks up the first alteration in it. The same sequence repeats for
                    // intensities, minerals and styles.
                    List<AlteracionEnt> alteraciones = await processDataServer.GetAllAlteracion(Variables.CurrentSede, "es-PE");
                    Alteraciones = alteraciones.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
                    alteraciones.Add(new AlteracionEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    AlteracionesAux = alteraciones.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    List<AlteracionIntensidadEnt> intensidades = await processDataServer.GetAllAlteracionIntensidad(Variables.CurrentSede, "es-PE");
                    Intensidades = intensidades.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
                    intensidades.Add(new AlteracionIntensidadEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    IntensidadesAux = intensidades.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    List<MineralEnt> minerales = await processDataServer.GetAllMineral(Variables.CurrentSede, "es-PE");
                    Minerales = minerales.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
                    minerales.Add(new MineralEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true});
                    MineralesAux = minerales.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    List<AlteracionEstiloEnt> estilos = await processDataServer.GetAllAlteracionEstilo(Variables.CurrentSede, "es-PE");
                    Estilos = estilos.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
                    estilos.Add(new AlteracionEstiloEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    EstilosAux = estilos.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    List<AlteracionInterpretadaEnt> alteracionesInterpretadaEnt = await processDataServer.GetAllAlteracionInterpretada(Variables.CurrentSede, "es-PE");
                    alteracionesInterpretadaEnt.Add(new AlteracionInterpretadaEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    AlteracionesInterpretadas = alteracionesInterpretadaEnt.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    resultPrefijoSistemaEntidad = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (long)SistemaEntidadEnt.EnumSistemaEntidad.MAGNETICO_LOGUEO_ALTERACION, "es-PE");
                    // The placeholder gets this entity's iIdSistemaEntidad so that it survives the
                    // entity filter on the next line. With no vAbreviatura, it sorts first under
                    // OrderBy.
                    resultPrefijoSistemaEntidad.Add(new SistemaPrefijoEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = (long)SistemaEntidadEnt.EnumSistemaEntidad.MAGNETICO_LOGUEO_ALTERACION });
                    Magneticos = resultPrefijoSistemaEntidad.Where(x => x.bActivo && x.iIdSistemaEntidad == (long)SistemaEntidadEnt.EnumSistemaEntidad.MAGNETICO_LOGUEO_ALTERACION).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    resultPrefijoSistemaEntidad = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (long)SistemaEntidadEnt.EnumSistemaEntidad.DENSIDAD_FRACTURACION_LOGUEO_ALTERACION, "es-PE");
                    resultPrefijoSistemaEntidad.Add(new SistemaPrefijoEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = (long)SistemaEntidadEnt.EnumSistemaEntidad.DENSIDAD_FRACTURACION_LOGUEO_ALTERACION });
                    DensidadesF = resultPrefijoSistemaEntidad.Where(x => x.bActivo && x.iIdSistemaEntidad == (long)SistemaEntidadEnt.EnumSistemaEntidad.DENSIDAD_FRACTURACION_LOGUEO_ALTERACION).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    resultPrefijoSistemaEntidad = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (long)SistemaEntidadEnt.EnumSistemaEntidad.MAGNETICO_LOGUEO_ALTERACION, "es-PE");
                    Meteorizaciones = resultPrefijoSistemaEntidad.Where(x => x.bActivo && x.iIdSistemaEntidad == (long)SistemaEntidadEnt.EnumSistemaEntidad.MAGNETICO_LOGUEO_ALTERACION).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                    
                    // Editing: every control is filled from CurrentLogueoAlteracion. Before this
                    // point, the catalogs and option lists must have been loaded.
                    if (CurrentLogueoAlteracion != null)
                    {
                        // The bounds are turned into text with the current culture, and auxDesde
                        // and auxHasta keep those same strings. Validation re-formats the parsed
                        // numbers the same way, so an untouched 12.5 compares equal and skips the
                        // overlap check.
                        Desde = CurrentLogueoAlteracion.fDesde.ToString();
                        Hasta = CurrentLogueoAlteracion.fHasta.ToString();
                        auxDesde = Desde;
                        auxHasta = Hasta;

                        SelectedAlteracion1 = alteraciones.Where(x => x.iIdAlteracion == CurrentLogueoAlteracion.iIdAlteracion1).FirstOrDefault();
                        // Slots 2 and 3 are looked up in the Aux lists. A record whose second
                        // alteration id is null matches the placeholder, whose id is also null, so
                        // the picker shows the placeholder instead of staying empty. An id missing
                        // from the active list yields null.
                        SelectedAlteracion2 = AlteracionesAux.Where(x => x.iIdAlteracion == CurrentLogueoAlteracion.iIdAlteracion2).FirstOrDefault();
                        SelectedAlteracion3 = AlteracionesAux.Where(x => x.iIdAlteracion == CurrentLogueoAlteracion.iIdAlteracion3).FirstOrDefault();

                        SelectedIntensidad1 = intensidades.Where(x => x.iIdAlteracionIntensidad == CurrentLogueoAlteracion.iIdAlteracionIntensidad1).FirstOrDefault();
                        SelectedIntensidad2 = IntensidadesAux.Where(x => x.iIdAlteracionIntensidad == CurrentLogueoAlteracion.iIdAlteracionIntensidad2).FirstOrDefault();
                        SelectedIntensidad3 = IntensidadesAux.Where(x => x.iIdAlteracionIntensidad == CurrentLogueoAlteracion.iIdAlteracionIntensidad3).FirstOrDefault();

                        SelectedEstilo1 = estilos.Where(x => x.iIdAlteracionEstilo == CurrentLogueoAlteracion.iIdAlteracionEstilo1).FirstOrDefault();
                        SelectedEstilo2 = EstilosAux.Where(x => x.iIdAlteracionEstilo == CurrentLogueoAlteracion.iIdAlteracionEstilo2).FirstOrDefault();
                        SelectedEstilo3 = EstilosAux.Where(x => x.iIdAlteracionEstilo == CurrentLogueoAlteracion.iIdAlteracionEstilo3).FirstOrDefault();

                        SelectedMineral1 = minerales.Where(x => x.iIdMineral == CurrentLogueoAlteracion.iIdMineral1).FirstOrDefault();
                        SelectedMineral2 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoAlteracion.iIdMineral2).FirstOrDefault();
                        SelectedMineral3 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoAlteracion.iIdMineral3).FirstOrDefault();

                        // Magnetic, fracture density, weathering and interpreted picks are matched
                        // on the prefix or interpreted id. FirstOrDefault leaves the picker empty
                        // when no match exists. Numbers are copied as text with the current
                        // culture.
                        SelectedMagnetico = Magneticos.Where(x => x.iIdSistemaPrefijo == CurrentLogueoAlteracion.iIdMagnetico).FirstOrDefault();
                        Susceptibi = CurrentLogueoAlteracion.fSusceptibilidadMagnetica.ToString();
                        PorcentajeVenilla = CurrentLogueoAlteracion.fPorcentajeVenilla.ToString();

                        SelectedDensidadFractu = DensidadesF.Where(x => x.iIdSistemaPrefijo == CurrentLogueoAlteracion.iIdDensidadFracturacion).FirstOrDefault();
                        SelectedMeteorizacion = Meteorizaciones.Where(x => x.iIdSistemaPrefijo == CurrentLogueoAlteracion.iIdMeteorizacion).FirstOrDefault();

                        Observacion = CurrentLogueoAlteracion.vObservacion;
                        SelectedInterpretada = AlteracionesInterpretadas.Where(x => x.iIdAlteracionInterpretada == CurrentLogueoAlteracion.iIdAlteracionInterpretada).FirstOrDefault();

                        if (SelectedAlteracion1 != null && SelectedAlteracion1.iIdAlteracion != null) Alteracion1Text = SelectedAlteracion1.vDescripcion;
                        if (SelectedIntensidad1 != null && SelectedIntensidad1.iIdAlteracionIntensidad != null)
                        {
                            Intensidad1Text = SelectedIntensidad1.vDescripcion;
                        }
                        if (SelectedEstilo1 != null && SelectedEstilo1.iIdAlteracionEstilo != null) Estilo1Text = SelectedEstilo1.vDescripcion;
                        if (SelectedMineral1 != null && SelectedMineral1.iIdMineral != null) Mineral1Text = SelectedMineral1.vDescripcion;

                        if (SelectedAlteracion2 != null && SelectedAlteracion2.iIdAlteracion != null) Alteracion2Text = SelectedAlteracion2.vDescripcion;
                        if (SelectedIntensidad2 != null && SelectedIntensidad2.iIdAlteracionIntensidad != null) Intensidad2Text = SelectedIntensidad2.vDescripcion;
                        if (SelectedEstilo2 != null && SelectedEstilo2.iIdAlteracionEstilo != null) Estilo2Text = SelectedEstilo2.vDescripcion;
                        if (SelectedMineral2 != null && SelectedMineral2.iIdMineral != null) Mineral2Text = SelectedMineral2.vDescripcion;

                        if (SelectedAlteracion3 != null && SelectedAlteracion3.iIdAlteracion != null) Alteracion3Text = SelectedAlteracion3.vDescripcion;
                        if (SelectedIntensidad3 != null && SelectedIntensidad3.iIdAlteracionIntensidad != null) Intensidad3Text = SelectedIntensidad3.vDescripcion;
                        if (SelectedEstilo3 != null && SelectedEstilo3.iIdAlteracionEstilo != null) Estilo3Text = SelectedEstilo3.vDescripcion;
                        if (SelectedMineral3 != null && SelectedMineral3.iIdMineral != null) Mineral3Text = SelectedMineral3.vDescripcion;

                        if (SelectedMagnetico != null && SelectedMagnetico.iIdSistemaPrefijo != null) MagneticoText = SelectedMagnetico.vDescripcion;
                        if (SelectedDensidadFractu != null && SelectedDensidadFractu.iIdSistemaPrefijo != null) DensidadText = SelectedDensidadFractu.vDescripcion;
                        if (SelectedMeteorizacion != null && SelectedMeteorizacion.iIdSistemaPrefijo != null) MeteorizacionText = SelectedMeteorizacion.vDescripcion;
                        if (SelectedInterpretada != null && SelectedInterpretada.iIdAlteracionInterpretada != null) AlteracionInterpretadaText = SelectedInterpretada.vDescripcion;

                        // Builds the bundle for the digital log page from the server: all
                        // intervals of this sondaje and version, sorted by fDesde, plus photos and
                        // photo partitions. lstHastaTramo is left empty.
                        envioSondaje = new EnviarSondajesEnt();
                        envioSondaje.SondajesLogueoAlteracion = new List<LogueoAlteracionEnt>();
                        envioSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                        envioSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                        envioSondaje.lstHastaTramo = new List<hastaTramo>();
                        List<LogueoAlteracionEnt> result = await processDataServer.GetAllLogueoAlteracionVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                        foreach (var item in result)
                        {
                            // The server supplies colorHexa. Items without one get "White" with
                            // hasColorHexa false, so the view can tell an assigned colour from the
                            // default.
                            if (item.colorHexa != null)
                            {
                                item.hasColorHexa = true;
                            }
                            else
                            {
                                item.colorHexa = "White";
                                item.hasColorHexa = false;
                            }
                        }
                        List<SondajeFotoEnt> resultFoto = await processDataServer.GetAllSondajeFoto(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
                        List<SondajeFotoParticionEnt> resultFotoParticion = await processDataServer.GetAllSondajeFotoParticion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), null, "es-PE");
                        envioSondaje.SondajesLogueoAlteracion = result.OrderBy(x => x.fDesde).ToList();
                        envioSondaje.SondajeFoto = resultFoto;
                        envioSondaje.SondajeFotoParticion = resultFotoParticion;
                        CurrentEnvioSondaje = envioSondaje;
                    }
                    else
                    {
                        // New interval online: Desde is proposed as the fHasta of the deepest
                        // interval in this version. Example: intervals 0–3.5 and 3.5–7.2 give
                        // Desde "7.2". With no intervals, Desde becomes "0".
                        List<LogueoAlteracionEnt> allSondajes = await processDataServer.GetAllLogueoAlteracionVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                        LogueoAlteracionEnt result = allSondajes.OrderByDescending(x => x.fHasta).FirstOrDefault();

                        if (allSondajes.Count < 1)
                        {
                            Desde = "0";
                        }

                        if (result != null)
                        {
                            Desde = result.fHasta.ToString();
                        }
                    }
                }
                else
                {
                    // Offline: Prefijos and TiposRegistro come from the local prefix table. The
                    // type, auxTipo, aux and option are then set in the same order as online, for
                    // the same reason.
                    await FillTiposRegistro();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (long)SistemaPrefijoEnt.EnumSistemaPrefijo.SONDAJE_LOGUEO).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == (long)SistemaPrefijoEnt.EnumSistemaPrefijo.SONDAJE_LOGUEO_ALTERACION).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == (long)SistemaPrefijoEnt.EnumSistemaPrefijo.SONDAJE_LOGUEO_ALTERACION).FirstOrDefault();
                    // The catalog fills run before the edit lookups below, because those lookups
                    // read the lists these calls produce.
                    await FillAlteraciones();
                    await FillIntensidades();
                    await FillMinerales();
                    await FillEstilos();
                    await FillAlteracionInterpretada();
                    // FillMagneticoAndDensidades appends placeholders into Prefijos, and
                    // FillMeteorizacion reads Prefijos afterwards. Both need FillTiposRegistro to
                    // have loaded Prefijos first.
                    FillMagneticoAndDensidades();
                    FillMeteorizacion();
                    if (CurrentLogueoAlteracion != null)
                    {
                        Desde = CurrentLogueoAlteracion.fDesde.ToString();
                        Hasta = CurrentLogueoAlteracion.fHasta.ToString();
                        auxDesde = Desde;
                        auxHasta = Hasta;
                        // Slot 1 is searched in the alteraciones backing field. Here that field
                        // holds the active list without a placeholder, unlike the online branch,
                        // which searches the local list. Slots 2 and 3 use the Aux fields.
                        SelectedAlteracion1 = alteraciones.Where(x => x.iIdAlteracion == CurrentLogueoAlteracion.iIdAlteracion1).FirstOrDefault();
                        SelectedAlteracion2 = alteracionesAux.Where(x => x.iIdAlteracion == CurrentLogueoAlteracion.iIdAlteracion2).FirstOrDefault();
                        SelectedAlteracion3 = alteracionesAux.Where(x => x.iIdAlteracion == CurrentLogueoAlteracion.iIdAlteracion3).FirstOrDefault();

                        SelectedIntensidad1 = intensidades.Where(x => x.iIdAlteracionIntensidad == CurrentLogueoAlteracion.iIdAlteracionIntensidad1).FirstOrDefault();
                        SelectedIntensidad2 = intensidadesAux.Where(x => x.iIdAlteracionIntensidad == CurrentLogueoAlteracion.iIdAlteracionIntensidad2).FirstOrDefault();
                        SelectedIntensidad3 = intensidadesAux.Where(x => x.iIdAlteracionIntensidad == CurrentLogueoAlteracion.iIdAlteracionIntensidad3).FirstOrDefault();

                        SelectedEstilo1 = estilos.Where(x => x.iIdAlteracionEstilo == CurrentLogueoAlteracion.iIdAlteracionEstilo1).FirstOrDefault();
                        SelectedEstilo2 = estilosAux.Where(x => x.iIdAlteracionEstilo == CurrentLogueoAlteracion.iIdAlteracionEstilo2).FirstOrDefault();
                        SelectedEstilo3 = estilosAux.Where(x => x.iIdAlteracionEstilo == CurrentLogueoAlteracion.iIdAlteracionEstilo3).FirstOrDefault();

                        SelectedMineral1 = minerales.Where(x => x.iIdMineral == CurrentLogueoAlteracion.iIdMineral1).FirstOrDefault();
                        SelectedMineral2 = mineralesAux.Where(x => x.iIdMineral == CurrentLogueoAlteracion.iIdMineral2).FirstOrDefault();
                        SelectedMineral3 = mineralesAux.Where(x => x.iIdMineral == CurrentLogueoAlteracion.iIdMineral3).FirstOrDefault();

                        SelectedMagnetico = magneticos.Where(x => x.iIdSistemaPrefijo == CurrentLogueoAlteracion.iIdMagnetico).FirstOrDefault();
                        Susceptibi = CurrentLogueoAlteracion.fSusceptibilidadMagnetica.ToString();
                        PorcentajeVenilla = CurrentLogueoAlteracion.fPorcentajeVenilla.ToString();

                        SelectedDensidadFractu = densidadesF.Where(x => x.iIdSistemaPrefijo == CurrentLogueoAlteracion.iIdDensidadFracturacion).FirstOrDefault();
                        SelectedMeteorizacion = meteorizaciones.Where(x => x.iIdSistemaPrefijo == CurrentLogueoAlteracion.iIdMeteorizacion).FirstOrDefault();
                        Observacion = CurrentLogueoAlteracion.vObservacion;
                        SelectedInterpretada = AlteracionesInterpretadas.Where(x => x.iIdAlteracionInterpretada == CurrentLogueoAlteracion.iIdAlteracionInterpretada).FirstOrDefault();

                        if (SelectedAlteracion1 != null && SelectedAlteracion1.iIdAlteracion != null) Alteracion1Text = SelectedAlteracion1.vDescripcion;
                        if (SelectedIntensidad1 != null && SelectedIntensidad1.iIdAlteracionIntensidad != null) Intensidad1Text = SelectedIntensidad1.vDescripcion;
                        if (SelectedEstilo1 != null && SelectedEstilo1.iIdAlteracionEstilo != null) Estilo1Text = SelectedEstilo1.vDescripcion;
                        if (SelectedMineral1 != null && SelectedMineral1.iIdMineral != null) Mineral1Text = SelectedMineral1.vDescripcion;

                        if (SelectedAlteracion2 != null && SelectedAlteracion2.iIdAlteracion != null) Alteracion2Text = SelectedAlteracion2.vDescripcion;
                        if (SelectedIntensidad2 != null && SelectedIntensidad2.iIdAlteracionIntensidad != null) Intensidad2Text = SelectedIntensidad2.vDescripcion;
                        if (SelectedEstilo2 != null && SelectedEstilo2.iIdAlteracionEstilo != null) Estilo2Text = SelectedEstilo2.vDescripcion;
                        if (SelectedMineral2 != null && SelectedMineral2.iIdMineral != null) Mineral2Text = SelectedMineral2.vDescripcion;

                        if (SelectedAlteracion3 != null && SelectedAlteracion3.iIdAlteracion != null) Alteracion3Text = SelectedAlteracion3.vDescripcion;
                        if (SelectedIntensidad3 != null && SelectedIntensidad3.iIdAlteracionIntensidad != null) Intensidad3Text = SelectedIntensidad3.vDescripcion;
                        if (SelectedEstilo3 != null && SelectedEstilo3.iIdAlteracionEstilo != null) Estilo3Text = SelectedEstilo3.vDescripcion;
                        if (SelectedMineral3 != null && SelectedMineral3.iIdMineral != null) Mineral3Text = SelectedMineral3.vDescripcion;

                        if (SelectedMagnetico != null && SelectedMagnetico.iIdSistemaPrefijo != null) MagneticoText = SelectedMagnetico.vDescripcion;
                        if (SelectedDensidadFractu != null && SelectedDensidadFractu.iIdSistemaPrefijo != null) DensidadText = SelectedDensidadFractu.vDescripcion;
                        if (SelectedMeteorizacion != null && SelectedMeteorizacion.iIdSistemaPrefijo != null) MeteorizacionText = SelectedMeteorizacion.vDescripcion;
                        if (SelectedInterpretada != null && SelectedInterpretada.iIdAlteracionInterpretada != null) AlteracionInterpretadaText = SelectedInterpretada.vDescripcion;

                        envioSondaje = new EnviarSondajesEnt();
                        envioSondaje.SondajesLogueoAlteracion = new List<LogueoAlteracionEnt>();
                        envioSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                        envioSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                        envioSondaje.lstHastaTramo = new List<hastaTramo>();
                        // Local intervals of the sondaje, narrowed to the current fVersion. They
                        // are not sorted here, unlike the server path, which orders them by
                        // fDesde.
                        List<LogueoAlteracionEnt> result = await _sqliteServiceLogueoAlteracionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);
                        foreach (var item in result)
                        {
                            item.colorHexa = "White";
                            item.hasColorHexa = false;
                            // For each interval, its first alteration is looked up by
                            // iIdAlteracion1.Value, so every stored interval needs a first
                            // alteration. Its abbreviation becomes alteracion1Name.
                            var auxAlteracion = await _sqliteServiceAlteracionEnt.Get(new AlteracionEnt() { iIdAlteracion = item.iIdAlteracion1.Value });
                            r = 0; g = 0; b = 0; colorHexa = string.Empty;
                            if (auxAlteracion != null)
                            {
                                item.alteracion1Name = auxAlteracion.vAbreviatura;
                                // A colour is applied only when all three components are present.
                                // Each component is cast to int and written as two upper-case hex
                                // digits. Example: R 255, G 128, B 0 give "#FF8000". Otherwise the
                                // item keeps "White".
                                if (auxAlteracion.fColorR != null && auxAlteracion.fColorG != null && auxAlteracion.fColorB != null)
                                {
                                    r = (int)auxAlteracion.fColorR.Value;
                                    g = (int)auxAlteracion.fColorG.Value;
                                    b = (int)auxAlteracion.fColorB.Value;
                                    colorHexa = r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
                                    item.colorHexa = "#" + colorHexa;
                                    item.hasColorHexa = true;
                                }
                            }
                        }
                        List<SondajeFotoEnt> resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        List<SondajeFotoParticionEnt> resultFotoParticion = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        envioSondaje.SondajesLogueoAlteracion = result.ToList();
                        envioSondaje.SondajeFoto = resultFoto;
                        envioSondaje.SondajeFotoParticion = resultFotoParticion;
                        CurrentEnvioSondaje = envioSondaje;
                    }
                    else
                    {
                        // New interval offline: the same next-Desde proposal as online, computed
                        // over the local intervals of this version. Example: local intervals
                        // ending at 4 and 9.5 give Desde "9.5".
                        List<LogueoAlteracionEnt> result = await _sqliteServiceLogueoAlteracionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                        LogueoAlteracionEnt auxResult = result.OrderByDescending(x => x.fHasta).FirstOrDefault();

                        if (result.Count < 1)
                        {
                            Desde = "0";
                        }

                        if (auxResult != null)
                        {
                            Desde = auxResult.fHasta.ToString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure during loading, whether network, SQLite or a missing option list, is
                // shown with its message. The finally block still clears IsBusy, and the form
                // keeps whatever was set before the failure.
                await page.DisplayAlert(Idiomas.TitPelbefenError, e.Message, Idiomas.MsgOk);
            }
            finally { IsBusy = false; }
            return;
        }

        /// <summary>
        /// Saves the form. It returns true once validation passes and the chosen path runs to the
        /// end. Online, this includes the case where the server send reports failure, after that
        /// error has been shown. It returns false on the re-entrancy guard, on a validation or
        /// precondition failure, or on an exception.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            if (!EnEjecucion)
            {
                try
                {
                    EnEjecucion = true;
                    // The busy popup covers the whole save. Each early exit clears it before
                    // awaiting an alert so the dialog is not hidden, and the finally block clears
                    // it again together with EnEjecucion.
                    IsBusyPopUp = true;
                    if (await ValidateLogueoAlteracion())
                    {
                        LogueoAlteracionEnt logueoAlteracionEnt = new LogueoAlteracionEnt();
                        if (Variables.OnLine)
                        {
                            // Online preconditions are checked in this order: the sondaje must not
                            // be bBloqueado on the server, and it must already have at least one
                            // collar and one survey record. Each failed check alerts and returns
                            // false without sending anything.
                            List<SondajeEnt> lstSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                            List<SondajeCollarEnt> lstCollar = await processDataServer.GetAllSondajeCollar(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                            List<SondajeSurveyEnt> lstSurvey = await processDataServer.GetAllSondajeSurvey(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");

                            if (lstSondaje.Count > 0 && lstSondaje.FirstOrDefault().bBloqueado)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                return false;
                            }
                            if (lstCollar.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar), Idiomas.MsgOk);
                                return false;
                            }
                            if (lstSurvey.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitSurvey), Idiomas.MsgOk);
                                return false;
                            }

                            // A SynchronizationViewModel with no page is created only to call
                            // ServiceSendDataSondajeVersion. The payload is the sondaje itself
                            // plus the full interval list of its version.
                            SynchronizationViewModel sync = new SynchronizationViewModel(null);
                            EnviarSondajesEnt sendEnviarSondaje = new EnviarSondajesEnt();
                            SondajeEnt sondaje = new SondajeEnt();
                            sendEnviarSondaje.Sede = Variables.CurrentSede;
                            // The sondaje is read from the server again and flagged for this send.
                            // Status is set to true, SendTask to LOGUEO_ALTERACION, and fVersion
                            // and bEsRelogueo are copied from CurrentSondaje. If the lookup
                            // returned nothing, the next line throws and the catch reports it.
                            sondaje = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                            sondaje.Status = true;
                            sondaje.SendTask = (int)SynchronizationViewModel.SendValueSondaje.LOGUEO_ALTERACION;
                            sondaje.fVersion = CurrentSondaje.fVersion;
                            sondaje.bEsRelogueo = CurrentSondaje.bEsRelogueo;
                            sendEnviarSondaje.Sondaje = sondaje;
                            // The server receives every interval of this version, not just the
                            // edited one, so the current list is fetched first and then adjusted.
                            sendEnviarSondaje.SondajesLogueoAlteracion = await processDataServer.GetAllLogueoAlteracionVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                            if (CurrentLogueoAlteracion == null)
                            {
                                // New interval: it gets a fresh Guid, the current user as creator,
                                // GetCurrentDate as the creation date and no modification data,
                                // and it is appended to the list.
                                logueoAlteracionEnt = FillLogueoAlteracion(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                                sendEnviarSondaje.SondajesLogueoAlteracion.Add(logueoAlteracionEnt);
                            }
                            else
                            {
                                // Existing interval: its id, original creator and creation date
                                // are kept, and the current user and date become the modification
                                // data. The matching element is removed and the new version
                                // appended, which moves it to the end of the list. With no match,
                                // the edited record is not sent.
                                logueoAlteracionEnt = FillLogueoAlteracion(CurrentLogueoAlteracion.iIdLogueoAlteracion, CurrentLogueoAlteracion.vUsuarioCreacion, CurrentLogueoAlteracion.dFechaCreacion.Value, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                for (int i = 0; i < sendEnviarSondaje.SondajesLogueoAlteracion.Count; i++)
                                {
                                    if (sendEnviarSondaje.SondajesLogueoAlteracion[i].iIdLogueoAlteracion == logueoAlteracionEnt.iIdLogueoAlteracion)
                                    {
                                        sendEnviarSondaje.SondajesLogueoAlteracion.RemoveAt(i);
                                        sendEnviarSondaje.SondajesLogueoAlteracion.Add(logueoAlteracionEnt);
                                        break;
                                    }
                                }
                            }
                            bool resultSave = await sync.ServiceSendDataSondajeVersion(sendEnviarSondaje);

                            IsBusyPopUp = false;
                            // Only a successful send clears bEsRelogueo. The navigation below runs
                            // whether the send succeeded or failed.
                            if (resultSave)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitAlteracion), Idiomas.MsgOk);
                                CurrentSondaje.bEsRelogueo = false;
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                            }
                            // A save started from the alteration list page goes back to a new
                            // ListEnvioSondajesAlteracionPage. Otherwise the bundle is rebuilt
                            // from the server and the digital log page opens. Both branches push a
                            // page rather than pop.
                            if (CurrentSondaje.PreviusPage == nameof(ListEnvioSondajesAlteracionPage))
                            {
                                await page.Navigation.PushAsync(new ListEnvioSondajesAlteracionPage(CurrentSondaje));
                            }
                            else
                            {
                                string colorHexa = string.Empty;
                                EnviarSondajesEnt envioSondaje = new EnviarSondajesEnt();
                                envioSondaje.SondajesLogueoAlteracion = new List<LogueoAlteracionEnt>();
                                envioSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                                envioSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                                envioSondaje.lstHastaTramo = new List<hastaTramo>();
                                List<LogueoAlteracionEnt> result = await processDataServer.GetAllLogueoAlteracionVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                                foreach (var item in result)
                                {
                                    if (item.colorHexa != null)
                                    {
                                        item.hasColorHexa = true;
                                    }
                                    else
                                    {
                                        item.colorHexa = "White";
                                        item.hasColorHexa = false;
                                    }
                                }
                                List<SondajeFotoEnt> resultFoto = await processDataServer.GetAllSondajeFoto(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
                                List<SondajeFotoParticionEnt> resultFotoParticion = await processDataServer.GetAllSondajeFotoParticion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), null, "es-PE");
                                envioSondaje.SondajesLogueoAlteracion = result.OrderBy(x => x.fDesde).ToList();
                                envioSondaje.SondajeFoto = resultFoto;
                                envioSondaje.SondajeFotoParticion = resultFotoParticion;
                                CurrentEnvioSondaje = envioSondaje;

                                // Before the digital page opens, the scale is forced to the
                                // 20-metre prefix. EscalaText becomes 200 when it is zero or
                                // negative, and is then passed as the page's third argument.
                                CurrentSondaje.iIdEscala = (long)SistemaPrefijoEnt.EnumSistemaPrefijo.SONDAJE_ESCALA_20_METROS;
                                if (CurrentSondaje.EscalaText <= 0)
                                {
                                    CurrentSondaje.EscalaText = 200;
                                }
                                await page.Navigation.PushAsync(new ListEnvioSondajesAlteracionDigitalPage(CurrentSondaje, CurrentEnvioSondaje, CurrentSondaje.EscalaText));
                            }
                        }
                        else
                        {
                            // Offline preconditions: local collar and survey records must exist.
                            // Unlike the online path, no lock flag is checked.
                            var lstCollar = await new SqliteServiceSondajeCollarEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                            var lstSurvey = await new SqliteServiceSondajeSurveyEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                            if (lstCollar.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar), Idiomas.MsgOk);
                                return false;
                            }
                            if (lstSurvey.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitSurvey), Idiomas.MsgOk);
                                return false;
                            }

                            // Offline save writes only this interval. A new one is inserted with a
                            // fresh Guid, and an edited one is updated under its original id with
                            // its original creation data.
                            if (CurrentLogueoAlteracion == null)
                            {
                                logueoAlteracionEnt = FillLogueoAlteracion(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                                await _sqliteServiceLogueoAlteracionEnt.Insert(logueoAlteracionEnt);
                            }
                            else
                            {
                                logueoAlteracionEnt = FillLogueoAlteracion(CurrentLogueoAlteracion.iIdLogueoAlteracion, CurrentLogueoAlteracion.vUsuarioCreacion, CurrentLogueoAlteracion.dFechaCreacion.Value, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                await _sqliteServiceLogueoAlteracionEnt.Update(logueoAlteracionEnt);
                            }

                            // After the local write, AcutalizarSondajeVersion is called for
                            // CurrentSondaje and bEsRelogueo is cleared. The success alert is
                            // shown before any navigation.
                            await new General().AcutalizarSondajeVersion(CurrentSondaje);
                            CurrentSondaje.bEsRelogueo = false;
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitAlteracion), Idiomas.MsgOk);

                            if (CurrentSondaje.PreviusPage == nameof(ListEnvioSondajesAlteracionPage))
                            {
                                await page.Navigation.PushAsync(new ListEnvioSondajesAlteracionPage(CurrentSondaje));
                            }
                            else
                            {
                                // Rebuilds the bundle from SQLite for the digital page, using the
                                // same per-interval colour lookup as the offline edit load in
                                // OnAppearing.
                                int r = 0, g = 0, b = 0;
                                string colorHexa = string.Empty;
                                EnviarSondajesEnt envioSondaje = new EnviarSondajesEnt();
                                envioSondaje.SondajesLogueoAlteracion = new List<LogueoAlteracionEnt>();
                                envioSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                                envioSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                                envioSondaje.lstHastaTramo = new List<hastaTramo>();
                                List<LogueoAlteracionEnt> result = await _sqliteServiceLogueoAlteracionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                                result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);
                                foreach (var item in result)
                                {
                                    item.colorHexa = "White";
                                    item.hasColorHexa = false;
                                    var auxAlteracion = await _sqliteServiceAlteracionEnt.Get(new AlteracionEnt() { iIdAlteracion = item.iIdAlteracion1.Value });
                                    r = 0; g = 0; b = 0; colorHexa = string.Empty;
                                    if (auxAlteracion != null)
                                    {
                                        item.alteracion1Name = auxAlteracion.vAbreviatura;
                                        if (auxAlteracion.fColorR != null && auxAlteracion.fColorG != null && auxAlteracion.fColorB != null)
                                        {
                                            r = (int)auxAlteracion.fColorR.Value;
                                            g = (int)auxAlteracion.fColorG.Value;
                                            b = (int)auxAlteracion.fColorB.Value;
                                            colorHexa = r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
                                            item.colorHexa = "#" + colorHexa;
                                            item.hasColorHexa = true;
                                        }
                                    }
                                }
                                List<SondajeFotoEnt> resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                                List<SondajeFotoParticionEnt> resultFotoParticion = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                                envioSondaje.SondajesLogueoAlteracion = result.ToList();
                                envioSondaje.SondajeFoto = resultFoto;
                                envioSondaje.SondajeFotoParticion = resultFotoParticion;
                                CurrentEnvioSondaje = envioSondaje;

                                CurrentSondaje.iIdEscala = (long)SistemaPrefijoEnt.EnumSistemaPrefijo.SONDAJE_ESCALA_20_METROS;
                                if (CurrentSondaje.EscalaText <= 0)
                                {
                                    CurrentSondaje.EscalaText = 200;
                                }
                                await page.Navigation.PushAsync(new ListEnvioSondajesAlteracionDigitalPage(CurrentSondaje, CurrentEnvioSondaje, CurrentSondaje.EscalaText));
                            }
                        }
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from any step end here and are shown to the user. This includes a
                    // double.Parse failure in FillLogueoAlteracion or a failed server call. The
                    // method then falls through to return false.
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                }
                finally { IsBusyPopUp = false; EnEjecucion = false; }
            }
            return false;
        }

        /// <summary>
        /// Turns the current form state into a LogueoAlteracionEnt. The caller provides identity
        /// and audit data: a new Guid and creator for inserts, or the kept ones plus the modifier
        /// for updates. The new record always has bExportado false, bActivo true and the version of
        /// CurrentSondaje.
        /// </summary>
        private LogueoAlteracionEnt FillLogueoAlteracion(Guid id, string usuarioCreacion, DateTime fechaCreacion, string usuarioModif, DateTime? fechaModif)
        {
            AlteracionEnt SelectedAlteracion01 = SelectedAlteracion1;
            AlteracionEnt SelectedAlteracion02 = SelectedAlteracion2;
            AlteracionEnt SelectedAlteracion03 = SelectedAlteracion3;

            AlteracionIntensidadEnt SelectedIntensidad01 = SelectedIntensidad1;
            AlteracionIntensidadEnt SelectedIntensidad02 = SelectedIntensidad2;
            AlteracionIntensidadEnt SelectedIntensidad03 = SelectedIntensidad3;

            AlteracionEstiloEnt SelectedEstilo01 = SelectedEstilo1;
            AlteracionEstiloEnt SelectedEstilo02 = SelectedEstilo2;
            AlteracionEstiloEnt SelectedEstilo03 = SelectedEstilo3;

            MineralEnt SelectedMineral01 = SelectedMineral1;
            MineralEnt SelectedMineral02 = SelectedMineral2;
            MineralEnt SelectedMineral03 = SelectedMineral3;

            SistemaPrefijoEnt SelectedMagnetico1 = SelectedMagnetico;
            SistemaPrefijoEnt SelectedDensidadFractu1 = SelectedDensidadFractu;
            SistemaPrefijoEnt SelectedMeteorizacion1 = SelectedMeteorizacion;

            double susceptibiAux = 0;
            // Blank susceptibility becomes 0, while blank vein percentage becomes null, so the two
            // optional numbers are stored differently when left empty. Text goes through
            // ParseCultureString before double.Parse, and validation has already accepted it with
            // double.TryParse.
            if (!string.IsNullOrEmpty(Susceptibi.Trim()))
            {
                susceptibiAux = double.Parse(Susceptibi.ParseCultureString());
            }
            double? porcentajeVenillaAux;
            if (!string.IsNullOrEmpty(PorcentajeVenilla.Trim()))
            {
                porcentajeVenillaAux = double.Parse(PorcentajeVenilla.ParseCultureString());
            }
            else
            {
                porcentajeVenillaAux = null;
            }
            // Optional pickers map a null selection to a null id. Placeholder items have no id, so
            // they also store null. Example: an untouched second mineral picker on a new record
            // yields iIdMineral2 null. Only the first alteration is dereferenced without a check.
            var logueoAlteracionEnt = new LogueoAlteracionEnt
            {
                iIdLogueoAlteracion = id,
                iIdSondaje = CurrentSondaje.iIdSondaje.Value,
                fDesde = double.Parse(Desde.ParseCultureString()),
                fHasta = double.Parse(Hasta.ParseCultureString()),
                iIdAlteracion1 = SelectedAlteracion01.iIdAlteracion,
                iIdAlteracion2 = SelectedAlteracion02 != null ? SelectedAlteracion02.iIdAlteracion : null,
                iIdAlteracion3 = SelectedAlteracion03 != null ? SelectedAlteracion03.iIdAlteracion : null,
                iIdAlteracionIntensidad1 = SelectedIntensidad01 != null ? SelectedIntensidad01.iIdAlteracionIntensidad : null,
                iIdAlteracionIntensidad2 = SelectedIntensidad02 != null ? SelectedIntensidad02.iIdAlteracionIntensidad : null,
                iIdAlteracionIntensidad3 = SelectedIntensidad03 != null ? SelectedIntensidad03.iIdAlteracionIntensidad : null,
                iIdAlteracionEstilo1 = SelectedEstilo01 != null ? SelectedEstilo01.iIdAlteracionEstilo : null,
                iIdAlteracionEstilo2 = SelectedEstilo02 != null ? SelectedEstilo02.iIdAlteracionEstilo : null,
                iIdAlteracionEstilo3 = SelectedEstilo03 != null ? SelectedEstilo03.iIdAlteracionEstilo : null,
                iIdMineral1 = SelectedMineral01 != null ? SelectedMineral01.iIdMineral : null,
                iIdMineral2 = SelectedMineral02 != null ? SelectedMineral02.iIdMineral : null,
                iIdMineral3 = SelectedMineral03 != null ? SelectedMineral03.iIdMineral : null,
                iIdMagnetico = SelectedMagnetico1 != null ? SelectedMagnetico1.iIdSistemaPrefijo : null,
                fSusceptibilidadMagnetica = susceptibiAux,
                iIdDensidadFracturacion = SelectedDensidadFractu1 != null ? SelectedDensidadFractu1.iIdSistemaPrefijo : null,
                iIdMeteorizacion = SelectedMeteorizacion1 != null ? SelectedMeteorizacion1.iIdSistemaPrefijo : null,
                iIdAlteracionInterpretada = SelectedInterpretada != null ? SelectedInterpretada.iIdAlteracionInterpretada : null,
                fPorcentajeVenilla = porcentajeVenillaAux,
                fVersion = CurrentSondaje.fVersion,
                bExportado = false,
                bActivo = true,
                vObservacion = Observacion,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModif
            };
            return logueoAlteracionEnt;
        }

        /// <summary>
        /// Commands are created lazily on first access and then reused. The async lambdas discard
        /// the result of SaveCommandExecute. FinishCommand simply pushes ListSearchSondajePage.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => { await SaveCommandExecute(); }));
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => { await DeleteCommandExecute(); }));
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => { await page.Navigation.PushAsync(new ListSearchSondajePage()); }));

        /// <summary>
        /// Deletes the loaded interval after a yes/no confirmation. It does nothing when
        /// CurrentLogueoAlteracion is null or the user declines. Errors are reported by the catch
        /// at the end.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if(CurrentLogueoAlteracion != null)
                {
                    if (await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, String.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitAlteracion), Idiomas.MsgSi, Idiomas.MsgNo))
                    {
                        if (Variables.OnLine)
                        {
                            // Online deletion is refused for a locked sondaje, the same as saving.
                            // Collar and survey records are not checked here.
                            List<SondajeEnt> lstSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                            if (lstSondaje.Count > 0 && lstSondaje.FirstOrDefault().bBloqueado)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                return;
                            }

                            // Deletion is sent as the version's remaining interval list. Every
                            // interval is marked bExportado false and the current one is removed
                            // by id. If it is not found, Remove receives null and the list is sent
                            // unchanged.
                            var allSondajes = await processDataServer.GetAllLogueoAlteracionVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                            allSondajes.ForEach(x => { x.bExportado = false; });
                            var actualSondaje = allSondajes.Where(x => x.iIdLogueoAlteracion == CurrentLogueoAlteracion.iIdLogueoAlteracion).FirstOrDefault();
                            allSondajes.Remove(actualSondaje);

                            SondajeEnt sondaje = new SondajeEnt();
                            EnviarSondajesEnt sendEnviarSondaje = new EnviarSondajesEnt();
                            sendEnviarSondaje.Sede = Variables.CurrentSede;
                            sondaje = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                            sondaje.Status = true;
                            sondaje.SendTask = (int)SynchronizationViewModel.SendValueSondaje.LOGUEO_ALTERACION;
                            sondaje.fVersion = CurrentSondaje.fVersion;
                            sondaje.bEsRelogueo = CurrentSondaje.bEsRelogueo;
                            sendEnviarSondaje.Sondaje = sondaje;
                            // bDeleteAlteracion is set on the sondaje inside this payload, which
                            // is otherwise built like the one used when saving.
                            sendEnviarSondaje.Sondaje.bDeleteAlteracion = true;
                            sendEnviarSondaje.SondajesLogueoAlteracion = allSondajes;

                            SynchronizationViewModel sync = new SynchronizationViewModel(null);
                            var resultSave = await sync.ServiceSendDataSondajeVersion(sendEnviarSondaje);
                            // A failed send shows MsgNoSeEliminoRegistro and leaves the user on
                            // this page. A successful one clears bEsRelogueo and navigates as
                            // after a save.
                            if (resultSave)
                            {
                                CurrentSondaje.bEsRelogueo = false;
                                if (CurrentSondaje.PreviusPage == nameof(ListEnvioSondajesAlteracionPage))
                                {
                                    await page.Navigation.PushAsync(new ListEnvioSondajesAlteracionPage(CurrentSondaje));
                                }
                                else
                                {
                                    string colorHexa = string.Empty;
                                    EnviarSondajesEnt envioSondaje = new EnviarSondajesEnt();
                                    envioSondaje.SondajesLogueoAlteracion = new List<LogueoAlteracionEnt>();
                                    envioSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                                    envioSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                                    envioSondaje.lstHastaTramo = new List<hastaTramo>();
                                    List<LogueoAlteracionEnt> result = await processDataServer.GetAllLogueoAlteracionVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                                    foreach (var item in result)
                                    {
                                        if (item.colorHexa != null)
                                        {
                                            item.hasColorHexa = true;
                                        }
                                        else
                                        {
                                            item.colorHexa = "White";
                                            item.hasColorHexa = false;
                                        }
                                    }
                                    List<SondajeFotoEnt> resultFoto = await processDataServer.GetAllSondajeFoto(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
                                    List<SondajeFotoParticionEnt> resultFotoParticion = await processDataServer.GetAllSondajeFotoParticion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), null, "es-PE");
                                    envioSondaje.SondajesLogueoAlteracion = result.OrderBy(x => x.fDesde).ToList();
                                    envioSondaje.SondajeFoto = resultFoto;
                                    envioSondaje.SondajeFotoParticion = resultFotoParticion;
                                    CurrentEnvioSondaje = envioSondaje;

                                    CurrentSondaje.iIdEscala = (long)SistemaPrefijoEnt.EnumSistemaPrefijo.SONDAJE_ESCALA_20_METROS;
                                    if (CurrentSondaje.EscalaText <= 0)
                                    {
                                        CurrentSondaje.EscalaText = 200;
                                    }
                                    await page.Navigation.PushAsync(new ListEnvioSondajesAlteracionDigitalPage(CurrentSondaje, CurrentEnvioSondaje, CurrentSondaje.EscalaText));
                                }
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                            }
                        }
                        else
                        {
                            // Offline deletion removes the record from SQLite and calls
                            // AcutalizarSondajeVersion. It then navigates the same way as after an
                            // offline save, rebuilding colours locally for the digital page.
                            await _sqliteServiceLogueoAlteracionEnt.Remove(CurrentLogueoAlteracion);
                            await new General().AcutalizarSondajeVersion(CurrentSondaje);
                            CurrentSondaje.bEsRelogueo = false;
                            if (CurrentSondaje.PreviusPage == nameof(ListEnvioSondajesAlteracionPage))
                            {
                                await page.Navigation.PushAsync(new ListEnvioSondajesAlteracionPage(CurrentSondaje));
                            }
                            else
                            {
                                int r = 0, g = 0, b = 0;
                                string colorHexa = string.Empty;
                                EnviarSondajesEnt envioSondaje = new EnviarSondajesEnt();
                                envioSondaje.SondajesLogueoAlteracion = new List<LogueoAlteracionEnt>();
                                envioSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                                envioSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                                envioSondaje.lstHastaTramo = new List<hastaTramo>();                                
                                List<LogueoAlteracionEnt> result = await _sqliteServiceLogueoAlteracionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                                result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);
                                foreach (var item in result)
                                {
                                    item.colorHexa = "White";
                                    item.hasColorHexa = false;
                                    var auxAlteracion = await _sqliteServiceAlteracionEnt.Get(new AlteracionEnt() { iIdAlteracion = item.iIdAlteracion1.Value });
                                    r = 0; g = 0; b = 0; colorHexa = string.Empty;
                                    if (auxAlteracion != null)
                                    {
                                        item.alteracion1Name = auxAlteracion.vAbreviatura;
                                        if (auxAlteracion.fColorR != null && auxAlteracion.fColorG != null && auxAlteracion.fColorB != null)
                                        {
                                            r = (int)auxAlteracion.fColorR.Value;
                                            g = (int)auxAlteracion.fColorG.Value;
                                            b = (int)auxAlteracion.fColorB.Value;
                                            colorHexa = r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
                                            item.colorHexa = "#" + colorHexa;
                                            item.hasColorHexa = true;
                                        }
                                    }
                                }
                                List<SondajeFotoEnt> resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                                List<SondajeFotoParticionEnt> resultFotoParticion = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                                envioSondaje.SondajesLogueoAlteracion = result.ToList();
                                envioSondaje.SondajeFoto = resultFoto;
                                envioSondaje.SondajeFotoParticion = resultFotoParticion;
                                CurrentEnvioSondaje = envioSondaje;

                                CurrentSondaje.iIdEscala = (long)SistemaPrefijoEnt.EnumSistemaPrefijo.SONDAJE_ESCALA_20_METROS;
                                if (CurrentSondaje.EscalaText <= 0)
                                {
                                    CurrentSondaje.EscalaText = 200;
                                }
                                await page.Navigation.PushAsync(new ListEnvioSondajesAlteracionDigitalPage(CurrentSondaje, CurrentEnvioSondaje, CurrentSondaje.EscalaText));
                            }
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
        /// Returns true when the interval desde–hasta overlaps any interval in tramos, and records
        /// the first one found in MsgValidacionTramos. Intervals are half-open, so touching ends
        /// are allowed. Example: 5–8 against 2–5 passes, while 4–6 against 2–5 conflicts because 4
        /// lies in [2, 5).
        /// </summary>
        private bool OnValidaRangos(double? desde, double? hasta, List<LogueoAlteracionEnt> tramos)
        {
            bool isValid = false;
            foreach (var x in tramos)
            {
                // The four tests cover the new start inside an existing interval, the new end
                // inside one, an existing start inside the new interval, and an existing end
                // inside it. Together they also catch an existing interval lying wholly within the
                // new one, such as 3–4 inside 2–6.
                if ((desde >= x.fDesde && desde < x.fHasta) || (hasta > x.fDesde && hasta <= x.fHasta) || (x.fDesde >= desde && x.fDesde < hasta) || (x.fHasta > desde && x.fHasta <= hasta))
                {
                    isValid = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, x.fDesde, x.fHasta);
                    break;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Validates the form in order and stops at the first failure. Each failure clears the busy
        /// popup, shows a specific alert and returns false. It checks numeric Desde, then numeric
        /// Hasta, then Hasta greater than Desde, then no overlap, then a first alteration, then
        /// numeric susceptibility and a vein percentage in range.
        /// </summary>
        private async Task<bool> ValidateLogueoAlteracion()
        {
            try
            {
                double desde;
                // double.TryParse uses the current culture. Example: under a comma-decimal culture
                // "2.5" can fail here, or be read differently, even if ParseCultureString would
                // later accept it.
                bool resultDesde = double.TryParse(Desde, out desde);
                if (!resultDesde)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDesde), Idiomas.MsgOk);
                    return false;
                }
                double hasta;
                bool resultHasta = double.TryParse(Hasta, out hasta);
                if (!resultHasta)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitHasta), Idiomas.MsgOk);
                    return false;
                }
                if (hasta <= desde)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidacionHasta, Idiomas.MsgOk);
                    return false;
                }
                // For a new interval auxDesde and auxHasta are empty, so this check always runs.
                // For an edit it runs only if a bound changed. Example: loaded "10" to "12" and
                // changed to 10 to 13 gives "13" against "12", so it is checked.
                if (auxDesde != desde.ToString() || auxHasta != hasta.ToString())
                {
                    List<LogueoAlteracionEnt> listLogAlteracion = new List<LogueoAlteracionEnt>();
                    if (Variables.OnLine)
                    {
                        listLogAlteracion = await processDataServer.GetAllLogueoAlteracionVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                    }
                    else
                    {
                        listLogAlteracion = await _sqliteServiceLogueoAlteracionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        listLogAlteracion = listLogAlteracion.FindAll(x => x.fVersion == CurrentSondaje.fVersion);
                    }

                    // The interval being edited is excluded from the comparison list, otherwise
                    // its own stored bounds would always count as an overlap.
                    if (CurrentLogueoAlteracion != null)
                    {
                        listLogAlteracion = listLogAlteracion.Where(x => x.iIdLogueoAlteracion != CurrentLogueoAlteracion.iIdLogueoAlteracion).ToList();
                    }

                    if (OnValidaRangos(desde, hasta, listLogAlteracion.ToList()))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionTramos, Idiomas.MsgOk);
                        return false;
                    }
                }

                // Only the first alteration is mandatory; all other pickers may stay empty. The
                // alert text is the select-alteration label followed by " 1".
                if (SelectedAlteracion1 == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Concat($"{Idiomas.TitSelAlteracion}", " 1"), Idiomas.MsgOk);
                    return false;
                }
                double susceptibi;
                if (!string.IsNullOrEmpty(Susceptibi.Trim()))
                {
                    bool resultSusceptibi = double.TryParse(Susceptibi, out susceptibi);
                    if (!resultSusceptibi)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitSusceptibilidadMagnetica), Idiomas.MsgOk);
                        return false;
                    }
                }
                if (!string.IsNullOrEmpty(PorcentajeVenilla.Trim()))
                {
                    double porcenVenilla;
                    bool resultporcenVenilla = double.TryParse(PorcentajeVenilla, out porcenVenilla);
                    if (!resultporcenVenilla)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, "% " + Idiomas.TitVenilla), Idiomas.MsgOk);
                        return false;
                    }
                    // The vein percentage must be above 0 and at most 100. Examples: 0 is
                    // rejected, 100 is accepted and 100.5 is rejected.
                    if (porcenVenilla <= 0 || porcenVenilla > 100)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoRangoPermitido, "% " + Idiomas.TitVenilla, 0, 100), Idiomas.MsgOk);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception here, including a failed fetch of the intervals, makes validation
                // fail without an alert. The save stops, and its finally block clears the busy
                // popup.
                return false;
            }
        }

        /// <summary>
        /// Offline loader for the whole local prefix table into Prefijos. Later steps read that
        /// list: the record type setter, FillMagneticoAndDensidades and FillMeteorizacion.
        /// TiposRegistro keeps only the CONTROL_CALIDAD_SONDAJE_PERFORACION entries.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            IList<SistemaPrefijoEnt> resultPrefijoSistemaEntidad = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = resultPrefijoSistemaEntidad as List<SistemaPrefijoEnt>;
            var aux = Prefijos.Where(x => x.iIdSistemaEntidad == (long)SistemaEntidadEnt.EnumSistemaEntidad.CONTROL_CALIDAD_SONDAJE_PERFORACION).ToList();
            TiposRegistro = Extensions.ToObservableCollection(aux);
        }

        /// <summary>
        /// The placeholder is added before filtering and sorting by vDescripcion, so the one list
        /// serves the optional interpreted alteration picker with the placeholder included.
        /// </summary>
        private async Task FillAlteracionInterpretada()
        {
            IList<AlteracionInterpretadaEnt> alteracionesInterpretadaEnt = await new SqliteServiceAlteracionInterpretadaEnt().GetAll();
            alteracionesInterpretadaEnt.Add(new AlteracionInterpretadaEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            AlteracionesInterpretadas = alteracionesInterpretadaEnt.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        /// <summary>
        /// Appends one placeholder per entity to the shared Prefijos list, tagged with that
        /// entity's id so it passes the filter, and builds each list sorted by vAbreviatura with
        /// the placeholder first. Each call adds two more entries to Prefijos.
        /// </summary>
        private void FillMagneticoAndDensidades()
        {

            Prefijos.Add(new SistemaPrefijoEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = (long)SistemaEntidadEnt.EnumSistemaEntidad.MAGNETICO_LOGUEO_ALTERACION });
            Magneticos = Prefijos.Where(x => x.bActivo && x.iIdSistemaEntidad == (long)SistemaEntidadEnt.EnumSistemaEntidad.MAGNETICO_LOGUEO_ALTERACION).OrderBy(e => e.vAbreviatura).ToObservableCollection();


            Prefijos.Add(new SistemaPrefijoEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = (long)SistemaEntidadEnt.EnumSistemaEntidad.DENSIDAD_FRACTURACION_LOGUEO_ALTERACION });
            DensidadesF = Prefijos.Where(x => x.bActivo && x.iIdSistemaEntidad == (long)SistemaEntidadEnt.EnumSistemaEntidad.DENSIDAD_FRACTURACION_LOGUEO_ALTERACION).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// Builds Meteorizaciones from Prefijos. Called after FillMagneticoAndDensidades, the
        /// filter it uses also takes in the placeholder appended there.
        /// </summary>
        private void FillMeteorizacion()
        {
            Meteorizaciones = Prefijos.Where(x => x.bActivo && x.iIdSistemaEntidad == (long)SistemaEntidadEnt.EnumSistemaEntidad.MAGNETICO_LOGUEO_ALTERACION).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// Offline style catalog in the two-list pattern: Estilos is built before the placeholder
        /// is added to the returned list, and EstilosAux after. Adding to the list returned by
        /// GetAll requires that list to accept new items.
        /// </summary>
        private async Task FillEstilos()
        {
            IList<AlteracionEstiloEnt> resultEstilo = await _sqliteServiceAlteracionEstiloEnt.GetAll();
            Estilos = resultEstilo.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
            resultEstilo.Add(new AlteracionEstiloEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            EstilosAux = resultEstilo.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        /// <summary>
        /// Offline mineral catalog in the same pattern: Minerales holds the active items only, and
        /// MineralesAux also holds the MsgInitPicker item for the second and third mineral slots.
        /// </summary>
        private async Task FillMinerales()
        {
            IList<MineralEnt> resultMineral = await _sqliteServiceMineralEnt.GetAll();
            Minerales = resultMineral.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
            resultMineral.Add(new MineralEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            MineralesAux = resultMineral.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        /// <summary>
        /// Offline intensity catalog in the same pattern: Intensidades serves slot 1, and
        /// IntensidadesAux with the placeholder serves slots 2 and 3.
        /// </summary>
        private async Task FillIntensidades()
        {
            IList<AlteracionIntensidadEnt> resultIntensidad = await _sqliteServiceAlteracionIntensidadEnt.GetAll();
            Intensidades = resultIntensidad.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
            resultIntensidad.Add(new AlteracionIntensidadEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            IntensidadesAux = resultIntensidad.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        /// <summary>
        /// Offline alteration catalog in the same pattern. This populates the alteraciones and
        /// alteracionesAux fields that the offline edit branch searches by id.
        /// </summary>
        private async Task FillAlteraciones()
        {
            IList<AlteracionEnt> alteraciones = await _sqliteServiceAlteracionEnt.GetAll();
            Alteraciones = alteraciones.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
            alteraciones.Add(new AlteracionEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            AlteracionesAux = alteraciones.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        /// <summary>
        /// Notification raised once per loading pass of OnAppearing, with 1 for a new interval or 2
        /// for an edit. Subscribers, such as the page, decide which menu items to show.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);
        public event DelegateOptionMenu onOptionsMenu;
        #endregion
    }
}
