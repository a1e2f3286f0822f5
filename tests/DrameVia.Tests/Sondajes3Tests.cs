/*
 * Drives the drill-hole assay and core-photo list pages through the console UI session, then reads
 * the results back from the server or the local SQLite database to check what the pages stored.
 * Each test signs in and creates a fresh hole with its collar and survey: through a server call
 * online, or by local inserts offline. It then opens the page for that hole, so no test depends on
 * another's records. Screen commands are built from labels printed on screen, because input
 * numbers shift with the toolbar. Set and FirstRow read the screen as it is now, so they must be
 * called once the target screen is shown.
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
using DrameVia.Views;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Console;
using Xunit;

namespace DrameVia.Tests
{
    /// <summary>Drill holes III: the hole's samples (assay) and core photos, online and offline.</summary>
    public class Sondajes3Tests : UiTest
    {
        /// <summary>
        /// The project every hole here belongs to; SignIn looks it up among the downloaded
        /// projects, so the seed data must contain it.
        /// </summary>
        static readonly Guid Proyecto = Guid.Parse("94365ad7-e1de-5332-97a6-27609180ce92");

        // the master tables are downloaded once for this class's tests, online too (the hole's project is read from them)
        public Sondajes3Tests() : base(MasterTables.OncePerClass)
        {
        }

        /// <summary>Signs in as geologo1 (offline against the downloaded tables) and takes the hole's project, as the header page does.</summary>
        void SignIn(bool online)
        {
            // The menu must offer the drill-hole button, confirming geologo1 reached it before the
            // project is set.
            Assert.Contains("btnSondaje", base.SignIn(online));
            // Read through the local SQLite service even online; First fails the test if the
            // project is not among the downloaded rows.
            Variables.CurrentProyecto = ConsolePlatform.Run(() => new SqliteServiceProyectoEnt().GetAll()).First(p => p.iIdProyecto == Proyecto);
        }

        /// <summary>A new hole with its collar and survey, on the server or in the local database.</summary>
        SondajeEnt NewHole(bool online)
        {
            // One id ties the hole, collar and survey together and also names the hole: its first
            // 8 hex digits give a name like DDH-S3-1a2b3c4d, so each test gets a hole of its own.
            var id = Guid.NewGuid();
            var hole = new SondajeEnt { iIdSondaje = id, iIdSede = 1, iIdProyecto = Proyecto, vSondaje = "DDH-S3-" + id.ToString("N").Substring(0, 8), fProfundidadPlaneada = 100, fVersion = 1, bIsActual = true, bActivo = true, vUsuarioCreacion = "geologo1", dFechaCreacion = DateTime.Now, SendTask = 1, Status = true };
            var collar = new SondajeCollarEnt { iIdSondajeCollar = Guid.NewGuid(), iIdSondaje = id, fEste = 812000, fNorte = 8654000, fCota = 3400, fAzimuth = 90, fDip = -60, fVersion = 1, bActivo = true };
            var survey = new SondajeSurveyEnt { iIdSondajeSurvey = Guid.NewGuid(), iIdSondaje = id, fProfundidad = 0, fAzimuth = 90, fDip = -60, fVersion = 1, bActivo = true };
            // Online the three records go up in one shipment object through the sync view model,
            // and the test fails unless that call reports success. Offline they are inserted one
            // by one, hole first.
            if (online)
                Assert.True(ConsolePlatform.Run(() => new SynchronizationViewModel(null).ServiceSendDataSondajeVersion(new EnviarSondajesEnt
                {
                    Sede = Variables.CurrentSede, Sondaje = hole,
                    SondajesCollar = new List<SondajeCollarEnt> { collar }, SondajesSurvey = new List<SondajeSurveyEnt> { survey },
                })));
            else
                ConsolePlatform.Run(async () =>
                {
                    await new SqliteServiceSondajeEnt().Insert(hole);
                    await new SqliteServiceSondajeCollarEnt().Insert(collar);
                    await new SqliteServiceSondajeSurveyEnt().Insert(survey);
                });
            // Callers keep this entity to open pages for the hole and to compare iIdSondaje and
            // vSondaje later.
            return hole;
        }

        /// <summary>"N = value" for the input printed right under the label (the numbers move with the toolbar).</summary>
        string Set(string label, object value)
        {
            // Finds the line that is exactly the label once trimmed, then takes the bracketed
            // number that starts the next line; with "Hasta (*)" followed by "[7] ..." and value 1
            // this gives "7 = 1".
            var lines = session.Screen.Split('\n');
            var i = Array.FindIndex(lines, l => l.Trim() == label);
            return System.Text.RegularExpressions.Regex.Match(lines[i + 1], @"^\[(\d+)\]").Groups[1].Value + " = " + value;
        }

        /// <summary>"select N 0" for the list shown.</summary>
        string FirstRow() => "select " + System.Text.RegularExpressions.Regex.Match(session.Screen, @"\[(\d+)\] grid").Groups[1].Value + " 0";

        /// <summary>The assay form of a new sample: the type, the number typed with the reader off, then the given fields; saves and returns what it showed.</summary>
        string AddSample(string tipo, long numero, params (string label, object value)[] fields)
        {
            // The wait lets the new form open before its type picker is selected; the type is
            // chosen before the number and the other fields are entered.
            Do("tap Agregar", "wait 2", "select ddlTipoMuestra " + tipo, "ToggledBarCode = off", "entryBardCode = " + numero);
            // Standards also need a QAQC reference chosen; OREAS-501 is the one picked for every
            // standard here.
            if (tipo == "Estándar")
                Do("select ddlTipoQAQC OREAS-501");
            Fill(fields);
            return Do("tap Guardar");
        }

        /// <summary>
        /// Applies each (label, value) pair in order through Set, which reads the screen afresh
        /// each time, so a field that moved after an earlier entry is still found.
        /// </summary>
        void Fill(params (string label, object value)[] fields)
        {
            foreach (var (label, value) in fields)
                Do(Set(label, value));
        }

        /// <summary>
        /// Required fields are printed with the " (*)" suffix, and Set compares whole trimmed
        /// lines, so the suffix must be part of the label.
        /// </summary>
        static string Desde => Idiomas.TitDesde + " (*)";
        static string Hasta => Idiomas.TitHasta + " (*)";

        /// <summary>
        /// GetHashCode % 80000000 lies in -79999999..79999999, Abs makes it 0..79999999, and adding
        /// 10000000 gives an eight-digit number from 10000000 to 89999999; n + 2 stays eight digits
        /// too.
        /// </summary>
        static long NewNumber() => 10000000 + Math.Abs(Guid.NewGuid().GetHashCode() % 80000000);

        [Fact]
        public void SamplesDuplicatesAndStandardsAreAddedToAHoleOnline()
        {
            SignIn(online: true);
            var hole = NewHole(online: true);
            var n = NewNumber();
            Open(() => new ListEnvioSondajesAssayPage(hole));

            // A core sample from 0 to 1 m; the alert text is checked before OK closes it.
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitAssay), AddSample("Muestra de sondaje", n, (Desde, 0), (Hasta, 1)));
            // After OK the list shows the sample as "number | from | to".
            Assert.Matches(n + @" \| 0 \| 1", Do("OK", "wait 2"));
            // The field duplicate names the first sample as its original, so n must already be
            // saved.
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitAssay), AddSample("Duplicado de campo", n + 1, (Idiomas.TitOriginal + " (*)", n)));
            Do("OK", "wait 2");
            // The standard refers to n as its preceding sample.
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitAssay), AddSample("Estándar", n + 2, (Idiomas.TitMuestraPrecedente + " (*)", n)));
            Do("OK", "wait 2");

            var server = new ProcessAllDataServer();
            // Single also proves the server holds exactly one record under each number.
            var muestra = ConsolePlatform.Run(() => server.GetValidateMuestra(Variables.CurrentSede, n.ToString(), "es-PE")).Single();
            Assert.Equal(hole.iIdSondaje, muestra.IIdSondaje);
            var duplicado = ConsolePlatform.Run(() => server.GetValidateMuestra(Variables.CurrentSede, (n + 1).ToString(), "es-PE")).Single();
            // Duplicates and standards are stored as control samples in the MuestraControl table,
            // each with the type id asserted here.
            Assert.Equal(("MuestraControl", 8L), (duplicado.VTabla, (long)duplicado.IIdTipoMuestra));
            var estandar = ConsolePlatform.Run(() => server.GetValidateMuestra(Variables.CurrentSede, (n + 2).ToString(), "es-PE")).Single();
            Assert.Equal(("MuestraControl", 12L), (estandar.VTabla, (long)estandar.IIdTipoMuestra));
        }

        [Fact]
        public void SampleNumbersAndLengthsAreCheckedOnline()
        {
            SignIn(online: true);
            var hole = NewHole(online: true);
            Open(() => new ListEnvioSondajesAssayPage(hole));
            // A 1.5 m interval is rejected as too long, and below, 0.2 m as too short; the form
            // stays open after OK, so only Hasta is changed between tries.
            Assert.Contains(Idiomas.MsgDiferenciaTramoMax, AddSample("Muestra de sondaje", NewNumber(), (Desde, 0), (Hasta, 1.5)));
            Assert.Contains(Idiomas.MsgDiferenciaTramoMin, Do("OK", Set(Hasta, 0.2), "tap Guardar"));
            // 300001 is a card of the seed data.
            Assert.Contains(string.Format(Idiomas.MsgMuestraYaExiste, "300001", "Tarjeta"), Do("OK", "entryBardCode = 300001", Set(Hasta, 1), "tap Guardar"));
            Do("OK");
        }

        [Fact]
        public void OfflineSamplesAreStoredAndAControlInAShipmentRangeIsLinkedToIt()
        {
            SignIn(online: false);
            var hole = NewHole(online: false);
            var n = NewNumber();
            var despacho = Guid.NewGuid();
            // A shipment range n+1..n+9 is written straight into the local database; the duplicate
            // numbered n + 1 falls inside it, while n itself lies outside, which the final
            // assertions rely on.
            ConsolePlatform.Run(() => new SQLite.SQLiteAsyncConnection(DependencyService.Get<IPathService>().GetDatabasePath()).InsertAsync(new DespachoTramoEnt { iIdDespachoTramo = Guid.NewGuid(), iIdDespacho = despacho, iDesde = n + 1, iHasta = n + 9, iNumeroSaco = 1, bActivo = true, dFechaCreacion = DateTime.Now }));
            Open(() => new ListEnvioSondajesAssayPage(hole));

            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitAssay), AddSample("Muestra de sondaje", n, (Desde, 0), (Hasta, 1)));
            Assert.Matches(n + @" \| 0 \| 1", Do("OK", "wait 2"));
            // Saving n again, now 1-2 m, is refused because n already exists in this hole. The " -
            // {4}" part is cut from the message and the fourth argument left empty, so the
            // expected text matches the shown one.
            Assert.Contains(string.Format(Idiomas.MsgMuestraYaExisteTramo.Replace(" - {4}", ""), n, "Muestra de sondaje", hole.vSondaje, ""), AddSample("Muestra de sondaje", n, (Desde, 1), (Hasta, 2)));
            // The refused form stays open after OK and is reused: the type becomes field duplicate
            // and the number n + 1.
            Do("OK", "select ddlTipoMuestra Duplicado de campo", "entryBardCode = " + (n + 1));
            Fill((Idiomas.TitOriginal + " (*)", n));
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitAssay), Do("tap Guardar"));
            Do("OK", "wait 2");

            var muestra = ConsolePlatform.Run(() => new SqliteServiceMuestraEnt().Get(new MuestraEnt { vMuestra = n.ToString() }));
            Assert.Equal((hole.iIdSondaje, 0.0, 1.0), (muestra.iIdSondaje, muestra.fDesde, muestra.fHasta));
            var duplicado = ConsolePlatform.Run(() => new SqliteServiceMuestraControlEnt().GetByMuestra((n + 1).ToString()));
            // The duplicate's control row points at sample n, carries the shipment whose range
            // holds n + 1, and has the same control type id as online.
            Assert.Equal((muestra.iIdMuestra, (Guid?)despacho, 8L), (duplicado.iIdMuestra, duplicado.iIdDespacho, duplicado.iIdTipoMuestraControl));
        }

        /// <summary>A 120×60 red image with a blue lower half, in the data folder.</summary>
        static string CoreImage()
        {
            // Overwritten on every call; the photo record keeps only the file name, core.png, as
            // checked later.
            var png = Path.Combine(AppHost.DataFolder, "core.png");
            using (var bmp = new SKBitmap(120, 60))
            using (var canvas = new SKCanvas(bmp))
            {
                canvas.Clear(SKColors.Red);
                // The rectangle covers rows 30-60, so the top half stays red and the bottom half
                // turns blue, matching the two cuts AddPhoto enters.
                canvas.DrawRect(new SKRect(0, 30, 120, 60), new SKPaint { Color = SKColors.Blue });
                using (var img = SKImage.FromBitmap(bmp))
                using (var data = img.Encode(SKEncodedImageFormat.Png, 100))
                    File.WriteAllBytes(png, data.ToArray());
            }
            return png;
        }

        /// <summary>Adds a 0-2 m photo cut in two core rows (red above, blue below) through the photo list.</summary>
        void AddPhoto(SondajeEnt hole)
        {
            Open(() => new ListEnvioSondajesFotoPage(hole));
            // The file path answers the image picker; each partition is four numbers, and these
            // two cut the 120×60 image into its red top and blue bottom halves.
            Do("tap Agregar", "wait 2", "tap Abrir imagen", CoreImage(), "editorParticiones = 0,0,120,30;0,30,120,30");
            Fill((Hasta, 2));
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitFoto), Do("tap Guardar"));
            // The list row shows the photo's 0 to 2 m interval.
            Assert.Contains("0 | 2", Do("OK", "wait 2"));
        }

        static void AssertPartitions(IEnumerable<SondajeFotoParticionEnt> particiones, params SKColor[] colores)
        {
            // Ordered by iTestigo, so position i should hold core row i + 1.
            var lista = particiones.OrderBy(x => x.iTestigo).ToList();
            Assert.Equal(colores.Length, lista.Count);
            for (int i = 0; i < lista.Count; i++)
            {
                using (var bmp = SKBitmap.Decode(lista[i].vbFotoTestigo))
                {
                    Assert.Equal((120, 30), (bmp.Width, bmp.Height));
                    // The centre pixel is compared to the expected colour within 20 on red and
                    // blue, leaving room for image encoding.
                    var c = bmp.GetPixel(60, 15);
                    Assert.True(Math.Abs(c.Red - colores[i].Red) < 20 && Math.Abs(c.Blue - colores[i].Blue) < 20, c.ToString());
                }
                // Partitions split the photo's 2 m evenly by count: with two, row 1 is 0-1 m and
                // row 2 is 1-2 m. The fixed 2.0 ties this check to photos made by AddPhoto.
                Assert.Equal((i + 1L, i * 2.0 / lista.Count, (i + 1) * 2.0 / lista.Count), (lista[i].iTestigo, lista[i].fDesde, lista[i].fHasta));
            }
        }

        [Fact]
        public void CorePhotoWithItsPartitionsIsAddedEditedAndDeletedOffline()
        {
            SignIn(online: false);
            var hole = NewHole(online: false);
            AddPhoto(hole);
            // GetBySondaje must return exactly one photo for the new hole.
            var foto = ConsolePlatform.Run(() => new SqliteServiceSondajeFotoEnt().GetBySondaje(hole.iIdSondaje.Value)).Single();
            Assert.Equal(("core.png", 0.0, 2.0), (foto.vRutaFoto, foto.fDesde, foto.fHasta));
            AssertPartitions(ConsolePlatform.Run(() => new SqliteServiceSondajeFotoParticionEnt().GetBySondajeFoto(foto.iIdSondajeFoto)), SKColors.Red, SKColors.Blue);

            // Opening the first row shows the stored partitions back in the editor.
            Assert.Contains("0,0,120,30;0,30,120,30", Do(FirstRow(), "wait 2"));
            // Only the blue bottom half is kept, while the interval shrinks to 0-1.5 m below.
            Do("editorParticiones = 0,30,120,30");
            Fill((Hasta, 1.5), (Idiomas.TitObservacion, "editada"));
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitFoto), Do("tap Guardar"));
            Assert.Contains("0 | 1.5", Do("OK", "wait 2"));
            foto = ConsolePlatform.Run(() => new SqliteServiceSondajeFotoEnt().GetBySondaje(hole.iIdSondaje.Value)).Single();
            Assert.Equal("editada", foto.vObservacion);
            var particion = ConsolePlatform.Run(() => new SqliteServiceSondajeFotoParticionEnt().GetBySondajeFoto(foto.iIdSondajeFoto)).Single();
            // The single partition becomes core row 1 and spans the whole new interval.
            Assert.Equal((1L, 0.0, 1.5), (particion.iTestigo, particion.fDesde, particion.fHasta));

            Do(FirstRow(), "wait 2");
            Assert.Contains(string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitFoto), Do("tap Eliminar"));
            // After confirming with "si" the list is empty.
            Assert.Contains("0 rows", Do("si", "wait 2"));
            Assert.Empty(ConsolePlatform.Run(() => new SqliteServiceSondajeFotoEnt().GetBySondaje(hole.iIdSondaje.Value)));
            // Deleting the photo also removes its partitions from the local database.
            Assert.Empty(ConsolePlatform.Run(() => new SqliteServiceSondajeFotoParticionEnt().GetBySondaje(hole.iIdSondaje.Value)));
        }

        [Fact]
        public void CorePhotoWithItsPartitionsIsAddedEditedAndDeletedOnline()
        {
            SignIn(online: true);
            var hole = NewHole(online: true);
            var server = new ProcessAllDataServer();
            AddPhoto(hole);
            AssertPartitions(ConsolePlatform.Run(() => server.GetAllSondajeFotoParticion(Variables.CurrentSede, hole.iIdSondaje.ToString(), null, "es-PE")), SKColors.Red, SKColors.Blue);

            Assert.Contains("0,0,120,30;0,30,120,30", Do(FirstRow(), "wait 2"));
            // The same halves in reverse order: the blue half becomes core row 1 and the red one
            // row 2, so partitions are numbered in editor order, as the next check expects.
            Do("editorParticiones = 0,30,120,30;0,0,120,30");
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitFoto), Do("tap Guardar"));
            Do("OK", "wait 2");
            AssertPartitions(ConsolePlatform.Run(() => server.GetAllSondajeFotoParticion(Variables.CurrentSede, hole.iIdSondaje.ToString(), null, "es-PE")), SKColors.Blue, SKColors.Red);

            Do(FirstRow(), "wait 2");
            Assert.Contains(string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitFoto), Do("tap Eliminar"));
            Assert.Contains("0 rows", Do("si", "wait 2"));
            // Both the photo and its partitions are gone from the server.
            Assert.Empty(ConsolePlatform.Run(() => server.GetAllSondajeFoto(Variables.CurrentSede, hole.iIdSondaje.ToString(), "es-PE")));
            Assert.Empty(ConsolePlatform.Run(() => server.GetAllSondajeFotoParticion(Variables.CurrentSede, hole.iIdSondaje.ToString(), null, "es-PE")));
        }
    }
}
