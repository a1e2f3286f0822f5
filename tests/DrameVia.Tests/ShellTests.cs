/*
 * Drives the home screen and its side menu through text commands on the console session inherited
 * from UiTest. Do sends commands and returns the printed screen or alert, and SignIn chooses an
 * online or offline start. Checks combine what the screen prints with what ends up in the local
 * SQLite database, in the server's store file or in shared storage. Session counts are read
 * straight from the store, so entry and exit records can be compared before and after an action.
 */
using System;
using System.IO;
using System.Linq;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using DrameVia.Models.Seguridad;
using DrameVia.Services.Android;
using DrameVia.Services.Sqlite;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Console;
using Xunit;

namespace DrameVia.Tests
{
    /// <summary>
    /// The home screen and its side menu: modules by permission, user manual, about, log out, and
    /// the offline Configuración tasks (export, import, clear, refresh master data).
    /// </summary>
    public class ShellTests : UiTest
    {
        /// <summary>
        /// Typed shorthand for ConsolePlatform.Run, used where the returned list goes straight into
        /// an assertion.
        /// </summary>
        static T Run<T>(Func<System.Threading.Tasks.Task<T>> function) => ConsolePlatform.Run(function);

        /// <summary>Offline as geologo1, then side menu → Configuración.</summary>
        void OpenConfiguration()
        {
            SignIn("geologo1", "Geologo2024", online: false);
            // Seeing the export entry on screen is what confirms the Configuración page opened.
            Assert.Contains("Exportar base de datos", Do("menu", "tap Configuración"));
        }

        /// <summary>
        /// Counts session rows of one type for geologo1 in the server's store. Tests compare the
        /// count before and after an action, so rows left by earlier tests do not matter.
        /// </summary>
        static int Sessions(long type) => new DrameVia.Server.Store(AppHost.Server.DbPath, null).All("SistemaUsuarioSesion")
            .Count(r => (long)r["iIdTipoSesion"] == type && (string)r["vUsuario"] == "geologo1");

        [Fact]
        public void HomeShowsTheModulesOfTheUsersPermissionsAndTheConnection()
        {
            // consulta1 has options 12 and 14 only.
            var home = SignIn("consulta1", "Consulta2024", online: true);
            // Online, the status reads Conectado, and only the buttons of this user's permitted
            // options appear.
            Assert.Contains("Conectado", home);
            Assert.Contains("btnSondaje", home);
            Assert.Contains("btnTarjetas", home);
            // Each hidden module's button id must be absent from the printed screen text.
            foreach (var hidden in new[] { "btnCanal", "btnEnvioMuestra", "btnITAdmin", "btnSync" })
                Assert.DoesNotContain(hidden, home);
            // This user sees no Configuración entry. Signing out also closes the session before
            // the next user signs in.
            Assert.DoesNotContain("Configuración", Do("menu"));
            Do("tap Salir");

            // Offline, the status reads Desconectado, and the buttons still follow geologo1's
            // stored permissions.
            home = SignIn("geologo1", "Geologo2024", online: false);
            Assert.Contains("Desconectado", home);
            Assert.Contains("btnCanal", home);
            Assert.Contains("btnSync", home);
            Assert.DoesNotContain("btnITAdmin", home);
            Assert.Contains("Configuración", Do("menu"));
        }

        [Fact]
        public void HelpOpensTheUserManual()
        {
            SignIn("geologo1", "Geologo2024", online: true);
            // The manual is read from next to the test binaries. The screen must show its file
            // URI, and the file must begin with the PDF signature.
            var manual = Path.Combine(AppContext.BaseDirectory, "manualusuario.pdf");
            var shown = Do("menu", "tap Ayuda");
            Assert.Contains("Manual de usuario", shown);
            Assert.Contains(new Uri(manual).AbsoluteUri, shown);
            Assert.StartsWith("%PDF", File.ReadAllText(manual));
        }

        [Fact]
        public void AboutShowsTheVersion()
        {
            SignIn("geologo1", "Geologo2024", online: true);
            var shown = Do("menu", "tap Acerca De");
            Assert.Contains("Pocket - PELBEFEN", shown);
            // The expected text is built from the same localized title and IAppVersion the page
            // uses, so the check holds for any version number.
            Assert.Contains(Idiomas.TitVersion + " " + DependencyService.Get<IAppVersion>().GetVersion(), shown);
        }

        [Fact]
        public void LogOutReturnsToTheSignInPageAndRecordsTheExitOnline()
        {
            SignIn("geologo1", "Geologo2024", online: true);
            // Counted before signing out, so the exit check only needs one more row. The exit is
            // sent in the background: RunUntil keeps the console loop running until the count
            // rises or 20 seconds pass, and returns false on timeout.
            var exits = Sessions(General.Constantes.TipoInicioSesionSalida);
            Do("menu", "tap Salir");
            Assert.IsType<DrameVia.Views.LoginPage>(session.CurrentPage);
            // The exit record is sent without being awaited.
            Assert.True(ConsolePlatform.RunUntil(() => Sessions(General.Constantes.TipoInicioSesionSalida) == exits + 1, TimeSpan.FromSeconds(20)));
        }

        [Fact]
        public void ExportCopiesTheLocalDatabaseToSharedStorage()
        {
            OpenConfiguration();
            // Set one second back, so a file written within the same second as the tap still
            // counts as new.
            var start = DateTime.Now.AddSeconds(-1);
            Assert.Contains(Idiomas.MsgBaseDatosExportada, Do("tap Exportar base de datos"));
            Do("Ok");
            // The backup name carries the site abbreviation. The file must be new since the tap
            // and not empty.
            Assert.Contains(new DirectoryInfo("/sdcard").GetFiles("BK_BD_PELBEFEN_NOR_*.db3"), f => f.LastWriteTime >= start && f.Length > 0);
        }

