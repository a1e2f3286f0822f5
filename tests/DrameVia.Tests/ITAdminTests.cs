/*
 * Exercises the IT admin screens. Each test signs in online, opens IT Admin and picks a report
 * through the element numbered 7, then sets filters and taps Buscar. Export reads the newest
 * matching workbook back as rows of strings. AssertCount compares the on-screen record count with
 * those rows less the heading. Some tests also seed or check data directly: a drill hole posted to
 * the server's HTTP API, or tables read from the server database through Store. Dispose returns
 * home first so the next page opened reloads its lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using ClosedXML.Excel;
using DrameVia.Helpers;
using Xunit;

namespace DrameVia.Tests
{
    /// <summary>IT admin: each screen opened from the home page's IT Admin button while online, searched and exported.</summary>
    public class ITAdminTests : UiTest
    {
        /// <summary>
        /// Goes home only from a toolbar page with no pending dialog, because an open alert would
        /// take the tap as its answer; teardown then proceeds in the base class.
        /// </summary>
        public override void Dispose()
        {
            // Inicio clears Variables.CurrentPage, so the next IT-admin page opened loads its lists again.
            if (session.CurrentPage is DrameVia.Controls.CommonToolbarPage && session.PendingDialogs.Count == 0)
                Do("tap Inicio");
            base.Dispose();
        }

        /// <summary>Signs in online as geologo1 and opens IT Admin, then the given option of its picker.</summary>
        string Open(string option = null)
        {
            SignIn(online: true);
            var shown = Do("tap btnITAdmin");
            // Element 7 is the report picker; setting it switches to the named report.
            if (option != null)
                shown = Do("7 = " + option);
            return shown;
        }

        /// <summary>Types into an autocomplete and taps the suggestion shown with that text.</summary>
        void Choose(string name, string text)
        {
            Do(name + " = " + text);
            // Only a suggestion whose text equals the typed text counts; when none shows, the
            // assertion message carries the session output.
            var suggestion = session.LastScreen.Targets.FirstOrDefault(t => t.Kind == "suggestion" && t.Text == text);
            Assert.True(suggestion != null, output.ToString());
            Do("tap " + suggestion.Number);
        }

        /// <summary>
        /// Returns the number of the first target of that kind on the last screen, for example
        /// "entry" or "editor".
        /// </summary>
        int Number(string kind) => session.LastScreen.Targets.First(t => t.Kind == kind).Number;

        /// <summary>Checks the screen's "Registros encontrados" against the exported rows (less the heading).</summary>
        void AssertCount(List<string[]> rows) => Assert.Contains(Idiomas.TitRegistrosEncontrados + ": " + (rows.Count - 1), session.Screen);

        /// <summary>Taps Exportar, answers the success alert and reads the newest file of that name back: rows of cell texts.</summary>
        List<string[]> Export(string prefix)
        {
            // Only files written from two seconds before the tap onwards are considered, newest
            // first, so an older export with the same prefix is not read back.
            var started = DateTime.Now.AddSeconds(-2);
            Assert.Contains(Idiomas.MsgExportarOk, Do("tap Exportar"));
            Do("OK");
            var file = new DirectoryInfo(Path.Combine(AppHost.DataFolder, "storage")).GetFiles(prefix + "_*.xlsx")
                .Where(f => f.LastWriteTime >= started).OrderByDescending(f => f.LastWriteTime).First();
            // Each used row is read from column 1 to its last used cell, so blank cells in between
            // stay in place as empty strings and rows can differ in length.
            using (var book = new XLWorkbook(file.FullName))
                return book.Worksheet(1).RowsUsed().Select(r => r.Cells(1, r.LastCellUsed().Address.ColumnNumber).Select(c => c.GetString()).ToArray()).ToList();
        }

        [Fact]
        public void UserSessionsBetweenTwoDatesAreListedAndExported()
        {
            Open();
            // The first day of this month: on the 17th, AddDays(1 - 17) goes back 16 days to the
            // 1st.
            var start = DateTime.Today.AddDays(1 - DateTime.Today.Day);
            Do("tap DateLabelEnd");
            // An end date on the last day of the previous month is expected to be refused by the
            // Hasta-date check.
            Assert.Contains(Idiomas.MsgValidacionFechaHasta, Do(start.AddDays(-1).ToString("yyyy-MM-dd"), "tap Buscar"));
            // The alert is answered, then the end date is set to today.
            Do("OK", "tap DateLabelEnd", DateTime.Today.ToString("yyyy-MM-dd"));
            Choose("ddlUsuario", "geologo1");
            Assert.Contains("Entrada | geologo1", Do("tap Buscar"));
            var rows = Export("RptSesionesUsuario");
            AssertCount(rows);
            Assert.Equal(Idiomas.TitTipoSesion, rows[0][0]);
            // Column 5 holds the session date, written in Idiomas.FormatoFecha.
            Assert.Contains(rows, r => r[0] == "Entrada" && r[5] == DateTime.Today.ToString(Idiomas.FormatoFecha));
            // Every data row must belong to the chosen user.
            Assert.All(rows.Skip(1), r => Assert.Equal("geologo1", r[1]));
        }

        [Fact]
        public void UserListOfOneSiteIsExported()
        {
            Open("Listado de usuarios");
            Choose("ddlSede", "Sede Sur");
            Assert.Contains("geologo1 | Ana | Quispe", Do("tap Buscar"));
            var rows = Export("RptListadoUsuarios");
            AssertCount(rows);
            Assert.Equal(Idiomas.TitSede, rows[0][4]);
            Assert.Contains(rows, r => r[0] == "geologo1");
            Assert.DoesNotContain(rows, r => r[0] == "consulta1");
            // Column 4 must hold the site code "SUR" on every data row, and consulta1 must be
            // absent.
            Assert.All(rows.Skip(1), r => Assert.Equal("SUR", r[4]));
        }

        [Fact]
        public void OverlappingIntervalsOfAProjectAreListed()
        {
            var hole = "DDH-IT-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The posted drill hole has two lithology intervals, 0 to 10 and 8 to 15, which
            // overlap between 8 and 10; the server must answer "true".
            var body = "{\"Sede\":{\"iIdSede\":1},\"Sondaje\":{\"vSondaje\":\"" + hole + "\",\"iIdSede\":1,\"iIdProyecto\":\"94365ad7-e1de-5332-97a6-27609180ce92\",\"fVersion\":1.0},"
                + "\"SondajesLogueoLitologia\":[{\"fDesde\":0,\"fHasta\":10},{\"fDesde\":8,\"fHasta\":15}]}";
            using (var client = new HttpClient())
                Assert.Equal("true", client.PostAsync(new Uri(AppHost.Server.BaseAddress, "api/sondaje/SendSondajeVersion"),
                    new StringContent(body, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);

            Open("Overlaps");
            Choose("ddlProyecto", "Proyecto Norte Uno");
            Do(Number("entry") + " = " + hole);
            Assert.Contains(hole + " | Overlap | LogueoLitologia", Do("tap Buscar"));
            var rows = Export("RptOverlaps");
            AssertCount(rows);
            var row = Assert.Single(rows, r => r[0] == hole);
            // The overlap row gives the second interval's ends in columns 4 and 5, and column 6
            // mentions 10, the first interval's end.
            Assert.Equal(new[] { "8", "15" }, new[] { row[4], row[5] });
            Assert.Contains("10", row[6]);
        }

        [Fact]
        public void ServerStatusOfBothSitesIsExported()
        {
            Open("Estado de servidores");
            Do("tap Buscar");
            var rows = Export("RptEstadoServidores");
            AssertCount(rows);
            Assert.Equal(new[] { Idiomas.TitSede, Idiomas.TitServidor, Idiomas.TitBaseDatos, Idiomas.TitEstado }, rows[0]);
            // Each site must list both the app database file and "seguridad" as Activo.
            foreach (var sede in new[] { "NOR", "SUR" })
            {
                Assert.Contains(rows, r => r[0] == sede && r[2] == Path.GetFileName(AppHost.Server.DbPath) && r[3] == "Activo");
                Assert.Contains(rows, r => r[0] == sede && r[2] == "seguridad" && r[3] == "Activo");
            }
        }

        [Fact]
        public void AScriptRunsReadOnlyOnTheServerDatabase()
        {
            Open("Ejecutar script");
            // An empty script is refused before anything runs.
            Assert.Contains("Debe ingresar el script a ejecutar.", Do("tap Ejecutar"));
            Do("OK");
            var editor = Number("editor");
            // The query returns the two abbreviations in order. The screen shows the count and the
            // first row as "0: PN1", and the export has the column heading followed by both
            // values.
            Do(editor + " = SELECT json_extract(json,'$.vAbreviatura') AS abrev FROM Proyecto WHERE json_extract(json,'$.vAbreviatura') IN ('PN1','PS1') ORDER BY 1");
            var shown = Do("tap Ejecutar");
            Assert.Contains("Registros afectados: 2", shown);
            Assert.Contains("0: PN1", shown);
            Assert.Equal(new[] { new[] { "abrev" }, new[] { "PN1" }, new[] { "PS1" } }, Export("RptEjecucionScript"));

            // Only one reading statement runs; the server's error comes back as an alert and nothing is deleted.
            Do(editor + " = DELETE FROM Proyecto");
            // A DELETE is refused with a message naming the statement kinds allowed.
            Assert.Contains("SELECT, WITH o PRAGMA", Do("tap Ejecutar"));
            Do("OK");
            // Reading the server database directly shows the projects are still there.
            Assert.NotEmpty(new DrameVia.Server.Store(AppHost.Server.DbPath, null).All("Proyecto"));
        }

        [Fact]
        public void DiskSpaceAndTableSizesAreExported()
        {
            Open("Espacio en disco");
            Do("tap Buscar");
            var disk = Export("RptMonitoreoEspacioEnDisco");
            AssertCount(disk);
            Assert.Contains(disk, r => r.Contains(AppHost.Server.DbPath));

            // Switches the same picker to table sizes and searches again.
            Do("7 = Tamaño de tablas", "tap Buscar");
            var tables = Export("RptTamanioTablas");
            AssertCount(tables);
            var users = new DrameVia.Server.Store(AppHost.Server.DbPath, null).All("SistemaUsuario").Count;
            // The SistemaUsuario row must report the row count read directly from the server
            // database.
            Assert.Contains(tables, r => r[0] == "SistemaUsuario" && r[1] == users.ToString());
        }
    }
}
