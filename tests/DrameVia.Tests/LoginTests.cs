/*
 * Drives the sign-in page through the console session's text commands and checks what it shows:
 * relabelling by language, downloading master tables, online sign-in, the update prompt for
 * another store version, and offline sign-in against downloaded users. Each Do call sends commands
 * and returns the text shown afterwards, which the asserts search, while dialogs are answered by
 * further commands such as "Ok" or "si". Downloaded rows are read back from the local SQLite
 * tables through ConsolePlatform.Run, which pumps the console main loop until the query's task
 * ends.
 */
using System;
using System.Linq;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models.General;
using DrameVia.Services.Sqlite;
using Xamarin.Forms.Platform.Console;
using Xunit;

namespace DrameVia.Tests
{
    /// <summary>The sign-in page as App shows it: language, master tables, online and offline sign-in.</summary>
    public class LoginTests : UiTest
    {
        /// <summary>
        /// Sets the site, user, password and online switch; the master-tables switch is set only
        /// for online sign-in, so offline calls leave it as it was.
        /// </summary>
        void Fill(string user, string password, bool online, bool masterTables = false)
        {
            Do("picker = Sede Norte", "3 = " + user, "4 = " + password, "ToggledOnOfOnline = " + (online ? "on" : "off"));
            if (online)
                Do("ToggledMasterTables = " + (masterTables ? "on" : "off"));
        }

        [Fact]
        public void ChoosingALanguageRelabelsTheSignInPage()
        {
            var english = Do("pickerLanguage = Inglés");
            Assert.Contains("\"Log in\"", english);
            Assert.Contains("Welcome", english);
            var spanish = Do("pickerLanguage = Español");
            Assert.Contains("\"Iniciar sesión\"", spanish);
        }

        [Fact]
        public void MasterTablesAreDownloadedFromTheSignInPage()
        {
            Fill("geologo1", "Geologo2024", online: true, masterTables: true);
            // The second command answers, with "si", the prompt that the tap raises.
            var shown = Do("tap Iniciar sesión", "si");
            Assert.Contains(Idiomas.MsgDescargaTablasOk, shown);
            Do("OK");
            Assert.IsType<DrameVia.Views.LoginPage>(session.CurrentPage);
            // Run keeps pumping the main loop, so the repository's awaits can resume on the
            // console queue until its task ends.
            var users = ConsolePlatform.Run(() => new SqliteServiceSistemaUsuarioEnt().GetAll());
            Assert.Contains(users, u => u.vUsuario == "consulta1");
            // The modification date must arrive from the server data unchanged, down to the hour.
            var valores = ConsolePlatform.Run(() => new SQLite.SQLiteAsyncConnection(Xamarin.Forms.DependencyService.Get<IPathService>().GetDatabasePath()).Table<DrameVia.Models.Seguridad.SistemaUsuarioValorOrganizacionalEnt>().ToListAsync());
            Assert.Contains(valores, v => v.vUsuario == "consulta1" && v.dFechaModificacion == new DateTime(2024, 6, 1, 8, 0, 0));
        }

        [Fact]
        public void OnlineSignInOpensTheHomePageAndRefusesAWrongPassword()
        {
            Fill("geologo1", "otra", online: true);
            Assert.Contains(Idiomas.MsgCredencialesInvalidas, Do("tap Iniciar sesión"));
            Do("Ok");
            Fill("geologo1", "Geologo2024", online: true);
            var home = Do("tap Iniciar sesión");
            Assert.Contains("btnITAdmin", home);
            Assert.Contains("Conectado", home);
            Assert.True(Variables.OnLine);
        }

        [Fact]
        public void AnotherStoreVersionAsksToUpdateAndOpensTheStore()
        {
            // the store page stand-in publishes another version than the app's (1.0.0) for this test only;
            // no site is chosen yet, as when the app starts, so the backup fails silently
            var sede = Variables.CurrentSede;
            Environment.SetEnvironmentVariable("DRAMEVIA_STORE_VERSION", "9.9.9");
            try
            {
                // The version override and the cleared site are both set before Restart, so the
                // app start sees them; the update prompt is then the single pending dialog.
                Variables.CurrentSede = null;
                Restart();
                Assert.Equal(Idiomas.MsgConfirmaActualizar, Assert.Single(session.PendingDialogs).Message);
                Assert.Contains("(open " + AppSettings.StoreUrl + ")", Do("si"));
                // OpenedUris keeps every URI of the run in order, so the last one is the one this
                // answer opened.
                Assert.Equal(new Uri(AppSettings.StoreUrl), ConsolePlatform.OpenedUris.Last());
            }
            finally
            {
                // Restores the environment and the site, so later tests see the app's own store
                // version.
                Environment.SetEnvironmentVariable("DRAMEVIA_STORE_VERSION", null);
                Variables.CurrentSede = sede;
            }
        }

        [Fact]
        public void OfflineSignInChecksTheDownloadedUsers()
        {
            // Offline sign-in checks users in the local tables, so they are downloaded first.
            DownloadMasterTables();
            Fill("", "x", online: false);
            Assert.Contains(Idiomas.MsgIngresarUsuario, Do("tap Iniciar sesión"));
            Do("Ok");
            Fill("geologo1", "", online: false);
            Assert.Contains(Idiomas.MsgIngresarClave, Do("tap Iniciar sesión"));
            Do("Ok");
            Fill("geologo1", "otra", online: false);
            Assert.Contains(Idiomas.MsgUsuarioClaveIncorrectos, Do("tap Iniciar sesión"));
            Do("Ok");
            Fill("nadie", "otra", online: false);
            Assert.Contains(Idiomas.MsgUsuarioNoExiste, Do("tap Iniciar sesión"));
            Do("Ok");
            // Each refused case above is dismissed with Ok before the next Fill; only valid
            // credentials reach the offline home page.
            Fill("geologo1", "Geologo2024", online: false);
            var home = Do("tap Iniciar sesión");
            Assert.Contains("btnSync", home);
            Assert.Contains("Desconectado", home);
        }
    }
}
