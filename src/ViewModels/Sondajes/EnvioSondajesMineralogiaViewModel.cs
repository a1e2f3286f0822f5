/*
 * Drives the form that creates, edits or deletes one mineralogy logging interval of a sondaje: a
 * Desde/Hasta depth range with up to ten mineral, style and percentage slots, three prefix
 * pickers, limonite, venilla, observation and mineralized zone. OnAppearing fills the picker lists
 * from processDataServer when Variables.OnLine is true and from the SQLite services otherwise,
 * then either loads CurrentLogueoMineralogia into the fields or proposes a starting depth.
 * SaveCommandExecute runs ValidateLogueoMineralogia (which calls OnValidaRangos), builds the
 * entity with FilllogueoMineralogia, then sends the whole version to the server or writes SQLite,
 * and navigates. CurrentSondaje must be set before the page appears.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;

using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace DrameVia.ViewModels.Sondajes
{
    /// <summary>
    /// Keeps every bound form value as a string or a selected entity, so parsing happens only at
    /// validation and save time. The same split between server and SQLite, chosen by
    /// Variables.OnLine at each call, repeats in loading, saving, deleting and overlap checking. A
    /// change to one branch usually needs the matching change in the other.
    /// </summary>
    public class EnvioSondajesMineralogiaViewModel : BaseViewModel
    {
        #region Attributes
        /// <summary>
        /// Re-entrancy flag for SaveCommandExecute. While a save is in progress, a second tap
        /// returns false at once instead of sending or inserting the interval twice. It is cleared
        /// in the finally block, so an exception or an early validation return still re-enables
        /// saving.
        /// </summary>
        private Boolean EnEjecucion = false;
        /// <summary>
        /// Sondaje whose intervals are edited. OnAppearing, validation and saving dereference it
        /// without a null check, and its iIdSondaje and fVersion scope every query. It must
        /// therefore be assigned before the page appears.
        /// </summary>
        public SondajeEnt CurrentSondaje { get; set; }
        /// <summary>
        /// Interval being edited. Null selects the create path everywhere: options menu value 1, a
        /// proposed Desde, a new Guid on save, and no delete. A non-null value selects menu value
        /// 2, fills the form from its fields, and keeps its id, creator and creation date on save.
        /// </summary>
        public LogueoMineralogiaEnt CurrentLogueoMineralogia { get; set; }
        /// <summary>
        /// Bundle of the version's intervals, photos and photo partitions. OnAppearing's edit path
        /// stores it here. The save and delete paths rebuild it just before passing it to
        /// ListEnvioSondajesMineralogiaDigitalPage.
        /// </summary>
        public EnviarSondajesEnt CurrentEnvioSondaje { get; set; }

        /// <summary>
        /// Desde as loaded from the edited interval, kept as text. ValidateLogueoMineralogia
        /// compares it with the re-formatted parsed input and skips the overlap check when neither
        /// end changed. For a new interval it stays empty, which never equals a formatted number,
        /// so the check runs.
        /// </summary>
        private string auxDesde = String.Empty;
        /// <summary>
        /// Hasta counterpart of auxDesde. A change to either end alone is enough to trigger the
        /// overlap check.
        /// </summary>
        private string auxHasta = String.Empty;
        /// <summary>
        /// Text of the last overlap found. OnValidaRangos writes it with the bounds of the
        /// conflicting interval and ValidateLogueoMineralogia shows it. It is meaningful only right
        /// after OnValidaRangos returned true.
        /// </summary>
        private string MsgValidacionTramos = String.Empty;

        /// <summary>
        /// Server gateway for every online branch. It supplies the prefix, mineral, style and zone
        /// catalogs, the version's intervals, photos, collar and survey records, and the sondaje
        /// itself with its lock flag.
        /// </summary>
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        /// <summary>
        /// SQLite services used when Variables.OnLine is false. The logging service is the one that
        /// receives inserts, updates and removals of intervals.
        /// </summary>
        SqliteServiceSondajeFotoEnt _sqliteServiceSondajeFotoEnt;
        SqliteServiceSondajeFotoParticionEnt _sqliteServiceSondajeFotoParticionEnt;
        SqliteServiceMineralEnt _sqliteServiceMineralEnt;
        SqliteServiceAlteracionEstiloEnt _sqliteServiceAlteracionEstiloEnt;
        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        SqliteServiceMineralEstiloEnt _sqliteServiceMineralEstiloEnt;
        SqliteServiceLogueoMineralogiaEnt _SqliteServiceLogueoMineralogiaEnt;

        /// <summary>
        /// Shared pool of prefix entries. Online it accumulates entities 59 and 82, then 3, 5 and
        /// 6; offline, FillTiposRegistro replaces it with every stored prefix. FillOthers filters
        /// it into the three prefix pickers, and the SelectedTiposRegistro setter passes it to
        /// obtenerOpcionesSondajeLogueo, so it must be loaded before either runs.
        /// </summary>
        List<SistemaPrefijoEnt> Prefijos = new List<SistemaPrefijoEnt>();
        /// <summary>
        /// Register type chosen during loading. The SelectedTiposRegistro setter compares later
        /// selections against it to tell a user change from the initial assignment. It is still
        /// null during the first assignment, so no option is forced then.
        /// </summary>
        SistemaPrefijoEnt auxTipo;
        /// <summary>
        /// Last option the SelectedOpcion setter acted on. OnAppearing stores the default option
        /// here before assigning SelectedOpcion, so the initial selection matches and does not
        /// trigger navigation.
        /// </summary>
        SistemaPrefijoEnt aux;

        /// <summary>
        /// Depth bounds as typed. They stay strings so empty or malformed input reaches
        /// ValidateLogueoMineralogia and produces an alert.
        /// </summary>
        private String desde = String.Empty;
        private String hasta = String.Empty;

        /// <summary>
        /// Percentages for the ten mineral slots. Slot 1 is required and must lie in (0, 100];
        /// slots 2 to 10 may stay empty, which FilllogueoMineralogia stores as null. Loading a
        /// stored null writes an empty string, because a nullable double without a value formats as
        /// empty.
        /// </summary>
        private String mineralPercent1 = String.Empty;
        private String mineralPercent2 = String.Empty;
        private String mineralPercent3 = String.Empty;
        private String mineralPercent4 = String.Empty;
        private String mineralPercent5 = String.Empty;
        private String mineralPercent6 = String.Empty;
        private String mineralPercent7 = String.Empty;
        private String mineralPercent8 = String.Empty;
        private String mineralPercent9 = String.Empty;
        private String mineralPercent10 = String.Empty;

        /// <summary>
        /// Limonite percent follows the same optional (0, 100] rule as slots 2 to 10. Venilla only
        /// has to be numeric when given, and the observation is saved as typed.
        /// </summary>
        private String limonitaPercent = String.Empty;
        private String venilla = String.Empty;
        private String observacion = String.Empty;
        private String vSondaje = String.Empty;

        /// <summary>
        /// Command instances created lazily on first access by the properties in the second
        /// Commands region, then reused.
        /// </summary>
        ICommand _saveCommand;
        ICommand _deleteCommand;
        ICommand _finishCommand;

        /// <summary>
        /// Style lists. Estilos holds the active styles sorted by description. EstilosAux is built
        /// from the same source after a placeholder with the MsgInitPicker text is appended, so
        /// only the Aux list contains that entry. Edit loading resolves slots 2 to 10 against
        /// EstilosAux.
        /// </summary>
        ObservableCollection<MineralEstiloEnt> estilos;
        ObservableCollection<MineralEstiloEnt> estilosAux;
        /// <summary>
        /// Selected style per slot. FilllogueoMineralogia turns each into iIdMineralEstilo1 to 10,
        /// storing null for an unselected slot.
        /// </summary>
        MineralEstiloEnt selectedEstilo1;
        MineralEstiloEnt selectedEstilo2;
        MineralEstiloEnt selectedEstilo3;
        MineralEstiloEnt selectedEstilo4;
        MineralEstiloEnt selectedEstilo5;
        MineralEstiloEnt selectedEstilo6;
        MineralEstiloEnt selectedEstilo7;
        MineralEstiloEnt selectedEstilo8;
        MineralEstiloEnt selectedEstilo9;
        MineralEstiloEnt selectedEstilo10;

        /// <summary>
        /// Mineral lists built like the style lists: Minerales without the placeholder,
        /// MineralesAux with it. Edit loading resolves slots 2 to 10 against MineralesAux, so a
        /// stored empty slot can match the placeholder, whose id is left unset.
        /// </summary>
        ObservableCollection<MineralEnt> minerales;
        ObservableCollection<MineralEnt> mineralesAux;
        /// <summary>
        /// Selected mineral per slot. Slot 1 is mandatory in validation; the others may be null or
        /// the placeholder.
        /// </summary>
        MineralEnt selectedMineral1;
        MineralEnt selectedMineral2;
        MineralEnt selectedMineral3;
        MineralEnt selectedMineral4;
        MineralEnt selectedMineral5;
        MineralEnt selectedMineral6;
        MineralEnt selectedMineral7;
        MineralEnt selectedMineral8;
        MineralEnt selectedMineral9;
        MineralEnt selectedMineral10;

        /// <summary>
        /// Prefix pickers filled by FillOthers from Prefijos entities 3, 5 and 6 respectively. Each
        /// list is headed by its own placeholder.
        /// </summary>
        ObservableCollection<SistemaPrefijoEnt> jarositas;
        SistemaPrefijoEnt selectedJarosita;

        ObservableCollection<SistemaPrefijoEnt> hematitas;
        SistemaPrefijoEnt selectedHematita;

        ObservableCollection<SistemaPrefijoEnt> geotitas;
        SistemaPrefijoEnt selectedGeotita;

        /// <summary>
        /// Mineralized zones, including a placeholder and not filtered by bActivo. The selection's
        /// id becomes iIdZonaMineralizada on save.
        /// </summary>
        ObservableCollection<ZonaMineralizadaEnt> zonasMin;
        ZonaMineralizadaEnt selectedZonasMin;
        #endregion


        #region Variables
        /// <summary>
        /// Backing fields for the *Text properties. Edit loading sets each one to the description
        /// of the matching selection, but only when that selection has an id. Placeholders and
        /// missing matches therefore leave the text empty.
        /// </summary>
        public string mineral1Text = String.Empty;
        public string estilo1Text = String.Empty;
        public string mineral2Text = String.Empty;
        public string estilo2Text = String.Empty;
        public string mineral3Text = String.Empty;
        public string estilo3Text = String.Empty;
        public string jarositaText = String.Empty;
        public string hematitaText = String.Empty;
        public string geotitaText = String.Empty;
        public string zonaMineralizadaText = String.Empty;
        public string mineral4Text = String.Empty;
        public string mineral5Text = String.Empty;
        public string mineral6Text = String.Empty;
        public string mineral7Text = String.Empty;
        public string mineral8Text = String.Empty;
        public string mineral9Text = String.Empty;
        public string mineral10Text = String.Empty;
        public string estilo4Text = String.Empty;
        public string estilo5Text = String.Empty;
        public string estilo6Text = String.Empty;
        public string estilo7Text = String.Empty;
        public string estilo8Text = String.Empty;
        public string estilo9Text = String.Empty;
        public string estilo10Text = String.Empty;
        #endregion
        /// <summary>
        /// Creates the SQLite services and empty picker collections, so bindings see non-null lists
        /// before OnAppearing finishes its asynchronous loads. No data is read here; everything
        /// depends on CurrentSondaje, which is assigned after construction.
        /// </summary>
        public EnvioSondajesMineralogiaViewModel(Page page) : base (page)
        {
            Title = Idiomas.TitSondajes;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;

            _sqliteServiceSondajeFotoEnt = new SqliteServiceSondajeFotoEnt();
            _sqliteServiceSondajeFotoParticionEnt = new SqliteServiceSondajeFotoParticionEnt();
            _sqliteServiceMineralEnt = new SqliteServiceMineralEnt();
            _sqliteServiceAlteracionEstiloEnt = new SqliteServiceAlteracionEstiloEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceMineralEstiloEnt = new SqliteServiceMineralEstiloEnt();
            _SqliteServiceLogueoMineralogiaEnt = new SqliteServiceLogueoMineralogiaEnt();
            Prefijos = new List<SistemaPrefijoEnt>();


            Minerales = new ObservableCollection<MineralEnt>();
            Estilos = new ObservableCollection<MineralEstiloEnt>();
            Jarositas = new ObservableCollection<SistemaPrefijoEnt>();
            Hematitas = new ObservableCollection<SistemaPrefijoEnt>();
            Geotitas = new ObservableCollection<SistemaPrefijoEnt>();

        }

        /// <summary>
        /// Entry point for loading. Because it is async void, its exceptions cannot reach the
        /// caller; the catch block turns them into an alert, including the NullReferenceException
        /// raised when CurrentSondaje is not set. IsBusy stays true for the whole load and is
        /// cleared in finally.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Global page marker. A repeat call while Variables.CurrentPage already names this
            // view model returns before any work, so the form keeps its current values. Another
            // page must overwrite the marker for the next appearance to reload.
            if (Variables.CurrentPage == ("EnvioSondajesMineralogiaViewModel"))
                return;
            else
                Variables.CurrentPage = "EnvioSondajesMineralogiaViewModel";

            IsBusy = true;
            try
            {
                // Tells the subscribed view which menu to show: 1 when creating, 2 when editing.
                // The null-conditional call skips this when no handler is attached.
                if (CurrentLogueoMineralogia == null)
                {
                    onOptionsMenu?.Invoke(1);
                }
                else
                {
                    onOptionsMenu?.Invoke(2);
                }

                isVisibleFieldsByOrigenSede = await new General().bMostrarColumnasOcultasPorOrigenSede();

                VSondaje = CurrentSondaje.vSondaje;

                // Online branch: every catalog comes from processDataServer for
                // Variables.CurrentSede. The offline branch after the else reads the same catalogs
                // from SQLite and applies the same defaults.
                if (Variables.OnLine)
                {
                    // Prefijos is rebuilt from scratch, with the entity 59 entries followed by the
                    // entity 82 entries, so later steps work only on this load's data.
                    Prefijos = new List<SistemaPrefijoEnt>();
                    var sistemaPrefijoTipoSondaje = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59, "es-PE");
                    foreach (var item in sistemaPrefijoTipoSondaje)
                        Prefijos.Add(item);

                    var sistemaPrefijoOpcion = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 82, "es-PE");
                    foreach (var item2 in sistemaPrefijoOpcion)
                        Prefijos.Add(item2);

                    await Task.Delay(500);
                    // TiposRegistro gets the entity 59 entries, and prefix 263 is selected by
                    // default. Assigning SelectedTiposRegistro fills Opciones inside its setter.
                    // This assignment must therefore come before the Opciones lookups that follow,
                    // which would otherwise run against a null collection.
                    TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToObservableCollection();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 263).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;

                    // aux is set to the default option 2678 before SelectedOpcion receives the
                    // same object, so the setter sees no change and does not navigate away.
                    // FirstOrDefault gives null when the option is missing, which also skips
                    // navigation.
                    aux = Opciones.Where(x => x.iIdSistemaPrefijo == 2678).FirstOrDefault();
                    SelectedOpcion = Opciones.Where(x => x.iIdSistemaPrefijo == 2678).FirstOrDefault();

                    // Minerales is taken from the server list before the placeholder is appended,
                    // and MineralesAux after, so the two lists differ by that one entry. The
                    // placeholder is sorted by its description like any mineral, so its position
                    // depends on the MsgInitPicker text.
                    var minerales = await processDataServer.GetAllMineral(Variables.CurrentSede, "es-PE");
                    Minerales = minerales.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
                    minerales.Add(new MineralEnt()
                    {
                        vDescripcion = Idiomas.MsgInitPicker,
                        bActivo = true,
                    });
                    MineralesAux = minerales.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();


                    // Styles follow the same two-list pattern as minerals: Estilos without the
                    // placeholder, EstilosAux with it.
                    var estilos = await processDataServer.GetAllMineralEstilo(Variables.CurrentSede, "es-PE");
                    Estilos = estilos.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
                    estilos.Add(new MineralEstiloEnt()
                    {
                        vDescripcion = Idiomas.MsgInitPicker,
                        bActivo = true,
                    });
                    EstilosAux = estilos.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();


                    // Zones get the placeholder before the single sorted list is built, and no
                    // bActivo filter is applied. Inactive zones therefore remain in the list, and
                    // stored inactive zones still resolve when editing.
                    var zonasMineralizadas = await processDataServer.GetAllZonaMineralizada(Variables.CurrentSede, "es-PE");
                    zonasMineralizadas.Add(new ZonaMineralizadaEnt()
                    {
                        vDescripcion = Idiomas.MsgInitPicker,
                        bActivo = true,
                    });
                    ZonasMin = zonasMineralizadas.OrderBy(e => e.vDescripcion).ToObservableCollection();


                    // The three prefix catalogs are appended to Prefijos rather than kept apart.
                    // FillOthers separates them again by iIdSistemaEntidad, so it must run after
                    // these loads.
                    var jarositaList = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 3, "es-PE");
                    Prefijos.AddRange(jarositaList);

                    var hematitaList = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 5, "es-PE");
                    Prefijos.AddRange(hematitaList);

                    var goethitaList = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 6, "es-PE");
                    Prefijos.AddRange(goethitaList);

                    FillOthers();

                    // Edit path. It copies the stored interval into the form and remembers the
                    // loaded range in auxDesde and auxHasta, so validation can tell whether the
                    // range was changed.
                    if (CurrentLogueoMineralogia != null)
                    {

                        Desde = CurrentLogueoMineralogia.fDesde.ToString();
                        Hasta = CurrentLogueoMineralogia.fHasta.ToString();
                        auxDesde = Desde;
                        auxHasta = Hasta;

                        // Slot 1 is resolved against the server list held in the local minerales
                        // variable; slots 2 to 10 are resolved against MineralesAux.
                        // FirstOrDefault leaves a selection null when no entry carries the stored
                        // id.
                        SelectedMineral1 = minerales.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral1).FirstOrDefault();
                        SelectedMineral2 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral2).FirstOrDefault();
                        SelectedMineral3 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral3).FirstOrDefault();
                        SelectedMineral4 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral4).FirstOrDefault();
                        SelectedMineral5 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral5).FirstOrDefault();
                        SelectedMineral6 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral6).FirstOrDefault();
                        SelectedMineral7 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral7).FirstOrDefault();
                        SelectedMineral8 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral8).FirstOrDefault();
                        SelectedMineral9 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral9).FirstOrDefault();
                        SelectedMineral10 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral10).FirstOrDefault();


                        // Slot 1 is resolved against the local estilos list, which at this point
                        // also contains the appended placeholder; slots 2 to 10 use EstilosAux.
                        SelectedEstilo1 = estilos.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo1).FirstOrDefault();
                        SelectedEstilo2 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo2).FirstOrDefault();
                        SelectedEstilo3 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo3).FirstOrDefault();
                        SelectedEstilo4 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo4).FirstOrDefault();
                        SelectedEstilo5 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo5).FirstOrDefault();
                        SelectedEstilo6 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo6).FirstOrDefault();
                        SelectedEstilo7 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo7).FirstOrDefault();
                        SelectedEstilo8 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo8).FirstOrDefault();
                        SelectedEstilo9 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo9).FirstOrDefault();
                        SelectedEstilo10 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo10).FirstOrDefault();

                        // Percentages are turned back into text with the current culture. Optional
                        // slots stored as null become empty strings, which validation treats as
                        // not given.
                        MineralPercent1 = CurrentLogueoMineralogia.fPorcentajeMineral1.ToString();
                        MineralPercent2 = CurrentLogueoMineralogia.fPorcentajeMineral2.ToString();
                        MineralPercent3 = CurrentLogueoMineralogia.fPorcentajeMineral3.ToString();
                        MineralPercent4 = CurrentLogueoMineralogia.fPorcentajeMineral4.ToString();
                        MineralPercent5 = CurrentLogueoMineralogia.fPorcentajeMineral5.ToString();
                        MineralPercent6 = CurrentLogueoMineralogia.fPorcentajeMineral6.ToString();
                        MineralPercent7 = CurrentLogueoMineralogia.fPorcentajeMineral7.ToString();
                        MineralPercent8 = CurrentLogueoMineralogia.fPorcentajeMineral8.ToString();
                        MineralPercent9 = CurrentLogueoMineralogia.fPorcentajeMineral9.ToString();
                        MineralPercent10 = CurrentLogueoMineralogia.fPorcentajeMineral10.ToString();

                        // The prefix selections search the lists FillOthers just built, so
                        // FillOthers must run before this block.
                        SelectedJarosita = jarositas.Where(x => x.iIdSistemaPrefijo == CurrentLogueoMineralogia.iIdJarosita).FirstOrDefault();
                        SelectedHematita = hematitas.Where(x => x.iIdSistemaPrefijo == CurrentLogueoMineralogia.iIdHematita).FirstOrDefault();
                        SelectedGeotita = geotitas.Where(x => x.iIdSistemaPrefijo == CurrentLogueoMineralogia.iIdGoetita).FirstOrDefault();


                        // Limonite and venilla become empty text when stored as null, matching the
                        // optional rule in ValidateLogueoMineralogia.
                        LimonitaPercent = CurrentLogueoMineralogia.fPorcentajeLimonita.ToString();

                        Venilla = CurrentLogueoMineralogia.fVenilla.ToString();
                        Observacion = CurrentLogueoMineralogia.vObservacion;


                        SelectedZonasMin = zonasMin.Where(x => x.iIdZonaMineralizada == CurrentLogueoMineralogia.iIdZonaMineralizada).FirstOrDefault();


                        // Each label is copied from its selection only when the selection exists
                        // and carries an id, so an empty slot resolved to the placeholder keeps an
                        // empty label. The same two-level check repeats for every mineral, style,
                        // prefix and zone label.
                        if (SelectedMineral1 != null)
                            if (SelectedMineral1.iIdMineral != null)
                                Mineral1Text = SelectedMineral1.vDescripcion;

                        if (SelectedMineral2 != null)
                            if (SelectedMineral2.iIdMineral != null)
                                Mineral2Text = SelectedMineral2.vDescripcion;

                        if (SelectedMineral3 != null)
                            if (SelectedMineral3.iIdMineral != null)
                                Mineral3Text = SelectedMineral3.vDescripcion;

                        if (SelectedMineral4 != null)
                            if (SelectedMineral4.iIdMineral != null)
                                Mineral4Text = SelectedMineral4.vDescripcion;

                        if (SelectedMineral5 != null)
                            if (SelectedMineral5.iIdMineral != null)
                                Mineral5Text = SelectedMineral5.vDescripcion;

                        if (SelectedMineral6 != null)
                            if (SelectedMineral6.iIdMineral != null)
                                Mineral6Text = SelectedMineral6.vDescripcion;

                        if (SelectedMineral7 != null)
                            if (SelectedMineral7.iIdMineral != null)
                                Mineral7Text = SelectedMineral7.vDescripcion;

                        if (SelectedMineral8 != null)
                            if (SelectedMineral8.iIdMineral != null)
                                Mineral8Text = SelectedMineral8.vDescripcion;

                        if (SelectedMineral9 != null)
                            if (SelectedMineral9.iIdMineral != null)
                                Mineral9Text = SelectedMineral9.vDescripcion;

                        if (SelectedMineral10 != null)
                            if (SelectedMineral10.iIdMineral != null)
                                Mineral10Text = SelectedMineral10.vDescripcion;


                        if (SelectedEstilo1 != null)
                            if (SelectedEstilo1.iIdMineralEstilo != null)
                                Estilo1Text = SelectedEstilo1.vDescripcion;

                        if (SelectedEstilo2 != null)
                            if (SelectedEstilo2.iIdMineralEstilo != null)
                                Estilo2Text = SelectedEstilo2.vDescripcion;

                        if (SelectedEstilo3 != null)
                            if (SelectedEstilo3.iIdMineralEstilo != null)
                                Estilo3Text = SelectedEstilo3.vDescripcion;

                        if (SelectedEstilo4 != null)
                            if (SelectedEstilo4.iIdMineralEstilo != null)
                                Estilo4Text = SelectedEstilo4.vDescripcion;

                        if (SelectedEstilo5 != null)
                            if (SelectedEstilo5.iIdMineralEstilo != null)
                                Estilo5Text = SelectedEstilo5.vDescripcion;

                        if (SelectedEstilo6 != null)
                            if (SelectedEstilo6.iIdMineralEstilo != null)
                                Estilo6Text = SelectedEstilo6.vDescripcion;

                        if (SelectedEstilo7 != null)
                            if (SelectedEstilo7.iIdMineralEstilo != null)
                                Estilo7Text = SelectedEstilo7.vDescripcion;

                        if (SelectedEstilo8 != null)
                            if (SelectedEstilo8.iIdMineralEstilo != null)
                                Estilo8Text = SelectedEstilo8.vDescripcion;

                        if (SelectedEstilo9 != null)
                            if (SelectedEstilo9.iIdMineralEstilo != null)
                                Estilo9Text = SelectedEstilo9.vDescripcion;

                        if (SelectedEstilo10 != null)
                            if (SelectedEstilo10.iIdMineralEstilo != null)
                                Estilo10Text = SelectedEstilo10.vDescripcion;

                        if (SelectedJarosita != null)
                            if (SelectedJarosita.iIdSistemaPrefijo != null)
                                JarositaText = SelectedJarosita.vDescripcion;

                        if (SelectedHematita != null)
                            if (SelectedHematita.iIdSistemaPrefijo != null)
                                HematitaText = SelectedHematita.vDescripcion;

                        if (SelectedGeotita != null)
                            if (SelectedGeotita.iIdSistemaPrefijo != null)
                                GeotitaText = SelectedGeotita.vDescripcion;


                        if (SelectedZonasMin != null)
                            if (SelectedZonasMin.iIdZonaMineralizada != null)
                                ZonaMineralizadaText = SelectedZonasMin.vDescripcion;


                        // Builds the bundle for the digital list from server data for the same
                        // sondaje and version. Rows without colorHexa get the literal "White" and
                        // hasColorHexa false; rows that have one keep it and are flagged true.
                        // Intervals are ordered by fDesde.
                        var envioSondaje = new EnviarSondajesEnt();

                        envioSondaje.SondajesLogueoMineralogia = new List<LogueoMineralogiaEnt>();
                        envioSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                        envioSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                        envioSondaje.lstHastaTramo = new List<hastaTramo>();

                        var result = await processDataServer.GetAllLogueoMineralogiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");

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

                        var resultFoto = await processDataServer.GetAllSondajeFoto(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");

                        var resultFotoParticion = await processDataServer.GetAllSondajeFotoParticion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), null, "es-PE");


                        envioSondaje.SondajesLogueoMineralogia = result.OrderBy(x => x.fDesde).ToList();
                        envioSondaje.SondajeFoto = resultFoto;
                        envioSondaje.SondajeFotoParticion = resultFotoParticion;


                        CurrentEnvioSondaje = envioSondaje;
                    }
                    else
                    {
                        // Create path: the next interval is proposed to start where the deepest
                        // existing one ends. For intervals 0–3.5 and 3.5–7.2, the highest fHasta
                        // is 7.2, so Desde becomes "7.2". With no intervals, Desde becomes "0".
                        // Hasta is not set here.
                        var allSondajes = await processDataServer.GetAllLogueoMineralogiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                        var lst = allSondajes.OrderByDescending(x => x.fHasta).FirstOrDefault();

                        if (allSondajes.Count < 1)
                        {
                            Desde = "0";
                        }

                        if (lst != null)
                        {
                            Desde = lst.fHasta.ToString();
                        }
                    }
                }
                else
                {
                    // Offline branch. FillTiposRegistro loads every stored prefix into Prefijos
                    // and fills TiposRegistro. The same default type and option are then applied
                    // as online, in the same order and for the same reason.
                    await FillTiposRegistro();

                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 263).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;

                    aux = Opciones.Where(x => x.iIdSistemaPrefijo == 2678).FirstOrDefault();
                    SelectedOpcion = Opciones.Where(x => x.iIdSistemaPrefijo == 2678).FirstOrDefault();

                    // Each Fill method builds its picker lists from SQLite. FillOthers runs last
                    // because it reads the Prefijos that FillTiposRegistro loaded.
                    await FillMinerales();

                    await FillEstilos();

                    await FillZonasMineralizadas();

                    FillOthers();

                    if (CurrentLogueoMineralogia != null)
                    {
                        Desde = CurrentLogueoMineralogia.fDesde.ToString();
                        Hasta = CurrentLogueoMineralogia.fHasta.ToString();
                        auxDesde = Desde;
                        auxHasta = Hasta;

                        // Offline, slot 1 is resolved against Minerales, which lacks the
                        // placeholder. The style for slot 1 is resolved against the Estilos list
                        // through its backing field.
                        SelectedMineral1 = Minerales.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral1).FirstOrDefault();
                        SelectedMineral2 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral2).FirstOrDefault();
                        SelectedMineral3 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral3).FirstOrDefault();
                        SelectedMineral4 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral4).FirstOrDefault();
                        SelectedMineral5 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral5).FirstOrDefault();
                        SelectedMineral6 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral6).FirstOrDefault();
                        SelectedMineral7 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral7).FirstOrDefault();
                        SelectedMineral8 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral8).FirstOrDefault();
                        SelectedMineral9 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral9).FirstOrDefault();
                        SelectedMineral10 = MineralesAux.Where(x => x.iIdMineral == CurrentLogueoMineralogia.iIdMineral10).FirstOrDefault();


                        SelectedEstilo1 = estilos.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo1).FirstOrDefault();
                        SelectedEstilo2 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo2).FirstOrDefault();
                        SelectedEstilo3 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo3).FirstOrDefault();
                        SelectedEstilo4 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo4).FirstOrDefault();
                        SelectedEstilo5 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo5).FirstOrDefault();
                        SelectedEstilo6 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo6).FirstOrDefault();
                        SelectedEstilo7 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo7).FirstOrDefault();
                        SelectedEstilo8 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo8).FirstOrDefault();
                        SelectedEstilo9 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo9).FirstOrDefault();
                        SelectedEstilo10 = EstilosAux.Where(x => x.iIdMineralEstilo == CurrentLogueoMineralogia.iIdMineralEstilo10).FirstOrDefault();

                        MineralPercent1 = CurrentLogueoMineralogia.fPorcentajeMineral1.ToString();
                        MineralPercent2 = CurrentLogueoMineralogia.fPorcentajeMineral2.ToString();
                        MineralPercent3 = CurrentLogueoMineralogia.fPorcentajeMineral3.ToString();
                        MineralPercent4 = CurrentLogueoMineralogia.fPorcentajeMineral4.ToString();
                        MineralPercent5 = CurrentLogueoMineralogia.fPorcentajeMineral5.ToString();
                        MineralPercent6 = CurrentLogueoMineralogia.fPorcentajeMineral6.ToString();
                        MineralPercent7 = CurrentLogueoMineralogia.fPorcentajeMineral7.ToString();
                        MineralPercent8 = CurrentLogueoMineralogia.fPorcentajeMineral8.ToString();
                        MineralPercent9 = CurrentLogueoMineralogia.fPorcentajeMineral9.ToString();
                        MineralPercent10 = CurrentLogueoMineralogia.fPorcentajeMineral10.ToString();

                        SelectedJarosita = jarositas.Where(x => x.iIdSistemaPrefijo == CurrentLogueoMineralogia.iIdJarosita).FirstOrDefault();
                        SelectedHematita = hematitas.Where(x => x.iIdSistemaPrefijo == CurrentLogueoMineralogia.iIdHematita).FirstOrDefault();
                        SelectedGeotita = geotitas.Where(x => x.iIdSistemaPrefijo == CurrentLogueoMineralogia.iIdGoetita).FirstOrDefault();


                        LimonitaPercent = CurrentLogueoMineralogia.fPorcentajeLimonita.ToString();

                        Venilla = CurrentLogueoMineralogia.fVenilla.ToString();
                        Observacion = CurrentLogueoMineralogia.vObservacion;


                        SelectedZonasMin = zonasMin.Where(x => x.iIdZonaMineralizada == CurrentLogueoMineralogia.iIdZonaMineralizada).FirstOrDefault();


                        if (SelectedMineral1 != null)
                            if (SelectedMineral1.iIdMineral != null)
                                Mineral1Text = SelectedMineral1.vDescripcion;

                        if (SelectedMineral2 != null)
                            if (SelectedMineral2.iIdMineral != null)
                                Mineral2Text = SelectedMineral2.vDescripcion;

                        if (SelectedMineral3 != null)
                            if (SelectedMineral3.iIdMineral != null)
                                Mineral3Text = SelectedMineral3.vDescripcion;

                        if (SelectedMineral4 != null)
                            if (SelectedMineral4.iIdMineral != null)
                                Mineral4Text = SelectedMineral4.vDescripcion;

                        if (SelectedMineral5 != null)
                            if (SelectedMineral5.iIdMineral != null)
                                Mineral5Text = SelectedMineral5.vDescripcion;

                        if (SelectedMineral6 != null)
                            if (SelectedMineral6.iIdMineral != null)
                                Mineral6Text = SelectedMineral6.vDescripcion;

                        if (SelectedMineral7 != null)
                            if (SelectedMineral7.iIdMineral != null)
                                Mineral7Text = SelectedMineral7.vDescripcion;

                        if (SelectedMineral8 != null)
                            if (SelectedMineral8.iIdMineral != null)
                                Mineral8Text = SelectedMineral8.vDescripcion;

                        if (SelectedMineral9 != null)
                            if (SelectedMineral9.iIdMineral != null)
                                Mineral9Text = SelectedMineral9.vDescripcion;

                        if (SelectedMineral10 != null)
                            if (SelectedMineral10.iIdMineral != null)
                                Mineral10Text = SelectedMineral10.vDescripcion;


                        if (SelectedEstilo1 != null)
                            if (SelectedEstilo1.iIdMineralEstilo != null)
                                Estilo1Text = SelectedEstilo1.vDescripcion;

                        if (SelectedEstilo2 != null)
                            if (SelectedEstilo2.iIdMineralEstilo != null)
                                Estilo2Text = SelectedEstilo2.vDescripcion;

                        if (SelectedEstilo3 != null)
                            if (SelectedEstilo3.iIdMineralEstilo != null)
                                Estilo3Text = SelectedEstilo3.vDescripcion;

                        if (SelectedEstilo4 != null)
                            if (SelectedEstilo4.iIdMineralEstilo != null)
                                Estilo4Text = SelectedEstilo4.vDescripcion;

                        if (SelectedEstilo5 != null)
                            if (SelectedEstilo5.iIdMineralEstilo != null)
                                Estilo5Text = SelectedEstilo5.vDescripcion;

                        if (SelectedEstilo6 != null)
                            if (SelectedEstilo6.iIdMineralEstilo != null)
                                Estilo6Text = SelectedEstilo6.vDescripcion;

                        if (SelectedEstilo7 != null)
                            if (SelectedEstilo7.iIdMineralEstilo != null)
                                Estilo7Text = SelectedEstilo7.vDescripcion;

                        if (SelectedEstilo8 != null)
                            if (SelectedEstilo8.iIdMineralEstilo != null)
                                Estilo8Text = SelectedEstilo8.vDescripcion;

                        if (SelectedEstilo9 != null)
                            if (SelectedEstilo9.iIdMineralEstilo != null)
                                Estilo9Text = SelectedEstilo9.vDescripcion;

                        if (SelectedEstilo10 != null)
                            if (SelectedEstilo10.iIdMineralEstilo != null)
                                Estilo10Text = SelectedEstilo10.vDescripcion;

                        if (SelectedJarosita != null)
                            if (SelectedJarosita.iIdSistemaPrefijo != null)
                                JarositaText = SelectedJarosita.vDescripcion;

                        if (SelectedHematita != null)
                            if (SelectedHematita.iIdSistemaPrefijo != null)
                                HematitaText = SelectedHematita.vDescripcion;

                        if (SelectedGeotita != null)
                            if (SelectedGeotita.iIdSistemaPrefijo != null)
                                GeotitaText = SelectedGeotita.vDescripcion;


                        if (SelectedZonasMin != null)
                            if (SelectedZonasMin.iIdZonaMineralizada != null)
                                ZonaMineralizadaText = SelectedZonasMin.vDescripcion;



                        // Offline bundle. Intervals of the sondaje are read from SQLite and
                        // narrowed to the current fVersion; unlike the server path, they are kept
                        // in the order GetBySondaje returns them. SondajesLogueoLitologia is set
                        // to an empty list, and SondajesLogueoMineralogia is filled at the end.
                        var envioSondaje = new EnviarSondajesEnt();

                        envioSondaje.SondajesLogueoLitologia = new List<LogueoLitologiaEnt>();
                        envioSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                        envioSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                        envioSondaje.lstHastaTramo = new List<hastaTramo>();

                        var result = await _SqliteServiceLogueoMineralogiaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                        result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                        // Each row is decorated for display with the description of mineral 1 and
                        // the mineralized zone's abbreviation, description and colour. This costs
                        // one SQLite lookup per row for the mineral and one for the zone.
                        foreach (var item in result)
                        {
                            var miner = await _sqliteServiceMineralEnt.Get(new MineralEnt() { iIdMineral = item.iIdMineral1 });
                            if (miner != null)
                                item.nameMineral1 = miner.vDescripcion;

                            // White is the default colour. It is replaced only when the zone
                            // exists and all three channels are present.
                            item.colorHexa = "White";
                            item.hasColorHexa = false;


                            var itemZonaMin = await new SqliteServiceZonaMineralizadaEnt().GetByID(new ZonaMineralizadaEnt() { iIdZonaMineralizada = item.iIdZonaMineralizada });

                            var colorR = 0;
                            var colorG = 0;
                            var colorB = 0;
                            var colorTotal = string.Empty;

                            if (itemZonaMin != null)
                            {
                                item.nameZonaMinAbreviatura = itemZonaMin.vAbreviatura;
                                item.nameZonaMinDescripcion = itemZonaMin.vDescripcion;

                                // The channels are cast to int and written as two uppercase hex
                                // digits each. For R = 255, G = 128, B = 0 this gives "FF" + "80"
                                // + "00", so colorHexa becomes "#FF8000".
                                if (itemZonaMin.fColorR != null && itemZonaMin.fColorG != null && itemZonaMin.fColorB != null)
                                {
                                    colorR = (Int32)itemZonaMin.fColorR;
                                    colorG = (Int32)itemZonaMin.fColorG;
                                    colorB = (Int32)itemZonaMin.fColorB;
                                    colorTotal = colorR.ToString("X2") + colorG.ToString("X2") + colorB.ToString("X2");

                                    item.colorHexa = "#" + colorTotal;
                                    item.hasColorHexa = true;
                                }

                            }


                        }

                        var resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                        var resultFotoParticion = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                        envioSondaje.SondajesLogueoMineralogia = result.ToList();
                        envioSondaje.SondajeFoto = resultFoto;
                        envioSondaje.SondajeFotoParticion = resultFotoParticion;


                        CurrentEnvioSondaje = envioSondaje;
                    }
                    else
                    {
                        // Offline create path: the same starting-depth rule as online, computed
                        // from the SQLite intervals of the current version.
                        var result = await _SqliteServiceLogueoMineralogiaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        var allSondajes = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                        var lst = allSondajes.OrderByDescending(x => x.fHasta).FirstOrDefault();


                        if (allSondajes.Count < 1)
                        {
                            Desde = "0";
                        }

                        if (lst != null)
                        {
                            Desde = lst.fHasta.ToString();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure during loading, from either data source, is shown as an alert with
                // the exception message. The form keeps whatever values were assigned before the
                // failure.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }


        #region Commands
        /// <summary>
        /// Saves the form. It returns false when a save is already running, validation fails, a
        /// precondition fails or an exception is caught. It returns true once the save path has run
        /// through its navigation. Online, the server's answer only selects the success or error
        /// alert; navigation and the true result follow either way.
        /// </summary>
        public async Task<Boolean> SaveCommandExecute()
        {
            if (!EnEjecucion)
            {
                try
                {
                    EnEjecucion = true;
                    IsBusyPopUp = true;

                    // Validation shows its own alert and returns false. Control then falls through
                    // to the final return false after finally has reset the flags.
                    var validate = await ValidateLogueoMineralogia();

                    if (validate)
                    {
                        var itempBD = new LogueoMineralogiaEnt();

                        // Online save. The sondaje must not be locked and must already have collar
                        // and survey records on the server. Each failed check hides the busy popup
                        // before its alert and returns false.
                        if (Variables.OnLine)
                        {
                            var lstSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                            var lstCollar = await processDataServer.GetAllSondajeCollar(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                            var lstSurver = await processDataServer.GetAllSondajeSurvey(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                            if (lstSondaje.Count > 0)
                            {
                                // The lock is checked only when the server returns the sondaje; an
                                // empty result skips this check.
                                if (lstSondaje.FirstOrDefault().bBloqueado == true)
                                {
                                    IsBusyPopUp = false;
                                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                    return false;
                                }
                            }

                            if (lstCollar.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar), Idiomas.MsgOk);
                                return false;
                            }

                            if (lstSurver.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitSurvey), Idiomas.MsgOk);
                                return false;
                            }

                            // The interval is not sent alone. The payload carries the sondaje plus
                            // every interval of this version, with the new or edited one merged
                            // in.
                            var sync = new SynchronizationViewModel(null);

                            var sendEnviarSondaje = new EnviarSondajesEnt();

                            var itemSondaje = new SondajeEnt();
                            sendEnviarSondaje.Sede = Variables.CurrentSede;


                            // The sondaje is fetched again and stamped with Status true and
                            // SendTask -2. Its version and relogueo flag are overwritten from
                            // CurrentSondaje, so the payload carries the locally selected version.
                            itemSondaje = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                            itemSondaje.Status = true;
                            itemSondaje.SendTask = -2;
                            itemSondaje.fVersion = CurrentSondaje.fVersion;
                            itemSondaje.bEsRelogueo = CurrentSondaje.bEsRelogueo;

                            sendEnviarSondaje.Sondaje = itemSondaje;
                            sendEnviarSondaje.SondajesLogueoMineralogia = await processDataServer.GetAllLogueoMineralogiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");



                            // New interval: a fresh Guid, the current user and the date from
                            // General become its creation data, and it is appended to the fetched
                            // list.
                            if (CurrentLogueoMineralogia == null)
                            {
                                itempBD = FilllogueoMineralogia(System.Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                                sendEnviarSondaje.SondajesLogueoMineralogia.Add(itempBD);
                            }
                            else
                            {
                                // Edited interval: the stored creator and creation date are kept,
                                // and the current user and date become the modification data. The
                                // cast requires dFechaCreacion to be set; a null value throws and
                                // reaches the catch. The matching entry is removed and the new one
                                // appended, moving it to the end of the list. If no entry has that
                                // id, the list is sent without it.
                                itempBD = FilllogueoMineralogia(CurrentLogueoMineralogia.iIdLogueoMineralogia, CurrentLogueoMineralogia.vUsuarioCreacion, (System.DateTime)CurrentLogueoMineralogia.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());

                                for (int i = 0; i < sendEnviarSondaje.SondajesLogueoMineralogia.Count; i++)
                                {
                                    if (sendEnviarSondaje.SondajesLogueoMineralogia[i].iIdLogueoMineralogia == itempBD.iIdLogueoMineralogia)
                                    {
                                        sendEnviarSondaje.SondajesLogueoMineralogia.RemoveAt(i);
                                        sendEnviarSondaje.SondajesLogueoMineralogia.Add(itempBD);
                                        break;
                                    }
                                }
                            }


                            // ServiceSendDataSondajeVersion receives the complete version. Its
                            // boolean result decides between the success alert and the generic
                            // error alert.
                            var result = await sync.ServiceSendDataSondajeVersion(sendEnviarSondaje);


                            IsBusyPopUp = false;

                            if (result == true)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitMineralogia), Idiomas.MsgOk);
                                // bEsRelogueo is cleared only after the server accepted the data.
                                CurrentSondaje.bEsRelogueo = false;
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                            }


                            // Navigation depends on PreviusPage. When it names the plain list
                            // page, that page is opened; otherwise the digital list bundle is
                            // rebuilt from server data and the digital list is opened.
                            if (CurrentSondaje.PreviusPage == "ListEnvioSondajesMineralogiaPage")
                            {
                                await page.Navigation.PushAsync(new ListEnvioSondajesMineralogiaPage(CurrentSondaje));
                            }
                            else
                            {
                                // Same server bundle as OnAppearing's online edit path: colour
                                // falls back to "White", and intervals are ordered by fDesde.
                                var envioSondaje = new EnviarSondajesEnt();
                                envioSondaje.SondajesLogueoMineralogia = new List<LogueoMineralogiaEnt>();
                                envioSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                                envioSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                                envioSondaje.lstHastaTramo = new List<hastaTramo>();

                                var result2 = await processDataServer.GetAllLogueoMineralogiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");

                                foreach (var item in result2)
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

                                var resultFoto = await processDataServer.GetAllSondajeFoto(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");

                                var resultFotoParticion = await processDataServer.GetAllSondajeFotoParticion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), null, "es-PE");


                                envioSondaje.SondajesLogueoMineralogia = result2.OrderBy(x => x.fDesde).ToList();
                                envioSondaje.SondajeFoto = resultFoto;
                                envioSondaje.SondajeFotoParticion = resultFotoParticion;


                                CurrentEnvioSondaje = envioSondaje;

                                // Before opening the digital list, the scale id is set to 2710,
                                // and a non-positive EscalaText defaults to 200. Both travel with
                                // CurrentSondaje into the page constructor.
                                CurrentSondaje.iIdEscala = 2710;

                                if (CurrentSondaje.EscalaText <= 0)
                                    CurrentSondaje.EscalaText = 200;

                                await page.Navigation.PushAsync(new ListEnvioSondajesMineralogiaDigitalPage(CurrentSondaje, CurrentEnvioSondaje, CurrentSondaje.EscalaText));

                            }
                        }
                        else
                        {
                            // Offline save checks only the local collar and survey records; there
                            // is no lock check in this branch.
                            var lstCollar = await new SqliteServiceSondajeCollarEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                            var lstSurver = await new SqliteServiceSondajeSurveyEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                            if (lstCollar.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar), Idiomas.MsgOk);
                                return false;
                            }

                            if (lstSurver.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitSurvey), Idiomas.MsgOk);
                                return false;
                            }

                            // A new interval is inserted with a fresh Guid. An edited one is
                            // updated under its existing id and keeps its creation data.
                            if (CurrentLogueoMineralogia == null)
                            {
                                itempBD = FilllogueoMineralogia(System.Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);

                                await _SqliteServiceLogueoMineralogiaEnt.Insert(itempBD);
                            }
                            else
                            {
                                itempBD = FilllogueoMineralogia(CurrentLogueoMineralogia.iIdLogueoMineralogia, CurrentLogueoMineralogia.vUsuarioCreacion, (System.DateTime)CurrentLogueoMineralogia.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());

                                await _SqliteServiceLogueoMineralogiaEnt.Update(itempBD);
                            }

                            // After the write, CurrentSondaje is passed to
                            // General.AcutalizarSondajeVersion and bEsRelogueo is cleared. The
                            // offline path reports success without any result check.
                            await new General().AcutalizarSondajeVersion(CurrentSondaje);

                            CurrentSondaje.bEsRelogueo = false;

                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitMineralogia), Idiomas.MsgOk);

                            if (CurrentSondaje.PreviusPage == "ListEnvioSondajesMineralogiaPage")
                            {
                                await page.Navigation.PushAsync(new ListEnvioSondajesMineralogiaPage(CurrentSondaje));
                            }
                            else
                            {
                                // The digital list bundle is rebuilt from SQLite exactly as in
                                // OnAppearing's offline edit path, including the per-row mineral
                                // name and zone colour.
                                var envioSondaje = new EnviarSondajesEnt();
                                envioSondaje.SondajesLogueoLitologia = new List<LogueoLitologiaEnt>();
                                envioSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                                envioSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                                envioSondaje.lstHastaTramo = new List<hastaTramo>();

                                var result = await _SqliteServiceLogueoMineralogiaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                                result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                                foreach (var item in result)
                                {

                                    var miner = await _sqliteServiceMineralEnt.Get(new MineralEnt() { iIdMineral = item.iIdMineral1 });
                                    if (miner != null)
                                        item.nameMineral1 = miner.vDescripcion;

                                    item.colorHexa = "White";
                                    item.hasColorHexa = false;


                                    var itemZonaMin = await new SqliteServiceZonaMineralizadaEnt().GetByID(new ZonaMineralizadaEnt() { iIdZonaMineralizada = item.iIdZonaMineralizada });

                                    var colorR = 0;
                                    var colorG = 0;
                                    var colorB = 0;
                                    var colorTotal = string.Empty;

                                    if (itemZonaMin != null)
                                    {
                                        item.nameZonaMinAbreviatura = itemZonaMin.vAbreviatura;
                                        item.nameZonaMinDescripcion = itemZonaMin.vDescripcion;

                                        if (itemZonaMin.fColorR != null && itemZonaMin.fColorG != null && itemZonaMin.fColorB != null)
                                        {
                                            colorR = (Int32)itemZonaMin.fColorR;
                                            colorG = (Int32)itemZonaMin.fColorG;
                                            colorB = (Int32)itemZonaMin.fColorB;
                                            colorTotal = colorR.ToString("X2") + colorG.ToString("X2") + colorB.ToString("X2");

                                            item.colorHexa = "#" + colorTotal;
                                            item.hasColorHexa = true;
                                        }

                                    }


                                }

                                var resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                                var resultFotoParticion = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                                envioSondaje.SondajesLogueoMineralogia = result.ToList();
                                envioSondaje.SondajeFoto = resultFoto;
                                envioSondaje.SondajeFotoParticion = resultFotoParticion;


                                CurrentEnvioSondaje = envioSondaje;

                                CurrentSondaje.iIdEscala = 2710;

                                if (CurrentSondaje.EscalaText <= 0)
                                    CurrentSondaje.EscalaText = 200;

                                await page.Navigation.PushAsync(new ListEnvioSondajesMineralogiaDigitalPage(CurrentSondaje, CurrentEnvioSondaje, CurrentSondaje.EscalaText));

                            }
                        }

                        // Reached after either branch has navigated; returning true here is what
                        // callers see as a completed save.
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
                    // Runs on every exit from the try, including the early returns, so the
                    // re-entrancy flag and the busy popup are reset.
                    EnEjecucion = false;
                    IsBusyPopUp = false;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies the form into a new LogueoMineralogiaEnt with the given identity and audit
        /// values. Callers must have passed ValidateLogueoMineralogia first, because Desde, Hasta
        /// and MineralPercent1 go through Double.Parse unchecked. Selections become ids, or null
        /// when nothing is selected. Choosing a placeholder stores whatever id the placeholder
        /// carries, which its construction never sets.
        /// </summary>
        private LogueoMineralogiaEnt FilllogueoMineralogia(System.Guid id, string usuarioCreacion, System.DateTime fechaCreacion, string usuarioModif, System.DateTime? fechaModifi)
        {

            var itemJarosita = SelectedJarosita;
            var itemHematita = SelectedHematita;
            var itemGoheta = SelectedGeotita;

            var EstiloOne = SelectedEstilo1;
            var EstiloTwo = SelectedEstilo2;
            var EstiloTree = SelectedEstilo3;
            var EstiloFour = SelectedEstilo4;
            var EstiloFive = SelectedEstilo5;
            var EstiloSix = SelectedEstilo6;
            var EstiloSeven = SelectedEstilo7;
            var EstiloEight = SelectedEstilo8;
            var EstiloNine = SelectedEstilo9;
            var EstiloTen = SelectedEstilo10;

            var mineralOne = SelectedMineral1;
            var mineralTwo = SelectedMineral2;
            var mineralTree = SelectedMineral3;
            var mineralFour = SelectedMineral4;
            var mineralFive = SelectedMineral5;
            var mineralSix = SelectedMineral6;
            var mineralSeven = SelectedMineral7;
            var mineralEight = SelectedMineral8;
            var mineralNine = SelectedMineral9;
            var mineralTen = SelectedMineral10;

            // The local names run one slot behind. porcMineralOne is parsed from MineralPercent2
            // and lands in fPorcentajeMineral2, and so on up to porcMineralNine for slot 10. For
            // example, MineralPercent3 = "15" passes IsNumber, becomes porcMineralTwo = 15 and is
            // stored as fPorcentajeMineral3 = 15. Text that IsNumber rejects is stored as null.
            var porcMineralOne = (Double?)null;
            if (Extensions.IsNumber(MineralPercent2))
                porcMineralOne = Double.Parse(MineralPercent2.ParseCultureString());

            var porcMineralTwo = (Double?)null;
            if (Extensions.IsNumber(MineralPercent3))
                porcMineralTwo = Double.Parse(MineralPercent3.ParseCultureString());

            var porcMineralTree = (Double?)null;
            if (Extensions.IsNumber(MineralPercent4))
                porcMineralTree = Double.Parse(MineralPercent4.ParseCultureString());

            var porcMineralFour = (Double?)null;
            if (Extensions.IsNumber(MineralPercent5))
                porcMineralFour = Double.Parse(MineralPercent5.ParseCultureString());

            var porcMineralFive = (Double?)null;
            if (Extensions.IsNumber(MineralPercent6))
                porcMineralFive = Double.Parse(MineralPercent6.ParseCultureString());

            var porcMineralSix = (Double?)null;
            if (Extensions.IsNumber(MineralPercent7))
                porcMineralSix = Double.Parse(MineralPercent7.ParseCultureString());

            var porcMineralSeven = (Double?)null;
            if (Extensions.IsNumber(MineralPercent8))
                porcMineralSeven = Double.Parse(MineralPercent8.ParseCultureString());

            var porcMineralEight = (Double?)null;
            if (Extensions.IsNumber(MineralPercent9))
                porcMineralEight = Double.Parse(MineralPercent9.ParseCultureString());

            var porcMineralNine = (Double?)null;
            if (Extensions.IsNumber(MineralPercent10))
                porcMineralNine = Double.Parse(MineralPercent10.ParseCultureString());

            // Limonite and venilla are parsed whenever their trimmed text is not empty. Validation
            // has already confirmed both are numbers, and that limonite lies within (0, 100].
            var porcLimonita = (Double?)null;
            if (!(String.IsNullOrEmpty(LimonitaPercent.Trim())))
                porcLimonita = Double.Parse(LimonitaPercent.ParseCultureString());

            var porcVenilla = (Double?)null;
            if (!(String.IsNullOrEmpty(Venilla.Trim())))
                porcVenilla = Double.Parse(Venilla.ParseCultureString());

            // bExportado is set to false on every save, so an edited interval is marked as not
            // exported again. bActivo is true, and fVersion comes from CurrentSondaje.
            var item = new LogueoMineralogiaEnt
            {
                iIdLogueoMineralogia = id,
                iIdSondaje = (Guid)CurrentSondaje.iIdSondaje,
                fDesde = Double.Parse(Desde.ParseCultureString()),
                fHasta = Double.Parse(Hasta.ParseCultureString()),

                iIdMineral1 = mineralOne == null ? null : mineralOne.iIdMineral,
                iIdMineral2 = mineralTwo == null ? null : mineralTwo.iIdMineral,
                iIdMineral3 = mineralTree == null ? null : mineralTree.iIdMineral,
                iIdMineral4 = mineralFour == null ? null : mineralFour.iIdMineral,
                iIdMineral5 = mineralFive == null ? null : mineralFive.iIdMineral,
                iIdMineral6 = mineralSix == null ? null : mineralSix.iIdMineral,
                iIdMineral7 = mineralSeven == null ? null : mineralSeven.iIdMineral,
                iIdMineral8 = mineralEight == null ? null : mineralEight.iIdMineral,
                iIdMineral9 = mineralNine == null ? null : mineralNine.iIdMineral,
                iIdMineral10 = mineralTen == null ? null : mineralTen.iIdMineral,

                iIdMineralEstilo1 = EstiloOne == null ? null : EstiloOne.iIdMineralEstilo,
                iIdMineralEstilo2 = EstiloTwo == null ? null : EstiloTwo.iIdMineralEstilo,
                iIdMineralEstilo3 = EstiloTree == null ? null : EstiloTree.iIdMineralEstilo,
                iIdMineralEstilo4 = EstiloFour == null ? null : EstiloFour.iIdMineralEstilo,
                iIdMineralEstilo5 = EstiloFive == null ? null : EstiloFive.iIdMineralEstilo,
                iIdMineralEstilo6 = EstiloSix == null ? null : EstiloSix.iIdMineralEstilo,
                iIdMineralEstilo7 = EstiloSeven == null ? null : EstiloSeven.iIdMineralEstilo,
                iIdMineralEstilo8 = EstiloEight == null ? null : EstiloEight.iIdMineralEstilo,
                iIdMineralEstilo9 = EstiloNine == null ? null : EstiloNine.iIdMineralEstilo,
                iIdMineralEstilo10 = EstiloTen == null ? null : EstiloTen.iIdMineralEstilo,

                fPorcentajeMineral1 = Double.Parse(MineralPercent1.ParseCultureString()),
                fPorcentajeMineral2 = porcMineralOne,
                fPorcentajeMineral3 = porcMineralTwo,
                fPorcentajeMineral4 = porcMineralTree,
                fPorcentajeMineral5 = porcMineralFour,
                fPorcentajeMineral6 = porcMineralFive,
                fPorcentajeMineral7 = porcMineralSix,
                fPorcentajeMineral8 = porcMineralSeven,
                fPorcentajeMineral9 = porcMineralEight,
                fPorcentajeMineral10 = porcMineralNine,

                iIdJarosita = itemJarosita == null ? null : itemJarosita.iIdSistemaPrefijo,
                iIdHematita = itemHematita == null ? null : itemHematita.iIdSistemaPrefijo,
                iIdGoetita = itemGoheta == null ? null : itemGoheta.iIdSistemaPrefijo,
                fPorcentajeLimonita = porcLimonita,

                iIdZonaMineralizada = SelectedZonasMin == null ? null : SelectedZonasMin.iIdZonaMineralizada,

                fVenilla = porcVenilla,
                fVersion = CurrentSondaje.fVersion,
                bExportado = false,
                bActivo = true,
                vObservacion = Observacion,

                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,

                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModifi
            };

            return item;
        }

        /// <summary>
        /// Deletes the edited interval after a yes/no confirmation; nothing happens when
        /// CurrentLogueoMineralogia is null or the user answers no. Online, the server receives the
        /// version minus this interval; offline, the SQLite row is removed. A successful delete
        /// navigates like a save, and any exception is shown as an alert.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentLogueoMineralogia != null)
                {
                    var respuestaConfirmDelete = await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, String.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitMineralogia), Idiomas.MsgSi, Idiomas.MsgNo);
                    if (respuestaConfirmDelete == true)
                    {
                        if (Variables.OnLine)
                        {
                            // Same lock check as saving: a locked sondaje stops the delete with an
                            // alert.
                            var resultSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                            if (resultSondaje.Count > 0)
                            {
                                if (resultSondaje.FirstOrDefault().bBloqueado == true)
                                {
                                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                    return;
                                }

                            }
                            // All intervals of the version are fetched and flagged bExportado =
                            // false, then the edited one is removed by id. If no entry matches,
                            // FirstOrDefault gives null and Remove leaves the list unchanged.
                            var allSondajes = await processDataServer.GetAllLogueoMineralogiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                            allSondajes.ForEach(x =>
                                {
                                    x.bExportado = false;
                                });

                            var itemBD = allSondajes.Where(x => x.iIdLogueoMineralogia == CurrentLogueoMineralogia.iIdLogueoMineralogia).FirstOrDefault();
                            allSondajes.Remove(itemBD);


                            var itemSondaje = new SondajeEnt();
                            var sendEnviarSondaje = new EnviarSondajesEnt();
                            sendEnviarSondaje.Sede = Variables.CurrentSede;

                            // As in saving, the sondaje is fetched again and stamped with Status
                            // true, SendTask -2, the current version and the relogueo flag.
                            itemSondaje = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                            itemSondaje.Status = true;
                            itemSondaje.SendTask = -2;
                            itemSondaje.fVersion = CurrentSondaje.fVersion;
                            itemSondaje.bEsRelogueo = CurrentSondaje.bEsRelogueo;

                            // bDeleteMineralogia = true is set on the sondaje sent, and
                            // SondajesLogueoMineralogia holds the intervals that remain after the
                            // removal.
                            sendEnviarSondaje.Sondaje = itemSondaje;
                            sendEnviarSondaje.Sondaje.bDeleteMineralogia = true;
                            sendEnviarSondaje.SondajesLogueoMineralogia = allSondajes;
                            
                           
                            var sync = new SynchronizationViewModel(null);
                            var result = await sync.ServiceSendDataSondajeVersion(sendEnviarSondaje);

                            // Only a true result clears bEsRelogueo and navigates. Otherwise
                            // MsgNoSeEliminoRegistro is shown and the user stays on this page.
                            if (result == true)
                            {
                                CurrentSondaje.bEsRelogueo = false;

                                if (CurrentSondaje.PreviusPage == "ListEnvioSondajesMineralogiaPage")
                                {
                                    await page.Navigation.PushAsync(new ListEnvioSondajesMineralogiaPage(CurrentSondaje));
                                }
                                else
                                {
                                    var envioSondaje = new EnviarSondajesEnt();
                                    envioSondaje.SondajesLogueoMineralogia = new List<LogueoMineralogiaEnt>();
                                    envioSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                                    envioSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                                    envioSondaje.lstHastaTramo = new List<hastaTramo>();

                                    var result2 = await processDataServer.GetAllLogueoMineralogiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");

                                    foreach (var item in result2)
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

                                    var resultFoto = await processDataServer.GetAllSondajeFoto(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");

                                    var resultFotoParticion = await processDataServer.GetAllSondajeFotoParticion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), null, "es-PE");


                                    envioSondaje.SondajesLogueoMineralogia = result2.OrderBy(x => x.fDesde).ToList();
                                    envioSondaje.SondajeFoto = resultFoto;
                                    envioSondaje.SondajeFotoParticion = resultFotoParticion;


                                    CurrentEnvioSondaje = envioSondaje;

                                    CurrentSondaje.iIdEscala = 2710;

                                    if (CurrentSondaje.EscalaText <= 0)
                                        CurrentSondaje.EscalaText = 200;

                                    await page.Navigation.PushAsync(new ListEnvioSondajesMineralogiaDigitalPage(CurrentSondaje, CurrentEnvioSondaje, CurrentSondaje.EscalaText));
                                }
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                            }
                        }
                        else
                        {
                            // Offline delete removes the row directly and updates the sondaje
                            // version through General, with no lock or result check. It then
                            // navigates, rebuilding the digital list bundle from SQLite when that
                            // page is the target.
                            await _SqliteServiceLogueoMineralogiaEnt.Remove(CurrentLogueoMineralogia);


                            await new General().AcutalizarSondajeVersion(CurrentSondaje);
                            CurrentSondaje.bEsRelogueo = false;

                            if (CurrentSondaje.PreviusPage == "ListEnvioSondajesMineralogiaPage")
                            {
                                await page.Navigation.PushAsync(new ListEnvioSondajesMineralogiaPage(CurrentSondaje));
                            }
                            else
                            {
                                var envioSondaje = new EnviarSondajesEnt();
                                envioSondaje.SondajesLogueoLitologia = new List<LogueoLitologiaEnt>();
                                envioSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                                envioSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                                envioSondaje.lstHastaTramo = new List<hastaTramo>();

                                var resultAll = await _SqliteServiceLogueoMineralogiaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                                resultAll = resultAll.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                                foreach (var item in resultAll)
                                {
                                    var miner = await _sqliteServiceMineralEnt.Get(new MineralEnt() { iIdMineral = item.iIdMineral1 });
                                    if (miner != null)
                                        item.nameMineral1 = miner.vDescripcion;

                                    item.colorHexa = "White";
                                    item.hasColorHexa = false;


                                    var itemZonaMin = await new SqliteServiceZonaMineralizadaEnt().GetByID(new ZonaMineralizadaEnt() { iIdZonaMineralizada = item.iIdZonaMineralizada });

                                    var colorR = 0;
                                    var colorG = 0;
                                    var colorB = 0;
                                    var colorTotal = string.Empty;

                                    if (itemZonaMin != null)
                                    {
                                        item.nameZonaMinAbreviatura = itemZonaMin.vAbreviatura;
                                        item.nameZonaMinDescripcion = itemZonaMin.vDescripcion;

                                        if (itemZonaMin.fColorR != null && itemZonaMin.fColorG != null && itemZonaMin.fColorB != null)
                                        {
                                            colorR = (Int32)itemZonaMin.fColorR;
                                            colorG = (Int32)itemZonaMin.fColorG;
                                            colorB = (Int32)itemZonaMin.fColorB;
                                            colorTotal = colorR.ToString("X2") + colorG.ToString("X2") + colorB.ToString("X2");

                                            item.colorHexa = "#" + colorTotal;
                                            item.hasColorHexa = true;
                                        }

                                    }


                                }

                                var resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                                var resultFotoParticion = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                                envioSondaje.SondajesLogueoMineralogia = resultAll.ToList();
                                envioSondaje.SondajeFoto = resultFoto;
                                envioSondaje.SondajeFotoParticion = resultFotoParticion;


                                CurrentEnvioSondaje = envioSondaje;

                                CurrentSondaje.iIdEscala = 2710;

                                if (CurrentSondaje.EscalaText <= 0)
                                    CurrentSondaje.EscalaText = 200;

                                await page.Navigation.PushAsync(new ListEnvioSondajesMineralogiaDigitalPage(CurrentSondaje, CurrentEnvioSondaje, CurrentSondaje.EscalaText));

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
        #endregion

        #region Methods
        /// <summary>
        /// Returns true when [desde, hasta) overlaps any interval in tramos. Intervals are
        /// half-open, so touching ends are allowed. The four tests cover the new start inside an
        /// existing interval, the new end inside it, an existing start inside the new range, and an
        /// existing end inside it. With an existing 10–20: 20–25 passes all four, 15–25 fails the
        /// first, and 5–30 fails the third. The first conflict sets MsgValidacionTramos and stops;
        /// an empty list returns false.
        /// </summary>
        private bool OnValidaRangos(double? desde, double? hasta, List<LogueoMineralogiaEnt> tramos)
        {
            var existsTramoActivo = false;

            foreach (var item in tramos)
            {

                if (desde >= item.fDesde && desde < item.fHasta)
                {
                    existsTramoActivo = true;
                    MsgValidacionTramos = (String.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta));
                    break;
                }
                else
                {
                    if (hasta > item.fDesde && hasta <= item.fHasta)
                    {
                        existsTramoActivo = true;
                        MsgValidacionTramos = (String.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta));
                        break;
                    }
                    else
                    {
                        if (item.fDesde >= desde && item.fDesde < hasta)
                        {
                            existsTramoActivo = true;
                            MsgValidacionTramos = (String.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta));
                            break;
                        }
                        else
                        {
                            if (item.fHasta > desde && item.fHasta <= hasta)
                            {
                                existsTramoActivo = true;
                                MsgValidacionTramos = (String.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta));
                                break;
                            }
                        }

                    }
                }

            }

            return existsTramoActivo;
        }

        /// <summary>
        /// Checks the form in a fixed order and stops at the first problem with an alert. First,
        /// Desde and Hasta must be numeric with Hasta greater than Desde, and the range must not
        /// overlap other intervals of the version. Mineral 1 must be selected with a percent in (0,
        /// 100]. Percents for slots 2 to 10 and limonite must lie in (0, 100] when given, and
        /// venilla must be numeric when given. Parsing uses Double.TryParse with the current
        /// culture. An exception returns false without an alert.
        /// </summary>
        private async Task<bool> ValidateLogueoMineralogia()
        {
            try
            {

                if (!Double.TryParse(Desde, out var desde))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDesde), Idiomas.MsgOk);
                    return false;
                }

                if (!Double.TryParse(Hasta, out var hasta))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitHasta), Idiomas.MsgOk);
                    return false;
                }

                // Equal bounds are rejected too: Desde 5 with Hasta 5 fails, so every saved
                // interval has positive length.
                if (hasta <= desde)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidacionHasta, Idiomas.MsgOk);
                    return false;
                }

                // The overlap check is skipped when editing with an unchanged range. The
                // comparison is textual after re-formatting the parsed numbers, so a loaded "12.5"
                // retyped as "12.50" still counts as unchanged, because 12.5 formats back to
                // "12.5".
                if (auxDesde != desde.ToString() || auxHasta != hasta.ToString())
                {

                    var allSondajes = new List<LogueoMineralogiaEnt>();
                    if (Variables.OnLine)
                    {
                        allSondajes = await processDataServer.GetAllLogueoMineralogiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                    }
                    else
                    {
                        var result = await _SqliteServiceLogueoMineralogiaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        allSondajes = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);
                    }

                    // The edited interval is excluded by id so it cannot overlap itself. A new
                    // interval is compared with every interval of the version.
                    if (CurrentLogueoMineralogia != null)
                        allSondajes = allSondajes.Where(x => x.iIdLogueoMineralogia != CurrentLogueoMineralogia.iIdLogueoMineralogia).ToList();



                    if (OnValidaRangos(desde, hasta, allSondajes.ToList()))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionTramos, Idiomas.MsgOk);
                        return false;
                    }
                }

                // Mineral 1 is the only required selection; styles, prefixes and zone may stay
                // unselected.
                if (SelectedMineral1 == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format("{0} {1}", Idiomas.TitSelMineral, 1), Idiomas.MsgOk);
                    return false;
                }

                if (!Double.TryParse(MineralPercent1, out var MineralPercent1doble))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, String.Format("% {0} {1}", Idiomas.TitMineral, 1)), Idiomas.MsgOk);
                    return false;
                }
                else
                {
                    // Zero is rejected and 100 accepted: 0 fails, 0.5 and 100 pass, 100.1 fails.
                    if (MineralPercent1doble <= 0 || MineralPercent1doble > 100)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoRangoPermitido, String.Format("% {0} {1}", Idiomas.TitMineral, 1), 0, 100), Idiomas.MsgOk);
                        return false;
                    }
                }

                // Slots 2 and 3 apply inline the same optional rule that ValidateFieldPercent
                // applies to slots 4 to 10. Text that is empty after trimming passes; otherwise it
                // must parse and lie in (0, 100].
                if (!String.IsNullOrEmpty(MineralPercent2.Trim()))
                {
                    if (!Double.TryParse(MineralPercent2.Trim(), out var doubleMineralPercent2))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, String.Format("% {0} {1}", Idiomas.TitMineral, 2)), Idiomas.MsgOk);
                        return false;
                    }
                    else
                    {

                        if (doubleMineralPercent2 <= 0 || doubleMineralPercent2 > 100)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoRangoPermitido, String.Format("% {0} {1}", Idiomas.TitMineral, 2), 0, 100), Idiomas.MsgOk);
                            return false;
                        }

                    }
                }



                if (!String.IsNullOrEmpty(MineralPercent3.Trim()))
                {
                    if (!Double.TryParse(MineralPercent3.Trim(), out var doubleMineralPercent3))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, String.Format("% {0} {1}", Idiomas.TitMineral, 3)), Idiomas.MsgOk);
                        return false;
                    }
                    else
                    {

                        if (doubleMineralPercent3 <= 0 || doubleMineralPercent3 > 100)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoRangoPermitido, String.Format("% {0} {1}", Idiomas.TitMineral, 3), 0, 100), Idiomas.MsgOk);
                            return false;
                        }

                    }
                }


                if (!await ValidateFieldPercent(MineralPercent4.Trim(), String.Format("% {0} {1}", Idiomas.TitMineral, 4))) return false;

                if (!await ValidateFieldPercent(MineralPercent5.Trim(), String.Format("% {0} {1}", Idiomas.TitMineral, 5))) return false;

                if (!await ValidateFieldPercent(MineralPercent6.Trim(), String.Format("% {0} {1}", Idiomas.TitMineral, 6))) return false;

                if (!await ValidateFieldPercent(MineralPercent7.Trim(), String.Format("% {0} {1}", Idiomas.TitMineral, 7))) return false;

                if (!await ValidateFieldPercent(MineralPercent8.Trim(), String.Format("% {0} {1}", Idiomas.TitMineral, 8))) return false;

                if (!await ValidateFieldPercent(MineralPercent9.Trim(), String.Format("% {0} {1}", Idiomas.TitMineral, 9))) return false;

                if (!await ValidateFieldPercent(MineralPercent10.Trim(), String.Format("% {0} {1}", Idiomas.TitMineral, 10))) return false;

                // Limonite follows the optional percent rule. Venilla is only checked for being
                // numeric, so any number, including zero or a negative one, is accepted.
                if (!String.IsNullOrEmpty(LimonitaPercent.Trim()))
                {
                    if (!Double.TryParse(LimonitaPercent.Trim(), out var doubleLimonitaPercent))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, String.Format("% {0}", Idiomas.TitLimonita)), Idiomas.MsgOk);
                        return false;
                    }
                    else
                    {

                        if (doubleLimonitaPercent <= 0 || doubleLimonitaPercent > 100)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoRangoPermitido, String.Format("% {0}", Idiomas.TitLimonita), 0, 100), Idiomas.MsgOk);
                            return false;
                        }
                    }
                }

                if (!String.IsNullOrEmpty(Venilla.Trim()))
                {
                    if (!Double.TryParse(Venilla.Trim(), out var doubleVenilla))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, String.Format("{0}", Idiomas.TitVenillaPorTramo)), Idiomas.MsgOk);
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
        /// Optional percent check for one field. Empty or whitespace text returns true. Non-numeric
        /// text, or a value outside (0, 100], shows an alert naming controlName and returns false.
        /// The caller trims before passing, and the method trims again.
        /// </summary>
        private async Task<Boolean> ValidateFieldPercent(string MineralPercent, string controlName)
        {
            bool resultado = false;
            string resultadoString = string.Empty;

            if (!String.IsNullOrEmpty(MineralPercent.Trim()))
            {
                if (!Double.TryParse(MineralPercent.Trim(), out var doubleMineralPercent1))
                {

                    resultadoString = (String.Format(Idiomas.MsgValidaCampoNumerico, controlName));
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, resultadoString, Idiomas.MsgOk);
                    return resultado;
                }
                else
                {

                    if (doubleMineralPercent1 <= 0 || doubleMineralPercent1 > 100)
                    {
                        resultadoString = (String.Format(Idiomas.MsgValidaCampoRangoPermitido, controlName, 0, 100));
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, resultadoString, Idiomas.MsgOk);
                        return resultado;
                    }
                }
            }

            resultado = true;
            return resultado;
        }

        /// <summary>
        /// Offline source of prefixes. It replaces Prefijos with every stored prefix, and
        /// TiposRegistro keeps the entity 59 entries. Because Prefijos now holds all entities,
        /// FillOthers and obtenerOpcionesSondajeLogueo can draw from it without further loads.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var lst = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = lst as List<SistemaPrefijoEnt>;
            var data = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToList();
            TiposRegistro = data.ToObservableCollection();
        }

        /// <summary>
        /// Builds the jarosita, hematita and goethita pickers from Prefijos entities 3, 5 and 6.
        /// Each entity gets a placeholder tagged with that entity before filtering, which keeps
        /// only active entries ordered by vAbreviatura. The placeholders set no abbreviation; a
        /// null key sorts before every string under the default comparer, so each placeholder then
        /// heads its list.
        /// </summary>
        private void FillOthers()
        {
            Prefijos.Add(new SistemaPrefijoEnt
            {
                vDescripcion = Idiomas.MsgInitPicker,
                bActivo = true,
                iIdSistemaEntidad = 3,
            });

            Jarositas = Prefijos.FindAll(x => x.bActivo && x.iIdSistemaEntidad == 3).OrderBy(e => e.vAbreviatura).ToObservableCollection();

            Prefijos.Add(new SistemaPrefijoEnt
            {
                vDescripcion = Idiomas.MsgInitPicker,
                bActivo = true,
                iIdSistemaEntidad = 5,
            });

            Hematitas = Prefijos.FindAll(x => x.bActivo && x.iIdSistemaEntidad == 5).OrderBy(e => e.vAbreviatura).ToObservableCollection();

            Prefijos.Add(new SistemaPrefijoEnt
            {
                vDescripcion = Idiomas.MsgInitPicker,
                bActivo = true,
                iIdSistemaEntidad = 6,
            });

            Geotitas = Prefijos.FindAll(x => x.bActivo && x.iIdSistemaEntidad == 6).OrderBy(e => e.vAbreviatura).ToObservableCollection();

        }

        /// <summary>
        /// Estilos gets the active SQLite styles before the placeholder is appended, EstilosAux
        /// gets them after, and both are ordered by description.
        /// </summary>
        private async Task FillEstilos()
        {
            var result = await _sqliteServiceMineralEstiloEnt.GetAll();
            Estilos = result.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
            result.Add(new MineralEstiloEnt()
            {
                vDescripcion = Idiomas.MsgInitPicker,
                bActivo = true,
            });
            EstilosAux = result.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        /// <summary>
        /// Same pattern for minerals: Minerales without the placeholder, MineralesAux with it.
        /// </summary>
        private async Task FillMinerales()
        {
            var result = await _sqliteServiceMineralEnt.GetAll();
            Minerales = result.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
            result.Add(new MineralEnt()
            {
                vDescripcion = Idiomas.MsgInitPicker,
                bActivo = true,
            });
            MineralesAux = result.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        /// <summary>
        /// Zones get a placeholder and are sorted by description without filtering on bActivo,
        /// matching the online branch.
        /// </summary>
        private async Task FillZonasMineralizadas()
        {
            var result = await new SqliteServiceZonaMineralizadaEnt().GetAll();
            result.Add(new ZonaMineralizadaEnt()
            {
                vDescripcion = Idiomas.MsgInitPicker,
                bActivo = true,
            });
            ZonasMin = result.OrderBy(e => e.vDescripcion).ToObservableCollection();
        }
        #endregion



        #region Commands
        /// <summary>
        /// Leaves the form for ListSearchSondajePage without validating or saving.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(
          async () =>
          {
              await page.Navigation.PushAsync(new ListSearchSondajePage());
          }));

        /// <summary>
        /// Runs SaveCommandExecute and discards its boolean. Repeated taps are absorbed by the
        /// EnEjecucion flag inside it.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(
            async () =>
            {
                await SaveCommandExecute();
            }));

        /// <summary>
        /// Runs DeleteCommandExecute, which handles its own confirmation and errors.
        /// </summary>
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(
                    async () =>
                    {
                        await DeleteCommandExecute();
                    }));
        #endregion

        #region Events
        /// <summary>
        /// Raised at the start of OnAppearing with 1 for a new interval and 2 for an edit. The
        /// subscriber decides what those values mean for its menu.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;
        public delegate void DelegateOptionMenu(int value);
        #endregion

        #region Observables        
        public String Desde
        {
            get { return desde; }
            set { SetProperty(ref desde, value); }
        }

        public String Hasta
        {
            get { return hasta; }
            set { SetProperty(ref hasta, value); }
        }


        /// <summary>
        /// Slot 1 percentage. It must parse and lie in (0, 100], and FilllogueoMineralogia stores
        /// it through Double.Parse.
        /// </summary>
        public String MineralPercent1
        {
            get
            {
                return mineralPercent1;
            }
            set
            {
                SetProperty(ref mineralPercent1, value);
            }
        }

        public String MineralPercent2
        {
            get
            {
                return mineralPercent2;
            }
            set
            {
                SetProperty(ref mineralPercent2, value);
            }
        }

        public String MineralPercent3
        {
            get
            {
                return mineralPercent3;
            }
            set
            {
                SetProperty(ref mineralPercent3, value);
            }
        }

        public String MineralPercent4
        {
            get
            {
                return mineralPercent4;
            }
            set
            {
                SetProperty(ref mineralPercent4, value);
            }
        }

        public String MineralPercent5
        {
            get
            {
                return mineralPercent5;
            }
            set
            {
                SetProperty(ref mineralPercent5, value);
            }
        }

        public String MineralPercent6
        {
            get
            {
                return mineralPercent6;
            }
            set
            {
                SetProperty(ref mineralPercent6, value);
            }
        }

        public String MineralPercent7
        {
            get
            {
                return mineralPercent7;
            }
            set
            {
                SetProperty(ref mineralPercent7, value);
            }
        }

        public String MineralPercent8
        {
            get
            {
                return mineralPercent8;
            }
            set
            {
                SetProperty(ref mineralPercent8, value);
            }
        }

        public String MineralPercent9
        {
            get
            {
                return mineralPercent9;
            }
            set
            {
                SetProperty(ref mineralPercent9, value);
            }
        }

        public String MineralPercent10
        {
            get
            {
                return mineralPercent10;
            }
            set
            {
                SetProperty(ref mineralPercent10, value);
            }
        }

        /// <summary>
        /// Style list without the placeholder; EstilosAux holds the same active styles plus it.
        /// </summary>
        public ObservableCollection<MineralEstiloEnt> Estilos
        {
            get { return estilos; }
            set { SetProperty(ref estilos, value); }
        }

        public ObservableCollection<MineralEstiloEnt> EstilosAux
        {
            get { return estilosAux; }
            set { SetProperty(ref estilosAux, value); }
        }

        public MineralEstiloEnt SelectedEstilo1
        {
            get { return selectedEstilo1; }
            set { SetProperty(ref selectedEstilo1, value); }
        }

        public MineralEstiloEnt SelectedEstilo2
        {
            get { return selectedEstilo2; }
            set { SetProperty(ref selectedEstilo2, value); }
        }

        public MineralEstiloEnt SelectedEstilo3
        {
            get { return selectedEstilo3; }
            set { SetProperty(ref selectedEstilo3, value); }
        }

        public MineralEstiloEnt SelectedEstilo4
        {
            get { return selectedEstilo4; }
            set { SetProperty(ref selectedEstilo4, value); }
        }

        public MineralEstiloEnt SelectedEstilo5
        {
            get { return selectedEstilo5; }
            set { SetProperty(ref selectedEstilo5, value); }
        }

        public MineralEstiloEnt SelectedEstilo6
        {
            get { return selectedEstilo6; }
            set { SetProperty(ref selectedEstilo6, value); }
        }

        public MineralEstiloEnt SelectedEstilo7
        {
            get { return selectedEstilo7; }
            set { SetProperty(ref selectedEstilo7, value); }
        }

        public MineralEstiloEnt SelectedEstilo8
        {
            get { return selectedEstilo8; }
            set { SetProperty(ref selectedEstilo8, value); }
        }

        public MineralEstiloEnt SelectedEstilo9
        {
            get { return selectedEstilo9; }
            set { SetProperty(ref selectedEstilo9, value); }
        }

        public MineralEstiloEnt SelectedEstilo10
        {
            get { return selectedEstilo10; }
            set { SetProperty(ref selectedEstilo10, value); }
        }

        public ObservableCollection<MineralEnt> Minerales
        {
            get { return minerales; }
            set { SetProperty(ref minerales, value); }
        }

        public ObservableCollection<MineralEnt> MineralesAux
        {
            get { return mineralesAux; }
            set { SetProperty(ref mineralesAux, value); }
        }

        public MineralEnt SelectedMineral1
        {
            get { return selectedMineral1; }
            set { SetProperty(ref selectedMineral1, value); }
        }

        public MineralEnt SelectedMineral2
        {
            get { return selectedMineral2; }
            set { SetProperty(ref selectedMineral2, value); }
        }

        public MineralEnt SelectedMineral3
        {
            get { return selectedMineral3; }
            set { SetProperty(ref selectedMineral3, value); }
        }

        public MineralEnt SelectedMineral4
        {
            get { return selectedMineral4; }
            set { SetProperty(ref selectedMineral4, value); }
        }

        public MineralEnt SelectedMineral5
        {
            get { return selectedMineral5; }
            set { SetProperty(ref selectedMineral5, value); }
        }

        public MineralEnt SelectedMineral6
        {
            get { return selectedMineral6; }
            set { SetProperty(ref selectedMineral6, value); }
        }

        public MineralEnt SelectedMineral7
        {
            get { return selectedMineral7; }
            set { SetProperty(ref selectedMineral7, value); }
        }

        public MineralEnt SelectedMineral8
        {
            get { return selectedMineral8; }
            set { SetProperty(ref selectedMineral8, value); }
        }

        public MineralEnt SelectedMineral9
        {
            get { return selectedMineral9; }
            set { SetProperty(ref selectedMineral9, value); }
        }

        public MineralEnt SelectedMineral10
        {
            get { return selectedMineral10; }
            set { SetProperty(ref selectedMineral10, value); }
        }

        public ObservableCollection<SistemaPrefijoEnt> Jarositas
        {
            get { return jarositas; }
            set { SetProperty(ref jarositas, value); }
        }

        public SistemaPrefijoEnt SelectedJarosita
        {
            get { return selectedJarosita; }
            set { SetProperty(ref selectedJarosita, value); }
        }

        public ObservableCollection<SistemaPrefijoEnt> Hematitas
        {
            get { return hematitas; }
            set { SetProperty(ref hematitas, value); }
        }

        public SistemaPrefijoEnt SelectedHematita
        {
            get { return selectedHematita; }
            set { SetProperty(ref selectedHematita, value); }
        }

        public ObservableCollection<SistemaPrefijoEnt> Geotitas
        {
            get { return geotitas; }
            set { SetProperty(ref geotitas, value); }
        }

        public SistemaPrefijoEnt SelectedGeotita
        {
            get { return selectedGeotita; }
            set { SetProperty(ref selectedGeotita, value); }
        }

        public ObservableCollection<ZonaMineralizadaEnt> ZonasMin
        {
            get { return zonasMin; }
            set { SetProperty(ref zonasMin, value); }
        }

        public ZonaMineralizadaEnt SelectedZonasMin
        {
            get { return selectedZonasMin; }
            set { SetProperty(ref selectedZonasMin, value); }
        }

        public String LimonitaPercent
        {
            get
            {
                return limonitaPercent;
            }
            set
            {
                SetProperty(ref limonitaPercent, value);
            }
        }
        public String Venilla
        {
            get
            {
                return venilla;
            }
            set
            {
                SetProperty(ref venilla, value);
            }
        }
        public String Observacion
        {
            get
            {
                return observacion;
            }
            set
            {
                SetProperty(ref observacion, value);
            }
        }
        #endregion

        #region Listado

        ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        /// <summary>
        /// Register types (prefix entity 59), filled online in OnAppearing and offline by
        /// FillTiposRegistro.
        /// </summary>
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }

        SistemaPrefijoEnt selectedTiposRegistro;
        /// <summary>
        /// Setting a register type rebuilds Opciones from Prefijos through
        /// General.obtenerOpcionesSondajeLogueo. When the new type differs from the one in auxTipo,
        /// the first option is selected, and the SelectedOpcion setter then navigates to that
        /// option's page. Prefijos must already hold the prefixes, which is why OnAppearing assigns
        /// this property only after loading them.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null)
                {
                    Opciones = Extensions.ToObservableCollection(new General().obtenerOpcionesSondajeLogueo(Prefijos, SelectedTiposRegistro.iIdSistemaPrefijo));
                    if (auxTipo != null && auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                    {
                        SelectedOpcion = Opciones.FirstOrDefault();
                    }
                }
            }
        }
        ObservableCollection<SistemaPrefijoEnt> opciones;
        /// <summary>
        /// Options for the selected register type. They are replaced each time
        /// SelectedTiposRegistro is set, and OnAppearing reads them to pick option 2678.
        /// </summary>
        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get { return opciones; }
            set { SetProperty(ref opciones, value); }
        }

        SistemaPrefijoEnt selectedOpcion;
        /// <summary>
        /// Navigates with NavigateTo.ToSondajePage whenever a non-null option different from aux is
        /// chosen. aux is updated first, so assigning the same option again does nothing, and a
        /// null value clears aux without navigating.
        /// </summary>
        public SistemaPrefijoEnt SelectedOpcion
        {
            get { return selectedOpcion; }
            set
            {
                SetProperty(ref selectedOpcion, value);
                if (aux != SelectedOpcion)
                {
                    aux = SelectedOpcion;
                    if (SelectedOpcion != null)
                    {
                        NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Sondaje code copied from CurrentSondaje.vSondaje at the start of each load.
        /// </summary>
        public string VSondaje { get => vSondaje; set => SetProperty(ref vSondaje, value); }

        /// <summary>
        /// Display labels of the current selections. They are set only while loading an edit and
        /// are not updated when a selection changes afterwards.
        /// </summary>
        public string Mineral1Text { get => mineral1Text; set => SetProperty(ref mineral1Text, value); }
        public string Estilo1Text { get => estilo1Text; set => SetProperty(ref estilo1Text, value); }
        public string Mineral2Text { get => mineral2Text; set => SetProperty(ref mineral2Text, value); }
        public string Estilo2Text { get => estilo2Text; set => SetProperty(ref estilo2Text, value); }
        public string Mineral3Text { get => mineral3Text; set => SetProperty(ref mineral3Text, value); }
        public string Estilo3Text { get => estilo3Text; set => SetProperty(ref estilo3Text, value); }
        public string JarositaText { get => jarositaText; set => SetProperty(ref jarositaText, value); }
        public string HematitaText { get => hematitaText; set => SetProperty(ref hematitaText, value); }
        public string GeotitaText { get => geotitaText; set => SetProperty(ref geotitaText, value); }
        public string ZonaMineralizadaText { get => zonaMineralizadaText; set => SetProperty(ref zonaMineralizadaText, value); }
        public string Mineral4Text { get => mineral4Text; set => SetProperty(ref mineral4Text, value); }
        public string Mineral5Text { get => mineral5Text; set => SetProperty(ref mineral5Text, value); }
        public string Mineral6Text { get => mineral6Text; set => SetProperty(ref mineral6Text, value); }
        public string Mineral7Text { get => mineral7Text; set => SetProperty(ref mineral7Text, value); }
        public string Mineral8Text { get => mineral8Text; set => SetProperty(ref mineral8Text, value); }
        public string Mineral9Text { get => mineral9Text; set => SetProperty(ref mineral9Text, value); }
        public string Mineral10Text { get => mineral10Text; set => SetProperty(ref mineral10Text, value); }
        public string Estilo4Text { get => estilo4Text; set => SetProperty(ref estilo4Text, value); }
        public string Estilo5Text { get => estilo5Text; set => SetProperty(ref estilo5Text, value); }
        public string Estilo6Text { get => estilo6Text; set => SetProperty(ref estilo6Text, value); }
        public string Estilo7Text { get => estilo7Text; set => SetProperty(ref estilo7Text, value); }
        public string Estilo8Text { get => estilo8Text; set => SetProperty(ref estilo8Text, value); }
        public string Estilo9Text { get => estilo9Text; set => SetProperty(ref estilo9Text, value); }
        public string Estilo10Text { get => estilo10Text; set => SetProperty(ref estilo10Text, value); }

        /// <summary>
        /// Localized captions. Desde and Hasta carry the " (*)" suffix, matching the two fields
        /// that ValidateLogueoMineralogia requires.
        /// </summary>
        public String TitOpciones { get { return String.Format("{0}: ", Idiomas.TitOpciones); } }
        public String TitNroSondaje { get { return String.Format("{0}: ", Idiomas.TitNroSondaje); } }
        public String TitDesde { get { return String.Format("{0} (*)", Idiomas.TitDesde); } }

        public String TitHasta { get { return String.Format("{0} (*)", Idiomas.TitHasta); } }

        public String TitMineral { get { return Idiomas.TitMineral; } }

        public String TitSelMineral { get { return Idiomas.TitSelMineral; } }

        public String TitEstilon { get { return Idiomas.TitEstilon; } }

        public String TitSelEstilo { get { return Idiomas.TitSelEstilo; } }

        public String TitJarosita { get { return Idiomas.TitJarosita; } }

        public String TitSelJarosita { get { return Idiomas.TitSelJarosita; } }

        public String TitHematita { get { return Idiomas.TitHematita; } }

        public String TitSelHematita { get { return Idiomas.TitSelHematita; } }

        public String TitGoethita { get { return Idiomas.TitGoethita; } }

        public String TitSelGoethita { get { return Idiomas.TitSelGoethita; } }

        public String TitLimonita { get { return Idiomas.TitLimonita; } }

        public String TitVenillaPorTramo { get { return Idiomas.TitVenillaPorTramo; } }


        public String TitObservacion { get { return Idiomas.TitObservacion; } }

        public String TitZonaMineralizada { get { return Idiomas.TitZonaMineralizada; } }

        public String TitSelZonaMineraliazada { get { return Idiomas.TitSelZonaMineraliazada; } }

        /// <summary>
        /// IsEnabledVersion returns false, so this caption includes CurrentSondaje.fVersion, and
        /// reading it needs CurrentSondaje to be set.
        /// </summary>
        public String TitVersionSondaje { get { if (!IsEnabledVersion) return String.Format("Versión: {0}", CurrentSondaje.fVersion); else return "Versión: "; } }

        /// <summary>
        /// Fixed values: the version row is visible and not editable.
        /// </summary>
        public bool IsVisibleVersion { get { return true; } }

        public bool IsEnabledVersion { get { return false; } }

        /// <summary>
        /// Assigned from General().bMostrarColumnasOcultasPorOrigenSede at the start of each load.
        /// It is a plain auto-property and does not go through SetProperty.
        /// </summary>
        public bool isVisibleFieldsByOrigenSede { get; set; }

    }
}
