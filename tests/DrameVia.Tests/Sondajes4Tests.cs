/*
 * Drives the app through a console session to test the drill-hole log screens. Each test signs in
 * online or offline, creates a hole with collar, survey and lithology intervals either through the
 * sync service or straight into SQLite, and then opens pages of that hole. It checks the printed
 * screen, the view tree or the generated PDF. The digital-log tests switch each topic's table list
 * to Digital and compare row heights with the scale. The log sheet tests tap Generate and read the
 * PDF's text back. SignIn has to run before NewHole, because it sets the current project from the
 * downloaded master tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels;
using DrameVia.ViewModels.Sondajes;
using DrameVia.Views;
using iTextSharp.text.pdf;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Console;
using Xunit;

namespace DrameVia.Tests
{
    /// <summary>Drill holes IV: the log sheet PDF, online and offline.</summary>
    public class Sondajes4Tests : UiTest
    {
        /// <summary>
        /// The project every new hole belongs to; SignIn looks it up among the local projects, so
        /// it must be in the downloaded master tables.
        /// </summary>
        static readonly Guid Proyecto = Guid.Parse("94365ad7-e1de-5332-97a6-27609180ce92");
        /// <summary>
        /// Lithologies for the intervals; the PDF tests expect the codes AND and BXH on the sheet
        /// for holes logged with them.
        /// </summary>
        static readonly Guid Andesita = Guid.Parse("73344473-5366-5ca6-8c6c-12b07e21c7c0");
        static readonly Guid BrechaHidrotermal = Guid.Parse("9c1d6e2a-4b7f-4e3a-8d15-6f2a0b9c7e31");

        // the master tables are downloaded once for this class's tests, online too (the hole's project is read from them)
        public Sondajes4Tests() : base(MasterTables.OncePerClass)
        {
        }

        /// <summary>
        /// Requires the landing screen to show the drill-hole button, then sets the current
        /// project; First throws when the project is not in the local table.
        /// </summary>
        void SignIn(bool online)
        {
            // The base sign-in returns everything it printed, which includes the landing screen.
            Assert.Contains("btnSondaje", base.SignIn(online));
            Variables.CurrentProyecto = ConsolePlatform.Run(() => new SqliteServiceProyectoEnt().GetAll()).First(p => p.iIdProyecto == Proyecto);
        }

        /// <summary>A new hole with collar, survey and the given lithology intervals (desde, hasta, litología), on the server or locally.</summary>
        SondajeEnt NewHole(bool online, params (double desde, double hasta, Guid litologia)[] tramos)
        {
            // One id links the hole with its collar, survey and every interval record built below.
            var id = Guid.NewGuid();
            // The name takes the first 8 hex digits of the id without hyphens (e.g.
            // DDH-S4-1a2b3c4d), so each run's hole is told apart; version 1 is what GeneratedPdf
            // expects as "_v1_" in the file name.
            var hole = new SondajeEnt { iIdSondaje = id, iIdSede = 1, iIdProyecto = Proyecto, vSondaje = "DDH-S4-" + id.ToString("N").Substring(0, 8), fProfundidadPlaneada = 100, dFechaInicio = DateTime.Today, fVersion = 1, bIsActual = true, bActivo = true, vUsuarioCreacion = "geologo1", dFechaCreacion = DateTime.Now, SendTask = 1, Status = true };
            // Collar and the single survey at depth 0 both use azimuth 90 and dip -60.
            var collar = new SondajeCollarEnt { iIdSondajeCollar = Guid.NewGuid(), iIdSondaje = id, fEste = 812000, fNorte = 8654000, fCota = 3400, fAzimuth = 90, fDip = -60, fVersion = 1, bActivo = true };
            var survey = new SondajeSurveyEnt { iIdSondajeSurvey = Guid.NewGuid(), iIdSondaje = id, fProfundidad = 0, fAzimuth = 90, fDip = -60, fVersion = 1, bActivo = true };
            // One lithology record per tuple; with no tuples the list is empty, which gives the
            // holes the "no records" checks use.
            var logs = tramos.Select(t => new LogueoLitologiaEnt { iIdLogueoLitologia = Guid.NewGuid(), iIdSondaje = id, fDesde = t.desde, fHasta = t.hasta, iIdLitologia = t.litologia, fVersion = 1, bActivo = true, vUsuarioCreacion = "geologo1", dFechaCreacion = DateTime.Now }).ToList();
            // Online the hole and its records go to the server as one version, and the send must
            // report true; offline they are inserted one by one into SQLite.
            if (online)
                Assert.True(ConsolePlatform.Run(() => new SynchronizationViewModel(null).ServiceSendDataSondajeVersion(new EnviarSondajesEnt
                {
                    Sede = Variables.CurrentSede, Sondaje = hole,
                    SondajesCollar = new List<SondajeCollarEnt> { collar }, SondajesSurvey = new List<SondajeSurveyEnt> { survey },
                    SondajesLogueoLitologia = logs,
                })));
            else
                ConsolePlatform.Run(async () =>
                {
                    // The hole is inserted first, then the records that point to it by iIdSondaje.
                    await new SqliteServiceSondajeEnt().Insert(hole);
                    await new SqliteServiceSondajeCollarEnt().Insert(collar);
                    await new SqliteServiceSondajeSurveyEnt().Insert(survey);
                    foreach (var l in logs)
                        await new SqliteServiceLogueoLitologiaEnt().Insert(l);
                });
            return hole;
        }

        /// <summary>
        /// Returns the literal strings drawn on every page, joined with "|", so tests can search
        /// the sheet's text.
        /// </summary>
        static string PdfText(string path)
        {
            // The reader is closed in finally even if reading a page throws.
            var reader = new PdfReader(path);
            try
            {
                // The sheet uses the standard fonts, so its text is in the pages' content as literal strings.
                var content = string.Concat(Enumerable.Range(1, reader.NumberOfPages).Select(p => System.Text.Encoding.GetEncoding(28591).GetString(reader.GetPageContent(p))));
                // Matches a parenthesised literal followed by the Tj operator, letting backslash
                // escapes such as \) stay inside it; escapes are kept as written, and text drawn
                // by other operators is not read.
                return string.Join("|", System.Text.RegularExpressions.Regex.Matches(content, @"\(((?:\\.|[^\\)])*)\)\s*Tj").Select(m => m.Groups[1].Value));
            }
            finally { reader.Close(); }
        }

        /// <summary>
        /// Checks that the page produced a PDF for this hole and shows it, then returns its text.
        /// </summary>
        string GeneratedPdf(SondajeEnt hole)
        {
            var vm = (HojaLogueoSondajeViewModel)session.CurrentPage.BindingContext;
            // The assert message is the current screen, so a failure shows what the page displayed
            // instead.
            Assert.False(string.IsNullOrEmpty(vm.FilePath), session.Screen);
            Assert.True(File.Exists(vm.FilePath));
            // The file name must carry the hole's name and version 1.
            Assert.Contains("HojaLogueo_" + hole.vSondaje + "_v1_", Path.GetFileName(vm.FilePath));
            // The viewer's Source is read through ConsolePlatform.Run, wrapped in a completed
            // task, so it is read the way the other view calls here are.
            var viewer = ConsolePlatform.Run(() => System.Threading.Tasks.Task.FromResult(((HojaLogueoSondajePage)session.CurrentPage).FindByName<Telerik.XamarinForms.PdfViewer.RadPdfViewer>("pdfViewer").Source));
            // The viewer must point at the same file the view model wrote.
            Assert.Equal(vm.FilePath, viewer);
            return PdfText(vm.FilePath);
        }

        /// <summary>
        /// Depth-first over logical children: the element itself first, then each child's subtree
        /// in order.
        /// </summary>
        static IEnumerable<Element> Descendants(Element e) =>
            new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Descendants));

        /// <summary>Heights of the depth-scaled rows drawn on the page.</summary>
        static List<double> Rows(Page page) => Descendants(page).OfType<Grid>().SelectMany(g => g.RowDefinitions).Where(r => r.Height.IsAbsolute).Select(r => r.Height.Value).ToList();

        /// <summary>Opens a topic's table list and picks its Digital type, as the user does.</summary>
        void OpenDigital(Func<Page> lista)
        {
            // The current page marker is cleared before the list opens.
            Variables.CurrentPage = string.Empty;
            Open(lista);
            // Finds the picker whose printed items start with "{0 Manual" and uses its input
            // number; e.g. a line "[7] picker: … {0 Manual" gives the command "7 = Digital", and
            // the wait lets the strip load.
            Do(System.Text.RegularExpressions.Regex.Match(session.Screen, @"\[(\d+)\] picker: [^\n]*\{0 Manual").Groups[1].Value + " = Digital", "wait 3");
        }

        /// <summary>
        /// Runs once online and once offline.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DigitalLogsDrawTheIntervalsBesideThePhotosAtTheChosenScale(bool online)
        {
            SignIn(online);
            // Two lithology intervals, 0–12.5 and 12.5–30.
            var hole = NewHole(online, (0, 12.5, Andesita), (12.5, 30, BrechaHidrotermal));
            Guid id = hole.iIdSondaje.Value;
            // Alteration 0–20, mineralogy 0–15 and structure 3–6.5 give the first-interval lengths
            // 20, 15 and 3.5 used in the topic table below.
            var alteracion = new LogueoAlteracionEnt { iIdLogueoAlteracion = Guid.NewGuid(), iIdSondaje = id, fDesde = 0, fHasta = 20, iIdAlteracion1 = Guid.Parse("32be10cc-fb99-53b8-9102-1d4f771a06af"), fVersion = 1, bActivo = true, dFechaCreacion = DateTime.Now };
            var mineralogia = new LogueoMineralogiaEnt { iIdLogueoMineralogia = Guid.NewGuid(), iIdSondaje = id, fDesde = 0, fHasta = 15, iIdMineral1 = Guid.Parse("6b68a706-544b-5df0-ab92-fd3c5e0dd17d"), fPorcentajeMineral1 = 5, iIdZonaMineralizada = Guid.Parse("15238166-e9d5-5464-b9bb-ff62ffeabffa"), fVersion = 1, bActivo = true, dFechaCreacion = DateTime.Now };
            var estructura = new LogueoEstructuraEnt { iIdLogueoEstructura = Guid.NewGuid(), iIdSondaje = id, fDesde = 3, fHasta = 6.5, iIdEstructura = Guid.Parse("90c84de5-4eb4-5c8e-850d-c39c57b6fdad"), fVersion = 1, bActivo = true, dFechaCreacion = DateTime.Now };
            // A core photo over 0–1.5, which every strip shows beside the intervals.
            var foto = new SondajeFotoEnt { iIdSondajeFoto = Guid.NewGuid(), iIdSondaje = id, fDesde = 0, fHasta = 1.5, fVersion = 1, bActivo = true };
            byte[] png;
            // A blank 40×10 bitmap encoded as PNG is the partition's photo bytes.
            using (var bmp = new SkiaSharp.SKBitmap(40, 10))
            using (var img = SkiaSharp.SKImage.FromBitmap(bmp))
                png = img.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100).ToArray();
            var particion = new SondajeFotoParticionEnt { iIdSondajeFotoParticion = Guid.NewGuid(), iIdSondajeFoto = foto.iIdSondajeFoto, iIdSondaje = id, iTestigo = 1, vbFotoTestigo = png, fDesde = 0, fHasta = 1.5, fVersion = 1, bActivo = true };
            // Online, the lithology NewHole already sent is fetched back from the server for
            // version 1 and sent again together with the other topics and the photo.
            if (online)
                Assert.True(ConsolePlatform.Run(async () => await new SynchronizationViewModel(null).ServiceSendDataSondajeVersion(new EnviarSondajesEnt
                {
                    Sede = Variables.CurrentSede, Sondaje = hole,
                    SondajesLogueoLitologia = await new ProcessAllDataServer().GetAllLogueoLitologiaVersion(Variables.CurrentSede, id.ToString(), 1),
                    SondajesLogueoAlteracion = new List<LogueoAlteracionEnt> { alteracion }, SondajesLogueoMineralogia = new List<LogueoMineralogiaEnt> { mineralogia },
                    SondajesLogueoEstructura = new List<LogueoEstructuraEnt> { estructura },
                    SondajeFoto = new List<SondajeFotoEnt> { foto }, SondajeFotoParticion = new List<SondajeFotoParticionEnt> { particion },
                })));
            else
                ConsolePlatform.Run(async () =>
                {
                    await new SqliteServiceLogueoAlteracionEnt().Insert(alteracion);
                    await new SqliteServiceLogueoMineralogiaEnt().Insert(mineralogia);
                    await new SqliteServiceLogueoEstructuraEnt().Insert(estructura);
                    await new SqliteServiceSondajeFotoEnt().Insert(foto);
                    await new SqliteServiceSondajeFotoParticionEnt().Insert(particion);
                });

            // each topic's table list, the name its strip shows and the length of its first interval
            var temas = new (Func<SondajeEnt, Page> lista, string nombre, double metros)[]
            {
                (h => new ListEnvioSondajesLitologiaPage(h), "AND", 12.5), (h => new ListEnvioSondajesAlteracionPage(h), "SER", 20),
                (h => new ListEnvioSondajesMineralogiaPage(h), "Pirita", 15), (h => new ListEnvioSondajesEstructuraPage(h), "Falla", 3.5),
            };
            // Each topic's strip is checked at scale 200, then at 100, and the app returns to the
            // root page before the next one.
            foreach (var (lista, nombre, metros) in temas)
            {
                // Every topic starts at scale 200.
                hole.EscalaText = 200;
                OpenDigital(() => lista(hole));
                var screen = session.Screen;
                Assert.Contains("picker: \"Digital\"", screen);
                Assert.Contains("picker: \"1\" (Seleccione versión)", screen);
                Assert.Contains(": \"" + nombre + "\"", screen);
                Assert.Contains("1.5", screen); // the core photo's depths
                // The photo is drawn from the partition's bytes, so it shows as a stream image.
                Assert.Contains(Descendants(session.CurrentPage).OfType<Image>(), i => i.Source is StreamImageSource);
                // a row is metres × 4000 / scale units high
                Assert.Contains(metros * 20, Rows(session.CurrentPage));
                // The height for scale 100 must not be there yet.
                Assert.DoesNotContain(metros * 40, Rows(session.CurrentPage));

                // Takes the number of the input printed on the line after "Escala:".
                var escala = System.Text.RegularExpressions.Regex.Match(screen, @"Escala:\n\[(\d+)\] entry:").Groups[1].Value;
                // Types 100 into the scale entry and taps the input numbered one higher, which
                // applies it.
                Do(escala + " = 100", "tap " + (int.Parse(escala) + 1), "wait 3");
                // At scale 100 a row is metres × 40, e.g. 12.5 m gives 500.
                Assert.Contains(metros * 40, Rows(session.CurrentPage));
                ConsolePlatform.Invoke(() => session.CurrentPage.Navigation.PopToRootAsync());
                Do("wait 1");
            }
        }

        [Fact]
        public void DigitalLogsChangeVersionWhileTheScaleHoldsText()
        {
            SignIn(online: false);
            var hole = NewHole(false, (0, 12.5, Andesita));
            // Adds a local version 2 of the lithology (0–4), so the version picker has a second
            // choice.
            ConsolePlatform.Run(() => new SqliteServiceLogueoLitologiaEnt().Insert(new LogueoLitologiaEnt { iIdLogueoLitologia = Guid.NewGuid(), iIdSondaje = hole.iIdSondaje.Value, fDesde = 0, fHasta = 4, iIdLitologia = Andesita, fVersion = 2, bActivo = true, vUsuarioCreacion = "geologo1", dFechaCreacion = DateTime.Now }));
            foreach (var lista in new Func<SondajeEnt, Page>[] { h => new ListEnvioSondajesLitologiaPage(h), h => new ListEnvioSondajesAlteracionPage(h), h => new ListEnvioSondajesMineralogiaPage(h), h => new ListEnvioSondajesEstructuraPage(h) })
            {
                // Each pass starts again from version 1.
                hole.fVersion = 1;
                OpenDigital(() => lista(hole));
                // Kept so the test can check that choosing another version replaces the page.
                var strip = session.CurrentPage;
                var escala = System.Text.RegularExpressions.Regex.Match(session.Screen, @"Escala:\n\[(\d+)\] entry:").Groups[1].Value;
                // Takes the number of the picker labelled "Seleccione versión".
                var version = System.Text.RegularExpressions.Regex.Match(session.Screen, @"\[(\d+)\] picker: [^\n]*\(Seleccione versión\)").Groups[1].Value;
                // the scale typed as text is left aside, and the strip of version 2 is shown
                Do(escala + " = abc", version + " = 2", "wait 3");
                // A new page must now be current, even though the scale entry holds non-numeric
                // text.
                Assert.NotSame(strip, session.CurrentPage);
                Assert.Contains("picker: \"2\" (Seleccione versión)", session.Screen);
                ConsolePlatform.Invoke(() => session.CurrentPage.Navigation.PopToRootAsync());
                Do("wait 1");
            }
        }

        [Fact]
        public void LogSheetPdfOnlineHoldsTheIntervalsAndChecksTheElementCount()
        {
            SignIn(online: true);
            var hole = NewHole(true, (0, 12.5, Andesita), (12.5, 30, BrechaHidrotermal));
            // A hole with no intervals, for the "no records" message.
            var empty = NewHole(true);

            var screen = Open(() => new HojaLogueoSondajePage(hole));
            // Selects eight elements, one more than the sheet takes.
            foreach (var e in new[] { "Au", "Ag", "Cu", "Mo", "Pb", "Zn", "As", "Sb" })
                screen = Do("select ddlElemento " + e);
            // Generate refuses with the validation message for the limit of 7.
            Assert.Contains(string.Format(Idiomas.MsgValidaCantidadElementosSel, 7), Do("tap " + Idiomas.TitGenerar));
            Do(Idiomas.MsgOk);
            var vm = (HojaLogueoSondajeViewModel)session.CurrentPage.BindingContext;
            // Removes the eighth token (index 7) on the UI thread, leaving seven.
            ConsolePlatform.Invoke(() => vm.SelectedTokens.RemoveAt(7));
            // The wait gives the PDF time to be built.
            Do("tap " + Idiomas.TitGenerar, "wait 5");
            var text = GeneratedPdf(hole);
            Assert.Contains(hole.vSondaje, text);
            Assert.Contains("12.5", text);
            Assert.Contains("AND", text);
            Assert.Contains("BXH", text);

            Variables.CurrentPage = null; // as the page the option picker leaves sets it
            Open(() => new HojaLogueoSondajePage(empty));
            // With no intervals, Generate shows the "no records" alert and writes no sheet.
            Assert.Contains(Idiomas.MsgNoHayRegistrosMostrar, Do("tap " + Idiomas.TitGenerar));
            Do(Idiomas.MsgOk);
        }

        [Fact]
        public void LogSheetPdfOfflineIsBuiltFromTheLocalIntervals()
        {
            SignIn(online: false);
            // A depth of 7.25 checks that offline interval ends reach the sheet text.
            var hole = NewHole(false, (0, 7.25, Andesita), (7.25, 20, BrechaHidrotermal));
            var empty = NewHole(false);

            Variables.CurrentPage = null;
            Open(() => new HojaLogueoSondajePage(hole));
            Do("tap " + Idiomas.TitGenerar, "wait 5");
            var text = GeneratedPdf(hole);
            Assert.Contains(hole.vSondaje, text);
            Assert.Contains("7.25", text);
            Assert.Contains("AND", text);
            Assert.Contains("BXH", text);

            Variables.CurrentPage = null;
            Open(() => new HojaLogueoSondajePage(empty));
            Assert.Contains(Idiomas.MsgNoHayRegistrosMostrar, Do("tap " + Idiomas.TitGenerar));
            // offline the segment step and the sheet query each tell it
            Assert.Contains(Idiomas.MsgNoHayRegistrosMostrar, Do(Idiomas.MsgOk));
            // Dismisses the second alert.
            Do(Idiomas.MsgOk);
        }
    }
}
