/*
 * Lists the mineralogy logging intervals of one drill hole for its selected version and backs the
 * pickers for record type, logging type, scale, option and version. OnAppearing loads the prefix
 * lists and logging rows either from the server when Variables.OnLine is set or from local SQLite
 * tables. It colours each row from its mineralized zone and packs rows, photos and photo
 * partitions into CurrentEnvioSondaje. Most selection setters navigate: picking a row, a logging
 * type, a scale, an option or a version pushes another page. CurrentSondaje is shared with those
 * pages and carries iFlagReload, iIdEscala, EscalaText and fVersion between them.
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
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    public class ListEnvioSondajesMineralogiaDigitalViewModel : BaseViewModel
    {
        #region Properties Members

        #region Services Sqlite
        private SqliteServiceSondajeFotoEnt _sqliteServiceSondajeFotoEnt;
        private SqliteServiceSondajeFotoParticionEnt _sqliteServiceSondajeFotoParticionEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private SqliteServiceLogueoMineralogiaEnt _sqliteServiceLogueoMineralogiaEnt;
        private SqliteServiceMineralEnt _sqliteServiceMineralEnt;
        private SqliteServiceZonaMineralizadaEnt _sqliteServiceZonaMineralizadaEnt;
        #endregion

        #region Fields
        /// <summary>
        /// Whole prefix list, reassigned on each load (from the server online, or by each Fill
        /// method offline); SelectedTiposRegistro passes it to obtenerOpcionesSondajeLogueo to
        /// build Opciones.
        /// </summary>
        List<SistemaPrefijoEnt> Prefijos;
        /// <summary>
        /// Last option acted on; SelectedOpcion navigates only when its new value differs from
        /// this, so OnAppearing stores the default option here before selecting it.
        /// </summary>
        SistemaPrefijoEnt aux;
        /// <summary>
        /// Record type chosen during loading; a later pick of a record type with a different id
        /// resets SelectedOpcion to the first option.
        /// </summary>
        SistemaPrefijoEnt auxTipo;
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        #endregion

        #region Command
        ICommand _addCommand;
        ICommand _finishCommand;
        /// <summary>
        /// Gate for the SelectedItemTipoEscala setter: false while OnAppearing assigns the saved
        /// scale, so that assignment does not push a page, and true once loading has finished.
        /// </summary>
        private bool isChangeScale = false;
        #endregion

        #region Selected
        public SondajeEnt CurrentSondaje { get; set; }
        public EnviarSondajesEnt CurrentEnvioSondaje { get; set; }
        private LogueoMineralogiaEnt _selectedItem;
        private SistemaPrefijoEnt _selectedItemTipoLogueo;
        private SistemaPrefijoEnt _selectedItemTipoEscala;
        #endregion
        #endregion
        /// <summary>
        /// Creates the SQLite services and an empty Items collection; OnAppearing clears and
        /// refills that same collection rather than replacing it.
        /// </summary>
        public ListEnvioSondajesMineralogiaDigitalViewModel(Page page) : base(page)
        {
            this.Title = Idiomas.TitSondajes;
            _sqliteServiceSondajeFotoEnt = new SqliteServiceSondajeFotoEnt();
            _sqliteServiceSondajeFotoParticionEnt = new SqliteServiceSondajeFotoParticionEnt();
            Prefijos = new List<SistemaPrefijoEnt>();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceLogueoMineralogiaEnt = new SqliteServiceLogueoMineralogiaEnt();
            _sqliteServiceMineralEnt = new SqliteServiceMineralEnt();
            _sqliteServiceZonaMineralizadaEnt = new SqliteServiceZonaMineralizadaEnt();
            Items = new ObservableCollection<LogueoMineralogiaEnt>();
        }

        #region Override Methods
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Returning to this page from a child page must not reload. A reload only happens when
            // the page marker differs or when GenerarEscalaCommandExecute or a picked scale has
            // bumped iFlagReload.
            // CurrentSondaje must be set before the first appearance, because it is read here
            // before any null check.
            if (Variables.CurrentPage == "ListEnvioSondajesMineralogiaDigitalViewModel" && CurrentSondaje.iFlagReload == 0) return;
              

            Variables.CurrentPage = "ListEnvioSondajesMineralogiaDigitalViewModel";
            
            if (CurrentSondaje.iFlagReload > 0) CurrentSondaje.iFlagReload = 0;
            
            NavigateTo.ClearPages(page);
            this.IsBusy = true;
            try
            {
                // Online, the server prefix list for the current sede is split by
                // iIdSistemaEntidad: 87 feeds TiposLogueo, 59 TiposRegistro and 88 TiposEscala.
                if (Variables.OnLine)
                {
                    Prefijos = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 0, "es-PE");

                    await Task.Delay(500);

                    TiposLogueo = Prefijos.Where(x => x.iIdSistemaEntidad == 87).ToObservableCollection();

                    TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToObservableCollection();

                    TiposEscala = Prefijos.Where(x => x.iIdSistemaEntidad == 88).ToObservableCollection();

                    Items.Clear();

                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;

                        VersionesSondaje = await new General().ObtenerVersionesSondaje(CurrentSondaje);
                        // The matching version has the same fVersion as CurrentSondaje, so the
                        // SelectedVersion setter sees no change and does not reload.
                        SelectedVersion = versionesSondaje.Where(x => x.fVersion == CurrentSondaje.fVersion).FirstOrDefault();

                        var result = await processDataServer.GetAllLogueoMineralogiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");

                        // Server rows that carry a colorHexa keep it and are flagged; rows without
                        // one get "White" and hasColorHexa false.
                        foreach (LogueoMineralogiaEnt item in result)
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

                            Items.Add(item);
                        }

                        CurrentEnvioSondaje = new EnviarSondajesEnt();

                        var resultFoto = await processDataServer.GetAllSondajeFoto(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
                        var p = await processDataServer.GetAllSondajeFotoParticion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), null, "es-PE");
                        CurrentEnvioSondaje.SondajeFoto = resultFoto;
                        CurrentEnvioSondaje.SondajeFotoParticion = p;

                        // The send entity gets the server rows sorted by fDesde, while Items keeps
                        // them in the order the server returned.
                        CurrentEnvioSondaje.SondajesLogueoMineralogia = result.OrderBy(x => x.fDesde).ToList();
                    }
                }
                else
                {
                    // Offline, each Fill call reads the full prefix table again and keeps one
                    // entity id, so Prefijos ends up holding the list from the last call.
                    await this.FillTiposRegistro();
                    await this.FillTiposLogueo();
                    await this.FillTiposEscala();

                    Items.Clear();

                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;

                        VersionesSondaje = await new General().ObtenerVersionesSondaje(CurrentSondaje);
                        SelectedVersion = versionesSondaje.Where(x => x.fVersion == CurrentSondaje.fVersion).FirstOrDefault();

                        var result = await _sqliteServiceLogueoMineralogiaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                        // Only rows whose fVersion matches the current version are kept for
                        // display and sending.
                        result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                        foreach (LogueoMineralogiaEnt item in result)
                        {
                            // The mineral name comes from the local mineral table; when no mineral
                            // is found, nameMineral1 keeps whatever value the row already had.
                            var mineral = await _sqliteServiceMineralEnt.Get(new MineralEnt() { iIdMineral = item.iIdMineral1 });
                            if (mineral != null)
                            {
                                item.nameMineral1 = mineral.vDescripcion;
                            }

                            // The default colour is set first and is replaced only when the zone
                            // exists and has all three RGB components.
                            item.colorHexa = "White";
                            item.hasColorHexa = false;

                            var zonaMin = await _sqliteServiceZonaMineralizadaEnt.GetByID(new ZonaMineralizadaEnt() { iIdZonaMineralizada = item.iIdZonaMineralizada });
                            int r = 0;
                            int g = 0;
                            int b = 0;
                            string colorhex = string.Empty;

                            if (zonaMin != null)
                            {
                                item.nameZonaMinAbreviatura = zonaMin.vAbreviatura;
                                item.nameZonaMinDescripcion = zonaMin.vDescripcion;

                                if (zonaMin.fColorR != null)
                                {
                                    if (zonaMin.fColorG != null)
                                    {
                                        if (zonaMin.fColorB != null)
                                        {
                                            r = (int)zonaMin.fColorR.Value;
                                            g = (int)zonaMin.fColorG.Value;
                                            b = (int)zonaMin.fColorB.Value;
                                            // Each component becomes two uppercase hex digits, so
                                            // R 255, G 128, B 0 gives "#FF8000"; the int cast
                                            // drops fractions, so 12.9 becomes 12, which is "0C".
                                            colorhex = r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
                                            item.colorHexa = "#" + colorhex;
                                            item.hasColorHexa = true;
                                        }
                                    }
                                }

                            }

                            Items.Add(item);
                        }

                        CurrentEnvioSondaje = new EnviarSondajesEnt();
                        var resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        var p = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        CurrentEnvioSondaje.SondajeFoto = resultFoto;
                        CurrentEnvioSondaje.SondajeFotoParticion = p;

                        // Offline rows are stored in the order SQLite returned them, not sorted by
                        // fDesde.
                        CurrentEnvioSondaje.SondajesLogueoMineralogia = result.ToList();
                    }
                }

                // Lowered so the scale assignment below only restores the picker and does not push
                // a new page.
                this.isChangeScale = false;


                // Restores the scale picked earlier from CurrentSondaje.iIdEscala; the picker
                // stays empty when no option has that id.
                SelectedItemTipoEscala = tiposEscala.Where(x => x.iIdSistemaPrefijo == CurrentSondaje.iIdEscala).FirstOrDefault();

                // A positive stored scale is shown as typed text; otherwise the text defaults to
                // "200", the same value RecargarVersionLogueo uses when no scale is selected.
                if(CurrentSondaje.EscalaText > 0)
                {
                    EscalaText = CurrentSondaje.EscalaText.ToString();
                }
                else
                {
                    EscalaText = "200";
                }


                // Presets logging type 2707; the setter navigates for id 2706, so this assignment
                // stays on the page.
                SelectedItemTipoLogueo = tiposLogueo.Where(x => x.iIdSistemaPrefijo == 2707).FirstOrDefault();
                SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 263).FirstOrDefault();
                // The SelectedTiposRegistro setter has already rebuilt Opciones for this record
                // type; auxTipo is recorded afterwards, so the first load never resets the option.
                auxTipo = SelectedTiposRegistro;

                await Task.Delay(100);


                // aux is set to the same element that SelectedOpcion gets next, so the setter sees
                // no change and skips NavigateTo.ToSondajePage.
                aux = opciones.Where(x => x.iIdSistemaPrefijo == 2678).FirstOrDefault();
                SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2678).FirstOrDefault();

                // From here on a scale picked by the user navigates to a new digital page.
                this.isChangeScale = true;

            }
            catch (Exception ex)
            {
                // Any load error is shown as an alert; IsBusy is cleared in finally whether
                // loading succeeds or fails.
                await this.page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                this.IsBusy = false;
            }
        }
        #endregion

        #region Command
        /// <summary>
        /// Opens the entry page for a new logging row, created lazily and reused.
        /// </summary>
        public ICommand AddCommand => _addCommand ?? (_addCommand = new Command(async () => await AddCommandExecute()));
        /// <summary>
        /// Pushes the drill hole search page.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchSondajePage())));
        /// <summary>
        /// Assigned without SetProperty, so no change notification is raised; any non-null row
        /// pushes the entry page for that row with no send entity.
        /// </summary>
        public LogueoMineralogiaEnt SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                if (SelectedItem != null)
                {
                    page.Navigation.PushAsync(new EnvioSondajesMineralogiaPage(CurrentSondaje, _selectedItem, null));
                }
            }
        }

        public SistemaPrefijoEnt SelectedItemTipoLogueo
        {
            get => _selectedItemTipoLogueo;
            set
            {
                SetProperty(ref _selectedItemTipoLogueo, value);
                if (SelectedItemTipoLogueo != null)
                {
                    // Logging type 2706 switches to the non-digital list page for the same drill
                    // hole.
                    if (SelectedItemTipoLogueo.iIdSistemaPrefijo == 2706)
                    {
                        page.Navigation.PushAsync(new ListEnvioSondajesMineralogiaPage(CurrentSondaje));
                    }
                }
            }
        }


        public SistemaPrefijoEnt SelectedItemTipoEscala
        {
            get => _selectedItemTipoEscala;
            set
            {
                _selectedItemTipoEscala = value;
                if (SelectedItemTipoEscala != null && this.isChangeScale == true)
                {
                    // The option's vValor1 is parsed as the scale with double.Parse, which throws
                    // on text that is not a number in the current culture; EscalaText is not read
                    // here.
                    double escale = double.Parse(SelectedItemTipoEscala.vValor1);
                    CurrentSondaje.iIdEscala = SelectedItemTipoEscala.iIdSistemaPrefijo.Value;
                    // The raised flag makes the pushed page load instead of taking its early return.
                    CurrentSondaje.iFlagReload++;
                    page.Navigation.PushAsync(new ListEnvioSondajesMineralogiaDigitalPage(CurrentSondaje, CurrentEnvioSondaje, escale));
                }
            }
        }
        
        #endregion

        #region Actions

        /// <summary>
        /// Records this page's name in PreviusPage on the shared sondaje, then pushes the entry
        /// page with no row and the current send entity.
        /// </summary>
        public async Task AddCommandExecute()
        {
            CurrentSondaje.PreviusPage = "ListEnvioSondajesMineralogiaDigitalPage";
            await this.page.Navigation.PushAsync(new EnvioSondajesMineralogiaPage(CurrentSondaje, null, CurrentEnvioSondaje));
        }
        /// <summary>
        /// Reads every prefix from SQLite and keeps entity 59 as the record type list.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var allPrefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = allPrefijos as List<SistemaPrefijoEnt>;

            var filterTR = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToList();
            TiposRegistro = filterTR.ToObservableCollection();
        }
        /// <summary>
        /// Reads every prefix from SQLite and keeps entity 87 as the logging type list.
        /// </summary>
        private async Task FillTiposLogueo()
        {
            var allPrefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = allPrefijos as List<SistemaPrefijoEnt>;

            var filterTR = Prefijos.Where(x => x.iIdSistemaEntidad == 87).ToList();
            TiposLogueo = filterTR.ToObservableCollection();
        }


        /// <summary>
        /// Reads every prefix from SQLite and keeps entity 88 as the scale list.
        /// </summary>
        private async Task FillTiposEscala()
        {
            var allPrefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = allPrefijos as List<SistemaPrefijoEnt>;

            var filterTE = Prefijos.Where(x => x.iIdSistemaEntidad == 88).ToList();
            TiposEscala = filterTE.ToObservableCollection();
        }
        #endregion

        #region Set Propierties
        private ObservableCollection<LogueoMineralogiaEnt> items;
        public ObservableCollection<LogueoMineralogiaEnt> Items
        {
            get => items;
            set => SetProperty(ref items, value);
        }

        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get => tiposRegistro;
            set => SetProperty(ref tiposRegistro, value);
        }

        private SistemaPrefijoEnt selectedTiposRegistro;

        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro;
            set
            {
                // A record type pick rebuilds Opciones from Prefijos; the option is reset only
                // when the new type's id differs from auxTipo.
                SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null)
                {
                    Opciones = new General().obtenerOpcionesSondajeLogueo(Prefijos, SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();
                    if (auxTipo != null && auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                    {
                        // The first option differs from aux in most cases, so this assignment runs
                        // SelectedOpcion's navigation to the page for that option.
                        SelectedOpcion = opciones.FirstOrDefault();
                    }
                }
            }
        }

        private ObservableCollection<SistemaPrefijoEnt> tiposLogueo;

        public ObservableCollection<SistemaPrefijoEnt> TiposLogueo
        {
            get => tiposLogueo;
            set => SetProperty(ref tiposLogueo, value);
        }

        private ObservableCollection<SistemaPrefijoEnt> tiposEscala;

        public ObservableCollection<SistemaPrefijoEnt> TiposEscala
        {
            get => tiposEscala;
            set => SetProperty(ref tiposEscala, value);
        }
        private SistemaPrefijoEnt selectedTiposLogueo;

        public SistemaPrefijoEnt SelectedTiposLogueo
        {
            get => selectedTiposLogueo;
            set => SetProperty(ref selectedTiposLogueo, value);
        }

        private SistemaPrefijoEnt selectedTiposEscala;

        public SistemaPrefijoEnt SelectedTiposEscala
        {
            get => selectedTiposEscala;
            set => SetProperty(ref selectedTiposEscala, value);
        }
        private ObservableCollection<SistemaPrefijoEnt> opciones;

        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get => opciones;
            set => SetProperty(ref opciones, value);
        }

        private SistemaPrefijoEnt selectedOpcion;

        public SistemaPrefijoEnt SelectedOpcion
        {
            get => selectedOpcion;
            set
            {
                SetProperty(ref selectedOpcion, value);
                // Navigation runs on a real change to a non-null option; setting null leaves aux
                // as it was and does nothing else.
                if (aux != SelectedOpcion)
                {
                    if (SelectedOpcion != null)
                    {
                        aux = SelectedOpcion;
                        NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                    }
                }
            }
        }

        private string vSondaje = string.Empty;

        public string VSondaje
        {
            get => vSondaje;
            set => SetProperty(ref vSondaje, value);
        }
        public string escalaText = string.Empty;

        public string EscalaText
        {
            get => escalaText;
            set => SetProperty(ref escalaText, value);
        }

        ICommand _generarEscalaCommand;
        /// <summary>
        /// Bound as SaveParticionCommand but runs the scale generation below.
        /// </summary>
        public ICommand SaveParticionCommand => _generarEscalaCommand ?? (_generarEscalaCommand = new Command(async () => await GenerarEscalaCommandExecute()));
 
        /// <summary>
        /// Stores the picked scale id and the typed scale on CurrentSondaje, raises iFlagReload and
        /// pushes a digital page only when the flag reaches 1. For example, a first press goes 0 to
        /// 1 and pushes; a second press before OnAppearing resets the flag goes 1 to 2 and does
        /// not. Errors are swallowed and the method returns false in every case.
        /// </summary>
        public async Task<bool> GenerarEscalaCommandExecute()
        {
            try
            {
                if (this.SelectedItemTipoEscala != null)
                {
                    if (this.SelectedItemTipoEscala.iIdSistemaPrefijo != null)
                    {
                        this.CurrentSondaje.iIdEscala = this.SelectedItemTipoEscala.iIdSistemaPrefijo.Value;
                        // Text such as "abc" throws here; the exception is caught silently, and
                        // iIdEscala has already been updated by then.
                        this.CurrentSondaje.EscalaText = double.Parse(this.EscalaText);

                        this.CurrentSondaje.iFlagReload = this.CurrentSondaje.iFlagReload + 1;

                        if (this.CurrentSondaje.iFlagReload == 1)
                        {
                            await this.page.Navigation.PushAsync(new ListEnvioSondajesMineralogiaDigitalPage(this.CurrentSondaje, this.CurrentEnvioSondaje, double.Parse(this.EscalaText)));
                        }
                    }
                }

            }
            catch (Exception)
            {
            }

            return false;
        }

        #endregion

        #region Select Version

        private ObservableCollection<SondajeEnt> versionesSondaje;
        public ObservableCollection<SondajeEnt> VersionesSondaje
        {
            get => versionesSondaje;
            set => SetProperty(ref versionesSondaje, value);
        }

        public SondajeEnt selectedVersion;
        public SondajeEnt SelectedVersion
        {
            get => selectedVersion;
            set
            {
                SetProperty(ref selectedVersion, value);

                // Reloads only on a real version change; the assignment made in OnAppearing keeps
                // the same fVersion and does not reach this branch.
                if (CurrentSondaje.fVersion != selectedVersion.fVersion)
                {
                    this.CurrentSondaje.fVersion = selectedVersion.fVersion;
                    this.CurrentSondaje.bEsRelogueo = selectedVersion.bEsRelogueo;
                    // The changed marker makes the next OnAppearing on a view model of this type
                    // skip the early return and load again.
                    Variables.CurrentPage = "ListEnvioSondajesMineralogiaDigitalPage_ChangeVersion";
                    RecargarVersionLogueo();
                }
            }
        }

        /// <summary>
        /// Loads the rows of the newly chosen version, stores them in the existing
        /// CurrentEnvioSondaje and pushes a new digital page with the resolved scale; Items on this
        /// view model is not refreshed here.
        /// </summary>
        async void RecargarVersionLogueo()
        {

            var listaLogueoMineralogia = new List<LogueoMineralogiaEnt>();

            if (Variables.OnLine)
            {
                // Online rows are sorted by fDesde but used as returned, without the colorHexa
                // defaulting that OnAppearing applies.
                var result = await processDataServer.GetAllLogueoMineralogiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                listaLogueoMineralogia = result.OrderBy(x => x.fDesde).ToList();
            }
            else
            {
                // Offline rows are filtered and coloured exactly as in OnAppearing's offline
                // branch.
                var result = await _sqliteServiceLogueoMineralogiaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                foreach (LogueoMineralogiaEnt item in result)
                {
                    var mineral = await _sqliteServiceMineralEnt.Get(new MineralEnt() { iIdMineral = item.iIdMineral1 });
                    if (mineral != null)
                    {
                        item.nameMineral1 = mineral.vDescripcion;
                    }

                    item.colorHexa = "White";
                    item.hasColorHexa = false;

                    var zonaMin = await _sqliteServiceZonaMineralizadaEnt.GetByID(new ZonaMineralizadaEnt() { iIdZonaMineralizada = item.iIdZonaMineralizada });
                    int r = 0;
                    int g = 0;
                    int b = 0;
                    string colorhex = string.Empty;

                    if (zonaMin != null)
                    {
                        item.nameZonaMinAbreviatura = zonaMin.vAbreviatura;
                        item.nameZonaMinDescripcion = zonaMin.vDescripcion;

                        if (zonaMin.fColorR != null)
                        {
                            if (zonaMin.fColorG != null)
                            {
                                if (zonaMin.fColorB != null)
                                {
                                    r = (int)zonaMin.fColorR.Value;
                                    g = (int)zonaMin.fColorG.Value;
                                    b = (int)zonaMin.fColorB.Value;
                                    colorhex = r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
                                    item.colorHexa = "#" + colorhex;
                                    item.hasColorHexa = true;
                                }
                            }
                        }

                    }

                    listaLogueoMineralogia.Add(item);
                }
            }



            // Relies on CurrentEnvioSondaje created by OnAppearing; only its logging rows are
            // replaced, and its photos and partitions are kept.
            CurrentEnvioSondaje.SondajesLogueoMineralogia = listaLogueoMineralogia;
            if (SelectedItemTipoEscala != null)
            {
                // The selected scale's vValor1 is the base. Typed text that is a number overrides
                // it, so a typed 500 wins over the option value.
                double escale = double.Parse(SelectedItemTipoEscala.vValor1);

                if (double.TryParse(escalaText, out double escalaEscrita))
                {
                    escale = escalaEscrita;
                }

                CurrentSondaje.iIdEscala = SelectedItemTipoEscala.iIdSistemaPrefijo.Value;
                await this.page.Navigation.PushAsync(new ListEnvioSondajesMineralogiaDigitalPage(this.CurrentSondaje, CurrentEnvioSondaje, escale));
            }
            else
            {
                // With no scale selected the new page gets the default 200.
                await this.page.Navigation.PushAsync(new ListEnvioSondajesMineralogiaDigitalPage(this.CurrentSondaje, CurrentEnvioSondaje, 200));
            }

        }

        #endregion

        #region Temas de Idiomas
        public string TitSelVersion => Idiomas.TitSelVersion;
        /// <summary>
        /// IsEnabledVersion is constant true here, so this returns the label followed by ": " with
        /// no version number.
        /// </summary>
        public string TitVersionSondaje
        {
            get
            {
                if (IsEnabledVersion == false)
                {
                    return Idiomas.TitVersion + ": " + this.CurrentSondaje.fVersion + "";
                }
                else
                {
                    return Idiomas.TitVersion + ": ";
                }
            }
        }
        /// <summary>
        /// Both flags are constant true, so the version picker is always shown and enabled.
        /// </summary>
        public bool IsVisibleVersion { get => true; } 
        public bool IsEnabledVersion { get => true; } 
        public string TitOpciones => Idiomas.TitOpciones + ": ";
        public string TitNroSondaje => Idiomas.TitNroSondaje + ": ";
        public string TitDesde => Idiomas.TitDesde;
        public string TitHasta => Idiomas.TitHasta;
        public string TitMineral => Idiomas.TitMineral;

        
        #endregion
    }
}