        [Fact]
        public void ImportReplacesTheLocalDatabaseAndClosesTheApp()
        {
            OpenConfiguration();
            // No file picked: a notice, nothing replaced.
            Assert.Contains(Idiomas.MsgArchivoNoSeleccionado, Do("tap Importar base de datos", ""));
            // Closes the no-file notice before a real import is tried.
            Do("Ok");

            // A copy holding a channel the local database then loses comes back with the import.
            var canal = new CanalEnt { iIdCanal = Guid.NewGuid(), vCanal = "CN-IMP-" + Guid.NewGuid().ToString("N").Substring(0, 6) };
            ConsolePlatform.Run(() => new SqliteServiceCanalEnt().Insert(canal));
            var copy = Path.Combine(AppHost.DataFolder, "import-" + Guid.NewGuid().ToString("N") + ".db3");
            File.Copy(Path.Combine(AppHost.DataFolder, AppSettings.DatabaseName), copy);
            ConsolePlatform.Run(() => new SqliteServiceCanalEnt().Remove(canal));
            try
            {
                // Configuración is opened again before the second import.
                Do("tap Configuración");
                Assert.Contains(Idiomas.MsgImportarBDLocalOk, Do("tap Importar base de datos", copy));
                Do("Ok");
                // The app asks to quit after an import. In the console this only sets
                // QuitRequested instead of ending the process.
                Assert.True(ConsolePlatform.QuitRequested);
            }
            finally
            {
                // The phone's process ends here; in-process the pooled connections still hold the replaced file.
                ConsolePlatform.QuitRequested = false;
                SQLite.SQLiteAsyncConnection.ResetPool();
            }
            // After ResetPool, new connections open the replaced file, so the channel has to come
            // from the imported copy.
            Assert.Contains(Run(() => new SqliteServiceCanalEnt().GetAll()), c => c.vCanal == canal.vCanal);
            // Removes the restored channel so the table is left as it was before the test.
            ConsolePlatform.Run(() => new SqliteServiceCanalEnt().Remove(canal));
        }

        [Fact]
        public void ClearEmptiesTheLocalModuleTables()
        {
            OpenConfiguration();
            var sondaje = Guid.NewGuid();
            var collar = Guid.NewGuid();
            // Puts one row in each module table the clear step should empty. The collar belongs to
            // the new hole.
            ConsolePlatform.Run(async () =>
            {
                await new SqliteServiceSondajeEnt().Insert(new SondajeEnt { iIdSondaje = sondaje, vSondaje = "DDH-CLR" });
                await new SqliteServiceSondajeCollarEnt().Insert(new SondajeCollarEnt { iIdSondajeCollar = collar, iIdSondaje = sondaje });
                await new SqliteServiceCanalEnt().Insert(new CanalEnt { iIdCanal = Guid.NewGuid(), vCanal = "CN-CLR" });
                await new SqliteServiceMuestraEnt().Insert(new MuestraEnt { iIdMuestra = Guid.NewGuid() });
                await new SqliteServiceDespachoEnt().Insert(new DespachoEnt { iIdDespacho = Guid.NewGuid(), vDespacho = "D-CLR" });
            });
            // Clearing runs from the same Configuración page.
            Assert.Contains(Idiomas.MsgLimpiarBDLocalOk, Do("tap Limpiar datos"));
            Do("Ok");
            Assert.Empty(Run(() => new SqliteServiceSondajeEnt().GetAll()));
            // Collars go with their hole (others' orphan rows stay).
            Assert.DoesNotContain(Run(() => new SqliteServiceSondajeCollarEnt().GetAll()), c => c.iIdSondajeCollar == collar);
            // Channels, samples and dispatches must be gone entirely, not just the rows added
            // here.
            Assert.Empty(Run(() => new SqliteServiceCanalEnt().GetAll()));
            Assert.Empty(Run(() => new SqliteServiceMuestraEnt().GetAll()));
            Assert.Empty(Run(() => new SqliteServiceDespachoEnt().GetAll()));
        }

        [Fact]
        public void RefreshDownloadsTheMasterDataBetweenAnEntryAndAnExitSession()
        {
            OpenConfiguration();
            var users = new SqliteServiceSistemaUsuarioEnt();
            // Removing consulta1 locally makes the download visible: the user must be back
            // afterwards.
            var consulta = Run(() => users.GetAll()).First(u => u.vUsuario == "consulta1");
            ConsolePlatform.Run(() => users.Remove(consulta));
            var entries = Sessions(General.Constantes.TipoInicioSesionEntrada);
            var exits = Sessions(General.Constantes.TipoInicioSesionSalida);
            // The refresh records one entry and one exit session around the download, both checked
            // against the counts taken above.
            Assert.Contains(Idiomas.MsgDescargarBDLocalOk, Do("tap Descargar tablas maestras"));
            Do("Ok");
            Assert.Contains(Run(() => users.GetAll()), u => u.vUsuario == "consulta1");
            Assert.Equal(entries + 1, Sessions(General.Constantes.TipoInicioSesionEntrada));
            Assert.Equal(exits + 1, Sessions(General.Constantes.TipoInicioSesionSalida));
        }
    }
}
