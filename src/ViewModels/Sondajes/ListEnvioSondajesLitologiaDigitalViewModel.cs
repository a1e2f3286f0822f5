/*
 * Loads the lithology logging intervals of one drill hole for its current version and shows them
 * with the catalog lists (logging types, record types, scales, options) that drive navigation to
 * related pages. When Variables.OnLine is true everything comes from the server through
 * ProcessAllDataServer; otherwise it comes from local SQLite services, and each interval's
 * lithology, subtype and composition abbreviations and RGB color are looked up one at a time. The
 * loaded intervals and photos are gathered in CurrentEnvioSondaje, which is passed to every page
 * this view model pushes. Most selection setters navigate instead of only storing a value, so
 * isChangeScale and the aux/auxTipo fields hold back navigation while OnAppearing sets the initial
 * selections. CurrentSondaje must be assigned before OnAppearing runs, since its first check reads
 * CurrentSondaje.iFlagReload.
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
    public class ListEnvioSondajesLitologiaDigitalViewModel : BaseViewModel
    {

        #region service section
        /// <summary>
        /// Local photo stores, read only on the offline path to fill CurrentEnvioSondaje.
        /// </summary>
        SqliteServiceSondajeFotoEnt _sqliteServiceSondajeFotoEnt;
        SqliteServiceSondajeFotoParticionEnt _sqliteServiceSondajeFotoParticionEnt;

        #endregion

        /// <summary>
        /// Full prefix catalog from the latest load; each Fill method and the online path replace
        /// it, and the SelectedTiposRegistro setter reads it to build Opciones.
        /// </summary>
        List<SistemaPrefijoEnt> Prefijos;
        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;

        List<SistemaPrefijoEnt> TipoLogueo;

        /// <summary>
        /// Option that navigation has already happened for; SelectedOpcion compares each new value
        /// with it by reference, so setting it to the same object first keeps the setter from
        /// navigating.
        /// </summary>
        SistemaPrefijoEnt aux;
        /// <summary>
        /// Record type chosen during load; SelectedTiposRegistro resets the option only when the
        /// user then picks a type with a different id.
        /// </summary>
        SistemaPrefijoEnt auxTipo;
        string vSondaje = string.Empty;
        ICommand _addCommand;
        ICommand _finishCommand;
        public SondajeEnt CurrentSondaje { get; set; }
        public EnviarSondajesEnt CurrentEnvioSondaje { get; set; }
        /// <summary>
        /// False while OnAppearing assigns SelectedItemTipoEscala, so that setter stores the value
        /// without pushing a new page; set to true once loading is finished so that a user's pick
        /// navigates.
        /// </summary>
        bool isChangeScale = false;

        LogueoLitologiaEnt _selectedItem;
        SistemaPrefijoEnt _selectedItemTipoLogueo;
        SistemaPrefijoEnt _selectedItemTipoEscala;

        SqliteServiceLogueoLitologiaEnt _sqliteServiceLogueoLitologiaEnt;
        SqliteServiceLitologiaEnt _sqliteServiceLitologiaEnt;
        SqliteServiceLitologiaComposicionEnt _sqliteServiceLitologiaComposicionEnt;
        SqliteServiceLitologiaSubtipoEnt _sqliteServiceLitologiaSubtipoEnt;

        /// <summary>
        /// Server client used on every online read in OnAppearing and RecargarVersionLogueo.
        /// </summary>
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        /// <summary>
        /// Items is created here and never replaced, so OnAppearing can Clear and refill the same
        /// bound collection.
        /// </summary>
        public ListEnvioSondajesLitologiaDigitalViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;
            _sqliteServiceSondajeFotoEnt = new SqliteServiceSondajeFotoEnt();
            _sqliteServiceSondajeFotoParticionEnt = new SqliteServiceSondajeFotoParticionEnt();
            Prefijos = new List<SistemaPrefijoEnt>();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceLogueoLitologiaEnt = new SqliteServiceLogueoLitologiaEnt();
            _sqliteServiceLitologiaEnt = new SqliteServiceLitologiaEnt();
            _sqliteServiceLitologiaComposicionEnt = new SqliteServiceLitologiaComposicionEnt();
            _sqliteServiceLitologiaSubtipoEnt = new SqliteServiceLitologiaSubtipoEnt();

            Items = new ObservableCollection<LogueoLitologiaEnt>();
        }

        /// <summary>
        /// Runs on every appearance, but only does a full reload when the page is first shown or a
        /// reload was requested. Because the method is async void, errors inside the try block are
        /// shown as an alert rather than passed to the caller.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // When this page is already current and no reload was requested (iFlagReload is 0),
            // the existing data stays as it is, for example when coming back from a pushed editor
            // page.
            if (Variables.CurrentPage == "ListEnvioSondajesLitologiaDigitalViewModel"
                && CurrentSondaje.iFlagReload == 0)
            {
                return;

            }
            Variables.CurrentPage = "ListEnvioSondajesLitologiaDigitalViewModel";


            // Consumes the reload request, so the next appearance with this page current takes the
            // early return again unless the flag is raised once more.
            if (CurrentSondaje.iFlagReload > 0)
            {
                CurrentSondaje.iFlagReload = 0;
            }

            // #LIMPIAMOS LA PILA DE VIEWMODEL
            NavigateTo.ClearPages(page);

            IsBusy = true;

            try
            {

                #region Get Data
                if (Variables.OnLine)
                {
                    // One catalog fetch for the current site; the three lists below are filtered
                    // from it by iIdSistemaEntidad.
                    Prefijos = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 0, "es-PE");
                    await Task.Delay(500);
                    TiposLogueo = Prefijos.Where(x => x.iIdSistemaEntidad == (int)SistemaEntidadEnum.TipoLogueoLitologia).ToObservableCollection();
                    TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == (int)SistemaEntidadEnum.TipoLogueo).ToObservableCollection();
                    TiposEscala = Prefijos.Where(x => x.iIdSistemaEntidad == (int)SistemaEntidadEnum.TipoEscala).ToObservableCollection();

                    Items.Clear();
                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;




                        // The selected version is the one whose fVersion equals
                        // CurrentSondaje.fVersion; because they match, the SelectedVersion setter
                        // does not start a version reload.
                        VersionesSondaje = await new General().ObtenerVersionesSondaje(CurrentSondaje);
                        SelectedVersion = versionesSondaje.Where(x => x.fVersion == CurrentSondaje.fVersion).FirstOrDefault();



                        // Server intervals for this hole and version already carry colorHexa, so
                        // no local color lookup is done here.
                        var result = await processDataServer.GetAllLogueoLitologiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                        foreach (var item in result)
                        {

                            // Intervals without a color are shown as "White" with hasColorHexa
                            // false, so the view can tell a real color from the fallback.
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
                        // A new send container is built on each full load, replacing the one that
                        // was passed in or built before.
                        CurrentEnvioSondaje = new EnviarSondajesEnt();
                        var resultFoto = await processDataServer.GetAllSondajeFoto(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
                        var p = await processDataServer.GetAllSondajeFotoParticion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), null, "es-PE");

                        CurrentEnvioSondaje.SondajeFoto = resultFoto;
                        CurrentEnvioSondaje.SondajeFotoParticion = p;
                        // The online list is ordered by fDesde (depth from); the offline list
                        // below keeps the order the SQLite query returns.
                        CurrentEnvioSondaje.SondajesLogueoLitologia = result.OrderBy(x => x.fDesde).ToList();
                    }


                    isChangeScale = false;

                    // Selects the scale whose prefix id matches the saved iIdEscala; with
                    // isChangeScale false this only stores the value, and no match leaves it null.
                    SelectedItemTipoEscala = tiposEscala.Where(x => x.iIdSistemaPrefijo == CurrentSondaje.iIdEscala).FirstOrDefault();

                    // A saved scale of 0 or less falls back to the text "200", the same default
                    // RecargarVersionLogueo uses when no scale is selected.
                    if (CurrentSondaje.EscalaText > 0)
                    {
                        EscalaText = CurrentSondaje.EscalaText.ToString();
                    }
                    else
                    {
                        EscalaText = "200";
                    }


                    // Selecting DigitalLitologia does not navigate, because the setter pushes a
                    // page only for ManualLitologia.
                    SelectedItemTipoLogueo = tiposLogueo.Where(x => x.iIdSistemaPrefijo == (long)TipoLogueoLitologiaEnum.DigitalLitologia).FirstOrDefault();
                    // The setter rebuilds Opciones from Prefijos for this record type; auxTipo is
                    // assigned only afterwards, so on the first load (auxTipo null) no option
                    // reset happens.
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)TipoLogueoEnum.SondajeLogueo).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;
                    await Task.Delay(100);
                    // aux is set to the same object that SelectedOpcion is given next, so the
                    // SelectedOpcion setter sees no change and stays on this page.
                    aux = Opciones.Where(x => x.iIdSistemaPrefijo == (int)TipoLogueoBasicoEnum.IngresarLitologiaDigital).FirstOrDefault();
                    SelectedOpcion = Opciones.Where(x => x.iIdSistemaPrefijo == (int)TipoLogueoBasicoEnum.IngresarLitologiaDigital).FirstOrDefault();

                    isChangeScale = true;


                }
                else
                {
                    // Offline, each Fill method reads the whole prefix catalog from SQLite again
                    // and keeps its own subset.
                    await FillTiposRegistro();
                    await FillTiposLogueo();
                    await FillTiposEscala();

                    Items.Clear();
                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;


                        VersionesSondaje = await new General().ObtenerVersionesSondaje(CurrentSondaje);
                        SelectedVersion = versionesSondaje.Where(x => x.fVersion == CurrentSondaje.fVersion).FirstOrDefault();

                        // Reads every interval of the hole and then keeps only those of the
                        // current version in memory.
                        var result = await _sqliteServiceLogueoLitologiaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                        int R = 0;
                        int G = 0;
                        int B = 0;
                        string colorHex = string.Empty;
                        foreach (var item in result)
                        {
                            // Starts from the fallback color; it is replaced only when all three
                            // RGB components of the lithology are present.
                            item.colorHexa = "White";
                            item.hasColorHexa = false;
                            var rLitologiat = await _sqliteServiceLitologiaEnt.Get(new LitologiaEnt() { iIdLitologia = item.iIdLitologia });


                            R = 0;
                            G = 0;
                            B = 0;
                            colorHex = string.Empty;
                            if (rLitologiat != null)
                            {
                                item.litologiaName = rLitologiat.vAbreviatura;

                                // The color is built only if R, G and B are all non-null; each is
                                // cast to int and written as two uppercase hex digits, for example
                                // 255, 128, 0 gives "#FF8000".
                                if (rLitologiat.fColorR != null)
                                {
                                    if (rLitologiat.fColorG != null)
                                    {
                                        if (rLitologiat.fColorB != null)
                                        {
                                            R = (int)rLitologiat.fColorR;
                                            G = (int)rLitologiat.fColorG;
                                            B = (int)rLitologiat.fColorB;

                                            colorHex = R.ToString("X2") + G.ToString("X2") + B.ToString("X2");

                                            item.colorHexa = "#" + colorHex;
                                            item.hasColorHexa = true;
                                        }
                                    }
                                }
                            }

                            // A missing subtype or composition record leaves its name unset
                            // instead of failing the interval.
                            var rLitologiaSubTipo = await _sqliteServiceLitologiaSubtipoEnt.Get(new LitologiaSubtipoEnt() { iIdLitologiaSubtipo = item.iIdLitologiaSubtipo });

                            if (rLitologiaSubTipo != null)
                            {
                                item.subTipoName = rLitologiaSubTipo.vAbreviatura;
                            }

                            var rLitologiaComposicion = await _sqliteServiceLitologiaComposicionEnt.Get(new LitologiaComposicionEnt() { iIdLitologiaComposicion = item.iIdLitologiaComposicion });
                            if (rLitologiaComposicion != null)
                            {
                                item.composicionName = rLitologiaComposicion.vAbreviatura;
                            }


                            Items.Add(item);



                        }

                        CurrentEnvioSondaje = new EnviarSondajesEnt();
                        var resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        var p = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                        CurrentEnvioSondaje.SondajeFoto = resultFoto;
                        CurrentEnvioSondaje.SondajeFotoParticion = p;

                        // Offline intervals are stored in query order, unsorted.
                        CurrentEnvioSondaje.SondajesLogueoLitologia = result.ToList();

                    }

                    isChangeScale = false;
                    SelectedItemTipoEscala = tiposEscala.Where(x => x.iIdSistemaPrefijo == CurrentSondaje.iIdEscala).FirstOrDefault();

                    if (CurrentSondaje.EscalaText > 0)
                    {
                        EscalaText = CurrentSondaje.EscalaText.ToString();
                    }
                    else
                    {
                        EscalaText = "200";
                    }

                    SelectedItemTipoLogueo = tiposLogueo.Where(x => x.iIdSistemaPrefijo == (long)TipoLogueoLitologiaEnum.DigitalLitologia).FirstOrDefault();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)TipoLogueoEnum.SondajeLogueo).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;
                    await Task.Delay(100);
                    aux = Opciones.Where(x => x.iIdSistemaPrefijo == (int)TipoLogueoBasicoEnum.IngresarLitologiaDigital).FirstOrDefault();
                    SelectedOpcion = Opciones.Where(x => x.iIdSistemaPrefijo == (int)TipoLogueoBasicoEnum.IngresarLitologiaDigital).FirstOrDefault();

                    isChangeScale = true;
                }
                #endregion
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
        /// Each Fill method overwrites Prefijos with the full catalog and exposes only the entries
        /// of one entity type.
        /// </summary>
        async Task FillTiposRegistro()
        {
            Prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll() as List<SistemaPrefijoEnt>;
            var result = Prefijos.Where(x => x.iIdSistemaEntidad == (int)SistemaEntidadEnum.TipoLogueo).ToList();
            TiposRegistro = result.ToObservableCollection();
        }
        async Task FillTiposLogueo()
        {
            Prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll() as List<SistemaPrefijoEnt>;
            var result = Prefijos.Where(x => x.iIdSistemaEntidad == (int)SistemaEntidadEnum.TipoLogueoLitologia).ToList();
            TiposLogueo = result.ToObservableCollection();
        }
        async Task FillTiposEscala()
        {
            Prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll() as List<SistemaPrefijoEnt>;
            var result = Prefijos.Where(x => x.iIdSistemaEntidad == (int)SistemaEntidadEnum.TipoEscala).ToList();
            TiposEscala = result.ToObservableCollection();
        }

        /// <summary>
        /// Marks this page as the previous page and opens the interval editor with no interval
        /// selected, passing the current send container.
        /// </summary>
        public async Task AddCommandExecute()
        {

            CurrentSondaje.PreviusPage = nameof(ListEnvioSondajesLitologiaDigitalPage);
            await page.Navigation.PushAsync(new EnvioSondajesLitologiaPage(CurrentSondaje, null, CurrentEnvioSondaje));
        }

        /// <summary>
        /// Created on first use and cached in the backing field, so the binding always gets the
        /// same command.
        /// </summary>
        public ICommand AddCommand => _addCommand ?? (_addCommand = new Command(async () => await AddCommandExecute()));

        /// <summary>
        /// Leaves this flow by pushing the drill hole search page.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchSondajePage())));


        /// <summary>
        /// Choosing an interval opens the editor for that interval, passing null in place of the
        /// send container; setting null only clears the field.
        /// </summary>
        public LogueoLitologiaEnt SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                if (SelectedItem != null)
                {
                    page.Navigation.PushAsync(new EnvioSondajesLitologiaPage(CurrentSondaje, _selectedItem, null));
                }

            }
        }

        /// <summary>
        /// Choosing the manual lithology type switches to the manual list page for the same drill
        /// hole; any other type only updates the value.
        /// </summary>
        public SistemaPrefijoEnt SelectedItemTipoLogueo
        {
            get { return _selectedItemTipoLogueo; }
            set
            {
                SetProperty(ref _selectedItemTipoLogueo, value);
                if (SelectedItemTipoLogueo != null)
                {
                    if (SelectedItemTipoLogueo.iIdSistemaPrefijo == (long)TipoLogueoLitologiaEnum.ManualLitologia)
                    {
                        page.Navigation.PushAsync(new ListEnvioSondajesLitologiaPage(CurrentSondaje));
                    }
                }

            }
        }
        /// <summary>
        /// After loading, a scale pick stores its prefix id on CurrentSondaje and pushes a new
        /// digital page drawn at that scale; vValor1 must hold a number, since double.Parse throws
        /// otherwise.
        /// </summary>
        public SistemaPrefijoEnt SelectedItemTipoEscala
        {
            get { return _selectedItemTipoEscala; }
            set
            {
                _selectedItemTipoEscala = value;
                if (SelectedItemTipoEscala != null)
                {
                    if (isChangeScale)
                    {
                        // This path takes the scale from the prefix value only and ignores the
                        // typed EscalaText.
                        var scale = double.Parse(SelectedItemTipoEscala.vValor1);

                        CurrentSondaje.iIdEscala = (long)SelectedItemTipoEscala.iIdSistemaPrefijo;
                        // The raised flag makes the pushed page load instead of taking its early return.
                        CurrentSondaje.iFlagReload++;
                        page.Navigation.PushAsync(new ListEnvioSondajesLitologiaDigitalPage(CurrentSondaje, CurrentEnvioSondaje, scale));
                    }
                }

            }
        }

        ObservableCollection<LogueoLitologiaEnt> items;
        /// <summary>
        /// Intervals shown in the list; filled in place by OnAppearing and not by
        /// RecargarVersionLogueo, which hands its list to a new page.
        /// </summary>
        public ObservableCollection<LogueoLitologiaEnt> Items
        {
            get { return items; }
            set

            {
                SetProperty(ref items, value);
            }
        }




        ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set

            {
                SetProperty(ref tiposRegistro, value);
            }
        }

        SistemaPrefijoEnt selectedTiposRegistro;
        /// <summary>
        /// Every non-null record type rebuilds Opciones from the current Prefijos catalog.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set

            {
                SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null)
                {
                    Opciones = new General().obtenerOpcionesSondajeLogueo(Prefijos, SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();

                    // Only a change away from the record type chosen during load resets the option
                    // to the first entry, and that assignment goes through SelectedOpcion, which
                    // navigates because it differs from aux.
                    if (auxTipo != null && auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                    {
                        SelectedOpcion = opciones.FirstOrDefault();
                    }
                }

            }
        }

        ObservableCollection<SistemaPrefijoEnt> tiposLogueo;
        public ObservableCollection<SistemaPrefijoEnt> TiposLogueo
        {
            get { return tiposLogueo; }
            set

            {
                SetProperty(ref tiposLogueo, value);
            }
        }
        ObservableCollection<SistemaPrefijoEnt> tiposEscala;
        public ObservableCollection<SistemaPrefijoEnt> TiposEscala
        {
            get { return tiposEscala; }
            set

            {
                SetProperty(ref tiposEscala, value);
            }
        }
        SistemaPrefijoEnt selectedTiposLogueo;
        public SistemaPrefijoEnt SelectedTiposLogueo
        {
            get { return selectedTiposLogueo; }
            set

            {
                SetProperty(ref selectedTiposLogueo, value);
            }
        }

        SistemaPrefijoEnt selectedTiposEscala;
        public SistemaPrefijoEnt SelectedTiposEscala
        {
            get { return selectedTiposEscala; }
            set

            {
                SetProperty(ref selectedTiposEscala, value);
            }
        }

        ObservableCollection<SistemaPrefijoEnt> opciones;
        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get
            {
                return opciones;
            }
            set

            {
                SetProperty(ref opciones, value);
            }
        }

        SistemaPrefijoEnt selectedOpcion;

        /// <summary>
        /// A non-null option that differs by reference from aux becomes the new aux and triggers
        /// NavigateTo.ToSondajePage; setting null leaves aux unchanged and does not navigate.
        /// </summary>
        public SistemaPrefijoEnt SelectedOpcion
        {
            get
            {
                return selectedOpcion;
            }
            set
            {
                SetProperty(ref selectedOpcion, value);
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

        public string VSondaje
        {
            get { return vSondaje; }
            set

            {
                SetProperty(ref vSondaje, value);
            }
        }

        byte[] vbFoto;
        public byte[] VbFoto
        {
            get

            { return vbFoto; }
            set

            {
                SetProperty(ref vbFoto, value);
            }
        }

        /// <summary>
        /// Backing field of EscalaText; RecargarVersionLogueo reads it directly to get the typed
        /// scale.
        /// </summary>
        public string escalaText = string.Empty;

        public string EscalaText
        {
            get
            {
                return escalaText;
            }
            set
            {
                SetProperty(ref escalaText, value);
            }
        }

        ICommand _generarEscalaCommand;
        /// <summary>
        /// Runs GenerarEscalaCommandExecute, and the lazily created command is cached in
        /// _generarEscalaCommand.
        /// </summary>
        public ICommand SaveParticionCommand => _generarEscalaCommand ?? (_generarEscalaCommand = new Command(async () => await GenerarEscalaCommandExecute()));

        /// <summary>
        /// Saves the selected scale id and the typed scale on CurrentSondaje, raises iFlagReload,
        /// and pushes a new digital page only when the flag goes from 0 to 1. A second tap before
        /// the new page resets the flag raises it to 2 and pushes nothing. A non-numeric EscalaText
        /// throws in double.Parse and is swallowed by the empty catch, and the method returns false
        /// in every case.
        /// </summary>
        public async Task<bool> GenerarEscalaCommandExecute()
        {
            try
            {
                if (SelectedItemTipoEscala != null)
                {
                    if (SelectedItemTipoEscala.iIdSistemaPrefijo != null)
                    {
                        CurrentSondaje.iIdEscala = (long)SelectedItemTipoEscala.iIdSistemaPrefijo;
                        CurrentSondaje.EscalaText = double.Parse(EscalaText);
                        CurrentSondaje.iFlagReload++;
                        if (CurrentSondaje.iFlagReload == 1)
                        {
                            await page.Navigation.PushAsync(new ListEnvioSondajesLitologiaDigitalPage(CurrentSondaje, CurrentEnvioSondaje, double.Parse(EscalaText)));
                        }
                    }
                }


            }
            catch (Exception)
            {
            }

            return false;
        }


        ObservableCollection<SondajeEnt> versionesSondaje;
        public ObservableCollection<SondajeEnt> VersionesSondaje
        {
            get { return versionesSondaje; }
            set

            {
                SetProperty(ref versionesSondaje, value);
            }
        }

        public SondajeEnt selectedVersion = null;
        /// <summary>
        /// Picking a different version copies its fVersion and bEsRelogueo onto CurrentSondaje and
        /// reloads; picking the version already in use does nothing.
        /// </summary>
        public SondajeEnt SelectedVersion
        {
            get { return selectedVersion; }
            set

            {
                SetProperty(ref selectedVersion, value);

                if (CurrentSondaje.fVersion != selectedVersion.fVersion)
                {
                    CurrentSondaje.fVersion = selectedVersion.fVersion;
                    CurrentSondaje.bEsRelogueo = selectedVersion.bEsRelogueo;
                    // A marker other than the page name keeps the OnAppearing of the page pushed
                    // next from taking its early return.
                    Variables.CurrentPage = $"{nameof(ListEnvioSondajesLitologiaDigitalPage)}_ChangeVersion";
                    RecargarVersionLogueo();
                }

            }
        }

        /// <summary>
        /// Rebuilds the interval list for the newly chosen version, online or offline, in the same
        /// way OnAppearing does, stores it in the existing send container and pushes a new digital
        /// page. Unlike OnAppearing, online intervals are used as the server returns them, without
        /// the "White" fallback for a null color.
        /// </summary>
        async void RecargarVersionLogueo()
        {

            // Starts empty, so a version with no intervals sends an empty list to the new page.
            var listaLogueoLitologia = new List<LogueoLitologiaEnt>();
            if (Variables.OnLine)
            {
                var res = await processDataServer.GetAllLogueoLitologiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                listaLogueoLitologia = res.OrderBy(x => x.fDesde).ToList();

            }
            else
            {

                var result = await _sqliteServiceLogueoLitologiaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                int R = 0;
                int G = 0;
                int B = 0;
                string colorHex = string.Empty;
                foreach (var item in result)
                {
                    item.colorHexa = "White";
                    item.hasColorHexa = false;
                    var rLitologiat = await _sqliteServiceLitologiaEnt.Get(new LitologiaEnt() { iIdLitologia = item.iIdLitologia });


                    R = 0;
                    G = 0;
                    B = 0;
                    colorHex = string.Empty;
                    if (rLitologiat != null)
                    {
                        item.litologiaName = rLitologiat.vAbreviatura;

                        if (rLitologiat.fColorR != null)
                        {
                            if (rLitologiat.fColorG != null)
                            {
                                if (rLitologiat.fColorB != null)
                                {
                                    R = (int)rLitologiat.fColorR;
                                    G = (int)rLitologiat.fColorG;
                                    B = (int)rLitologiat.fColorB;

                                    colorHex = R.ToString("X2") + G.ToString("X2") + B.ToString("X2");

                                    item.colorHexa = "#" + colorHex;
                                    item.hasColorHexa = true;
                                }
                            }
                        }
                    }

                    var rLitologiaSubTipo = await _sqliteServiceLitologiaSubtipoEnt.Get(new LitologiaSubtipoEnt() { iIdLitologiaSubtipo = item.iIdLitologiaSubtipo });

                    if (rLitologiaSubTipo != null)
                    {
                        item.subTipoName = rLitologiaSubTipo.vAbreviatura;
                    }

                    var rLitologiaComposicion = await _sqliteServiceLitologiaComposicionEnt.Get(new LitologiaComposicionEnt() { iIdLitologiaComposicion = item.iIdLitologiaComposicion });
                    if (rLitologiaComposicion != null)
                    {
                        item.composicionName = rLitologiaComposicion.vAbreviatura;
                    }


                    listaLogueoLitologia.Add(item);



                }
            }

            CurrentEnvioSondaje.SondajesLogueoLitologia = listaLogueoLitologia;



            // With a selected scale the prefix value is used unless EscalaText parses as a number,
            // and the prefix id is written back to CurrentSondaje.
            if (SelectedItemTipoEscala != null)
            {
                // The typed scale takes precedence over the prefix value when it is a number,
                // e.g. a prefix of 500 with "250" typed gives 250.
                var scale = double.Parse(SelectedItemTipoEscala.vValor1);
                if (double.TryParse(escalaText, out double escalaEscrita))
                {
                    scale = escalaEscrita;
                }
                CurrentSondaje.iIdEscala = (long)SelectedItemTipoEscala.iIdSistemaPrefijo;
                await page.Navigation.PushAsync(new ListEnvioSondajesLitologiaDigitalPage(CurrentSondaje, CurrentEnvioSondaje, scale));
            }
            else
            {
                // With no scale selected the page is drawn at 200, the same default OnAppearing
                // gives EscalaText.
                await page.Navigation.PushAsync(new ListEnvioSondajesLitologiaDigitalPage(CurrentSondaje, CurrentEnvioSondaje, 200));
            }

        }

        public string TitSelVersion => Idiomas.TitSelVersion;
        /// <summary>
        /// IsEnabledVersion is always true, so this always yields the version label with nothing
        /// after the colon.
        /// </summary>
        public string TitVersionSondaje => !IsEnabledVersion ? $"{Idiomas.TitVersion}: {CurrentSondaje.fVersion}" : $"{Idiomas.TitVersion}: ";
        public bool IsVisibleVersion => true;
        public bool IsEnabledVersion => true;

        /// <summary>
        /// Localized labels for the view; the colon-ending ones are headings shown before a value.
        /// </summary>
        public string TitOpciones => $"{Idiomas.TitOpciones}: ";
        public string TitNroSondaje => $"{Idiomas.TitNroSondaje}: ";
        public string TitDesde => Idiomas.TitDesde;
        public string TitHasta => Idiomas.TitHasta;
        public string TitLitologia => Idiomas.TitLitologia;
        public string TitSubTipo => Idiomas.TitSubTipo;
        public string TitComposicion => Idiomas.TitComposicion;

    }
}
