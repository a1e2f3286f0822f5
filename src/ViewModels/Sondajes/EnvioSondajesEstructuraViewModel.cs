/*
 * Drives the form for one LogueoEstructuraEnt row of CurrentSondaje at its current fVersion.
 * OnAppearing loads the pickers and then either copies an existing row into the bound strings or
 * proposes a starting Desde. SaveCommandExecute validates and writes the row, and
 * DeleteCommandExecute removes it. Every load, save and delete branches on
 * Common.Variables.OnLine, using processDataServer and SynchronizationViewModel when online and
 * the SQLite services when offline. The caller must set CurrentSondaje, and
 * CurrentLogueoEstructura when editing, before OnAppearing runs, because that property decides new
 * versus edit mode throughout. After a save or delete the code pushes either the list page or a
 * rebuilt digital list page, depending on CurrentSondaje.PreviusPage.
 */
using DrameVia.Common;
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
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    public class EnvioSondajesEstructuraViewModel : BaseViewModel
    {
        public delegate void DelegateOptionMenu(int value);
        /// <summary>
        /// Raised once per loading run with 1 when no CurrentLogueoEstructura is set (new entry)
        /// and 2 when one is being edited, so a subscriber can tell new mode from edit mode.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;
        /// <summary>
        /// Re-entry guard for SaveCommandExecute: it is set before the first await and cleared in
        /// the finally block, so a second tap while a save is still running returns false and does
        /// nothing.
        /// </summary>
        private bool EnEjecucion;
        public LogueoEstructuraEnt CurrentLogueoEstructura { get; set; }
        public MuestraEnt CurrentMuestra { get; set; }
        public SondajeEnt CurrentSondaje { get; set; }
        public EnviarSondajesEnt CurrentEnvioSondaje { get; set; }
        /// <summary>
        /// Desde and Hasta as they were when an existing row was loaded. ValidateLogueoEstructura
        /// compares the typed values against these and skips the overlap check when neither bound
        /// changed. Both stay empty in new mode, so the check always runs there.
        /// </summary>
        private string auxDesde = string.Empty;
        private string auxHasta = string.Empty;
        /// <summary>
        /// Written by OnValidaRangos with the bounds of the first overlapping segment it finds, and
        /// shown by ValidateLogueoEstructura. It is only meaningful right after OnValidaRangos
        /// returned true.
        /// </summary>
        private string MsgValidacionTramos = string.Empty;
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        private SqliteServiceSondajeFotoEnt _sqliteServiceSondajeFotoEnt;
        private SqliteServiceSondajeFotoParticionEnt _sqliteServiceSondajeFotoParticionEnt;
        private SqliteServiceTipoRellenoEnt _sqliteServiceTipoRellenoEnt;
        private SqliteServiceEstructuraEnt _sqliteServiceEstructuraEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        private SqliteServiceLogueoEstructuraEnt _sqliteServiceLogueoEstructuraEnt;
        /// <summary>
        /// Last option the code itself selected. The SelectedOpcion setter navigates only when the
        /// new value differs from it, which lets OnAppearing preselect an option without leaving
        /// the page.
        /// </summary>
        private SistemaPrefijoEnt aux;
        /// <summary>
        /// Registration type chosen during OnAppearing. When the user later picks a different type,
        /// the SelectedTiposRegistro setter auto-selects the first option of the new list, and that
        /// selection navigates.
        /// </summary>
        private SistemaPrefijoEnt auxTipo;
        /// <summary>
        /// Pool of SistemaPrefijoEnt rows from which TiposRegistro (rows with iIdSistemaEntidad 59)
        /// and, through obtenerOpcionesSondajeLogueo, Opciones are both derived. It is filled in
        /// OnAppearing before either picker is set.
        /// </summary>
        private List<SistemaPrefijoEnt> Prefijos;

        /// <summary>
        /// Each command is created on first read and cached in the backing fields below, so
        /// bindings always get the same instance. The save command discards the bool that
        /// SaveCommandExecute returns.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandExecute()));
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandExecute()));
        /// <summary>
        /// Pushes a new ListSearchSondajePage onto the stack without saving anything.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchSondajePage())));

        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;

        private string desde = string.Empty;
        public string Desde
        {
            get => desde;
            set
            {
                SetProperty(ref desde, value);
            }
        }

        private string hasta = string.Empty;
        public string Hasta
        {
            get => hasta;
            set
            {
                SetProperty(ref hasta, value);
            }
        }

        private ObservableCollection<EstructuraEnt> tiposEstrustura;
        public ObservableCollection<EstructuraEnt> TiposEstrustura
        {
            get => tiposEstrustura;
            set => SetProperty(ref tiposEstrustura, value);
        }

        private EstructuraEnt selectedTipoEstructura;
        public EstructuraEnt SelectedTipoEstructura
        {
            get => selectedTipoEstructura;
            set => SetProperty(ref selectedTipoEstructura, value);
        }

        private ObservableCollection<TipoRellenoEnt> tiposRelleno;
        public ObservableCollection<TipoRellenoEnt> TiposRelleno
        {
            get => tiposRelleno;
            set => SetProperty(ref tiposRelleno, value);
        }

        private TipoRellenoEnt selectedTipoRelleno;
        public TipoRellenoEnt SelectedTipoRelleno
        {
            get => selectedTipoRelleno;
            set => SetProperty(ref selectedTipoRelleno, value);
        }

        private string anguloReferencial = string.Empty;
        public string AnguloReferencial
        {
            get => anguloReferencial;
            set
            {
                SetProperty(ref anguloReferencial, value);
            }
        }

        private string profundidad = string.Empty;
        public string Profundidad
        {
            get => profundidad;
            set
            {
                SetProperty(ref profundidad, value);
            }
        }

        private string observacion = string.Empty;
        public string Observacion
        {
            get => observacion;
            set
            {
                SetProperty(ref observacion, value);
            }
        }

        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get => tiposRegistro;
            set => SetProperty(ref tiposRegistro, value);
        }

        private SistemaPrefijoEnt selectedTiposRegistro;

        /// <summary>
        /// Changing the registration type rebuilds Opciones from Prefijos for that type's
        /// iIdSistemaPrefijo. A null value is ignored, so clearing the picker keeps the previous
        /// options.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro;
            set
            {
                SetProperty(ref selectedTiposRegistro, value);

                if (SelectedTiposRegistro != null)
                {
                    Opciones = new General().obtenerOpcionesSondajeLogueo(Prefijos, SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();

                    // auxTipo is still null during the first assignment in OnAppearing, so no
                    // option is auto-selected there. Only a later, different type selects the
                    // first option, and through SelectedOpcion that navigates to another page.
                    // Example: with auxTipo id 263, picking another type selects the first option
                    // of the new list.
                    if (auxTipo != null && (auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo))
                    {
                        SelectedOpcion = Opciones.FirstOrDefault();
                    }
                }
            }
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

                // Navigation fires only for a non-null option that differs from aux. aux is
                // updated before navigating, so the same option is not navigated to twice.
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
            set
            {
                SetProperty(ref vSondaje, value);
            }
        }
        /// <summary>
        /// IsVisibleOrientado and IsVisibleNoOrientado are always set as opposites from
        /// CurrentSondaje.bOrientado. FillCanalEstructura keeps Azimuth and Dip only when the first
        /// is true and AnguloReferencial only when the second is true.
        /// </summary>
        private bool isVisibleOrientado;
        public bool IsVisibleOrientado
        {
            get => isVisibleOrientado;
            set
            {
                SetProperty(ref isVisibleOrientado, value);
            }
        }

        private bool isVisibleNoOrientado;
        public bool IsVisibleNoOrientado
        {
            get => isVisibleNoOrientado;
            set
            {
                SetProperty(ref isVisibleNoOrientado, value);
            }
        }
        private string azimuth = string.Empty;
        public string Azimuth
        {
            get => azimuth;
            set
            {
                SetProperty(ref azimuth, value);
            }
        }

        private string dip = string.Empty;
        public string Dip
        {
            get => dip;
            set
            {
                SetProperty(ref dip, value);
            }
        }

        public string tipoEstructuraText = string.Empty;
        public string TipoEstructuraText
        {
            get => tipoEstructuraText;
            set
            {
                SetProperty(ref tipoEstructuraText, value);
            }
        }

        public string tipoRellenoText = string.Empty;
        public string TipoRellenoText
        {
            get => tipoRellenoText;
            set
            {
                SetProperty(ref tipoRellenoText, value);
            }
        }

        public string TitOpciones => $"{Idiomas.TitOpciones}: ";
        public string TitNroSondaje => $"{Idiomas.TitNroSondaje}: ";
        /// <summary>
        /// The (*) marker goes on Desde, Hasta and the structure type, the three inputs
        /// ValidateLogueoEstructura requires.
        /// </summary>
        public string TitDesde => $"{Idiomas.TitDesde} (*)";
        public string TitHasta => $"{Idiomas.TitHasta} (*)";
        public string TitTipoEstructura => $"{Idiomas.TitTipoEstructura} (*)";
        public string TitSelTipoEstructura => Idiomas.TitSelTipoEstructura;
        public string TitTipoRelleno => Idiomas.TitTipoRelleno;
        public string TitSelTipoRelleno => Idiomas.TitSelTipoRelleno;

        public string TitAngEje => Idiomas.TitAngEje;
        public string TitAzimuth => Idiomas.TitAzimuth;
        public string TitDip => Idiomas.TitDip;
        public string TitProfundidad => Idiomas.TitProfundidad;
        public string TitObservacion => Idiomas.TitObservacion;


        /// <summary>
        /// IsEnabledVersion is constant false, so this always returns the label with
        /// CurrentSondaje.fVersion appended. Reading it therefore needs CurrentSondaje to be set.
        /// </summary>
        public string TitVersionSondaje => IsEnabledVersion ? $"Versión: " : $"Versión: {CurrentSondaje.fVersion}";
        public bool IsVisibleVersion => true;
        public bool IsEnabledVersion => false;


        /// <summary>
        /// Creates its own SQLite service instances and starts both picker collections empty, so
        /// bindings have a non-null source before OnAppearing fills them.
        /// </summary>
        public EnvioSondajesEstructuraViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;

            _sqliteServiceSondajeFotoEnt = new SqliteServiceSondajeFotoEnt();
            _sqliteServiceSondajeFotoParticionEnt = new SqliteServiceSondajeFotoParticionEnt();
            _sqliteServiceTipoRellenoEnt = new SqliteServiceTipoRellenoEnt();
            _sqliteServiceEstructuraEnt = new SqliteServiceEstructuraEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceLogueoEstructuraEnt = new SqliteServiceLogueoEstructuraEnt();

            TiposRelleno = new ObservableCollection<TipoRellenoEnt>();
            TiposEstrustura = new ObservableCollection<EstructuraEnt>();
        }

        /// <summary>
        /// Loads everything the form needs. It is async void, so callers cannot await it; any
        /// failure is caught here and shown as an alert rather than propagated.
        /// </summary>
        public async override void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Common.Variables.CurrentPage acts as a latch. When it already names this view model
            // the load is skipped, so coming back to the page keeps what was typed. Something else
            // must set a different value before a later OnAppearing will reload.
            if (Common.Variables.CurrentPage == "EnvioSondajesEstructuraViewModel") return;
            Common.Variables.CurrentPage = "EnvioSondajesEstructuraViewModel";

            IsBusy = true;

            try
            {
                if (CurrentLogueoEstructura == null)
                    onOptionsMenu?.Invoke(1);
                else
                    onOptionsMenu?.Invoke(2);

                // CurrentSondaje is read before any null check, so a missing sondaje ends up in
                // the catch block below as an error alert.
                VSondaje = CurrentSondaje.vSondaje;

                if (Common.Variables.OnLine)
                {
                    Prefijos = new List<SistemaPrefijoEnt>();
                    // Online, Prefijos is the concatenation of two server prefix lists requested
                    // by entity ids 59 and 82 with the "es-PE" culture. TiposRegistro keeps only
                    // rows with iIdSistemaEntidad 59, and options are drawn from the whole pool.
                    var lstPrefijoTipoRegistro = await processDataServer.GetAllSistemaPrefijo(Common.Variables.CurrentSede, 59, "es-PE");

                    foreach (var prefijo in lstPrefijoTipoRegistro)
                    {
                        Prefijos.Add(prefijo);
                    }

                    var lstPrefijoOpciones = await processDataServer.GetAllSistemaPrefijo(Common.Variables.CurrentSede, 82, "es-PE");

                    foreach (var prefijo in lstPrefijoOpciones)
                    {
                        Prefijos.Add(prefijo);
                    }

                    await Task.Delay(500);

                    TiposRegistro = new ObservableCollection<SistemaPrefijoEnt>(Prefijos.Where(x => x.iIdSistemaEntidad == 59L));

                    // Order matters here. The type is selected while auxTipo is still null, which
                    // fills Opciones without auto-selecting. aux is then set to option 2679 before
                    // SelectedOpcion, so the setter sees no change and does not navigate away. If
                    // no 263 entry exists, Opciones stays null and the next Where throws into the
                    // catch.
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 263L).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;
                    aux = Opciones.Where(x => x.iIdSistemaPrefijo == 2679L).FirstOrDefault();
                    SelectedOpcion = Opciones.Where(x => x.iIdSistemaPrefijo == 2679L).FirstOrDefault();

                    List<TipoRellenoEnt> lstTipoRelleno = await processDataServer.GetAllTipoRelleno(Common.Variables.CurrentSede, "es-PE");
                    // A placeholder labelled Idiomas.MsgInitPicker is added before filtering. It
                    // is active, so it survives the bActivo filter and is sorted by description
                    // among the real fill types.
                    lstTipoRelleno.Add(new TipoRellenoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });

                    TiposRelleno = lstTipoRelleno.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    List<EstructuraEnt> lstTipoEstructura = await processDataServer.GetAllEstructura(Common.Variables.CurrentSede, "es-PE");
                    // Only active structure types are offered, ordered by vAbreviatura, while fill
                    // types are ordered by vDescripcion.
                    TiposEstrustura = lstTipoEstructura.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    if (CurrentLogueoEstructura != null)
                    {
                        // Edit mode: the bounds are copied as strings with the default double
                        // ToString. The same strings are kept in auxDesde and auxHasta, so an
                        // unchanged interval is not rechecked for overlap.
                        Desde = CurrentLogueoEstructura.fDesde.ToString();
                        Hasta = CurrentLogueoEstructura.fHasta.ToString();

                        auxDesde = Desde;
                        auxHasta = Hasta;

                        await Task.Delay(500);

                        // Matches the saved ids against the freshly loaded lists. If the saved
                        // type is inactive or missing, the selection stays null and validation
                        // will ask for a type again.
                        SelectedTipoEstructura = tiposEstrustura.Where(x => x.iIdEstructura == CurrentLogueoEstructura.iIdEstructura).FirstOrDefault();

                        SelectedTipoRelleno = tiposRelleno.Where(x => x.iIdTipoRelleno == CurrentLogueoEstructura.iIdTipoRelleno).FirstOrDefault();

                        AnguloReferencial = CurrentLogueoEstructura.fAnguloReferencial.ToString();
                        Azimuth = CurrentLogueoEstructura.fAzimuth.ToString();
                        Dip = CurrentLogueoEstructura.fDip.ToString();
                        Profundidad = CurrentLogueoEstructura.fProfundidad.ToString();
                        Observacion = CurrentLogueoEstructura.vObservacion;
                        IsVisibleOrientado = CurrentSondaje.bOrientado;
                        IsVisibleNoOrientado = !IsVisibleOrientado;

                        // The label text is only filled when a match with an id was found;
                        // otherwise it keeps its current value.
                        if (SelectedTipoEstructura != null)
                            if (SelectedTipoEstructura.iIdEstructura != null)
                                TipoEstructuraText = SelectedTipoEstructura.vDescripcion;

                        if (SelectedTipoRelleno != null)
                            if (SelectedTipoRelleno.iIdTipoRelleno != null)
                                TipoRellenoText = SelectedTipoRelleno.vDescripcion;


                        // Builds CurrentEnvioSondaje from every structure row of this sondaje
                        // version, sorted by fDesde ascending, plus the sondaje's photos and photo
                        // partitions. GetAllSondajeFotoParticion is called with null as its third
                        // argument.
                        EnviarSondajesEnt envioSondaje = new EnviarSondajesEnt();
                        envioSondaje.SondajesLogueoEstructura = new List<LogueoEstructuraEnt>();
                        envioSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                        envioSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                        envioSondaje.lstHastaTramo = new List<hastaTramo>();

                        List<LogueoEstructuraEnt> result = await processDataServer.GetAllLogueoEstructuraVersion(Common.Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");

                        foreach (var item in result)
                        {
                            // Rows arriving with a colorHexa keep it and are flagged hasColorHexa.
                            // Rows without one get "White" with the flag false, so every row ends
                            // up with a colour string.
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

                        List<SondajeFotoEnt> resultFoto = await processDataServer.GetAllSondajeFoto(Common.Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");

                        List<SondajeFotoParticionEnt> resultFotoParticion = await processDataServer.GetAllSondajeFotoParticion(Common.Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), null, "es-PE");

                        envioSondaje.SondajesLogueoEstructura = result.OrderBy(x => x.fDesde).ToList();
                        envioSondaje.SondajeFoto = resultFoto;
                        envioSondaje.SondajeFotoParticion = resultFotoParticion;

                        CurrentEnvioSondaje = envioSondaje;
                    }
                    else
                    {
                        await Task.Delay(500);
                        IsVisibleOrientado = CurrentSondaje.bOrientado;
                        IsVisibleNoOrientado = !IsVisibleOrientado;

                        var result = await processDataServer.GetAllLogueoEstructuraVersion(Common.Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                        // New mode proposes Desde as the deepest existing fHasta, so the proposed
                        // interval starts where the deepest one ends. Example: rows 0–12.5 and
                        // 12.5–30 give Desde "30". With no rows, r is null and Desde stays "0".
                        // Hasta is left for the user to fill.
                        var r = result.OrderByDescending(x => x.fHasta).FirstOrDefault();

                        if (result.Count < 1)
                        {
                            Desde = "0";
                        }

                        if (r != null)
                        {
                            Desde = r.fHasta.ToString();
                        }
                    }
                }
                else
                {
                    // The offline path mirrors the online one but reads from SQLite.
                    // FillTiposRegistro must run first, because it fills Prefijos and
                    // TiposRegistro that the selection below relies on.
                    await FillTiposRegistro();

                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 263L).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;
                    aux = Opciones.Where(x => x.iIdSistemaPrefijo == 2679L).FirstOrDefault();
                    SelectedOpcion = Opciones.Where(x => x.iIdSistemaPrefijo == 2679L).FirstOrDefault();
                    await FillTiposRelleno();
                    await FillTiposEstructura();

                    if (CurrentLogueoEstructura != null)
                    {
                        Desde = CurrentLogueoEstructura.fDesde.ToString();
                        Hasta = CurrentLogueoEstructura.fHasta.ToString();

                        auxDesde = Desde;
                        auxHasta = Hasta;

                        await Task.Delay(500);

                        SelectedTipoEstructura = tiposEstrustura.Where(x => x.iIdEstructura == CurrentLogueoEstructura.iIdEstructura).FirstOrDefault();

                        SelectedTipoRelleno = tiposRelleno.Where(x => x.iIdTipoRelleno == CurrentLogueoEstructura.iIdTipoRelleno).FirstOrDefault();

                        AnguloReferencial = CurrentLogueoEstructura.fAnguloReferencial.ToString();
                        Azimuth = CurrentLogueoEstructura.fAzimuth.ToString();
                        Dip = CurrentLogueoEstructura.fDip.ToString();
                        Profundidad = CurrentLogueoEstructura.fProfundidad.ToString();

                        Observacion = CurrentLogueoEstructura.vObservacion;
                        IsVisibleOrientado = CurrentSondaje.bOrientado;
                        IsVisibleNoOrientado = !IsVisibleOrientado;

                        if (SelectedTipoEstructura != null)
                            if (SelectedTipoEstructura.iIdEstructura != null)
                                TipoEstructuraText = SelectedTipoEstructura.vDescripcion;

                        if (SelectedTipoRelleno != null)
                            if (SelectedTipoRelleno.iIdTipoRelleno != null)
                                TipoRellenoText = SelectedTipoRelleno.vDescripcion;



                        EnviarSondajesEnt envioSondaje = new EnviarSondajesEnt();
                        envioSondaje.SondajesLogueoEstructura = new List<LogueoEstructuraEnt>();
                        envioSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                        envioSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                        envioSondaje.lstHastaTramo = new List<hastaTramo>();

                        // SQLite returns all structure rows of the sondaje, so they are narrowed
                        // to the current fVersion here. Unlike the online path, this list is not
                        // re-sorted by fDesde.
                        List<LogueoEstructuraEnt> result = await _sqliteServiceLogueoEstructuraEnt.GetBySondaje((Guid)CurrentSondaje.iIdSondaje);

                        result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                        foreach (var item in result)
                        {
                            // Offline rows carry no colour, so it is rebuilt from the structure
                            // catalogue. The default is "White", replaced only when the structure
                            // exists and all three RGB components are present. nameEstructura is
                            // filled whenever the structure is found.
                            item.colorHexa = "White";
                            item.hasColorHexa = false;

                            EstructuraEnt e = await _sqliteServiceEstructuraEnt.Get(new EstructuraEnt { iIdEstructura = item.iIdEstructura });
                            int R = 0;
                            int G = 0;
                            int B = 0;
                            string hReturn = string.Empty;

                            if (e != null)
                            {
                                item.nameEstructura = e.vDescripcion;

                                if (e.fColorR != null && e.fColorG != null && e.fColorB != null)
                                {
                                    R = (int)e.fColorR;
                                    G = (int)e.fColorG;
                                    B = (int)e.fColorB;

                                    // Each component becomes at least two uppercase hex digits.
                                    // Example: R 255, G 128, B 0 give "FF" + "80" + "00", so
                                    // colorHexa is "#FF8000"; a component of 10 becomes "0A".
                                    hReturn = R.ToString("X2") + G.ToString("X2") + B.ToString("X2");

                                    item.colorHexa = $"#{hReturn}";
                                    item.hasColorHexa = true;
                                }
                            }
                        }
                        // Photos and partitions are read from SQLite by sondaje only, without a
                        // version filter.
                        List<SondajeFotoEnt> resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje((Guid)CurrentSondaje.iIdSondaje);

                        List<SondajeFotoParticionEnt> resultFotoParticion = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje((Guid)CurrentSondaje.iIdSondaje);

                        envioSondaje.SondajesLogueoEstructura = result.ToList<LogueoEstructuraEnt>();
                        envioSondaje.SondajeFoto = resultFoto;
                        envioSondaje.SondajeFotoParticion = resultFotoParticion;

                        CurrentEnvioSondaje = envioSondaje;
                    }
                    else
                    {
                        await Task.Delay(500);
                        IsVisibleOrientado = CurrentSondaje.bOrientado;
                        IsVisibleNoOrientado = !IsVisibleOrientado;

                        // Offline new mode applies the same Desde rule as the online branch, using
                        // the SQLite rows filtered to fVersion.
                        List<LogueoEstructuraEnt> estructuras = await _sqliteServiceLogueoEstructuraEnt.GetBySondaje((Guid)CurrentSondaje.iIdSondaje);

                        List<LogueoEstructuraEnt> filter = estructuras.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                        var result = filter.OrderByDescending(x => x.fHasta).FirstOrDefault();

                        if (filter.Count < 1)
                        {
                            Desde = "0";
                        }

                        if (result != null)
                        {
                            Desde = result.fHasta.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during loading, including network or SQLite failures, is shown
                // with its message. The finally block still clears IsBusy.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Removes CurrentLogueoEstructura after a yes/no confirmation and does nothing in new
        /// mode. Online, the deletion is sent as the full version list minus this row. Offline, the
        /// SQLite row is removed and the sondaje version is refreshed. Both paths then navigate the
        /// same way a save does.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentLogueoEstructura != null)
                {
                    bool isDelete = await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitEstructura), Idiomas.MsgSi, Idiomas.MsgNo);

                    if (isDelete)
                    {
                        if (Common.Variables.OnLine)
                        {
                            List<SondajeEnt> lstSondaje = await processDataServer.GetSondaje(Common.Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");

                            // The lock check uses the first sondaje found by vSondaje. A locked
                            // sondaje stops the delete with a message, and nothing is sent.
                            if ((lstSondaje.Count > 0) && lstSondaje.FirstOrDefault().bBloqueado)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                return;
                            }

                            // Online delete fetches every row of this version, resets bExportado
                            // on all of them, and drops the one whose iIdLogueoEstructura matches.
                            // The server then receives the complete list that should remain.
                            List<LogueoEstructuraEnt> allSondajes = await processDataServer.GetAllLogueoEstructuraVersion(Common.Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");

                            allSondajes.ForEach(x => x.bExportado = false);

                            var sondaje = allSondajes.Where(x => x.iIdLogueoEstructura == CurrentLogueoEstructura.iIdLogueoEstructura).FirstOrDefault();

                            allSondajes.Remove(sondaje);

                            SondajeEnt s = new SondajeEnt();

                            EnviarSondajesEnt sendEnviarSondaje = new EnviarSondajesEnt();
                            sendEnviarSondaje.Sede = Common.Variables.CurrentSede;

                            // The sondaje is fetched again by name and stamped with the Editar
                            // send task and the local fVersion and bEsRelogueo before sending. If
                            // no sondaje is found, FirstOrDefault returns null and the next line
                            // throws into the catch.
                            s = (await processDataServer.GetSondaje(Common.Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                            s.Status = true;
                            s.SendTask = (int)ValueSendTask.Editar;
                            s.fVersion = CurrentSondaje.fVersion;
                            s.bEsRelogueo = CurrentSondaje.bEsRelogueo;

                            sendEnviarSondaje.Sondaje = s;
                            // bDeleteEstructrua is set on the sondaje being sent, together with
                            // the reduced row list below.
                            sendEnviarSondaje.Sondaje.bDeleteEstructrua = true;
                            sendEnviarSondaje.SondajesLogueoEstructura = allSondajes;

                            SynchronizationViewModel sync = new SynchronizationViewModel(null);

                            // A SynchronizationViewModel with a null page is created and used here
                            // just for its send routine. A false result shows
                            // MsgNoSeEliminoRegistro and stays on the page.
                            bool result = await sync.ServiceSendDataSondajeVersion(sendEnviarSondaje);

                            if (result)
                            {
                                // After a successful delete, bEsRelogueo is cleared and navigation
                                // depends on PreviusPage. The list page gets only CurrentSondaje;
                                // any other value rebuilds CurrentEnvioSondaje from the server and
                                // opens the digital list page.
                                CurrentSondaje.bEsRelogueo = false;
                                if (CurrentSondaje.PreviusPage == "ListEnvioSondajesEstructuraPage")
                                    await page.Navigation.PushAsync(new ListEnvioSondajesEstructuraPage(CurrentSondaje));
                                else
                                {
                                    EnviarSondajesEnt envioSondaje = new EnviarSondajesEnt();
                                    envioSondaje.SondajesLogueoEstructura = new List<LogueoEstructuraEnt>();
                                    envioSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                                    envioSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                                    envioSondaje.lstHastaTramo = new List<hastaTramo>();


                                    List<LogueoEstructuraEnt> result1 = await processDataServer.GetAllLogueoEstructuraVersion(Common.Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");

                                    foreach (var item in result1)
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

                                    List<SondajeFotoEnt> resultFoto = await processDataServer.GetAllSondajeFoto(Common.Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");

                                    List<SondajeFotoParticionEnt> resultFotoParticion = await processDataServer.GetAllSondajeFotoParticion(Common.Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), null, "es-PE");

                                    envioSondaje.SondajesLogueoEstructura = result1.OrderBy(x => x.fDesde).ToList();
                                    envioSondaje.SondajeFoto = resultFoto;
                                    envioSondaje.SondajeFotoParticion = resultFotoParticion;

                                    CurrentEnvioSondaje = envioSondaje;
                                    CurrentSondaje.iIdEscala = (int)ValueScale.Digital;

                                    // iIdEscala is switched to the digital scale, and a
                                    // non-positive EscalaText is replaced with 200 before the page
                                    // opens. Example: 0 or -5 becomes 200, while 150 is kept.
                                    if (CurrentSondaje.EscalaText <= 0) CurrentSondaje.EscalaText = 200;
                                    await page.Navigation.PushAsync(new ListEnvioSondajesEstructuraDigitalPage(CurrentSondaje, CurrentEnvioSondaje, CurrentSondaje.EscalaText));
                                }
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                            }
                        }
                        else
                        {
                            // Offline delete removes the SQLite row directly and then calls
                            // AcutalizarSondajeVersion on CurrentSondaje, in that order, before
                            // navigating.
                            await _sqliteServiceLogueoEstructuraEnt.Remove(CurrentLogueoEstructura);

                            await new General().AcutalizarSondajeVersion(CurrentSondaje);

                            CurrentSondaje.bEsRelogueo = false;
                            if (CurrentSondaje.PreviusPage == "ListEnvioSondajesEstructuraPage")
                                await page.Navigation.PushAsync(new ListEnvioSondajesEstructuraPage(CurrentSondaje));
                            else
                            {
                                EnviarSondajesEnt sendEnviarSondaje = new EnviarSondajesEnt();
                                sendEnviarSondaje.SondajesLogueoLitologia = new List<LogueoLitologiaEnt>();
                                sendEnviarSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                                sendEnviarSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                                sendEnviarSondaje.lstHastaTramo = new List<hastaTramo>();

                                // This repeats the colour rebuild from OnAppearing's offline
                                // branch, so the digital page gets rows whose colorHexa and
                                // nameEstructura come from the SQLite catalogue.
                                List<LogueoEstructuraEnt> result = await _sqliteServiceLogueoEstructuraEnt.GetBySondaje((Guid)CurrentSondaje.iIdSondaje);

                                result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                                foreach (var item in result)
                                {
                                    item.colorHexa = "White";
                                    item.hasColorHexa = false;

                                    EstructuraEnt e = await _sqliteServiceEstructuraEnt.Get(new EstructuraEnt { iIdEstructura = item.iIdEstructura });
                                    int R = 0;
                                    int G = 0;
                                    int B = 0;
                                    string hReturn = string.Empty;

                                    if (e != null)
                                    {
                                        item.nameEstructura = e.vDescripcion;

                                        if (e.fColorR != null && e.fColorG != null && e.fColorB != null)
                                        {
                                            R = (int)e.fColorR;
                                            G = (int)e.fColorG;
                                            B = (int)e.fColorB;

                                            hReturn = R.ToString("X2") + G.ToString("X2") + B.ToString("X2");

                                            item.colorHexa = $"#{hReturn}";
                                            item.hasColorHexa = true;
                                        }
                                    }
                                }
                                List<SondajeFotoEnt> resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje((Guid)CurrentSondaje.iIdSondaje);

                                List<SondajeFotoParticionEnt> resultFotoParticion = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje((Guid)CurrentSondaje.iIdSondaje);

                                sendEnviarSondaje.SondajesLogueoEstructura = result.ToList<LogueoEstructuraEnt>();
                                sendEnviarSondaje.SondajeFoto = resultFoto;
                                sendEnviarSondaje.SondajeFotoParticion = resultFotoParticion;

                                CurrentEnvioSondaje = sendEnviarSondaje;
                                CurrentSondaje.iIdEscala = (int)ValueScale.Digital;

                                if (CurrentSondaje.EscalaText <= 0) CurrentSondaje.EscalaText = 200;
                                await page.Navigation.PushAsync(new ListEnvioSondajesEstructuraDigitalPage(CurrentSondaje, CurrentEnvioSondaje, CurrentSondaje.EscalaText));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors from any step, including the dialogs and navigation, are shown as an
                // alert with their message.
                await page.DisplayAlert(Idiomas.TitPelbefenError, e.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Validates the form, then inserts or updates one structure row online or offline, and
        /// navigates on. Returns false when a save is already running, validation fails, a
        /// prerequisite check fails or an exception occurs. Otherwise it returns true, including
        /// when the online send itself reported failure.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            if (EnEjecucion == false)
            {
                try
                {
                    EnEjecucion = true;
                    // IsBusyPopUp is cleared before every alert in this method and again in
                    // finally, so the busy overlay is down when the method returns.
                    IsBusyPopUp = true;

                    if (await ValidateLogueoEstructura())
                    {
                        LogueoEstructuraEnt estructura = new LogueoEstructuraEnt();

                        if (Common.Variables.OnLine)
                        {
                            // Online save needs three server reads up front: the sondaje for its
                            // lock flag, then at least one collar record and one survey record.
                            // Missing any of these stops the save with a message.
                            List<SondajeEnt> lstSondaje = await processDataServer.GetSondaje(Common.Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");

                            List<SondajeCollarEnt> lstCollar = await processDataServer.GetAllSondajeCollar(Common.Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                            List<SondajeSurveyEnt> lstSurvey = await processDataServer.GetAllSondajeSurvey(Common.Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");

                            if ((lstSondaje.Count > 0) && lstSondaje.FirstOrDefault().bBloqueado)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                return false;
                            }

                            if (lstCollar.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar), Idiomas.MsgOk);
                                return false;
                            }

                            if (lstSurvey.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitSurvey), Idiomas.MsgOk);
                                return false;
                            }

                            // As in the delete path, a SynchronizationViewModel with a null page
                            // does the sending.
                            SynchronizationViewModel sync = new SynchronizationViewModel(null);

                            EnviarSondajesEnt sendEnviarSondaje = new EnviarSondajesEnt();

                            SondajeEnt s = new SondajeEnt();

                            sendEnviarSondaje.Sede = Common.Variables.CurrentSede;

                            s = (await processDataServer.GetSondaje(Common.Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                            s.Status = true;
                            s.SendTask = (int)ValueSendTask.Editar;
                            s.fVersion = CurrentSondaje.fVersion;
                            s.bEsRelogueo = CurrentSondaje.bEsRelogueo;

                            sendEnviarSondaje.Sondaje = s;
                            // The complete list of rows for this version is fetched and sent back
                            // with the new or edited row merged in, so the server receives the
                            // whole set for the version rather than a single row.
                            sendEnviarSondaje.SondajesLogueoEstructura = await processDataServer.GetAllLogueoEstructuraVersion(Common.Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion , "es-PE");

                            if (CurrentLogueoEstructura == null)
                            {
                                // New rows get a fresh Guid and the current user and date as
                                // creator, with no modification data.
                                estructura = FillCanalEstructura(Guid.NewGuid(), Common.Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);

                                sendEnviarSondaje.SondajesLogueoEstructura.Add(estructura);
                            }
                            else
                            {
                                // Edits keep the original id, creator and creation date, and stamp
                                // the current user and date as modifier. dFechaCreacion must not
                                // be null, or the cast throws.
                                estructura = FillCanalEstructura(CurrentLogueoEstructura.iIdLogueoEstructura, CurrentLogueoEstructura.vUsuarioCreacion, (DateTime)CurrentLogueoEstructura.dFechaCreacion, Common.Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());

                                // Replaces the stored copy by id: the old entry is removed and the
                                // new one appended, so the edited row moves to the end of the
                                // list. If no entry matches, the list is sent unchanged.
                                for (int i = 0; i < sendEnviarSondaje.SondajesLogueoEstructura.Count; i++)
                                {
                                    if (sendEnviarSondaje.SondajesLogueoEstructura[i].iIdLogueoEstructura == estructura.iIdLogueoEstructura)
                                    {
                                        sendEnviarSondaje.SondajesLogueoEstructura.RemoveAt(i);
                                        sendEnviarSondaje.SondajesLogueoEstructura.Add(estructura);
                                        break;
                                    }
                                }
                            }

                            // The send result only decides which alert is shown and whether
                            // bEsRelogueo is cleared. The navigation below runs in both cases.
                            bool result = await sync.ServiceSendDataSondajeVersion(sendEnviarSondaje);
                            IsBusyPopUp = false;

                            if (result)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitEstructura), Idiomas.MsgOk);
                                CurrentSondaje.bEsRelogueo = false;
                            }
                            else
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);

                            if (CurrentSondaje.PreviusPage == "ListEnvioSondajesEstructuraPage")
                                await page.Navigation.PushAsync(new ListEnvioSondajesEstructuraPage(CurrentSondaje));
                            else
                            {
                                EnviarSondajesEnt envioSondaje = new EnviarSondajesEnt();
                                envioSondaje.SondajesLogueoEstructura = new List<LogueoEstructuraEnt>();
                                envioSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                                envioSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                                envioSondaje.lstHastaTramo = new List<hastaTramo>();

                                // Rebuild after an online save: the fresh server rows are copied
                                // into processResult, given colour defaults, and sorted by fDesde
                                // for the digital page.
                                List<LogueoEstructuraEnt> result1 = await processDataServer.GetAllLogueoEstructuraVersion(Common.Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");

                                List<LogueoEstructuraEnt> processResult = result1.ToList();

                                foreach (var item in processResult)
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

                                List<SondajeFotoEnt> resultFoto = await processDataServer.GetAllSondajeFoto(Common.Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");

                                List<SondajeFotoParticionEnt> resultFotoParticion = await processDataServer.GetAllSondajeFotoParticion(Common.Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), null, "es-PE");

                                envioSondaje.SondajesLogueoEstructura = processResult.OrderBy(x => x.fDesde).ToList();
                                envioSondaje.SondajeFoto = resultFoto;
                                envioSondaje.SondajeFotoParticion = resultFotoParticion;

                                CurrentEnvioSondaje = envioSondaje;
                                CurrentSondaje.iIdEscala = (int)ValueScale.Digital;

                                if (CurrentSondaje.EscalaText <= 0) CurrentSondaje.EscalaText = 200;
                                await page.Navigation.PushAsync(new ListEnvioSondajesEstructuraDigitalPage(CurrentSondaje, CurrentEnvioSondaje, CurrentSondaje.EscalaText));
                            }
                        }
                        else
                        {
                            // Offline save checks the same collar and survey prerequisites against
                            // SQLite, but without a lock check.
                            List<SondajeCollarEnt> lstCollar = await new SqliteServiceSondajeCollarEnt().GetBySondaje((Guid)CurrentSondaje.iIdSondaje);
                            List<SondajeSurveyEnt> lstSurvey = await new SqliteServiceSondajeSurveyEnt().GetBySondaje((Guid)CurrentSondaje.iIdSondaje);

                            if (lstCollar.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar), Idiomas.MsgOk);
                                return false;
                            }

                            if (lstSurvey.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitSurvey), Idiomas.MsgOk);
                                return false;
                            }

                            if (CurrentLogueoEstructura == null)
                            {
                                estructura = FillCanalEstructura(Guid.NewGuid(), Common.Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);

                                await _sqliteServiceLogueoEstructuraEnt.Insert(estructura);
                            }
                            else
                            {
                                estructura = FillCanalEstructura(CurrentLogueoEstructura.iIdLogueoEstructura, CurrentLogueoEstructura.vUsuarioCreacion, (DateTime)CurrentLogueoEstructura.dFechaCreacion, Common.Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());

                                await _sqliteServiceLogueoEstructuraEnt.Update(estructura);
                            }

                            // Runs after either the insert or the update. Only after it are
                            // bEsRelogueo cleared and the success alert shown.
                            await new General().AcutalizarSondajeVersion(CurrentSondaje);

                            CurrentSondaje.bEsRelogueo = false;

                            IsBusyPopUp = false;

                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitEstructura), Idiomas.MsgOk);

                            if (CurrentSondaje.PreviusPage == "ListEnvioSondajesEstructuraPage")
                                await page.Navigation.PushAsync(new ListEnvioSondajesEstructuraPage(CurrentSondaje));
                            else
                            {
                                EnviarSondajesEnt sendEnviarSondaje = new EnviarSondajesEnt();
                                sendEnviarSondaje.SondajesLogueoLitologia = new List<LogueoLitologiaEnt>();
                                sendEnviarSondaje.SondajeFoto = new List<SondajeFotoEnt>();
                                sendEnviarSondaje.SondajeFotoParticion = new List<SondajeFotoParticionEnt>();
                                sendEnviarSondaje.lstHastaTramo = new List<hastaTramo>();

                                // Reloads this sondaje's rows from SQLite and narrows them to
                                // fVersion, so the digital page reflects the row just written.
                                List<LogueoEstructuraEnt> estr = await _sqliteServiceLogueoEstructuraEnt.GetBySondaje((Guid)CurrentSondaje.iIdSondaje);

                                List<LogueoEstructuraEnt> result = estr;

                                result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                                foreach (var item in result)
                                {
                                    item.colorHexa = "White";
                                    item.hasColorHexa = false;

                                    EstructuraEnt e = await _sqliteServiceEstructuraEnt.Get(new EstructuraEnt { iIdEstructura = item.iIdEstructura });
                                    int R = 0;
                                    int G = 0;
                                    int B = 0;
                                    string hReturn = string.Empty;

                                    if (e != null)
                                    {
                                        item.nameEstructura = e.vDescripcion;

                                        if (e.fColorR != null && e.fColorG != null && e.fColorB != null)
                                        {
                                            R = (int)e.fColorR;
                                            G = (int)e.fColorG;
                                            B = (int)e.fColorB;

                                            hReturn = R.ToString("X2") + G.ToString("X2") + B.ToString("X2");

                                            item.colorHexa = $"#{hReturn}";
                                            item.hasColorHexa = true;
                                        }
                                    }
                                }
                                List<SondajeFotoEnt> resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje((Guid)CurrentSondaje.iIdSondaje);

                                List<SondajeFotoParticionEnt> resultFotoParticion = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje((Guid)CurrentSondaje.iIdSondaje);

                                sendEnviarSondaje.SondajesLogueoEstructura = result.ToList<LogueoEstructuraEnt>();
                                sendEnviarSondaje.SondajeFoto = resultFoto;
                                sendEnviarSondaje.SondajeFotoParticion = resultFotoParticion;

                                CurrentEnvioSondaje = sendEnviarSondaje;
                                CurrentSondaje.iIdEscala = (int)ValueScale.Digital;

                                if (CurrentSondaje.EscalaText <= 0) CurrentSondaje.EscalaText = 200;
                                await page.Navigation.PushAsync(new ListEnvioSondajesEstructuraDigitalPage(CurrentSondaje, CurrentEnvioSondaje, CurrentSondaje.EscalaText));
                            }
                        }

                        // Reached after either branch has finished its navigation.
                        return true;
                    }
                }
                catch (Exception e)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenError, e.Message, Idiomas.MsgOk);
                }
                finally
                {
                    // Runs on every exit, including the early returns inside the try, so
                    // EnEjecucion is reset and the next save can proceed.
                    EnEjecucion = false;
                    IsBusyPopUp = false;
                }
            }

            return false;
        }

        /// <summary>
        /// Turns the bound strings into a LogueoEstructuraEnt. It relies on
        /// ValidateLogueoEstructura having passed, because Desde and Hasta go through double.Parse
        /// and would throw otherwise. Blank optional fields become null.
        /// </summary>
        private LogueoEstructuraEnt FillCanalEstructura(Guid id, string usuarioCreacion, DateTime fechaCreacion, string usuarioModif, DateTime? fechaModif)
        {
            var tipoEstructura = SelectedTipoEstructura;
            var tipoRelleno = SelectedTipoRelleno;

            double? anguloReferencial = null;

            // AnguloReferencial is kept only for non-oriented sondajes, and Azimuth and Dip only
            // for oriented ones; a value typed in the other group is dropped. Example: an oriented
            // sondaje with Azimuth "45", Dip "-60" and angle "30" stores 45 and -60 and a null
            // angle.
            if (IsVisibleNoOrientado)
                if (!string.IsNullOrEmpty(AnguloReferencial.Trim()))
                    anguloReferencial = double.Parse(Extensions.ParseCultureString(AnguloReferencial));

            double? profundidad = null;

            // Profundidad is stored regardless of orientation, and is null when blank or
            // whitespace.
            if (!string.IsNullOrEmpty(Profundidad.Trim()))
                profundidad = double.Parse(Extensions.ParseCultureString(Profundidad));

            double? _azimuth = null;
            double? _dip = null;

            if (IsVisibleOrientado)
            {
                if (!string.IsNullOrEmpty(Azimuth.Trim()))
                    _azimuth = double.Parse(Extensions.ParseCultureString(Azimuth));

                if (!string.IsNullOrEmpty(Dip.Trim()))
                    _dip = double.Parse(Extensions.ParseCultureString(Dip));
            }

            // bExportado is always reset to false and bActivo set to true, so every save marks the
            // row as not yet exported. fVersion comes from CurrentSondaje, not from the edited
            // row.
            var estructura = new LogueoEstructuraEnt
            {
                iIdLogueoEstructura = id,
                iIdSondaje = (Guid)CurrentSondaje.iIdSondaje,
                fDesde = double.Parse(Extensions.ParseCultureString(Desde)),
                fHasta = double.Parse(Extensions.ParseCultureString(Hasta)),
                iIdEstructura = (Guid?)tipoEstructura?.iIdEstructura,
                iIdTipoRelleno = (Guid?)tipoRelleno?.iIdTipoRelleno,
                fProfundidad = profundidad,
                fAnguloReferencial = anguloReferencial,
                fAzimuth = _azimuth,
                fDip = _dip,
                fVersion = CurrentSondaje.fVersion,
                bExportado = false,
                bActivo = true,
                vObservacion = Observacion,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModif
            };

            return estructura;
        }

        /// <summary>
        /// Returns true when [desde, hasta) overlaps any segment in tramos and stores the first
        /// conflicting segment's bounds in MsgValidacionTramos. Segments are half-open, so touching
        /// ends are allowed. Examples: 5–10 against 8–12 overlaps; 10–15 against 5–10 does not.
        /// </summary>
        private bool OnValidaRangos(double? desde, double? hasta, List<LogueoEstructuraEnt> tramos)
        {
            bool result = false;

            foreach (var t in tramos)
            {
                // First test: one of the new bounds falls inside the existing segment. Example:
                // hasta 10 against 8–12 gives 10 > 8 and 10 <= 12.
                if ((desde >= t.fDesde && desde < t.fHasta) || (hasta > t.fDesde && hasta <= t.fHasta))
                {
                    result = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, t.fDesde, t.fHasta);
                    break;
                }

                // Second test: the existing segment falls inside the new interval, which the first
                // test misses. Example: 0–20 against 5–10 fails the first test but passes here,
                // since 5 >= 0 and 5 < 20.
                if ((t.fDesde >= desde && t.fDesde < hasta) || (t.fHasta > desde && t.fHasta <= hasta))
                {
                    result = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, t.fDesde, t.fHasta);
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, each clearing IsBusyPopUp and
        /// showing its own alert. The order is: numeric Desde, numeric Hasta, Hasta greater than
        /// Desde, no overlap with other rows, a chosen structure type, then the optional numeric
        /// fields.
        /// </summary>
        private async Task<bool> ValidateLogueoEstructura()
        {
            try
            {
                // double.TryParse uses the current culture; an empty or non-numeric Desde fails
                // here.
                if (!double.TryParse(Desde, out double desde))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDesde), Idiomas.MsgOk);
                    return false;
                }

                if (!double.TryParse(Hasta, out double hasta))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitHasta), Idiomas.MsgOk);
                    return false;
                }

                // Zero-length intervals are rejected too: Desde 10 with Hasta 10 fails, while
                // Hasta 10.5 passes.
                if (hasta <= desde)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidacionHasta, Idiomas.MsgOk);
                    return false;
                }

                // The overlap check is skipped when both bounds still format the same as the
                // loaded ones. Example: a loaded "12.5" parses to 12.5 and formats back as "12.5",
                // so an untouched edit skips the check. Retyping it as "12.50" also formats as
                // "12.5" and skips it too.
                if (auxDesde != desde.ToString() || auxHasta != hasta.ToString())
                {
                    List<LogueoEstructuraEnt> estructuraTramos = new List<LogueoEstructuraEnt>();

                    if (Common.Variables.OnLine)
                        estructuraTramos = await processDataServer.GetAllLogueoEstructuraVersion(Common.Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                    else
                    {
                        List<LogueoEstructuraEnt> lstLogueoEstructura = await _sqliteServiceLogueoEstructuraEnt.GetBySondaje((Guid)CurrentSondaje.iIdSondaje);

                        estructuraTramos = lstLogueoEstructura.FindAll(x => x.fVersion == CurrentSondaje.fVersion);
                    }

                    // When editing, the row itself is excluded, so its own stored interval does
                    // not count as a conflict.
                    if (CurrentLogueoEstructura != null)
                        estructuraTramos = estructuraTramos.Where(x => x.iIdLogueoEstructura != CurrentLogueoEstructura.iIdLogueoEstructura).ToList();

                    if (OnValidaRangos(desde, hasta, estructuraTramos.ToList()))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionTramos, Idiomas.MsgOk);
                        return false;
                    }
                }

                // Only the structure type is required; the fill type may stay unselected.
                if (SelectedTipoEstructura == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoEstructura, Idiomas.MsgOk);
                    return false;
                }

                // The optional fields are validated even when their group does not apply to the
                // sondaje's orientation. A whitespace-only entry counts as empty.
                if (!string.IsNullOrEmpty(AnguloReferencial.Trim()))
                {
                    if (!double.TryParse(AnguloReferencial, out _))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitAngEje), Idiomas.MsgOk);
                        return false;
                    }
                }

                if (!string.IsNullOrEmpty(Profundidad.Trim()))
                {
                    if (!double.TryParse(Profundidad, out _))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitProfundidad), Idiomas.MsgOk);
                        return false;
                    }
                }

                if (!string.IsNullOrEmpty(Azimuth.Trim()))
                {
                    if (!double.TryParse(Azimuth, out _))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitAzimuth), Idiomas.MsgOk);
                        return false;
                    }
                }

                if (!string.IsNullOrEmpty(Dip.Trim()))
                {
                    if (!double.TryParse(Dip, out _))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDip), Idiomas.MsgOk);
                        return false;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                // Exceptions, such as a failed server or SQLite read during the overlap check,
                // make validation fail silently. SaveCommandExecute then returns false with no
                // message.
                return false;
            }
        }

        /// <summary>
        /// Offline source for Prefijos is all cached prefixes. TiposRegistro keeps those with
        /// iIdSistemaEntidad 59, and the whole list stays in Prefijos for building Opciones.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var _lstPrefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll();

            Prefijos = _lstPrefijos as List<SistemaPrefijoEnt>;

            var lstTiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == 59L).ToList<SistemaPrefijoEnt>();

            TiposRegistro = lstTiposRegistro.ToObservableCollection();
        }

        /// <summary>
        /// Uses the same filtering and ordering as the online branch: active types only, ordered by
        /// vAbreviatura.
        /// </summary>
        private async Task FillTiposEstructura()
        {
            var _lstTipoEstructura = await _sqliteServiceEstructuraEnt.GetAll();
            TiposEstrustura = _lstTipoEstructura.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        private async Task FillTiposRelleno()
        {
            // A fresh service instance replaces the one from the constructor before reading. The
            // placeholder row is then added exactly as in the online branch.
            _sqliteServiceTipoRellenoEnt = new SqliteServiceTipoRellenoEnt();
            var _lstTipoRelleno = await _sqliteServiceTipoRellenoEnt.GetAll();

            _lstTipoRelleno.Add(new TipoRellenoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });

            TiposRelleno = _lstTipoRelleno.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }
    }
}
