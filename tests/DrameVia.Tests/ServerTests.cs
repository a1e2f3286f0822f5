/*
 * Exercises the app's server calls end to end: downloading master tables into the local SQLite
 * tables, the user access check built from a URL template, and loading the screen messages in the
 * chosen language. Async app code runs through ConsolePlatform.Run, which waits for the task and
 * hands back its result. Tests share static app state (Variables, Idiomas) and the local database.
 * Where the wording could vary, assertions compare against values the server itself returns rather
 * than fixed text.
 */
using System;
using System.Linq;
using System.Net.Http;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models.General;
using DrameVia.Models.Seguridad;
using DrameVia.Services.Sqlite;
using DrameVia.Utils;
using Newtonsoft.Json;
using Xamarin.Forms.Platform.Console;
using Xunit;

namespace DrameVia.Tests
{
    /// <summary>The app's calls to the replacement back end.</summary>
    public class ServerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so AppHost.Init runs before every test
        /// method.
        /// </summary>
        public ServerTests() => AppHost.Init();

        /// <summary>
        /// A property rather than a field, so each read gives a new SedeEnt and a change made to
        /// one copy, such as the one stored in Variables.CurrentSede, never reaches another test.
        /// </summary>
        static SedeEnt Norte => new SedeEnt { iIdSede = 1, iIdPais = 1, vAbreviatura = "NOR", vDescripcion = "Sede Norte", vCadena = "SEDE_NORTE_GEO", vCadenaSeguridad = "SEDE_NORTE_SEG" };

        [Fact]
        public void MasterTablesDownloadFillsTheLocalTables()
        {
            ConsolePlatform.Run(() => new ProcessAllMasterTables().GetAllMasterTables(Norte));

            // The download is checked through known seeded rows: a user, permission option 12, a
            // prefix for entity 86, plus non-empty site, project and lithology tables.
            var users = ConsolePlatform.Run(() => new SqliteServiceSistemaUsuarioEnt().GetAll());
            Assert.Contains(users, u => u.vUsuario == "geologo1");
            var permisos = ConsolePlatform.Run(() => new SqliteServiceSistemaUsuarioOpcionesAccionesEnt().GetAll());
            Assert.Contains(permisos, p => p.iIdOpcion == 12);
            Assert.NotEmpty(ConsolePlatform.Run(() => new SqliteServiceSedeEnt().GetAll()));
            Assert.NotEmpty(ConsolePlatform.Run(() => new SqliteServiceProyectoEnt().GetAll()));
            var prefijos = ConsolePlatform.Run(() => new SqliteServiceSistemaPrefijoEnt().GetAll());
            Assert.Contains(prefijos, p => p.iIdSistemaEntidad == 86);
            Assert.NotEmpty(ConsolePlatform.Run(() => new SqliteServiceLitologiaEnt().GetAll()));
        }

        static SistemaUsuarioEnt AccessSystem(string user, string password)
        {
            var s = Norte;
            // Seven values fill the template in this order: user, password, site id, abbreviation,
            // the two connection strings and a client name. Each is escaped so spaces or '&'
            // cannot split the query.
            var uri = string.Format(UrlServices.uriAccessSystem, Uri.EscapeDataString(user), Uri.EscapeDataString(password),
                Uri.EscapeDataString(s.iIdSede.ToString()), Uri.EscapeDataString(s.vAbreviatura), Uri.EscapeDataString(s.vCadena),
                Uri.EscapeDataString(s.vCadenaSeguridad), Uri.EscapeDataString("APP PELBEFEN"));
            using (var client = new HttpClient())
                return JsonConvert.DeserializeObject<SistemaUsuarioEnt>(client.GetStringAsync(uri).GetAwaiter().GetResult());
        }

        [Fact]
        public void UserCheckAcceptsTheRightPasswordOnly()
        {
            var user = AccessSystem("geologo1", "Geologo2024");
            Assert.Equal("geologo1", user.vUsuario);
            // A successful check comes back with an empty observation. A wrong password gives no
            // user object at all rather than one carrying an error text.
            Assert.Equal("", user.vObservacion);
            Assert.Null(AccessSystem("geologo1", "otra"));
        }

        [Fact]
        public void MessagesComeInTheChosenLanguage()
        {
            Variables.OnLine = true;
            Variables.CurrentSede = Norte;
            Variables.language = new Language { Name = "Español", Av = "es-PE" };
            // AsignarMensajes reads Variables.language and fills the static Idiomas fields. The
            // Spanish value is therefore captured before the language is switched.
            ConsolePlatform.Run(() => new General().AsignarMensajes());
            var spanish = Idiomas.TitSondajes;

            Variables.language = new Language { Name = "Inglés", Av = "eng" };
            ConsolePlatform.Run(() => new General().AsignarMensajes());
            Assert.NotEqual(spanish, Idiomas.TitSondajes);

            var mensajes = ConsolePlatform.Run(() => new ProcessAllDataServer().GetAllSistemaMensajes(Norte));
            var row = mensajes.Single(m => m.vAbreviatura == "TitSondajes");
            // Compares with the server's own message row, so the test holds whatever wording the
            // server stores for TitSondajes.
            Assert.Equal(row.vMensaje_EN, Idiomas.TitSondajes);
            Assert.Equal(row.vMensaje_ES, spanish);
        }
    }
}
