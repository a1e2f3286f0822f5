/*
 * Posts save and delete units as JSON and turns the server's text answer into a bool for the edit
 * screens; it also drives the synchronization screen. For upload, LoadLocalData lists local
 * parents that are not exported and belong to allowed projects. GruposSeleccionados builds one
 * GrupoEnvio for each group that has a selection. ValidarGrupo posts each group's units to its
 * Validate endpoint and records the passing parent ids in validados. SendCommandExecute then posts
 * unit by unit through EnviarGrupo and marks accepted parents exported. For download,
 * SearchCommandExecute lists the server's parents and keeps the filter in filtroServidor;
 * SaveCommandExecute fetches them again with their children, and GuardarGrupo stores each one that
 * has no pending local changes. Both directions run inside EjecutarProceso, which keeps the screen
 * busy and fills the result grid.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.Utils;
using DrameVia.ViewModels.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms;

namespace DrameVia.ViewModels
{
    /// <summary>
    /// Two roles. (1) The POST senders of every online save or delete: each Enviar*Ent unit is sent
    /// as JSON to its UrlServices address, and the server's answer is returned. Built with
    /// new SynchronizationViewModel(null) by the edit view models, it only needs these methods.
    /// (2) The view model of SynchronizationPage: upload of the local records still pending
    /// (bExportado false) through the Validate and Send endpoints, and download of server records
    /// (DataServerSearchSync / dataserver) into the local SQLite tables.
    /// </summary>
    public class SynchronizationViewModel : BaseViewModel
    {
        /// <summary>
        /// SendTask values of a drill-hole send: the hole is posted with the full list of the theme
        /// (-2); only -3 deletes the hole on the server.
        /// </summary>
        public enum SendValueSondaje
        {
            LOGUEO_ALTERACION = -2,
        }

        /// <summary>Raised with true when the local → server option is chosen, false for server → local.</summary>
        public delegate void DelegateChangeMenu(bool statusSelected);
        /// <summary>
        /// Raised from the SelectedOpciones setter each time a non-null option is chosen; the page
        /// uses it to swap its toolbar.
        /// </summary>
        public event DelegateChangeMenu onChangeMenu;

        /// <summary>
        /// Culture passed as the last argument of the server search. The download call passes an
        /// empty string in that position instead.
        /// </summary>
        private const string Idioma = "es-PE";
        /// <summary>
        /// Ids of the two entries of OpcionesSync. The SelectedOpciones setter compares the chosen
        /// id with OpcionLocalServidor to decide which panel is visible.
        /// </summary>
        private const long OpcionLocalServidor = 1;
        private const long OpcionServidorLocal = 2;
        /// <summary>
        /// Page size of the server grids in Paginar: the first 10 rows are added at once, then 10
        /// more for each load-more request.
        /// </summary>
        private const int TakeItemsCount = 10;

        /// <summary>
        /// These services are created only when a page is given. With a null page they stay null,
        /// and only the POST senders, which use no instance state, can run.
        /// </summary>
        SqliteServiceSondajeEnt _sqliteServiceSondajeEnt;
        SqliteServiceSondajeCollarEnt _sqliteServiceSondajeCollarEnt;
        SqliteServiceSondajeSurveyEnt _sqliteServiceSondajeSurveyEnt;
        SqliteServiceSondajeCaracteristicaEnt _sqliteServiceSondajeCaracteristicaEnt;
        SqliteServiceSondajeTramoLogueadoEnt _sqliteServiceSondajeTramoLogueadoEnt;
        SqliteServiceSondajeRqdEnt _sqliteServiceSondajeRqdEnt;
        SqliteServiceLogueoLitologiaEnt _sqliteServiceLogueoLitologiaEnt;
        SqliteServiceLogueoAlteracionEnt _sqliteServiceLogueoAlteracionEnt;
        SqliteServiceLogueoMineralogiaEnt _sqliteServiceLogueoMineralogiaEnt;
        SqliteServiceLogueoEstructuraEnt _sqliteServiceLogueoEstructuraEnt;
        SqliteServiceLogueoLitologiaBrechaEnt _sqliteServiceLogueoLitologiaBrechaEnt;
        SqliteServiceSondajeFotoEnt _sqliteServiceSondajeFotoEnt;
        SqliteServiceSondajeFotoParticionEnt _sqliteServiceSondajeFotoParticionEnt;
        SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        SqliteServiceCanalEnt _sqliteServiceCanalEnt;
        SqliteServiceCanalSurveyEnt _sqliteServiceCanalSurveyEnt;
        SqliteServiceCanalLitologiaEnt _sqliteServiceCanalLitologiaEnt;
        SqliteServiceCanalAlteracionEnt _sqliteServiceCanalAlteracionEnt;
        SqliteServiceCanalMineralogiaEnt _sqliteServiceCanalMineralogiaEnt;
        SqliteServiceCanalEstructuraEnt _sqliteServiceCanalEstructuraEnt;
        SqliteServiceCanalLitologiaBrechaEnt _sqliteServiceCanalLitologiaBrechaEnt;
        SqliteServiceTarjetaAlteracionEnt _sqliteServiceTarjetaAlteracionEnt;
        SqliteServiceTarjetaEstructuraEnt _sqliteServiceTarjetaEstructuraEnt;
        SqliteServiceTarjetaLitologiaEnt _sqliteServiceTarjetaLitologiaEnt;
        SqliteServiceTarjetaMineralogiaEnt _sqliteServiceTarjetaMineralogiaEnt;
        SqliteServiceTarjetaLitologiaBrechaEnt _sqliteServiceTarjetaLitologiaBrechaEnt;
        SqliteServiceTarjetaHorizonteDescriptorEnt _sqliteServiceTarjetaHorizonteDescriptorEnt;
        SqliteServiceDespachoEnt _sqliteServiceDespachoEnt;
        SqliteServiceDespachoTramoEnt _sqliteServiceDespachoTramoEnt;
        SqliteServiceMuestraControlEnt _sqliteServiceMuestraControlEnt;

        /// <summary>Ids of the local parents whose last validation was correct; Send requires it.</summary>
        readonly HashSet<Guid> validados = new HashSet<Guid>();

        /// <summary>Filter of the last server search (project, from, to), reused by the download.</summary>
        string[] filtroServidor;
        /// <summary>
        /// Makes the project load and the first option selection happen once per instance, so
        /// returning to the page keeps the user's project and panel.
        /// </summary>
        bool opcionesCargadas;

        /// <summary>
        /// Local grids of the upload panel. LoadLocalData replaces them with new collections rather
        /// than filling these.
        /// </summary>
        ObservableCollection<SondajeEnt> itemsSondaje = new ObservableCollection<SondajeEnt>();
        ObservableCollection<CanalEnt> itemsCanal = new ObservableCollection<CanalEnt>();
        ObservableCollection<DespachoEnt> itemsDespacho = new ObservableCollection<DespachoEnt>();
        ObservableCollection<MuestraEnt> itemsTarjeta = new ObservableCollection<MuestraEnt>();
        /// <summary>
        /// Server grids, fed page by page by Paginar. The plain lists below keep every found row,
        /// for the counts and for the theme switches the download reads.
        /// </summary>
        LoadOnDemandCollection<SondajeEnt> itemsSondajeServ;
        LoadOnDemandCollection<CanalEnt> itemsCanalServ;
        LoadOnDemandCollection<MuestraEnt> itemsTarjetaServ;
        /// <summary>
        /// These start empty, so the Cant* counters read 0 before any search.
        /// </summary>
        List<SondajeEnt> sondajesServ = new List<SondajeEnt>();
        List<CanalEnt> canalesServ = new List<CanalEnt>();
        List<MuestraEnt> tarjetasServ = new List<MuestraEnt>();
        /// <summary>
        /// Rows of the result grid of the last run, replaced by MostrarResumen.
        /// </summary>
        ObservableCollection<ResumenProcesoEnt> itemsResumen = new ObservableCollection<ResumenProcesoEnt>();
        string detalleResumen = string.Empty;

        /// <summary>
        /// Starts on the upload panel, which matches the first option that OnAppearing selects.
        /// </summary>
        bool isVisibleLocalServidor = true;
        ObservableCollection<SistemaPrefijoEnt> opcionesSync;
        SistemaPrefijoEnt selectedOpciones;
        ObservableCollection<string> targetGroup;
        ObservableCollection<string> targetGroupServ;
        /// <summary>
        /// Index of the group tab shown in each panel; the IsVisible* flags are derived from these.
        /// </summary>
        int selectedIndexLocal;
        int selectedIndexServ;

        ObservableCollection<ProyectoEnt> proyectos;
        ProyectoEnt selectedProyectos;
        /// <summary>
        /// Set to today's date by the constructor through the properties, so startTime and endTime
        /// are parsed as well.
        /// </summary>
        string textDateInit = string.Empty;
        string textDateEnd = string.Empty;
        DateTime startTime;
        DateTime endTime;
        /// <summary>
        /// The date range is applied to the search by default.
        /// </summary>
        bool boolFecha = true;
        string colorDate = "Black";

        /// <summary>
        /// Leaves every service and collection setup undone; only the ServiceSendData* methods work
        /// on an instance built this way.
        /// </summary>
        public SynchronizationViewModel()
        {
        }

        /// <summary>
        /// With a page (SynchronizationPage) the screen state and the local services are created;
        /// the edit view models pass null and only use the ServiceSendData* methods.
        /// </summary>
        public SynchronizationViewModel(Page page) : base(page)
        {
            // Edit view models pass null: posting a unit needs no screen state and no SQLite
            // service.
            if (page == null)
                return;

            // The screen title comes from the localized menu text.
            Title = Idiomas.TitMenuSincronizacion;

            // SynchronizationPage compares the group titles with Idiomas.TitEnvios, so it must not
            // stay null when the server has no message for it.
            if (Idiomas.TitEnvios == null)
                Idiomas.TitEnvios = Idiomas.TitEnviosSync;

            // One service per local table that the upload reads or the download writes.
            _sqliteServiceSondajeEnt = new SqliteServiceSondajeEnt();
            _sqliteServiceSondajeCollarEnt = new SqliteServiceSondajeCollarEnt();
            _sqliteServiceSondajeSurveyEnt = new SqliteServiceSondajeSurveyEnt();
            _sqliteServiceSondajeCaracteristicaEnt = new SqliteServiceSondajeCaracteristicaEnt();
            _sqliteServiceSondajeTramoLogueadoEnt = new SqliteServiceSondajeTramoLogueadoEnt();
            _sqliteServiceSondajeRqdEnt = new SqliteServiceSondajeRqdEnt();
            _sqliteServiceLogueoLitologiaEnt = new SqliteServiceLogueoLitologiaEnt();
            _sqliteServiceLogueoAlteracionEnt = new SqliteServiceLogueoAlteracionEnt();
            _sqliteServiceLogueoMineralogiaEnt = new SqliteServiceLogueoMineralogiaEnt();
            _sqliteServiceLogueoEstructuraEnt = new SqliteServiceLogueoEstructuraEnt();
            _sqliteServiceLogueoLitologiaBrechaEnt = new SqliteServiceLogueoLitologiaBrechaEnt();
            _sqliteServiceSondajeFotoEnt = new SqliteServiceSondajeFotoEnt();
            _sqliteServiceSondajeFotoParticionEnt = new SqliteServiceSondajeFotoParticionEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _sqliteServiceCanalEnt = new SqliteServiceCanalEnt();
            _sqliteServiceCanalSurveyEnt = new SqliteServiceCanalSurveyEnt();
            _sqliteServiceCanalLitologiaEnt = new SqliteServiceCanalLitologiaEnt();
            _sqliteServiceCanalAlteracionEnt = new SqliteServiceCanalAlteracionEnt();
            _sqliteServiceCanalMineralogiaEnt = new SqliteServiceCanalMineralogiaEnt();
            _sqliteServiceCanalEstructuraEnt = new SqliteServiceCanalEstructuraEnt();
            _sqliteServiceCanalLitologiaBrechaEnt = new SqliteServiceCanalLitologiaBrechaEnt();
            _sqliteServiceTarjetaAlteracionEnt = new SqliteServiceTarjetaAlteracionEnt();
            _sqliteServiceTarjetaEstructuraEnt = new SqliteServiceTarjetaEstructuraEnt();
            _sqliteServiceTarjetaLitologiaEnt = new SqliteServiceTarjetaLitologiaEnt();
            _sqliteServiceTarjetaMineralogiaEnt = new SqliteServiceTarjetaMineralogiaEnt();
            _sqliteServiceTarjetaLitologiaBrechaEnt = new SqliteServiceTarjetaLitologiaBrechaEnt();
            _sqliteServiceTarjetaHorizonteDescriptorEnt = new SqliteServiceTarjetaHorizonteDescriptorEnt();
            _sqliteServiceDespachoEnt = new SqliteServiceDespachoEnt();
            _sqliteServiceDespachoTramoEnt = new SqliteServiceDespachoTramoEnt();
            _sqliteServiceMuestraControlEnt = new SqliteServiceMuestraControlEnt();

            // The group titles start with the menu titles, which SynchronizationPage matches to
            // put each count badge over its group.
            TargetGroup = new ObservableCollection<string> { Idiomas.TitMenuSondajes, Idiomas.TitMenuCanales, Idiomas.TitMenuTarjetas, Idiomas.TitEnvios };
            // The download panel has no shipments group, so it has three titles, matching
            // SelectedIndexServ 0 to 2.
            TargetGroupServ = new ObservableCollection<string> { Idiomas.TitMenuSondajes, Idiomas.TitMenuCanales, Idiomas.TitMenuTarjetas };

            // Two options whose ids are the constants above. Choosing the first one in OnAppearing
            // shows the upload panel.
            OpcionesSync = new ObservableCollection<SistemaPrefijoEnt>
            {
                new SistemaPrefijoEnt { iIdSistemaPrefijo = OpcionLocalServidor, vDescripcion = Idiomas.TitLocalServidor, bActivo = true },
                new SistemaPrefijoEnt { iIdSistemaPrefijo = OpcionServidorLocal, vDescripcion = Idiomas.TitServidorLocal, bActivo = true },
            };

            // Today's date written in Idiomas.FormatoFecha with the invariant culture. The setter
            // parses it back with the same format, so the format must round-trip through
            // ParseExact.
            TextDateInit = DateTime.Now.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            TextDateEnd = DateTime.Now.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
        }

        #region Envío al servidor (POST)

        /// <summary>Drill-hole unit of a save or delete; true when the server stored it.</summary>
        public async Task<bool> ServiceSendDataSondajeVersion(EnviarSondajesEnt enviarSondajes)
            => EsVerdadero(await PostText(UrlServices.uriPostSendSondajeVersion, enviarSondajes));

        /// <summary>Channel unit; true only for the answer "true".</summary>
        public async Task<bool> ServiceSendDataCanal(EnviarCanalesEnt enviarCanales)
            => EsVerdadero(await PostText(UrlServices.uriPostSendCanal, enviarCanales));

        /// <summary>
        /// Channel unit; returns the server's answer as text: "true", or "-1|reason" when the
        /// channel was rejected. Never null.
        /// </summary>
        public async Task<string> ServiceSendDataCanalGetString(EnviarCanalesEnt enviarCanales)
            => await PostText(UrlServices.uriPostSendCanal, enviarCanales);

        /// <summary>Card unit (the card and its single sections; a null section is deleted).</summary>
        public async Task<bool> ServiceSendDataTarjeta(EnviarTarjetasEnt enviarTarjetas)
            => EsVerdadero(await PostText(UrlServices.uriPostSendTarjeta, enviarTarjetas));

        /// <summary>Shipment unit with its tramos, samples and control samples.</summary>
        public async Task<bool> ServiceSendDataDespacho(EnviarMuestrasEnt enviarMuestras)
            => EsVerdadero(await PostText(UrlServices.uriPostSendDespacho, enviarMuestras));

        /// <summary>One control sample.</summary>
        public async Task<bool> ServiceSendData(EnviarMuestraControlEnt enviarMuestraControl)
            => EsVerdadero(await PostText(UrlServices.uriPostSendMuestraControl, enviarMuestraControl));

        /// <summary>
        /// POST of the body as JSON. A non-success status throws HttpRequestException, which the
        /// callers show in their alert. The answer comes back trimmed and without JSON quotes.
        /// </summary>
        static async Task<string> PostText(string uri, object body)
        {
            // The whole unit is serialized with all its child lists, so the body can be large.
            string json = JsonConvert.SerializeObject(body);
            // The client's base address is uri itself, so the request goes to exactly that
            // address. The body is UTF-8 JSON.
            string content = await LeerRespuesta(uri, client => client.PostAsync(client.BaseAddress, new StringContent(json, Encoding.UTF8, "application/json")));
            // A null body becomes empty. Example: an answer written as the JSON string "true"
            // loses its quotes and becomes true, which EsVerdadero accepts.
            return (content ?? string.Empty).Trim().Trim('"');
        }

        /// <summary>
        /// The comparison ignores case, so True and TRUE also pass. Anything else, including empty
        /// text and "-1|reason", is false.
        /// </summary>
        static bool EsVerdadero(string respuesta) => string.Equals(respuesta, "true", StringComparison.OrdinalIgnoreCase);

        /// <summary>GET in the style of ProcessAllMasterTables: each value escaped, null as empty.</summary>
        static async Task<DataServer> GetDataServer(string uriFormat, params string[] valores)
        {
            // Each value is escaped before it is formatted into the address, so a space or slash
            // in a value stays inside its own parameter. A null value becomes an empty parameter.
            object[] escapados = valores.Select(v => (object)Uri.EscapeDataString(v ?? string.Empty)).ToArray();
            // uriFormat holds numbered placeholders that String.Format fills in the order of
            // valores.
            string content = await LeerRespuesta(String.Format(uriFormat, escapados), client => client.GetAsync(client.BaseAddress));
            // A JSON null answer gives null here, so an empty DataServer is returned instead. Its
            // lists can still be null, and callers replace them with empty lists.
            return JsonConvert.DeserializeObject<DataServer>(content) ?? new DataServer();
        }

        /// <summary>
        /// The request solicitar makes to uri (the client's base address) and the body of its answer;
        /// a non-success status throws HttpRequestException.
        /// </summary>
        static async Task<string> LeerRespuesta(string uri, Func<HttpClient, Task<HttpResponseMessage>> solicitar)
        {
            // A new client is made for each request and disposed once the body has been read.
            using (var client = new HttpClient())
            {
                // Units and downloads carry whole child lists (photos included), as large as the master tables.
                client.Timeout = TimeSpan.FromMinutes(30);
                // The request goes to this base address; solicitar passes client.BaseAddress on to
                // PostAsync or GetAsync.
                client.BaseAddress = new Uri(uri);
                HttpResponseMessage response = await solicitar(client);
                // Throws on a non-success status before the body is read. Callers either show
                // ex.Message or, in ValidarGrupo and EnviarGrupo, record it as the group's or
                // parent's error.
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }

        #endregion

        #region Pantalla

        /// <summary>
        /// async void: every exception is caught inside the method and shown in an alert, because
        /// none can reach a caller.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            Variables.CurrentPage = nameof(SynchronizationViewModel);

            try
            {
                // The flag is set before loading, so a failure in LoadProject does not cause a
                // retry on the next appearance.
                if (!opcionesCargadas)
                {
                    opcionesCargadas = true;
                    // Projects are loaded before the option is chosen, so the picker is filled
                    // when the page shows its panel.
                    LoadProject();
                    // Choosing the first option builds the page's A1/A2 toolbar.
                    SelectedOpciones = OpcionesSync.FirstOrDefault();
                }

                // While an upload, download or search holds the screen busy, the local lists are
                // not reloaded.
                if (IsBusy)
                    return;

                IsBusy = true;
                try
                {
                    // The local pending lists are refreshed on every appearance, so records edited
                    // elsewhere show up.
                    await LoadLocalData();
                }
                finally
                {
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                // Errors from the load or the SQLite reads end up here as a single alert.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        void LoadProject()
        {
            // A null Variables.Proyectos gives an empty picker, and inactive projects are left
            // out.
            var lista = (Variables.Proyectos ?? new List<ProyectoEnt>()).Where(x => x.bActivo).ToList();
            Proyectos = lista.ToObservableCollection();
        }

        /// <summary>
        /// Local records still to upload: bExportado false, of the user's projects. Tarjetas are
        /// the samples of type 1, as in ListSearchTarjetasViewModel; they start marked to send.
        /// </summary>
        async Task LoadLocalData()
        {
            // Each list keeps only records that are not yet exported and belong to an allowed
            // project, sorted by code. Records of other projects never appear in the upload.
            var sondajes = (await _sqliteServiceSondajeEnt.GetAll()).Where(x => !x.bExportado && EsProyectoPermitido(x.iIdProyecto)).OrderBy(x => x.vSondaje).ToList();
            var canales = (await _sqliteServiceCanalEnt.GetAll()).Where(x => !x.bExportado && EsProyectoPermitido(x.iIdProyecto)).OrderBy(x => x.vCanal).ToList();
            var despachos = (await _sqliteServiceDespachoEnt.GetAll()).Where(x => !x.bExportado && EsProyectoPermitido(x.iIdProyecto)).OrderBy(x => x.vDespacho).ToList();
            // Only samples of type 1 count as cards.
            var tarjetas = (await _sqliteServiceMuestraEnt.GetAll()).Where(x => !x.bExportado && x.iIdTipoMuestra == 1 && EsProyectoPermitido(x.iIdProyecto)).OrderBy(x => x.vMuestra).ToList();

            sondajes.ForEach(x => x.vNameProject = NombreProyecto(x.iIdProyecto));
            canales.ForEach(x => x.vNameProject = NombreProyecto(x.iIdProyecto));
            despachos.ForEach(x => x.vNameProject = NombreProyecto(x.iIdProyecto));
            // Every listed card starts with Status true, so all of them are sent unless the user
            // clears the check. GruposSeleccionados reads Status rather than a grid selection for
            // cards.
            tarjetas.ForEach(x => { x.vNameProject = NombreProyecto(x.iIdProyecto); x.Status = true; });

            // The grids' selections hold the previous row objects, so they are emptied first.
            SelectedItemsSondaje?.Clear();
            // The grids' selection lists hold the old row objects, which would not match the new
            // ones.
            SelectedItemsCanal?.Clear();
            SelectedItemsDespacho?.Clear();

            // New collections replace the old ones, and SetProperty raises the change so the grids
            // rebind.
            ItemsSondaje = sondajes.ToObservableCollection();
            ItemsCanal = canales.ToObservableCollection();
            ItemsDespacho = despachos.ToObservableCollection();
            ItemsTarjeta = tarjetas.ToObservableCollection();
        }

        /// <summary>
        /// A null ProyectosID lets every project through. Otherwise a record without a project id
        /// is excluded.
        /// </summary>
        static bool EsProyectoPermitido(Guid? iIdProyecto)
            => Variables.ProyectosID == null || (iIdProyecto.HasValue && Variables.ProyectosID.Contains(iIdProyecto.Value));

        /// <summary>
        /// Null when the project list is null or has no matching project.
        /// </summary>
        static string NombreProyecto(Guid? iIdProyecto)
            => Variables.Proyectos?.FirstOrDefault(p => p.iIdProyecto == iIdProyecto)?.vDescripcion;

        /// <summary>The rows of a grid's selection (a cell selection stands for its row).</summary>
        static List<T> Seleccionados<T>(IList<object> seleccion)
        {
            // A grid whose selection was never assigned counts as having nothing selected.
            if (seleccion == null)
                return new List<T>();
            // Example: selecting two cells of the same row gives that row once. Each
            // DataGridCellInfo maps to its Item, Distinct removes the repeat, and OfType drops
            // anything of another type.
            return seleccion.Select(x => x is DataGridCellInfo celda ? celda.Item : x).OfType<T>().Distinct().ToList();
        }

        /// <summary>One posted unit with the local parent it belongs to.</summary>
        class UnidadEnvio
        {
            /// <summary>
            /// Id of the local parent. A hole yields several units with the same Id, one per
            /// version, so results are grouped by it.
            /// </summary>
            public Guid Id;
            /// <summary>
            /// Code of the parent, as listed in the result grid.
            /// </summary>
            public string Codigo;
            /// <summary>
            /// The Enviar*Ent object that is posted as JSON.
            /// </summary>
            public object Unidad;
        }

        /// <summary>
        /// One group of the upload panel with its selected parents: the busy messages and endpoints
        /// of its validation and send, how its units are built from the local tables and how a
        /// parent the server accepted is marked exported.
        /// </summary>
        class GrupoEnvio
        {
            public string Titulo;
            public string MensajeValidando;
            public string MensajeSincronizando;
            public string UriValidar;
            public string UriEnviar;
            /// <summary>
            /// Nullable ids as read from the records. A null id makes SendCommandExecute ask for
            /// validation first.
            /// </summary>
            public List<Guid?> Ids;
            /// <summary>
            /// Evaluated at validation or send time, so units are read from SQLite then and not
            /// when the groups are assembled.
            /// </summary>
            public Func<Task<List<UnidadEnvio>>> Unidades;
            /// <summary>
            /// Called with the parent id once the server has accepted all of that parent's units.
            /// </summary>
            public Func<Guid, Task> MarcarExportado;
        }

        #endregion

        #region Local → Servidor

        /// <summary>
        /// The groups with selected records, in the order they are validated and sent: sondajes,
        /// canales, tarjetas (the rows marked to send) and envíos.
        /// </summary>
        List<GrupoEnvio> GruposSeleccionados()
        {
            // Holes, channels and shipments come from the grids' selections.
            var sondajes = Seleccionados<SondajeEnt>(SelectedItemsSondaje);
            var canales = Seleccionados<CanalEnt>(SelectedItemsCanal);
            var despachos = Seleccionados<DespachoEnt>(SelectedItemsDespacho);
            // Cards come from the Status check column instead.
            var tarjetas = ItemsTarjeta.Where(x => x.Status).ToList();

            // The order of this list is the order in which groups are validated and sent.
            var grupos = new List<GrupoEnvio>
            {
                new GrupoEnvio
                {
                    // Sondajes: each selected hole becomes one unit per stored version.
                    Titulo = Idiomas.TitMenuSondajes,
                    MensajeValidando = Idiomas.MsgValidandoSondajeSync,
                    MensajeSincronizando = Idiomas.MsgSincronizandoSondajeSync,
                    UriValidar = UrlServices.uriPostValidateSondaje,
                    UriEnviar = UrlServices.uriPostSendSondaje,
                    Ids = sondajes.Select(x => x.iIdSondaje).ToList(),
                    Unidades = () => UnidadesSondaje(sondajes),
                    MarcarExportado = MarcarGuardadoExportado(id => _sqliteServiceSondajeEnt.Get(new SondajeEnt { iIdSondaje = id }), x => x.bExportado = true, x => _sqliteServiceSondajeEnt.Update(x)),
                },
                new GrupoEnvio
                {
                    Titulo = Idiomas.TitMenuCanales,
                    MensajeValidando = Idiomas.MsgValidandoCanalSync,
                    MensajeSincronizando = Idiomas.MsgSincronizandoCanalSync,
                    UriValidar = UrlServices.uriPostValidateCanal,
                    UriEnviar = UrlServices.uriPostSendCanal,
                    Ids = canales.Select(x => x.iIdCanal).ToList(),
                    Unidades = () => UnidadesCanal(canales),
                    MarcarExportado = MarcarGuardadoExportado(id => _sqliteServiceCanalEnt.Get(new CanalEnt { iIdCanal = id }), x => x.bExportado = true, x => _sqliteServiceCanalEnt.Update(x)),
                },
                new GrupoEnvio
                {
                    Titulo = Idiomas.TitMenuTarjetas,
                    MensajeValidando = Idiomas.MsgValidandoTarjetaSync,
                    MensajeSincronizando = Idiomas.MsgSincronizandoTarjetaSync,
                    UriValidar = UrlServices.uriPostValidateTarjeta,
                    UriEnviar = UrlServices.uriPostSendTarjeta,
                    Ids = tarjetas.Select(x => x.iIdMuestra).ToList(),
                    Unidades = () => UnidadesTarjeta(tarjetas),
                    MarcarExportado = MarcarGuardadoExportado(id => _sqliteServiceMuestraEnt.Get(new MuestraEnt { iIdMuestra = id }), x => x.bExportado = true, x => _sqliteServiceMuestraEnt.Insert(x)),
                },
                new GrupoEnvio
                {
                    Titulo = Idiomas.TitEnvios,
                    MensajeValidando = Idiomas.MsgValidandoEnvioSync,
                    MensajeSincronizando = Idiomas.MsgSincronizandoEnvioSync,
                    UriValidar = UrlServices.uriPostValidateDespacho,
                    UriEnviar = UrlServices.uriPostSendDespacho,
                    Ids = despachos.Select(x => x.iIdDespacho).ToList(),
                    Unidades = () => UnidadesDespacho(despachos),
                    MarcarExportado = MarcarGuardadoExportado(id => _sqliteServiceDespachoEnt.Get(new DespachoEnt { iIdDespacho = id }), x => x.bExportado = true, x => _sqliteServiceDespachoEnt.Update(x)),
                },
            };
            // Groups with no selected records are dropped, so an empty result means the user chose
            // nothing.
            return grupos.Where(x => x.Ids.Count > 0).ToList();
        }

        /// <summary>
        /// Marks exported the stored parent of an accepted id, when it is still stored: obtener
        /// reads it, marcar sets the flag and guardar writes it back.
        /// </summary>
        static Func<Guid, Task> MarcarGuardadoExportado<T>(Func<Guid, Task<T>> obtener, Action<T> marcar, Func<T, Task> guardar) where T : class
            => async id =>
            {
                // Reads the stored parent again by id, so the flag is set on the current stored
                // row and not on the row shown in the grid.
                var guardado = await obtener(id);
                // A parent deleted locally in the meantime is skipped without an error.
                if (guardado != null)
                {
                    marcar(guardado);
                    await guardar(guardado);
                }
            };

        /// <summary>
        /// Runs an upload or download with the screen busy; an error stops it with an alert. The
        /// groups it finished are shown in the result grid, then the closing alert: mensajeOk when
        /// every group was correct, mensajeConErrores otherwise.
        /// </summary>
        async Task EjecutarProceso(Func<List<ResumenProcesoEnt>, Task> proceso, string mensajeOk, string mensajeConErrores)
        {
            // The screen stays busy for the whole run; the Execute methods check IsBusy first, so
            // a second run cannot start.
            IsBusy = true;
            var resumen = new List<ResumenProcesoEnt>();
            try
            {
                // proceso adds one ResumenProcesoEnt for each group it finishes.
                await proceso(resumen);
            }
            catch (Exception ex)
            {
                // An exception stops the rest of the run with one alert. Groups already in resumen
                // are still shown.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
                IsBusyMessage = string.Empty;
                // Runs in finally, so partial results reach the grid even after an error.
                MostrarResumen(resumen);
            }

            // No closing alert when no group finished, for example when the first group's units
            // could not be read.
            if (resumen.Count > 0)
            {
                // Example: holes all correct and channels with one rejected record gives
                // mensajeConErrores.
                string mensaje = resumen.All(x => x.bEstado) ? mensajeOk : mensajeConErrores;
                await page.DisplayAlert(Idiomas.TitPelbefenSincronizacion, mensaje, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Posts the selected local records, built as full units from the local tables, to the
        /// Validate endpoints (nothing is written) and lists the outcome per group.
        /// </summary>
        public async Task ValidateCommandExecute()
        {
            // Ignored while another run holds the screen busy.
            if (IsBusy)
                return;

            // Groups are built from the current selections. A selection changed afterwards is
            // caught by the validados check in SendCommandExecute.
            var grupos = GruposSeleccionados();
            if (grupos.Count == 0)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenSincronizacion, Idiomas.MsgNoHayRegistroAValidarSync, Idiomas.MsgOk);
                return;
            }

            await EjecutarProceso(async resumen =>
            {
                // Each validation starts empty, so only the parents accepted in this run can be
                // sent.
                validados.Clear();
                foreach (var grupo in grupos)
                {
                    IsBusyMessage = grupo.MensajeValidando;
                    // Units are built before the post. A SQLite error while building them escapes
                    // to EjecutarProceso and ends the run.
                    resumen.Add(await ValidarGrupo(grupo.Titulo, grupo.UriValidar, await grupo.Unidades()));
                }
            }, Idiomas.MsgValidacionOKSync, Idiomas.MsgValidacionConErroresSync);
        }

        /// <summary>
        /// The server answers one ValidateSodajeEnt per posted unit, in order. A parent is correct
        /// when all its units are (a hole posts one unit per version).
        /// </summary>
        async Task<ResumenProcesoEnt> ValidarGrupo(string titulo, string uri, List<UnidadEnvio> unidades)
        {
            // The start time is taken before the request, so the grid shows how long the group
            // took.
            var resumen = new ResumenProcesoEnt { dHoraInicio = DateTime.Now, vDescripcion = titulo };
            var correctos = new List<string>();
            var incorrectos = new List<string>();
            try
            {
                // All units of the group go in one request as a JSON array, in the order they were
                // built.
                string respuesta = await PostText(uri, unidades.Select(x => x.Unidad).ToList());
                // A JSON null answer counts as no results, so every parent fails.
                var resultados = JsonConvert.DeserializeObject<List<ValidateSodajeEnt>>(respuesta) ?? new List<ValidateSodajeEnt>();

                // Answers are matched to units by position, and a missing answer becomes null.
                // Example: three units and two answers leave the third null, so its parent fails
                // with MsgOcurrioError.
                foreach (var grupo in unidades.Select((u, i) => new { u, r = i < resultados.Count ? resultados[i] : null }).GroupBy(x => x.u.Id))
                {
                    // Units of one parent share the same code, so the first unit's code is taken.
                    string codigo = grupo.First().u.Codigo;
                    // A null answer contributes MsgOcurrioError and a failed answer its vError.
                    // Empty texts and repeated texts are dropped.
                    var errores = grupo.Where(x => x.r == null || !x.r.bEstado)
                                       .Select(x => x.r == null ? Idiomas.MsgOcurrioError : x.r.vError)
                                       .Where(x => !string.IsNullOrEmpty(x)).Distinct().ToList();
                    // Example: a hole with versions 1 and 2 is valid only when both of its answers
                    // have bEstado true.
                    if (grupo.All(x => x.r != null && x.r.bEstado))
                    {
                        validados.Add(grupo.Key);
                        correctos.Add(codigo);
                    }
                    else
                    {
                        // The line reads as the code, a colon, then the errors joined by
                        // semicolons.
                        incorrectos.Add($"{codigo}: {string.Join("; ", errores)}");
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed request or an unreadable answer makes the whole group incorrect with
                // one message, and none of its parents is validated.
                incorrectos.Add(ex.Message);
            }

            // The total counts parents, not units. Example: two holes with three versions in all
            // give a total of 2.
            return CerrarResumen(resumen, correctos, incorrectos, unidades.Select(x => x.Id).Distinct().Count());
        }

        /// <summary>
        /// Sends every selected record that passed the last validation to the Send endpoints, one
        /// unit at a time, and marks the stored parent exported when the server accepts it.
        /// </summary>
        public async Task SendCommandExecute()
        {
            // Ignored while another run holds the screen busy.
            if (IsBusy)
                return;

            var grupos = GruposSeleccionados();
            if (grupos.Count == 0)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenSincronizacion, Idiomas.MsgNoHayRegistroASincronizarSync, Idiomas.MsgOk);
                return;
            }

            // Every selected id must have passed the last validation. A record selected after
            // validating, or one that failed, blocks the whole send.
            if (grupos.SelectMany(x => x.Ids).Any(x => !x.HasValue || !validados.Contains(x.Value)))
            {
                await page.DisplayAlert(Idiomas.TitPelbefenSincronizacion, Idiomas.MsgValidarAntesSincronizarSync, Idiomas.MsgOk);
                return;
            }

            // Nothing is posted unless the user confirms.
            if (!await page.DisplayAlert(Idiomas.TitPelbefenSincronizacion, Idiomas.MsgConfirmaSincronizacionAServidorSync, Idiomas.MsgSi, Idiomas.MsgNo))
                return;

            await EjecutarProceso(async resumen =>
            {
                foreach (var grupo in grupos)
                {
                    // Units are built again from SQLite at send time, so they carry the latest
                    // local data.
                    IsBusyMessage = grupo.MensajeSincronizando;
                    resumen.Add(await EnviarGrupo(grupo.Titulo, grupo.UriEnviar, await grupo.Unidades(), grupo.MarcarExportado));
                }

                // A validation is used up after a send. The list is reloaded and drops the parents
                // that are now exported.
                validados.Clear();
                await LoadLocalData();
            }, Idiomas.MsgSincronizacionOKSync, Idiomas.MsgSincronizacionErrorSync);
        }

        /// <summary>
        /// Posts each unit on its own, so one rejected record does not stop the others. A parent
        /// is marked exported when all its units were accepted ("true"; a channel may answer
        /// "-1|reason").
        /// </summary>
        async Task<ResumenProcesoEnt> EnviarGrupo(string titulo, string uri, List<UnidadEnvio> unidades, Func<Guid, Task> marcarExportado)
        {
            // The start time of the group, shown with the end time in the grid.
            var resumen = new ResumenProcesoEnt { dHoraInicio = DateTime.Now, vDescripcion = titulo };
            var correctos = new List<string>();
            var incorrectos = new List<string>();

            // A parent's units are posted in order, and the first failure stops the rest of that
            // parent's units.
            foreach (var grupo in unidades.GroupBy(x => x.Id))
            {
                // The code of the parent, taken from its first unit.
                string codigo = grupo.First().Codigo;
                string error = null;
                foreach (var unidad in grupo)
                {
                    try
                    {
                        // One request per unit, so a rejected parent does not stop the next one.
                        string respuesta = await PostText(uri, unidad.Unidad);
                        // Any answer other than true is an error. Example: "-1|reason" gives
                        // "reason", and "false" gives MsgOcurrioError.
                        if (!EsVerdadero(respuesta))
                            error = respuesta.StartsWith("-1") && respuesta.Contains("|") ? respuesta.Substring(respuesta.IndexOf('|') + 1) : Idiomas.MsgOcurrioError;
                    }
                    catch (Exception ex)
                    {
                        // A transport or status error is kept as this unit's error.
                        error = ex.Message;
                    }
                    // Stops at the first error of the parent.
                    if (error != null)
                        break;
                }

                // Only a parent with every unit accepted is marked exported. Versions of a hole
                // posted before a failure stay posted on the server, while the hole stays pending
                // locally.
                if (error == null)
                {
                    // The stored row is flagged so it drops off the pending list after the reload.
                    await marcarExportado(grupo.Key);
                    correctos.Add(codigo);
                }
                else
                {
                    incorrectos.Add($"{codigo}: {error}");
                }
            }

            return CerrarResumen(resumen, correctos, incorrectos, unidades.Select(x => x.Id).Distinct().Count());
        }

        /// <summary>
        /// bEstado is true only when incorrectos is empty, and vDatos reads correct over total, for
        /// example 3/4.
        /// </summary>
        ResumenProcesoEnt CerrarResumen(ResumenProcesoEnt resumen, List<string> correctos, List<string> incorrectos, int total)
        {
            resumen.dHoraFin = DateTime.Now;
            resumen.bEstado = incorrectos.Count == 0;
            resumen.vEstado = resumen.bEstado ? Idiomas.TitCorrectoSync : Idiomas.TitIncorrectoSync;
            resumen.vDatos = $"{correctos.Count}/{total}";
            resumen.vDatosCorrectos = string.Join(", ", correctos);
            // Errors go one per line, so DetalleResumen can show them under the group's title.
            resumen.vDatosIncorrectos = string.Join(Environment.NewLine, incorrectos);
            return resumen;
        }

        /// <summary>
        /// The grid gets a new collection for each run, including an empty one when nothing
        /// finished.
        /// </summary>
        void MostrarResumen(List<ResumenProcesoEnt> resumen)
        {
            ItemsResumen = resumen.ToObservableCollection();
            // Only groups with errors are listed, each as its title, a line break and its error
            // lines.
            DetalleResumen = string.Join(Environment.NewLine, resumen.Where(x => !string.IsNullOrEmpty(x.vDatosIncorrectos))
                                                                      .Select(x => $"{x.vDescripcion}:{Environment.NewLine}{x.vDatosIncorrectos}"));
        }

        /// <summary>
        /// One unit per version of the hole: the log tables are stored by (hole, version), the
        /// other lists by hole. The current version goes last, so the server keeps it as the
        /// hole's version.
        /// </summary>
        async Task<List<UnidadEnvio>> UnidadesSondaje(List<SondajeEnt> sondajes)
        {
            // Units of all selected holes go into one list, grouped later by Id.
            var unidades = new List<UnidadEnvio>();
            foreach (var sondaje in sondajes)
            {
                // .Value throws when the hole has no id.
                Guid id = sondaje.iIdSondaje.Value;
                // Children that are not stored by version are read once and shared by every unit
                // of the hole.
                var collar = await _sqliteServiceSondajeCollarEnt.GetBySondaje(id);
                var survey = await _sqliteServiceSondajeSurveyEnt.GetBySondaje(id);
                var caracteristica = await _sqliteServiceSondajeCaracteristicaEnt.GetBySondaje(id);
                var tramos = await _sqliteServiceSondajeTramoLogueadoEnt.GetBySondaje(id);
                var rqd = await _sqliteServiceSondajeRqdEnt.GetBySondaje(id);
                var litologia = await _sqliteServiceLogueoLitologiaEnt.GetBySondaje(id);
                var alteracion = await _sqliteServiceLogueoAlteracionEnt.GetBySondaje(id);
                var mineralogia = await _sqliteServiceLogueoMineralogiaEnt.GetBySondaje(id);
                var estructura = await _sqliteServiceLogueoEstructuraEnt.GetBySondaje(id);
                var brecha = await _sqliteServiceLogueoLitologiaBrechaEnt.GetBySondaje(id);
                var fotos = await _sqliteServiceSondajeFotoEnt.GetBySondaje(id);
                var particiones = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(id);
                var assay = await _sqliteServiceMuestraEnt.GetBySondaje(id);

                // All stored versions of the hole. When there are none, the listed record alone is
                // sent.
                var versiones = (await _sqliteServiceSondajeEnt.GetAllVersionSondaje(id)).ToList();
                if (versiones.Count == 0)
                    versiones.Add(sondaje);
                // The hole's own version marks which stored version goes last.
                double actual = sondaje.fVersion;

                // Other versions are sorted by fVersion ascending and the current one comes last.
                // Example: versions 1, 2 and 3 with current 2 are sent as 1, 3, 2.
                foreach (var version in versiones.OrderBy(x => x.fVersion == actual ? 1 : 0).ThenBy(x => x.fVersion))
                {
                    double fVersion = version.fVersion;
                    // Every version goes as a modification and is marked as checked.
                    version.SendTask = (int)EnumsRegisterTask.Modifiy;
                    version.Status = true;
                    unidades.Add(new UnidadEnvio
                    {
                        Id = id,
                        Codigo = sondaje.vSondaje,
                        Unidad = new EnviarSondajesEnt
                        {
                            Sede = Variables.CurrentSede,
                            Sondaje = version,
                            SondajesCollar = collar,
                            SondajesSurvey = survey,
                            SondajesCaracteristica = caracteristica,
                            SondajesTramoLogueado = tramos,
                            SondajesRqd = rqd,
                            SondajesLogueoLitologia = litologia.Where(x => x.fVersion == fVersion).ToList(),
                            SondajesLogueoAlteracion = alteracion.Where(x => x.fVersion == fVersion).ToList(),
                            SondajesLogueoMineralogia = mineralogia.Where(x => x.fVersion == fVersion).ToList(),
                            SondajesLogueoEstructura = estructura.Where(x => x.fVersion == fVersion).ToList(),
                            SondajesLogueoBrecha = brecha.Where(x => x.fVersion == fVersion).ToList(),
                            SondajeFoto = fotos,
                            SondajeFotoParticion = particiones,
                            SondajesAssay = assay,
                        }
                    });
                }
            }
            // The units are in hole order, then version order.
            return unidades;
        }

        /// <summary>One unit per parent, in order; construir builds it from the local tables with the parent's id.</summary>
        static async Task<List<UnidadEnvio>> UnidadesPorRegistro<T>(List<T> registros, Func<T, Guid?> leerId, Func<T, string> leerCodigo, Func<T, Guid, Task<object>> construir)
        {
            // One unit per record, in the same order as registros.
            var unidades = new List<UnidadEnvio>();
            foreach (var registro in registros)
            {
                // .Value throws when a record has no id.
                Guid id = leerId(registro).Value;
                unidades.Add(new UnidadEnvio { Id = id, Codigo = leerCodigo(registro), Unidad = await construir(registro, id) });
            }
            return unidades;
        }

        async Task<List<UnidadEnvio>> UnidadesCanal(List<CanalEnt> canales)
        {
            // Channel lithology is read once for all channels and filtered per channel in memory;
            // the other children are read per channel.
            var litologias = await _sqliteServiceCanalLitologiaEnt.GetAll();
            return await UnidadesPorRegistro(canales, x => x.iIdCanal, x => x.vCanal, async (canal, id) =>
            {
                // The channel goes as a modification and is marked as checked.
                canal.SendTask = (int)EnumsRegisterTask.Modifiy;
                canal.Status = true;
                return new EnviarCanalesEnt
                {
                    Sede = Variables.CurrentSede,
                    Canal = canal,
                    CanalesSurvey = await _sqliteServiceCanalSurveyEnt.GetByCanal(id),
                    CanalesLitologia = litologias.Where(x => x.iIdCanal == id).ToList(),
                    CanalesAssay = await _sqliteServiceMuestraEnt.GetByCanal(id),
                    CanalesAlteracion = await _sqliteServiceCanalAlteracionEnt.GetByCanal(id),
                    CanalesMineralogia = await _sqliteServiceCanalMineralogiaEnt.GetByCanal(id),
                    CanalesEstructura = await _sqliteServiceCanalEstructuraEnt.GetByCanal(id),
                    CanalesLitologiaBrecha = await _sqliteServiceCanalLitologiaBrechaEnt.GetByCanal(id),
                };
            });
        }

        /// <summary>The whole card: a section missing locally goes as null, which clears it on the server.</summary>
        Task<List<UnidadEnvio>> UnidadesTarjeta(List<MuestraEnt> tarjetas)
            => UnidadesPorRegistro(tarjetas, x => x.iIdMuestra, x => x.vMuestra, async (tarjeta, id) =>
            {
                // The card gets SendTask set, but its Status is left as the check column had it.
                tarjeta.SendTask = (int)EnumsRegisterTask.Modifiy;
                return new EnviarTarjetasEnt
                {
                    Sede = Variables.CurrentSede,
                    Tarjeta = tarjeta,
                    TarjetaAlteracion = await _sqliteServiceTarjetaAlteracionEnt.GetByMuestra(id),
                    TarjetaEstructura = await _sqliteServiceTarjetaEstructuraEnt.GetByMuestra(id),
                    TarjetaLitologia = await _sqliteServiceTarjetaLitologiaEnt.GetByMuestra(id),
                    TarjetaMineralogia = await _sqliteServiceTarjetaMineralogiaEnt.GetByMuestra(id),
                    TarjetaDescriptor = await _sqliteServiceTarjetaHorizonteDescriptorEnt.GetByMuestra(id),
                    TarjetaLitologiaBrecha = await _sqliteServiceTarjetaLitologiaBrechaEnt.GetByTarjeta(id),
                };
            });

        /// <summary>Control samples with a subtype are standards, the others duplicates (as the QAQC screens split them).</summary>
        Task<List<UnidadEnvio>> UnidadesDespacho(List<DespachoEnt> despachos)
            => UnidadesPorRegistro(despachos, x => x.iIdDespacho, x => x.vDespacho, async (despacho, id) =>
            {
                // Read once and then split by subtype into the two lists below.
                var controles = await _sqliteServiceMuestraControlEnt.GetAllByDespacho(id);
                // The shipment goes as a modification and is marked as checked.
                despacho.SendTask = (int)EnumsRegisterTask.Modifiy;
                despacho.Status = true;
                return new EnviarMuestrasEnt
                {
                    Sede = Variables.CurrentSede,
                    Despacho = despacho,
                    DespachoTramos = await _sqliteServiceDespachoTramoEnt.GetByDespacho(id),
                    Muestras = await _sqliteServiceMuestraEnt.GetByIdDespacho(id),
                    MuestrasControlEstandar = controles.Where(x => x.iIdSubTipoMuestraControl.HasValue).ToList(),
                    MuestrasControlDuplicadas = controles.Where(x => !x.iIdSubTipoMuestraControl.HasValue).ToList(),
                };
            });

        #endregion

        #region Servidor → Local

        /// <summary>
        /// Searches the server's holes, channels and cards of the chosen Mina/Proyecto, optionally
        /// created between the two dates. Every theme switch of a hole starts on.
        /// </summary>
        public async Task SearchCommandExecute()
        {
            // Ignored while another run holds the screen busy.
            if (IsBusy)
                return;

            // The search needs a chosen project that has an id.
            if (SelectedProyectos == null || SelectedProyectos.iIdProyecto == null)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenSincronizacion, Idiomas.TitSeleccionarMinaProySync, Idiomas.MsgOk);
                return;
            }

            // Empty dates mean no date filter is sent.
            string dateInit = string.Empty;
            string dateEnd = string.Empty;
            if (BoolFecha)
            {
                // Example: from the 10th to the 9th gives -1 days and is rejected, while equal
                // dates give 0 and pass.
                if ((endTime - startTime).Days < 0)
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgValidacionFechaHastaSync, Idiomas.MsgOk);
                    return;
                }
                // Dates are sent in FormatoFechaEnvio, which may differ from the display format
                // parsed by the setters.
                dateInit = startTime.ToString(Idiomas.FormatoFechaEnvio, CultureInfo.InvariantCulture);
                dateEnd = endTime.ToString(Idiomas.FormatoFechaEnvio, CultureInfo.InvariantCulture);
            }

            // The search runs outside EjecutarProceso, so it does not touch the result grid.
            IsBusy = true;
            IsBusyMessage = Idiomas.MsgConsultandoDatosServidorSync;
            try
            {
                string idProyecto = SelectedProyectos.iIdProyecto.ToString();
                // Arguments in order: the sede chain, the project id, the two dates, an empty
                // value and the culture.
                var dataServer = await GetDataServer(UrlServices.uriGetAllDataServerSearchSync, Variables.CurrentSede.vCadena, idProyecto, dateInit, dateEnd, string.Empty, Idioma);
                // Saved only after a successful search, so the download reuses exactly this
                // filter.
                filtroServidor = new[] { idProyecto, dateInit, dateEnd };

                // A missing list gives an empty one, and each list is sorted by code.
                sondajesServ = (dataServer.Sondaje ?? new List<SondajeEnt>()).OrderBy(x => x.vSondaje).ToList();
                canalesServ = (dataServer.Canal ?? new List<CanalEnt>()).OrderBy(x => x.vCanal).ToList();
                tarjetasServ = (dataServer.TarjetasAssay ?? new List<MuestraEnt>()).OrderBy(x => x.vMuestra).ToList();

                foreach (var sondaje in sondajesServ)
                {
                    sondaje.vNameProject = NombreProyecto(sondaje.iIdProyecto);
                    // Every theme switch of a found hole starts on, so its download replaces all
                    // themes unless the user turns some off.
                    ConTodosLosTemas(sondaje);
                }
                canalesServ.ForEach(x => x.vNameProject = NombreProyecto(x.iIdProyecto));
                tarjetasServ.ForEach(x => x.vNameProject = NombreProyecto(x.iIdProyecto));

                // The grids receive new paged collections built over the full lists.
                ItemsSondajeServ = Paginar(sondajesServ);
                ItemsCanalServ = Paginar(canalesServ);
                ItemsTarjetaServ = Paginar(tarjetasServ);
            }
            catch (Exception ex)
            {
                // A failed search leaves the previous lists and filter as they were.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
                IsBusyMessage = string.Empty;
            }

            // The no-data alert shows only once a filter exists and every count is zero.
            if (filtroServidor != null && CantSondajesServ + CantCanalesServ + CantTarjetasServ == 0)
                await page.DisplayAlert(Idiomas.TitPelbefenSincronizacion, Idiomas.MsgNoHayDatosADescargarSync, Idiomas.MsgOk);
        }

        /// <summary>Turns on every theme switch of a hole (what its download stores).</summary>
        static SondajeEnt ConTodosLosTemas(SondajeEnt sondaje)
        {
            sondaje.TemaL = sondaje.TemaA = sondaje.TemaM = sondaje.TemaE = true;
            sondaje.TemaB = sondaje.TemaR = sondaje.TemaF = sondaje.Assay = true;
            return sondaje;
        }

        /// <summary>First page now, the next ones from the grid's "load more" row, as ListSearchSondajeViewModel.</summary>
        static LoadOnDemandCollection<T> Paginar<T>(List<T> items)
        {
            int skip = 0;
            var coleccion = new LoadOnDemandCollection<T>(delegate (System.Threading.CancellationToken cancelationToken)
            {
                // A short pause before each page, which stops early if the request is cancelled.
                Task.Delay(100, cancelationToken).Wait();
                // Takes the next page from the full list, then advances the shared offset.
                var pagina = items.Skip(skip).Take(TakeItemsCount).ToList();
                skip += TakeItemsCount;
                return pagina;
            });
            foreach (var item in items.Take(TakeItemsCount))
                coleccion.Add(item);
            // skip is captured by the delegate. Setting it to one page here makes the first
            // load-more request return rows 10 to 19.
            skip = TakeItemsCount;
            return coleccion;
        }

        /// <summary>
        /// Downloads the found records with their children (dataserver, same filter as the last
        /// search) into SQLite. A hole's themes are stored only when its switch is on; a theme is
        /// replaced whole (removed by hole, then inserted). Local records still pending upload
        /// are left untouched.
        /// </summary>
        public async Task SaveCommandExecute()
        {
            // Ignored while another run holds the screen busy.
            if (IsBusy)
                return;

            // A download needs an earlier search that found something.
            if (filtroServidor == null || CantSondajesServ + CantCanalesServ + CantTarjetasServ == 0)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenSincronizacion, Idiomas.MsgNoHayDatosADescargarSync, Idiomas.MsgOk);
                return;
            }

            // Nothing is written unless the user confirms.
            if (!await page.DisplayAlert(Idiomas.TitPelbefenSincronizacion, Idiomas.MsgConfirmaCargaEnBDLocalSync, Idiomas.MsgSi, Idiomas.MsgNo))
                return;

            // The download closes with the same message whatever its groups' state; the grid
            // lists the records left pending.
            await EjecutarProceso(async resumen =>
            {
                // The data is fetched again with children, not reused from the search.
                IsBusyMessage = Idiomas.MsgConsultandoDatosServidorSync;
                var sede = Variables.CurrentSede;
                // Sends the security chain and the saved filter, with an empty last argument.
                var data = await GetDataServer(UrlServices.uriGetAllDataServer, sede.vCadena, sede.vCadenaSeguridad, filtroServidor[0], filtroServidor[1], filtroServidor[2], string.Empty);

                IsBusyMessage = Idiomas.MsgDescargandoSondajeSync;
                // Sondajes come first, then canales and tarjetas. Shipments are stored along with
                // each group's samples.
                resumen.Add(await GuardarSondajes(data));
                IsBusyMessage = Idiomas.MsgDescargandoCanalSync;
                resumen.Add(await GuardarCanales(data));
                IsBusyMessage = Idiomas.MsgDescargandoTarjetaSync;
                resumen.Add(await GuardarTarjetas(data));

                // Downloaded parents are stored as exported, so they do not appear in the reloaded
                // pending list.
                await LoadLocalData();
            }, Idiomas.MsgDescargaDatosOkSync, Idiomas.MsgDescargaDatosOkSync);
        }

        /// <summary>
        /// A null list from the server gives an empty result instead of throwing.
        /// </summary>
        static List<T> De<T>(List<T> lista, Func<T, bool> filtro) => (lista ?? new List<T>()).Where(filtro).ToList();

        /// <summary>
        /// Stores the downloaded parents of one group. A parent still pending upload (stored and
        /// not exported) is left untouched and listed; guardar stores each of the others with its
        /// children.
        /// </summary>
        async Task<ResumenProcesoEnt> GuardarGrupo<T>(string titulo, List<T> descargados, ISqliteService<T> servicio, Func<T, Guid?> leerId, Func<T, string> leerCodigo, Func<T, bool> exportado, Func<T, Guid, Task> guardar)
        {
            var resumen = new ResumenProcesoEnt { dHoraInicio = DateTime.Now, vDescripcion = titulo };
            var correctos = new List<string>();
            var pendientes = new List<string>();
            // A null list from the server counts as zero records.
            var registros = descargados ?? new List<T>();

            foreach (var registro in registros)
            {
                // .Value throws when a downloaded record has no id.
                Guid id = leerId(registro).Value;
                // The downloaded record is passed to servicio.Get to look up its local copy.
                var local = await servicio.Get(registro);
                // A local parent with unsent changes wins over the server copy; its code goes to
                // pendientes and nothing is written for it.
                if (local != null && !exportado(local))
                {
                    pendientes.Add(leerCodigo(registro));
                    continue;
                }

                // An exception here stops the download and reaches EjecutarProceso; the parents
                // stored before it stay stored.
                await guardar(registro, id);
                correctos.Add(leerCodigo(registro));
            }

            // Pending parents count in the total and make the group incorrect. Example: 5
            // downloaded with 1 pending gives 4/5.
            return CerrarResumen(resumen, correctos, Pendientes(pendientes), registros.Count);
        }

        Task<ResumenProcesoEnt> GuardarSondajes(DataServer data)
        {
            // One set per group, so a shipment shared by several holes is stored only once.
            var despachosGuardados = new HashSet<Guid>();
            // Pending holes are skipped by GuardarGrupo before this delegate runs.
            return GuardarGrupo(Idiomas.TitMenuSondajes, data.Sondaje, _sqliteServiceSondajeEnt, x => x.iIdSondaje, x => x.vSondaje, x => x.bExportado, async (sondaje, id) =>
            {
                // The switches chosen in the server grid; a hole missing there takes every theme.
                var temas = sondajesServ.FirstOrDefault(x => x.iIdSondaje == id) ?? ConTodosLosTemas(new SondajeEnt());

                // Stored as exported, so the hole is not offered for upload.
                sondaje.bExportado = true;
                sondaje.vNameProject = NombreProyecto(sondaje.iIdProyecto);
                // The hole row is written before its children.
                await _sqliteServiceSondajeEnt.Insert(sondaje);

                // Collar, survey, characteristics and logged tramos are replaced every time,
                // whatever the switches say.
                await _sqliteServiceSondajeCollarEnt.DeleteBySondaje(id);
                await _sqliteServiceSondajeCollarEnt.InsertAll(De(data.SondajesCollar, x => x.iIdSondaje == id));
                await _sqliteServiceSondajeSurveyEnt.DeleteBySondaje(id);
                await _sqliteServiceSondajeSurveyEnt.InsertAll(De(data.SondajesSurvey, x => x.iIdSondaje == id));
                await _sqliteServiceSondajeCaracteristicaEnt.RemoveBySondaje(id);
                await _sqliteServiceSondajeCaracteristicaEnt.InsertAll(De(data.SondajesCaracteristica, x => x.iIdSondaje == id));
                await _sqliteServiceSondajeTramoLogueadoEnt.RemoveBySondaje(id);
                await _sqliteServiceSondajeTramoLogueadoEnt.InsertAll(De(data.SondajesTramoLogueado, x => x.iIdSondaje == id));

                // Each theme is replaced whole, removed by hole and then inserted, only when its
                // switch is on. With the switch off, the local rows stay.
                if (temas.TemaL)
                {
                    await _sqliteServiceLogueoLitologiaEnt.RemoveBySondaje(id);
                    await _sqliteServiceLogueoLitologiaEnt.InsertAll(De(data.SondajesLogueoLitologia, x => x.iIdSondaje == id));
                }
                if (temas.TemaA)
                {
                    await _sqliteServiceLogueoAlteracionEnt.RemoveBySondaje(id);
                    await _sqliteServiceLogueoAlteracionEnt.InsertAll(De(data.SondajesLogueoAlteracion, x => x.iIdSondaje == id));
                }
                if (temas.TemaM)
                {
                    await _sqliteServiceLogueoMineralogiaEnt.RemoveBySondaje(id);
                    await _sqliteServiceLogueoMineralogiaEnt.InsertAll(De(data.SondajesLogueoMineralogia, x => x.iIdSondaje == id));
                }
                if (temas.TemaE)
                {
                    await _sqliteServiceLogueoEstructuraEnt.RemoveBySondaje(id);
                    await _sqliteServiceLogueoEstructuraEnt.InsertAll(De(data.SondajesLogueoEstructura, x => x.iIdSondaje == id));
                }
                if (temas.TemaB)
                {
                    await _sqliteServiceLogueoLitologiaBrechaEnt.RemoveBySondaje(id);
                    await _sqliteServiceLogueoLitologiaBrechaEnt.InsertAll(De(data.SondajesLogueoBrecha, x => x.iIdSondaje == id));
                }
                if (temas.TemaR)
                {
                    await _sqliteServiceSondajeRqdEnt.RemoveBySondaje(id);
                    await _sqliteServiceSondajeRqdEnt.InsertAll(De(data.SondajesRqd, x => x.iIdSondaje == id));
                }
                if (temas.TemaF)
                {
                    // Partitions are removed before the photos and inserted after them.
                    await _sqliteServiceSondajeFotoParticionEnt.RemoveBySondaje(id);
                    await _sqliteServiceSondajeFotoEnt.RemoveBySondaje(id);
                    await _sqliteServiceSondajeFotoEnt.InsertAll(De(data.SondajeFoto, x => x.iIdSondaje == id));
                    await _sqliteServiceSondajeFotoParticionEnt.InsertAll(De(data.SondajeFotoParticion, x => x.iIdSondaje == id));
                }
                if (temas.Assay)
                {
                    // The hole's samples are kept to find their shipments.
                    var muestras = De(data.SondajesAssay, x => x.iIdSondaje == id);
                    await _sqliteServiceMuestraEnt.RemoveBySondaje(id);
                    await _sqliteServiceMuestraEnt.InsertAll(muestras);
                    // The shipments of these samples are stored once per group, using
                    // despachosGuardados.
                    await GuardarDespachos(muestras, data.SondajeDespacho, data.SondajeDespachoTramos, data.SondajeMuestrasControl, despachosGuardados);
                }
            });
        }

        Task<ResumenProcesoEnt> GuardarCanales(DataServer data)
        {
            // A separate set from the holes' one, so a shipment is considered again for channels.
            var despachosGuardados = new HashSet<Guid>();
            return GuardarGrupo(Idiomas.TitMenuCanales, data.Canal, _sqliteServiceCanalEnt, x => x.iIdCanal, x => x.vCanal, x => x.bExportado, async (canal, id) =>
            {
                // Stored as exported, so the channel is not offered for upload.
                canal.bExportado = true;
                canal.vNameProject = NombreProyecto(canal.iIdProyecto);
                await _sqliteServiceCanalEnt.Insert(canal);

                // Every child table of the channel is replaced, since channels have no theme
                // switches.
                await _sqliteServiceCanalSurveyEnt.DeleteByCanal(id);
                await _sqliteServiceCanalSurveyEnt.InsertAll(De(data.CanalesSurvey, x => x.iIdCanal == id));
                await _sqliteServiceCanalLitologiaEnt.DeleteByCanal(id);
                await _sqliteServiceCanalLitologiaEnt.InsertAll(De(data.CanalesLitologia, x => x.iIdCanal == id));
                await _sqliteServiceCanalAlteracionEnt.DeleteByCanal(id);
                await _sqliteServiceCanalAlteracionEnt.InsertAll(De(data.CanalesAlteracion, x => x.iIdCanal == id));
                await _sqliteServiceCanalMineralogiaEnt.DeleteByCanal(id);
                await _sqliteServiceCanalMineralogiaEnt.InsertAll(De(data.CanalesMineralogia, x => x.iIdCanal == id));
                await _sqliteServiceCanalEstructuraEnt.DeleteByCanal(id);
                await _sqliteServiceCanalEstructuraEnt.InsertAll(De(data.CanalesEstructura, x => x.iIdCanal == id));
                await _sqliteServiceCanalLitologiaBrechaEnt.DeleteByCanal(id);
                await _sqliteServiceCanalLitologiaBrechaEnt.InsertAll(De(data.CanalesLitologiaBrecha, x => x.iIdCanal == id));

                // The channel's samples are kept to find their shipments.
                var muestras = De(data.CanalesAssay, x => x.iIdCanal == id);
                await _sqliteServiceMuestraEnt.DeleteByCanal(id);
                await _sqliteServiceMuestraEnt.InsertAll(muestras);
                // The channels' own shipment lists are used here.
                await GuardarDespachos(muestras, data.CanalesDespacho, data.CanalesDespachoTramos, data.CanalesMuestrasControl, despachosGuardados);
            });
        }

        /// <summary>Cards and their sections; every Insert of these tables replaces a stored row with the same id.</summary>
        Task<ResumenProcesoEnt> GuardarTarjetas(DataServer data)
            => GuardarGrupo(Idiomas.TitMenuTarjetas, data.TarjetasAssay, _sqliteServiceMuestraEnt, x => x.iIdMuestra, x => x.vMuestra, x => x.bExportado, async (tarjeta, id) =>
            {
                // Stored as exported, so the card drops off the pending card list.
                tarjeta.bExportado = true;
                tarjeta.vNameProject = NombreProyecto(tarjeta.iIdProyecto);
                await _sqliteServiceMuestraEnt.Insert(tarjeta);

                // Card sections are inserted row by row without a prior delete, so local section
                // rows missing from the download are kept.
                foreach (var item in De(data.TarjetaAlteracion, x => x.iIdMuestra == id))
                    await _sqliteServiceTarjetaAlteracionEnt.Insert(item);
                foreach (var item in De(data.TarjetaEstructura, x => x.iIdMuestra == id))
                    await _sqliteServiceTarjetaEstructuraEnt.Insert(item);
                foreach (var item in De(data.TarjetaLitologia, x => x.iIdMuestra == id))
                    await _sqliteServiceTarjetaLitologiaEnt.Insert(item);
                foreach (var item in De(data.TarjetaMineralogia, x => x.iIdMuestra == id))
                    await _sqliteServiceTarjetaMineralogiaEnt.Insert(item);
                foreach (var item in De(data.TarjetaLitologiaBrecha, x => x.iIdMuestra == id))
                    await _sqliteServiceTarjetaLitologiaBrechaEnt.Insert(item);
            });

        /// <summary>
        /// The shipments of the downloaded samples, with their tramos and control samples. A
        /// shipment still pending upload keeps its local rows. A shipment holds samples of many
        /// parents, so each is handled once per group: guardados has the ids already handled.
        /// </summary>
        async Task GuardarDespachos(List<MuestraEnt> muestras, List<DespachoEnt> despachos, List<DespachoTramoEnt> tramos, List<MuestraControlEnt> controles, HashSet<Guid> guardados)
        {
            // Example: samples in shipments A, A and B, with A already handled, give only B.
            var ids = muestras.Where(x => x.iIdDespacho.HasValue).Select(x => x.iIdDespacho.Value).Distinct().Where(x => !guardados.Contains(x)).ToList();
            // Ids are marked before storing, so a skipped pending shipment is not looked at again
            // for later parents of the group.
            guardados.UnionWith(ids);
            // Only the shipments among the collected ids are considered.
            foreach (var despacho in De(despachos, x => x.iIdDespacho.HasValue && ids.Contains(x.iIdDespacho.Value)))
            {
                Guid id = despacho.iIdDespacho.Value;
                var local = await _sqliteServiceDespachoEnt.Get(despacho);
                // A local shipment with unsent changes keeps its row, its tramos and its controls.
                if (local != null && !local.bExportado)
                    continue;

                // Stored as exported, so the shipment is not offered for upload.
                despacho.bExportado = true;
                // A new shipment is inserted and an existing exported one is updated.
                if (local == null)
                    await _sqliteServiceDespachoEnt.Insert(despacho);
                else
                    await _sqliteServiceDespachoEnt.Update(despacho);

                // Tramos are inserted or updated by id, and local tramos missing from the download
                // are kept.
                var tramosLocales = await _sqliteServiceDespachoTramoEnt.GetByDespacho(id);
                foreach (var tramo in De(tramos, x => x.iIdDespacho == id))
                {
                    if (!tramosLocales.Any(x => x.iIdDespachoTramo == tramo.iIdDespachoTramo))
                        await _sqliteServiceDespachoTramoEnt.Insert(tramo);
                    else
                        await _sqliteServiceDespachoTramoEnt.Update(tramo);
                }
                // Control samples are written with Insert and are not removed first.
                foreach (var control in De(controles, x => x.iIdDespacho == id))
                    await _sqliteServiceMuestraControlEnt.Insert(control);
            }
        }

        /// <summary>
        /// Gives one line with all pending codes, or no line at all, so a group with nothing
        /// pending stays correct.
        /// </summary>
        static List<string> Pendientes(List<string> pendientes)
            => pendientes.Count == 0 ? new List<string>() : new List<string> { string.Format(Idiomas.MsgPendientesNoDescargadosSync, string.Join(", ", pendientes)) };

        #endregion

        #region Propiedades

        /// <summary>The grids' own selections, assigned by SynchronizationPage.</summary>
        public IList<object> SelectedItemsSondaje { get; set; }
        /// <summary>
        /// Null until the page assigns them; Seleccionados then returns an empty list.
        /// </summary>
        public IList<object> SelectedItemsCanal { get; set; }
        public IList<object> SelectedItemsDespacho { get; set; }

        /// <summary>
        /// Bound to the upload grids. Each setter raises the change so the grid rebinds to the new
        /// collection.
        /// </summary>
        public ObservableCollection<SondajeEnt> ItemsSondaje
        {
            get => itemsSondaje;
            set => SetProperty(ref itemsSondaje, value);
        }

        public ObservableCollection<CanalEnt> ItemsCanal
        {
            get => itemsCanal;
            set => SetProperty(ref itemsCanal, value);
        }

        public ObservableCollection<DespachoEnt> ItemsDespacho
        {
            get => itemsDespacho;
            set => SetProperty(ref itemsDespacho, value);
        }

        public ObservableCollection<MuestraEnt> ItemsTarjeta
        {
            get => itemsTarjeta;
            set => SetProperty(ref itemsTarjeta, value);
        }

        /// <summary>
        /// Bound to the server grids, which ask these collections for more rows on demand.
        /// </summary>
        public LoadOnDemandCollection<SondajeEnt> ItemsSondajeServ
        {
            get => itemsSondajeServ;
            set => SetProperty(ref itemsSondajeServ, value);
        }

        public LoadOnDemandCollection<CanalEnt> ItemsCanalServ
        {
            get => itemsCanalServ;
            set => SetProperty(ref itemsCanalServ, value);
        }

        public LoadOnDemandCollection<MuestraEnt> ItemsTarjetaServ
        {
            get => itemsTarjetaServ;
            set => SetProperty(ref itemsTarjetaServ, value);
        }

        /// <summary>Totals of the last server search, read by SynchronizationPage for the group badges.</summary>
        public int CantSondajesServ => sondajesServ.Count;
        /// <summary>
        /// These count the full search lists, not the rows loaded into the grids so far.
        /// </summary>
        public int CantCanalesServ => canalesServ.Count;
        public int CantTarjetasServ => tarjetasServ.Count;

        /// <summary>
        /// Result grid of the last upload or download.
        /// </summary>
        public ObservableCollection<ResumenProcesoEnt> ItemsResumen
        {
            get => itemsResumen;
            set => SetProperty(ref itemsResumen, value);
        }

        /// <summary>The records with errors of the last run, one per line under their group.</summary>
        public string DetalleResumen
        {
            get => detalleResumen;
            set => SetProperty(ref detalleResumen, value);
        }

        /// <summary>
        /// Filled by the constructor with the two direction options.
        /// </summary>
        public ObservableCollection<SistemaPrefijoEnt> OpcionesSync
        {
            get => opcionesSync;
            set => SetProperty(ref opcionesSync, value);
        }

        /// <summary>Local → Servidor shows the upload panel (toolbar A1/A2), Servidor → Local the download panel (B1/B2).</summary>
        public SistemaPrefijoEnt SelectedOpciones
        {
            get => selectedOpciones;
            set
            {
                SetProperty(ref selectedOpciones, value);
                // Clearing the picker leaves the current panel as it is.
                if (selectedOpciones != null)
                {
                    // The option with id 1 shows the upload panel; any other id shows the download
                    // panel.
                    IsVisibleLocalServidor = selectedOpciones.iIdSistemaPrefijo == OpcionLocalServidor;
                    // The page rebuilds its toolbar from this event.
                    onChangeMenu?.Invoke(IsVisibleLocalServidor);
                }
            }
        }

        public bool IsVisibleLocalServidor
        {
            get => isVisibleLocalServidor;
            set => SetProperty(ref isVisibleLocalServidor, value);
        }

        /// <summary>
        /// Titles of the upload group tabs; the page matches them to place the count badges.
        /// </summary>
        public ObservableCollection<string> TargetGroup
        {
            get => targetGroup;
            set => SetProperty(ref targetGroup, value);
        }

        public ObservableCollection<string> TargetGroupServ
        {
            get => targetGroupServ;
            set => SetProperty(ref targetGroupServ, value);
        }

        /// <summary>Group shown in the upload panel: 0 sondajes, 1 canales, 2 tarjetas, 3 envíos.</summary>
        public int SelectedIndexLocal
        {
            get => selectedIndexLocal;
            set
            {
                // Raises the visibility flags so only the chosen group's grid shows.
                SetProperty(ref selectedIndexLocal, value);
                OnPropertyChanged(nameof(IsVisibleSondajeLocal));
                OnPropertyChanged(nameof(IsVisibleCanalLocal));
                OnPropertyChanged(nameof(IsVisibleTarjetaLocal));
                OnPropertyChanged(nameof(IsVisibleDespachoLocal));
            }
        }

        /// <summary>Group shown in the download panel: 0 sondajes, 1 canales, 2 tarjetas.</summary>
        public int SelectedIndexServ
        {
            get => selectedIndexServ;
            set
            {
                // Raises the visibility flags so only the chosen group's grid shows.
                SetProperty(ref selectedIndexServ, value);
                OnPropertyChanged(nameof(IsVisibleSondajeServ));
                OnPropertyChanged(nameof(IsVisibleCanalServ));
                OnPropertyChanged(nameof(IsVisibleTarjetaServ));
            }
        }

        /// <summary>
        /// Exactly one flag is true for an index from 0 to 3; any other value hides all four grids.
        /// </summary>
        public bool IsVisibleSondajeLocal => SelectedIndexLocal == 0;
        public bool IsVisibleCanalLocal => SelectedIndexLocal == 1;
        public bool IsVisibleTarjetaLocal => SelectedIndexLocal == 2;
        public bool IsVisibleDespachoLocal => SelectedIndexLocal == 3;
        /// <summary>
        /// Exactly one flag is true for an index from 0 to 2.
        /// </summary>
        public bool IsVisibleSondajeServ => SelectedIndexServ == 0;
        public bool IsVisibleCanalServ => SelectedIndexServ == 1;
        public bool IsVisibleTarjetaServ => SelectedIndexServ == 2;

        /// <summary>
        /// Active projects offered in the Mina/Proyecto picker.
        /// </summary>
        public ObservableCollection<ProyectoEnt> Proyectos
        {
            get => proyectos;
            set => SetProperty(ref proyectos, value);
        }

        /// <summary>Set by SynchronizationPage when a Mina/Proyecto suggestion is picked.</summary>
        public ProyectoEnt SelectedProyectos
        {
            get => selectedProyectos;
            set => SetProperty(ref selectedProyectos, value);
        }

        /// <summary>Text in Idiomas.FormatoFecha; other text throws FormatException, as in the search pages.</summary>
        public string TextDateInit
        {
            get => textDateInit;
            set
            {
                // The text is stored before it is parsed, so an invalid text stays shown while
                // startTime keeps its previous value.
                SetProperty(ref textDateInit, value);
                // startTime follows the text and is the start date used by the search.
                startTime = DateTime.ParseExact(textDateInit, Idiomas.FormatoFecha, CultureInfo.InvariantCulture);
            }
        }

        public string TextDateEnd
        {
            get => textDateEnd;
            set
            {
                SetProperty(ref textDateEnd, value);
                // endTime follows the text. The search rejects a range where it comes before
                // startTime.
                endTime = DateTime.ParseExact(textDateEnd, Idiomas.FormatoFecha, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The date range filters the server search only while true (chkFechas).</summary>
        public bool BoolFecha
        {
            // SearchCommandExecute sends the dates only while this is true.
            get => boolFecha;
            set => SetProperty(ref boolFecha, value);
        }

        /// <summary>Color name of the date texts: Black when the range applies, Gray when not.</summary>
        public string ColorDate
        {
            // Only holds the name; this class never changes it from Black.
            get => colorDate;
            set => SetProperty(ref colorDate, value);
        }

        /// <summary>
        /// Localized labels for the page's bindings.
        /// </summary>
        public string TitOpciones => Idiomas.TitOpciones;
        public string TitSeleccionarTodo => Idiomas.TitSeleccionarTodo;
        public string TitNroSondaje => Idiomas.TitNroSondaje;
        public string TitNroCanal => Idiomas.TitNroCanal;
        public string TitNroEnvio => Idiomas.TitNroEnvio;
        public string TitNroTarjeta => Idiomas.TitNroTarjetaSync;
        public string TitMina_Proyecto => Idiomas.TitMinaProyectoSync;
        public string TitUCreacion => Idiomas.TitUCreacionSync;
        public string TitFCreacion => Idiomas.TitFCreacionSync;
        public string TitVersion => Idiomas.TitVersion;
        public string TitEnviar => Idiomas.TitEnviarSync;
        public string TitLitologia => Idiomas.TitLitologia;
        public string TitAlteracion => Idiomas.TitAlteracion;
        public string TitMineralogia => Idiomas.TitMineralogia;
        public string TitEstructura => Idiomas.TitEstructura;
        public string TitBrecha => Idiomas.TitBrechaSync;
        public string TitRQD => Idiomas.TitRQDSync;
        public string TitFoto => Idiomas.TitFotoSync;
        public string TitAssay => Idiomas.TitAssaySync;
        public string TitSelMina_Proyecto => Idiomas.TitSeleccionarMinaProySync;
        /// <summary>
        /// These labels end with a colon and a space, ready to be followed by a value.
        /// </summary>
        public string TitFecha => $"{Idiomas.TitFechaSync}: ";
        public string TitDesde => $"{Idiomas.TitDesde}: ";
        public string TitHasta => $"{Idiomas.TitHasta}: ";
        public string TitResultados => Idiomas.TitResultadosSync;
        public string TitEstado => Idiomas.TitEstadoSync;
        public string TitTabla => Idiomas.TitTablaSync;
        public string TitInicio => Idiomas.TitInicioSync;
        public string TitFin => Idiomas.TitFinSync;
        public string TitDatos => Idiomas.TitDatosSync;

        #endregion
    }
}
