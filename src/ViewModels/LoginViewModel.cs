/*
 * Drives the login screen: it loads the site list and the two language choices, restores the last
 * user, site, language and mode from Settings, and keeps the translated labels in step with the
 * chosen language. On appearing it compares the installed version with one read from the store
 * page and can prompt an update. ExecuteLoginCommand validates the inputs and then takes one of
 * three paths. It can download the master tables after an online credential check, check
 * credentials against the local SQLite tables, or check them online and load security data from
 * the server. On success it fills the shared Variables and raises onLogin.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.General;
using DrameVia.Models.Seguridad;
using DrameVia.Services.Android;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// Raised with true only after a login succeeds.
        /// </summary>
        public delegate void DelegateLogin(Boolean status);
        public event DelegateLogin onLogin;
        /// <summary>
        /// Raised with false after the master tables have been downloaded, so the view can leave
        /// sync mode.
        /// </summary>
        public delegate void DelegaMasterTables(Boolean status);
        public event DelegaMasterTables onMasterTables;

        /// <summary>
        /// Created lazily by LoginCommand.
        /// </summary>
        private Command loginCommand;
        /// <summary>
        /// Set to false while a login runs and restored in the finally block, so bound controls can
        /// disable the button.
        /// </summary>
        private bool isBusyButton = true;
        private String username = String.Empty;
        private String password = String.Empty;
        private String msgDb = String.Empty;
        /// <summary>
        /// Plain property with no change notification. When true, the login button only checks
        /// credentials online and downloads the master tables; no session is opened.
        /// </summary>
        public bool StatusGetMasterTables { get; set; }
        /// <summary>
        /// Plain property with no change notification. It chooses between the local SQLite check
        /// (false) and the online check (true).
        /// </summary>
        public bool StatusOnlineAccess { get; set; }
        /// <summary>
        /// Persisted to Settings.MasterTables at login. The constructor forces it to false when the
        /// saved mode is offline.
        /// </summary>
        public bool EstadoGetMasterTables { get => estadoGetMasterTables;
            set => SetProperty(ref estadoGetMasterTables, value); } private bool estadoGetMasterTables = true;

        private List<SedeEnt> sedes;
        private SedeEnt selectedSede;
        private object selectedLanguage;
        private List<Language> languages;
        private String textLoading = String.Empty;
        
        /// <summary>
        /// Copied from LblVisible in OnAppearing.
        /// </summary>
        private Boolean swVisible = true;

        /// <summary>
        /// Holds the online switch state. It is restored from Settings.OnLine and saved back at
        /// login.
        /// </summary>
        private Boolean lblVisible = true;

        private String version = String.Empty;
        private String _lblBienvenido = string.Empty;
        private String _TitSeleccioneIdioma = string.Empty;
        private String _TitSeleccioneSede = string.Empty;
        private String _TitUsuario = string.Empty;
        private String _TitClave = string.Empty;
        private String _TitEnLinea = string.Empty;
        private String _TitTablasMaestras = string.Empty;
        private String _TitIniciarSesion = string.Empty;
        private String _TitVersion = string.Empty;
        

        /// <summary>
        /// The command is given no canExecute predicate. Re-entry is blocked by the IsBusy check
        /// inside ExecuteLoginCommand instead.
        /// </summary>
        public Command LoginCommand => loginCommand ?? (loginCommand = new Command(async () => await ExecuteLoginCommand()));


        public Boolean IsBusyButton
        {
            get => isBusyButton;
            set => SetProperty(ref isBusyButton, value);
        }

        public String UserName
        {
            get => username;
            set => SetProperty(ref username, value);
        }

        public String Password
        {
            get => password;
            set => SetProperty(ref password, value);
        }

        public String MsgDb
        {
            get => msgDb;
            set => SetProperty(ref msgDb, value);
        }

        public List<SedeEnt> Sedes
        {
            get => sedes;
            set => SetProperty(ref sedes, value);
        }

        public SedeEnt SelectedSede
        {
            get => selectedSede;
            set => SetProperty(ref selectedSede, value);
        }

        /// <summary>
        /// The setter always runs traslate, even when SetProperty sees the same value. Every
        /// assignment therefore updates the language code, the labels and
        /// Common.Variables.language.
        /// </summary>
        public object SelectedLanguage
        {
            get => selectedLanguage;
            set
            {
                SetProperty(ref selectedLanguage, value);
                traslate();
            }
        }

        

        public List<Language> Languages
        {
            get => languages;
            set => SetProperty(ref languages, value);
        }

        public String TextLoading
        {
            get => textLoading;
            set => SetProperty(ref textLoading, value);
        }
        public Boolean SwVisible
        {
            get => swVisible;
            set => SetProperty(ref swVisible, value);
        }

        public Boolean LblVisible
        {
            get => lblVisible;
            set => SetProperty(ref lblVisible, value);
        }

        public String Version
        {
            get => version;
            set => SetProperty(ref version, value);
        }

        public String lblBienvenido
        {
            get => _lblBienvenido;
            set => SetProperty(ref _lblBienvenido, value);
        }

        public String TitSeleccioneIdioma
        {
            get => _TitSeleccioneIdioma;
            set => SetProperty(ref _TitSeleccioneIdioma, value);
        }

        public String TitSeleccioneSede
        {
            get => _TitSeleccioneSede;
            set => SetProperty(ref _TitSeleccioneSede, value);
        }

        public String TitUsuario
        {
            get => _TitUsuario;
            set => SetProperty(ref _TitUsuario, value);
        }

        public String TitClave
        {
            get => _TitClave;
            set => SetProperty(ref _TitClave, value);
        }

        public String TitEnLinea
        {
            get => _TitEnLinea;
            set => SetProperty(ref _TitEnLinea, value);
        }

        public String TitTablasMaestras
        {
            get => _TitTablasMaestras;
            set => SetProperty(ref _TitTablasMaestras, value);
        }

        public String TitIniciarSesion
        {
            get => _TitIniciarSesion;
            set => SetProperty(ref _TitIniciarSesion, value);
        }

        public String TitVersion
        {
            get => _TitVersion;
            set => SetProperty(ref _TitVersion, value);
        }
        #endregion

        #region Constructors
        public LoginViewModel(Page page) : base(page)
        {
            // Assigns the backing field directly, so no change notification is raised here. Sedes
            // must be loaded before SelectedSede is looked up below.
            sedes = new DataLoader().LoadXmlSedes();
            Languages = new List<Language>()
            {
                new Language(){Name = "Español" , Av ="es-pe"},
                 new Language(){Name = "Inglés" , Av ="eng"},
            };
            // Settings.Language holds the two-letter code saved at login, and "es" is the
            // fallback. Matching uses Contains on Av. For example, "es" matches "es-pe" and "en"
            // matches "eng".
            if (!string.IsNullOrEmpty(Helpers.Settings.Language))
            {
                Common.Variables.currentLanguageAv = Helpers.Settings.Language;
            }
            else
            {
                Common.Variables.currentLanguageAv = "es";
            }
            // This assignment runs traslate, which cuts the chosen Av back to two letters. For
            // example, "es-pe" becomes "es".
            SelectedLanguage = Languages.Where(x => x.Av.Contains(Common.Variables.currentLanguageAv)).FirstOrDefault();
            UserName = Helpers.Settings.UserName;
            // Leaves SelectedSede null if the saved site id is not in the loaded list. The login
            // then stops at the site validation.
            SelectedSede = Sedes.Where(x => x.iIdSede == Helpers.Settings.IDSede).FirstOrDefault();
            LblVisible = Helpers.Settings.OnLine;
            // A saved offline mode cannot keep the master-tables option on, so the flag is cleared
            // in Settings before it is copied to EstadoGetMasterTables.
            if (!Helpers.Settings.OnLine)
            {
                if (Helpers.Settings.MasterTables)
                {
                    Helpers.Settings.MasterTables = false;
                }
            }
            EstadoGetMasterTables = Helpers.Settings.MasterTables;
        }

        /// <summary>
        /// Updates the shared language code from the selection, rebuilds Common.Variables.Idiomas,
        /// and then copies every label text into its bound property. Idiomas is rebuilt only after
        /// currentLanguageAv has been set.
        /// </summary>
        void traslate()
        {
            if (selectedLanguage != null) {
                // Only the first two letters are kept. "eng" becomes "en", which is the form saved
                // to Settings.Language.
                Common.Variables.currentLanguageAv = ((Language)selectedLanguage).Av.Substring(0, 2);
            }
            else {

                // With no selection, it reselects the entry whose Av contains the current code.
                // The setter runs traslate again with that entry.
                SelectedLanguage = Languages.Where(x => x.Av.Contains(Common.Variables.currentLanguageAv)).FirstOrDefault();

            }
            Common.Variables.Idiomas = new Idiomas();
             lblBienvenido =Idiomas.lblBienvenido;
             TitSeleccioneIdioma =Idiomas.TitSeleccioneIdioma;
             TitSeleccioneSede =Idiomas.TitSeleccioneSede;
             TitUsuario =Idiomas.TitUsuario;
             TitClave =Idiomas.TitClave;
             TitEnLinea =Idiomas.TitEnLinea;
             TitTablasMaestras =Idiomas.TitTablasMaestras;
             TitIniciarSesion =Idiomas.TitIniciarSesion;
             TitVersion =Idiomas.TitVersion;
            traslatePickerLanguage();


        }

        /// <summary>
        /// Keeps Common.Variables.language in step with the picker. If the stored language's
        /// two-letter prefix differs from the current code, the picker is reselected by that code,
        /// which runs traslate once more. For example, if the stored language is "es-pe" and the
        /// user picks "eng", the current code is "en", which differs from "es". The nested call
        /// then finds the prefixes equal and simply stores the new language.
        /// </summary>
        void traslatePickerLanguage()
        {
            if (Common.Variables.language != null)
            {
                if (Common.Variables.currentLanguageAv != Common.Variables.language.Av.Substring(0, 2))
                {
                    Common.Variables.language = (Language)selectedLanguage;
                    SelectedLanguage = Languages.Where(x => x.Av.Contains(Common.Variables.currentLanguageAv)).FirstOrDefault();
                }
            }
            Common.Variables.language = (Language)selectedLanguage;

        }
        /// <summary>
        /// An async void handler, so callers do not wait for the version check. Every exception in
        /// the check is swallowed, which means a failed download or parse only skips the update
        /// prompt.
        /// </summary>
        public async override void OnAppearing(Object navigationContext)
        {
            base.OnAppearing(navigationContext);
            Version = DependencyService.Get<IAppVersion>().GetVersion();
            // The switch is shown only when online mode is on.
            SwVisible = LblVisible;
            // Falls back to a fixed store page when AppSettings.StoreUrl is null. The same URL is
            // opened if the user accepts the update.
            String sUrl = AppSettings.StoreUrl ?? "https://play.google.com/store/apps/details?id=com.rallarix.pocketgemm&hl=es";
            String vFile = String.Empty;
            String inicio = "Versión actual";
            String fin = "<";
            try
            {           
                String verAct = DependencyService.Get<IAppVersion>().GetVersion();
                String verApp;
                using (WebClient client = new WebClient())
                {
                    vFile = await client.DownloadStringTaskAsync(sUrl);
                }

                // With no marker text, the check stops without a prompt.
                int ini = vFile.IndexOf(inicio);
                if (ini == -1)
                {
                    verApp = null;
                    return;
                }
                int longIni = vFile.Length;
                // The version is read from a fixed offset past the marker: the marker's own length
                // (14 characters) plus 66. For example, if the marker starts at index 1000, the
                // read starts at 1080. From there 20 characters are taken and cut at the first
                // "<". If no "<" falls inside that slice, Substring throws and the catch hides it.
                int pos = ini + inicio.Length + 66;
                verApp = vFile.Substring(pos, 20);
                int posFin = verApp.IndexOf(fin);
                verApp = verApp.Substring(0, posFin).Trim();
                // Any textual difference from the installed version counts as an update. No
                // ordering comparison is made.
                if (verApp != verAct)
                {
                    if (await page.DisplayAlert(Idiomas.TitActualizacionDisponible, Idiomas.MsgConfirmaActualizar, Idiomas.MsgSi, Idiomas.MsgNo))
                    {
                        // The local database is exported before the store page opens.
                        var pathDatabase = DependencyService.Get<IPathService>().GetDatabasePath();
                        new DataLoader().ExportDatabase(pathDatabase);
                        Device.OpenUri(new Uri(sUrl));
                    }
                }
            }
            catch (Exception)
            {


            }


        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the login. The four input checks return before IsBusy is set. After that, every
        /// return inside try still passes through finally, which restores the busy flags and calls
        /// CreateTables. A return also skips the success block at the end, so only a completed
        /// offline or online path reaches onLogin.
        /// </summary>
        private async Task ExecuteLoginCommand()
        {
            // The site and language are captured once at the start, so later picker changes during
            // the awaits do not affect this login.
            var sede = SelectedSede;
            var language = SelectedLanguage as Language;
            ProyectoEnt proyecto = null;



            if (String.IsNullOrEmpty(UserName))
            {
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgIngresarUsuario, "Ok");
                return;
            }
            if (String.IsNullOrEmpty(Password))
            {
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgIngresarClave, "Ok");
                return;
            }
            if (sede == null)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgSeleccionarSede, "Ok");
                return;
            }
            if (language == null)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgSeleccionarIdioma, "Ok");
                return;
            }

            // Both fields are trimmed before any check uses them. The offline check compares
            // against the trimmed password field, and the online request escapes these trimmed
            // values.
            UserName = UserName.Trim();
            Password = password.Trim();

            Boolean isLoginSuccess = false;

            // Blocks a second run while one is in progress. The button is also disabled through
            // IsBusyButton.
            if (IsBusy)
                return;

            IsBusy = true;
            IsBusyButton = false;
            loginCommand.ChangeCanExecute();
            // The chosen site, language code, online switch and master-tables flag are saved
            // before any check runs. They stay saved even if the login then fails.
            Helpers.Settings.IDSede = (int)sede.iIdSede;
            Helpers.Settings.Language = Common.Variables.currentLanguageAv;
            Helpers.Settings.OnLine = LblVisible;
            Helpers.Settings.MasterTables = EstadoGetMasterTables;
            try
            {
                // Master-tables mode. The credentials are checked online, the tables are
                // optionally downloaded, and the method returns whether or not the user confirms.
                // This mode never opens a session.
                if (StatusGetMasterTables)
                {
                    var user = await GetAccessSystem(sede);
                    if (user != null)
                    {
                        // A non-empty vObservacion from the access service means the user has no
                        // permission for the site.
                        if (user.vObservacion.Length>0)
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenError, string.Format(Idiomas.MsgTablasMaestrasSinPermisoSede, sede.vDescripcion), "OK");
                            return;
                        }
                        if (await page.DisplayAlert(Idiomas.TitPelbefenSincronizacion, Idiomas.MsgConfirmaObtenerTablasSistema, Idiomas.MsgSi, Idiomas.MsgNo))
                        {
                            TextLoading = Idiomas.MsgSincTablasMaestras;
                            // The download is bracketed by a session entry record and a session
                            // exit record. If the download throws, the exit record is not written.
                            await new General().RegistrarSistemaSesionUsuario(sede, UserName.Trim(), Common.General.Constantes.TipoInicioSesionEntrada);
                            await new ProcessAllMasterTables().GetAllMasterTables(sede);
                            await new General().RegistrarSistemaSesionUsuario(sede, UserName.Trim(), Common.General.Constantes.TipoInicioSesionSalida);
                            await page.DisplayAlert(Idiomas.TitPelbefenSincronizacion, Idiomas.MsgDescargaTablasOk, "OK");
                            TextLoading = string.Empty;
                            onMasterTables?.Invoke(false);
                        }
                        return;
                    }
                    await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgCredencialesInvalidas, "OK");
                    return;
                }

                // Offline path. The user, password, site permissions and projects all come from
                // the local SQLite tables.
                if (!StatusOnlineAccess)
                {
                    var sqliteSistemaUsuario = new SqliteServiceSistemaUsuarioEnt();
                    await sqliteSistemaUsuario.GetAll();
                    SistemaUsuarioEnt usuario = await sqliteSistemaUsuario.Get(new SistemaUsuarioEnt() { vUsuario = UserName.Trim() });

                    var sqliteValorOrganizacionalEnt = new SqliteServiceValorOrganizacionalEnt();
                    var sqliteProyecto = new SqliteServiceProyectoEnt();

                    if (usuario == null)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgUsuarioNoExiste, "Ok");
                        // An unknown user clears both fields and the saved user name.
                        UserName = string.Empty;
                        Password = string.Empty;
                        Helpers.Settings.UserName = UserName;
                        return;
                    }
                    else
                    {
                        // The stored password is decrypted and compared exactly with the trimmed
                        // input, so case matters.
                        if (Helpers.Encryptation.DecryptString(usuario.vClave) != password)
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgUsuarioClaveIncorrectos, "Ok");
                            return;
                        }
                        else
                        {
                            var valoresOrganizacionales = await sqliteValorOrganizacionalEnt.GetAll();
                            // The user name comparison ignores case.
                            valoresOrganizacionales = valoresOrganizacionales.Where(x => x.vUsuario.ToUpper() == usuario.vUsuario.ToUpper()).ToList();
                            // vValor is a comma-separated value. Its second field must equal the
                            // site abbreviation, ignoring case, and an optional third field names
                            // a project. For example, "X,LIM,P01" allows site "lim" with project
                            // P01.
                            var sedesPermitidas = valoresOrganizacionales.Where(x => x.vValor.Split(',').Length > 1 && x.vValor.Split(',')[1].ToUpper().Equals(sede.vAbreviatura.ToUpper())).ToList();
                            if (sedesPermitidas.Count == 0)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, string.Format(Idiomas.MsgErrorPermisoSede, sede.vDescripcion), "OK");
                                return;
                            }
                            else if (sedesPermitidas.Count > 0)
                            {
                                List<ProyectoEnt> proyectosList = new List<ProyectoEnt>();
                                List<Guid> proyectosID = new List<Guid>();
                                var sedeSqlite = await new SqliteServiceSedeEnt().GetAll();
                                // The local site table must also contain this site. Otherwise the
                                // master tables are treated as missing.
                                var sedeProyecto = sedeSqlite.Where(x => x.vAbreviatura.ToUpper() == sede.vAbreviatura.ToUpper()).FirstOrDefault();
                                if (sedeProyecto == null)
                                {
                                    await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoExisteTablasSistema, "OK");
                                    return;
                                }


                                List<SistemaUsuarioOpcionesAccionesEnt> listaSistemaUsuarioOpcionesAcciones = new List<SistemaUsuarioOpcionesAccionesEnt>();
                                var sqlSUOpcionesAccioEnt = new SqliteServiceSistemaUsuarioOpcionesAccionesEnt();
                                listaSistemaUsuarioOpcionesAcciones = await sqlSUOpcionesAccioEnt.GetByUser(new SistemaUsuarioOpcionesAccionesEnt() { vUsuario = UserName.Trim() });

                                foreach (var it in sedesPermitidas)
                                {
                                    var proyectos = it.vValor.Split(',');
                                    if (proyectos.Length > 2 && !string.IsNullOrEmpty(proyectos[2]))
                                    {
                                        // "*" grants every project in the local table. It replaces
                                        // any projects gathered from earlier entries and stops the
                                        // loop, so later entries are ignored.
                                        if (proyectos[2] == "*")
                                        {
                                            proyectosList.Clear();
                                            var listaProyecto = await sqliteProyecto.GetAll();
                                            proyectosList = listaProyecto.ToList();
                                            foreach (var itPro in proyectosList)
                                            {
                                                proyectosID.Add(itPro.iIdProyecto.Value);
                                            }
                                            break;
                                        }
                                        // A project is looked up by abbreviation. Abbreviations
                                        // not found in the table are silently skipped.
                                        proyecto = await sqliteProyecto.Get(new ProyectoEnt() { vAbreviatura = proyectos[2] });
                                        if (proyecto != null)
                                        {
                                            proyectosList.Add(proyecto);
                                            proyectosID.Add(proyecto.iIdProyecto.Value);
                                        }

                                    }
                                }
                                // Publishes the session state that the rest of the app reads from
                                // Variables. It includes the project list and ids, the site, the
                                // user, the language, offline mode and the locally stored option
                                // permissions.
                                Variables.Proyectos = proyectosList;
                                Variables.ProyectosID = proyectosID;
                                isLoginSuccess = true;
                                Variables.CurrentSede = sede;
                                Variables.CurrentUsuario = usuario;
                                Variables.language = language;
                                Variables.OnLine = false;
                                Variables.CurrentSeguridad = new DataServerSeguridad() { OpcionesAcciones = listaSistemaUsuarioOpcionesAcciones };
                                await new General().AsignarMensajes();
                            }
                        }
                    }

                }
                else
                {
                    // Online path. The first check passes whenever this branch is reached, because
                    // master-tables mode has already returned.
                    if (StatusOnlineAccess && !StatusGetMasterTables)
                    {
                       
                        var user = await GetAccessSystem(sede);
                        if (user != null)
                        {
                            if (user.vObservacion.Length>0)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, string.Format(Idiomas.MsgErrorPermisoSede, sede.vDescripcion), "OK");
                                return;
                            }
                        }
                        else
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgCredencialesInvalidas, "OK");
                            return;
                        }
                        var processSistemaUsuario = new ProcessAllDataServer();
                        DataServerSeguridad dataServersSeguridad = new DataServerSeguridad();
                        // Security data is always requested with "es-PE", whatever language was
                        // chosen.
                        dataServersSeguridad = await processSistemaUsuario.GetAllDataServerSeguridad(sede, UserName, "es-PE");
                        // The same vValor filter as the offline path is applied to the server
                        // data. The user name is compared ignoring case, and the second field is
                        // compared with the site abbreviation ignoring case.
                        var valoresOrganizacionales = dataServersSeguridad.ValorOrganizacional.Where(x => x.vUsuario.ToUpper() == user.vUsuario.ToUpper()).Where(x => x.vValor.Split(',').Length > 1 && x.vValor.Split(',')[1].ToUpper().Equals(sede.vAbreviatura.ToUpper())).ToList();

                        List<ProyectoEnt> proyectosList = new List<ProyectoEnt>();
                        List<Guid> proyectosID = new List<Guid>();

                        var sedesPermitidas = dataServersSeguridad.Sedes;

                        foreach (Models.Seguridad.SistemaUsuarioValorOrganizacionalEnt it in valoresOrganizacionales)
                        {
                            var proyectos = it.vValor.Split(',');
                            if (proyectos.Length > 2 && !string.IsNullOrEmpty(proyectos[2]))
                            {

                                // "*" takes every active project from the server data, replaces
                                // earlier entries and ends the loop.
                                if (proyectos[2] == "*")
                                {
                                    proyectosList.Clear();
                                    proyectosList = dataServersSeguridad.Proyectos.Where(x => x.bActivo == true).ToList();
                                    foreach (var itPro in proyectosList)
                                    {
                                        proyectosID.Add(itPro.iIdProyecto.Value);
                                    }
                                    break;
                                }
                                // Only active projects are considered. The stored abbreviation is
                                // upper-cased before it is compared with the third field as
                                // written.
                                proyecto = dataServersSeguridad.Proyectos.Where(x => x.vAbreviatura.ToUpper() == proyectos[2] && x.bActivo == true).FirstOrDefault();
                                if (proyecto != null)
                                {
                                    proyectosList.Add(proyecto);
                                    proyectosID.Add(proyecto.iIdProyecto.Value);
                                }
                            }
                        }

                        Variables.Proyectos = proyectosList;
                        Variables.ProyectosID = proyectosID;
                        isLoginSuccess = true;
                        Variables.CurrentSede = sede;
                        Variables.CurrentUsuario = user;
                        Variables.language = language;
                        Variables.OnLine = true;
                        // In online mode, the whole server security payload becomes the session's
                        // security data.
                        Variables.CurrentSeguridad = (dataServersSeguridad);
                        await new General().AsignarMensajes();
                        // A session entry is registered only for online logins.
                        await new General().RegistrarSistemaSesionUsuario(sede, user.vUsuario, Common.General.Constantes.TipoInicioSesionEntrada);
                       
                    }
                }
            }
            catch (SQLite.SQLiteException ex)
            {
                // A missing table means the master tables were never downloaded. Any other SQLite
                // error falls through to the generic failure alert below.
                if (ex.Message.Contains("no such table"))
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoExisteTablasSistema2, "Ok");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Network failures are detected by this text in the exception message and get
                // their own alert. Other errors show their raw message, then fall through to the
                // generic failure alert.
                if (ex.Message.Contains("while sending the request"))
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgErrorConexionRed, "Ok");
                    isLoginSuccess = false;
                    return;
                }
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, "Ok");
                isLoginSuccess = false;
            }
            finally
            {

                IsBusy = false;
                IsBusyButton = true;
                loginCommand.ChangeCanExecute();

                // Runs on every exit after validation, including the early returns and the error
                // cases.
                new ProcessAllDataServer().CreateTables();
            }

            
                       


            if (isLoginSuccess)
            {
                // Only a successful login saves the user name and clears the password before
                // notifying the view.
                Helpers.Settings.UserName = UserName;
                Password = String.Empty;
                onLogin?.Invoke(isLoginSuccess);
            }
            else
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgIniciarSesion, "Ok");
            }

            

        }
        /// <summary>
        /// Builds the access URL by filling the Utils.UrlServices.uriAccessSystem template. It
        /// fills positions 0 to 6, in order, with the escaped user name, password, site id,
        /// abbreviation, vCadena, vCadenaSeguridad and a fixed application tag. It then sends a GET
        /// request. A non-success status throws HttpRequestException, and the callers' catch block
        /// handles it. The JSON body is turned into the user. An empty or "null" body gives null,
        /// which the callers treat as invalid credentials.
        /// </summary>
        async Task<SistemaUsuarioEnt> GetAccessSystem(SedeEnt sede)
        {
            String uriAccessSystem = String.Format(Utils.UrlServices.uriAccessSystem,
            Uri.EscapeDataString(UserName),
            Uri.EscapeDataString(Password),
            Uri.EscapeDataString(sede.iIdSede.ToString()),
            Uri.EscapeDataString(sede.vAbreviatura),
            Uri.EscapeDataString(sede.vCadena),
            Uri.EscapeDataString(sede.vCadenaSeguridad),
            Uri.EscapeDataString("APP PELBEFEN"));
            using (var httpClient = new System.Net.Http.HttpClient()) {
                // The full formatted URL is used as the base address and is also requested
                // directly.
                httpClient.BaseAddress = new Uri(uriAccessSystem);
                var response = await httpClient.GetAsync(httpClient.BaseAddress);
                response.EnsureSuccessStatusCode();
               return Newtonsoft.Json.JsonConvert.DeserializeObject<SistemaUsuarioEnt>(response.Content.ReadAsStringAsync().Result);
            }
            
        }

        #endregion


    }
}
