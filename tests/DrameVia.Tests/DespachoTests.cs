/*
 * Drives the sample-dispatch pages through a console session, signed in online or offline. A test
 * fills and saves a shipment, then uses its options picker to switch to bag ranges, QAQC
 * standards, duplicates or reports. The helpers build on each other: N finds a numbered element on
 * the printed screen, and Set and Option type through it. FillShipment and SaveShipment create a
 * shipment. OpenBagRanges chains sign-in, save and the Tramos option before returning fresh sample
 * numbers. Assertions compare each alert with Idiomas messages, and some check the records read
 * back through ProcessAllDataServer or the SQLite sample service.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Services.Sqlite;
using Xamarin.Forms.Platform.Console;
using Xunit;

namespace DrameVia.Tests
{
    /// <summary>Sample dispatch driven through the pages App shows, online and offline.</summary>
    public class DespachoTests : UiTest
    {
        /// <summary>
        /// One generator per test instance; NewBase draws every run's sample numbers from it.
        /// </summary>
        readonly Random random = new Random();

        /// <summary>Pages load from the server or the database behind a busy indicator: waits while the screen is busy.</summary>
        protected override void AfterEachCommand()
        {
            // Waits at most 100 times 0.1 s, rereading the screen on each pass. It stops once
            // "(busy)" is gone, or as soon as an alert shows, because an alert waits for an answer
            // and the busy marker would not clear by itself.
            for (int i = 0; i < 100 && session.Screen is var screen && screen.Contains("(busy)") && !screen.Contains("-- alert"); i++)
                session.Execute("wait 0.1");
        }

        /// <summary>The number of the first element printed after the label line (or of the first element of a kind).</summary>
        string N(string label)
        {
            // Trailing carriage returns are trimmed so the equality and regex checks below also
            // work on CRLF output.
            var lines = session.Screen.Split('\n').Select(l => l.TrimEnd('\r')).ToList();
            // A line matches when its trimmed text is the label, or when it starts with "[n] "
            // followed by the label as a whole word. For example, "[4] picker" matches the label
            // "picker".
            int i = lines.FindIndex(l => l.Trim() == label || Regex.IsMatch(l, @"^\[\d+\] " + Regex.Escape(label) + "\\b"));
            // The whole screen goes into the message, so a failed lookup shows what was actually
            // printed.
            if (i < 0) throw new Exception("nothing labelled " + label + "\n" + string.Join("\n", lines));
            // When the matched line carries its own number, that number is used. Otherwise the
            // search starts on the next line and takes the first numbered line below the label.
            // For example, the label line "Transportista (*)" followed by "[12] ..." gives "12".
            // First throws if no numbered line follows.
            var m = lines.Skip(Regex.IsMatch(lines[i], @"^\[\d+\]") ? i : i + 1).Select(l => Regex.Match(l, @"^\[(\d+)\]")).First(x => x.Success);
            return m.Groups[1].Value;
        }

        /// <summary>Types the value into the input N finds for the label.</summary>
        protected override string Set(string label, string value) => Do($"{N(label)} = {value}");

        /// <summary>
        /// Signs in through the base class and then taps the dispatch button, so each test starts
        /// from the dispatch search page.
        /// </summary>
        void SignIn(bool online)
        {
            base.SignIn(online);
            Do("tap btnEnvioMuestra");
        }

        /// <summary>Opens a new shipment and fills every field; returns the shipment code typed.</summary>
        string FillShipment()
        {
            // The code is "GE-T-" plus the first eight hex digits of a new GUID in upper case, for
            // example "GE-T-1A2B3C4D", so runs do not share shipment numbers.
            var code = "GE-T-" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            Do("tap Agregar");
            Set("N° de envío (*)", code);
            Do("select ddlLaboratorio Laboratorio Andino", "select ddlMetodoPreparacion PRP", "select ddlAnalisisSuite ICP",
               "select ddlTipoTarjeta Roca", "select ddlTipoMuestreo Muestreo de roca");
            Set("Transportista (*)", "Transportes Test");
            Set("Desde (*)", "Lima");
            return code;
        }

        /// <summary>
        /// Returns the screen shown by Guardar, which holds the alert with the save or refusal
        /// message, then answers it with Ok so the next step starts on the page itself.
        /// </summary>
        string SaveShipment()
        {
            var shown = Do("tap Guardar");
            Do("Ok");
            return shown;
        }

        /// <summary>Sample numbers no other test run uses.</summary>
        int NewBase() => 10000000 + random.Next(0, 8999999) * 10;

        /// <summary>
        /// Opens a new bag range with from, to and bag number, and saves it. It returns the Guardar
        /// alert screen joined to the screen after Ok, so a caller can check either the message or
        /// what the list shows afterwards.
        /// </summary>
        string AddRange(int desde, int hasta, int saco)
        {
            Do("tap Agregar");
            Set("Desde (*)", desde.ToString());
            Set("Hasta (*)", hasta.ToString());
            Set("N° de saco (*)", saco.ToString());
            var shown = Do("tap Guardar");
            return shown + Do("Ok");
        }

        /// <summary>
        /// Sets the screen's first picker to the option, which switches the shipment page between
        /// its sections.
        /// </summary>
        string Option(string option) => Do($"{N("picker")} = {option}");

        /// <summary>Goes to the search and searches by shipment number; returns what it showed.</summary>
        string Search(string number)
        {
            // Going home may ask to save pending changes; answering No drops them so navigation
            // can go on.
            if (Do("tap Inicio").Contains(Idiomas.MsgGuardarAntesDeCerrar))
                Do("No");
            // Home is not the search page, so the dispatch button is tapped again when needed.
            if (!(session.CurrentPage is DrameVia.Views.ListSearchEnvioMuestrasPage))
                Do("tap btnEnvioMuestra");
            // The first choice element is set to its first entry before the number is typed into
            // the Despacho field, whose screen is returned.
            Do($"{N("choice")} = 0");
            return Set("Despacho:", number);
        }

        /// <summary>A new shipment saved and its bag ranges (Tramos) opened; returns sample numbers no other test run uses.</summary>
        int OpenBagRanges(bool online)
        {
            SignIn(online);
            FillShipment();
            SaveShipment();
            Option("Tramos");
            return NewBase();
        }

        /// <summary>Goes to the search, opens the shipment from its row and deletes it; returns the search page shown after.</summary>
        string DeleteFromSearch(string code)
        {
            Search(code);
            // Selecting the first grid row and tapping Eliminar must ask for confirmation; Si
            // confirms, and the screen after deletion is returned.
            Assert.Contains(Idiomas.MsgConfirmarEliminarEnvio, Do("select gridDatos 0", "tap Eliminar"));
            return Do("Si");
        }

        [Fact]
        public void ShipmentsAreFoundByNumber()
        {
            SignIn(online: true);
            var code = FillShipment();
            SaveShipment();
            // Searches with only the first ten characters, for example "GE-T-1A2B3" of
            // "GE-T-1A2B3C4D", so a partial number must still find exactly this shipment.
            var found = Search(code.Substring(0, 10));
            Assert.Contains(code + " | Laboratorio Andino | Proyecto Norte Uno | geologo1", found);
            Assert.Contains(Idiomas.TitRegistrosEncontrados + ": 1", found);
            Do("select gridDatos 0");
            // Selecting the found row opens the dispatch page itself.
            Assert.IsType<DrameVia.Views.EnvioMuestrasDespachoPage>(session.CurrentPage);
        }

        [Fact]
        public void AShipmentNeedsEveryRequiredFieldAndIsSavedEditedAndDeleted()
        {
            SignIn(online: true);
            Do("tap Agregar");
            var code = "GE-T-" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            // The number is cleared so that the first save is refused for it.
            Set("N° de envío (*)", "");
            // Each pair is a fill and the message expected when saving before that fill. The test
            // expects the page to name the first missing field in exactly this order.
            var steps = new (Action fill, string refused)[]
            {
                (() => Set("N° de envío (*)", code), Idiomas.TitIngresar + " " + Idiomas.TitNroEnvio),
                (() => Do("select ddlLaboratorio Laboratorio Andino"), Idiomas.TitSelLaboratorio),
                (() => Do("select ddlMetodoPreparacion PRP"), Idiomas.TitSelMetodoPreparacion),
                (() => Do("select ddlAnalisisSuite ICP"), Idiomas.TitSelAnalisisSuite),
                (() => Set("Transportista (*)", "Transportes Test"), Idiomas.TitIngresar + " " + Idiomas.TitTransportista),
                (() => Set("Desde (*)", "Lima"), Idiomas.TitIngresar + " " + Idiomas.TitLugarDeEnvio),
                (() => Do("select ddlTipoTarjeta Roca"), Idiomas.TitSelTipoDeTarjeta),
                (() => Do("select ddlTipoMuestreo Muestreo de roca"), Idiomas.TitSelTipoMuestreo),
            };
            // Save, expect a refusal naming the pending field, then fill it; after the eight steps
            // every required field is set.
            foreach (var (fill, refused) in steps)
            {
                Assert.Contains(refused, SaveShipment());
                fill();
            }
            Assert.Contains(string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitDespacho, Idiomas.TitPrincipal), SaveShipment());
            Set("Transportista (*)", "Transportes Editado");
            SaveShipment();
            // Reads the shipment back from the server by its code with the other filters null. The
            // read is run through ConsolePlatform.Run.
            var stored = ConsolePlatform.Run(() => new ProcessAllDataServer().GetDespachoSearch(Variables.CurrentSede, code, null, null, null, null, "es-PE"));
            // A single record carrying the edited carrier shows the second save updated the
            // shipment rather than adding one.
            Assert.Equal("Transportes Editado", Assert.Single(stored).vTransportista);

            // Deleted from its row of the search, it is gone from the list on going back, online and offline.
            Assert.DoesNotContain(code, DeleteFromSearch(code));
            // After the delete the server no longer returns the code.
            Assert.Empty(ConsolePlatform.Run(() => new ProcessAllDataServer().GetDespachoSearch(Variables.CurrentSede, code, null, null, null, null, "es-PE")));
            // Restarting and signing in offline repeats the same delete path against local
            // storage.
            Restart();
            SignIn(online: false);
            code = FillShipment();
            SaveShipment();
            Assert.DoesNotContain(code, DeleteFromSearch(code));
        }

        [Fact]
        public void TheReportsHoldTheShipmentsSamples()
        {
            SignIn(online: true);
            var code = FillShipment();
            SaveShipment();
            // A report for a shipment without samples is refused with the no-samples message.
            Assert.Contains(Idiomas.MsgDespachoSinMuestras, Do("tap Generar reporte"));
            Do("Ok");
            int b = NewBase();
            Option("Tramos");
            // the bag list's summary chart counts the range's samples
            Assert.Contains("MUE(5 - 100%)", AddRange(b, b + 4, 7));
            Option("Despacho");
            Assert.Contains(Idiomas.MsgReporteGeneradoOk, Do("tap Generar reporte"));
            Do("Ok");
            // Every xlsx file under the data folder whose name holds the code is collected, and
            // exactly two reports are expected.
            var files = Directory.GetFiles(AppHost.DataFolder, "*" + code + "*.xlsx", SearchOption.AllDirectories);
            Assert.Equal(2, files.Length);
            foreach (var file in files)
            {
                using var book = new XLWorkbook(file);
                // Reads the first sheet's used cells as text; both ends of the range must appear
                // in each report.
                var cells = book.Worksheet(1).CellsUsed().Select(c => c.GetString()).ToList();
                Assert.Contains(b.ToString(), cells);
                Assert.Contains((b + 4).ToString(), cells);
            }
        }

        [Fact]
        public void BagRangesRefuseABackwardRangeAndAnOverlap()
        {
            int b = OpenBagRanges(online: false);
            // The first range, b to b+5, covers six samples and saves.
            Assert.Contains(string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitDespacho, Idiomas.TitTramo), AddRange(b, b + 5, 1));
            // A range running from b+9 down to b+7 is refused with the Hasta message.
            Assert.Contains(Idiomas.MsgValidacionHasta, AddRange(b + 9, b + 7, 2));
            // The form stays open after the refusal. b+3 to b+8 overlaps the first range at b+3 to
            // b+5, and the message must name that range's ends, b and b+5.
            Set("Desde (*)", (b + 3).ToString());
            Set("Hasta (*)", (b + 8).ToString());
            Assert.Contains(string.Format(Idiomas.MsgValidacionCruceTramos, b, b + 5), Do("tap Guardar"));
            Do("Ok");
            // Looks up a local sample by number; a null result means it was never stored.
            DrameVia.Models.Geologia.MuestraEnt Stored(int n) => ConsolePlatform.Run(() => new SqliteServiceMuestraEnt().Get(new DrameVia.Models.Geologia.MuestraEnt { vMuestra = n.ToString() }));
            // The first range's last sample is linked to a dispatch.
            Assert.NotNull(Stored(b + 5)?.iIdDespacho);
            // b+8 was never stored because the overlapping range was refused.
            Assert.Null(Stored(b + 8));
        }

        [Fact]
        public void DeletingABagRangeOfflineUnlinksOnlyItsSamples()
        {
            int b = OpenBagRanges(online: false);
            AddRange(b, b + 1, 1);
            AddRange(b + 5, b + 6, 2);
            // Row 1, the second bag range, is expected to be b+5 to b+6; it is deleted and the
            // deletion confirmed.
            Do("select " + N("grid") + " 1", "tap Eliminar", "Si");
            DrameVia.Models.Geologia.MuestraEnt Stored(int n) => ConsolePlatform.Run(() => new SqliteServiceMuestraEnt().Get(new DrameVia.Models.Geologia.MuestraEnt { vMuestra = n.ToString() }));
            // The first range's samples keep their dispatch link.
            Assert.NotNull(Stored(b + 1).iIdDespacho);
            // The deleted range's samples are still stored, since Stored returns them, but they no
            // longer carry a dispatch id.
            Assert.Null(Stored(b + 6).iIdDespacho);
        }

        [Fact]
        public void ASecondBagRangeKeepsTheFirstRangesSamplesOnline()
        {
            int b = OpenBagRanges(online: true);
            AddRange(b, b + 1, 1);
            Assert.Contains(string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitDespacho, Idiomas.TitTramo), AddRange(b + 5, b + 6, 2));
            // Reads each of the four samples from the server; Single requires each to exist
            // exactly once.
            var despachos = new[] { b, b + 1, b + 5, b + 6 }.Select(n => ConsolePlatform.Run(() => new ProcessAllDataServer().GetAllMuestra(Variables.CurrentSede, n.ToString())).Single().iIdDespacho);
            // All four share one non-null dispatch id, so saving the second range left the first
            // range's samples linked.
            Assert.NotNull(Assert.Single(despachos.Distinct()));
        }

        [Fact]
        public void AStandardOutsideTheBagRangesIsRefused()
        {
            // The only bag range covers b to b+3, so b+7 lies outside it.
            int b = OpenBagRanges(online: false);
            AddRange(b, b + 3, 1);
            Option("QAQC estándar");
            Do("tap Agregar");
            Set("Muestra (*)", (b + 7).ToString());
            Set("Muestra precedente (*)", b.ToString());
            // The first sample type and the first QAQC type are picked so that only the range
            // check can refuse the save.
            Do("select ddlTipoMuestra 0", "select ddlTipoQAQC 0");
            // The refusal names the standard's number, b+7.
            Assert.Contains(string.Format(Idiomas.MsgValidaMuestraEnRango, b + 7), Do("tap Guardar"));
            Do("Ok");
        }

        [Fact]
        public void ADuplicateEqualToItsOriginalIsRefused()
        {
            SignIn(online: true);
            FillShipment();
            SaveShipment();
            Option("QAQC duplicado");
            Do("tap Agregar");
            // The control and original numbers are equal, and the refusal names both kinds of
            // sample.
            Set("Muestra (*)", "123456");
            Set("Original (*)", "123456");
            Assert.Contains(string.Format(Idiomas.MsgValidaMuestraDiferente, Idiomas.TitMuestraControl, Idiomas.TitMuestraOriginal), Do("tap Guardar"));
            Do("Ok");
        }
    }
}
