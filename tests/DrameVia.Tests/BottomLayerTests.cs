/*
 * Calls the layer under the pages directly, with no screen scripts: the SQLite services, the
 * embedded site list, the seed's stored password, the UTM converter and the spreadsheet writer.
 * Async service calls go through ConsolePlatform.Run, and the assertions read the value it
 * returns. Written files are looked for under AppHost.DataFolder, and the seed is read from
 * AppHost.SeedPath.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Platform.Console;
using Xunit;

namespace DrameVia.Tests
{
    /// <summary>The layer under the pages: local tables, password decoding, UTM, spreadsheets.</summary>
    public class BottomLayerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test calls Init, and AppHost's
        /// started flag keeps it from running twice.
        /// </summary>
        public BottomLayerTests() => AppHost.Init();

        [Fact]
        public void SqliteServiceUpsertsOnTheKeyAndFindsRowsByHole()
        {
            var sondajes = new SqliteServiceSondajeEnt();
            var collars = new SqliteServiceSondajeCollarEnt();
            var id = Guid.NewGuid();
            ConsolePlatform.Run(async () =>
            {
                sondajes.CreateDatabaseAsync();
                collars.CreateDatabaseAsync();
                await sondajes.Insert(new SondajeEnt { iIdSondaje = id, vSondaje = "DDH-T-01", fProfundidadPlaneada = 100 });
                // The second Insert reuses the same iIdSondaje with a depth of 250. The asserts
                // expect one row holding 250, so Insert replaces the row on its key rather than
                // adding one.
                await sondajes.Insert(new SondajeEnt { iIdSondaje = id, vSondaje = "DDH-T-01", fProfundidadPlaneada = 250 });
                await collars.Insert(new SondajeCollarEnt { iIdSondajeCollar = Guid.NewGuid(), iIdSondaje = id, fEste = 1 });
                // This collar belongs to another hole, so GetBySondaje(id) must leave it out and
                // return only the collar with fEste 1.
                await collars.Insert(new SondajeCollarEnt { iIdSondajeCollar = Guid.NewGuid(), iIdSondaje = Guid.NewGuid(), fEste = 2 });
            });

            var all = ConsolePlatform.Run(() => sondajes.GetAll()).Where(s => s.iIdSondaje == id).ToList();
            Assert.Single(all);
            Assert.Equal(250, all[0].fProfundidadPlaneada);
            ConsolePlatform.Run(() => sondajes.Remove(all[0])); // a hole with no project, which the app never stores, breaks the offline search
            var byHole = ConsolePlatform.Run(() => collars.GetBySondaje(id));
            Assert.Equal(1.0, Assert.Single(byHole).fEste);
        }

        [Fact]
        public void DataLoaderReadsTheEmbeddedSites()
        {
            var sedes = new DrameVia.Common.DataLoader().LoadXmlSedes();
            // The order matters: index 1 is SUR, whose vCadenaSeguridad and iIdSede of 2 are
            // checked next.
            Assert.Equal(new[] { "NOR", "SUR" }, sedes.Select(s => s.vAbreviatura));
            Assert.Equal("SEDE_SUR_SEG", sedes[1].vCadenaSeguridad);
            Assert.Equal(2, sedes[1].iIdSede);
        }

        [Fact]
        public void StoredPasswordOfTheSeedDecrypts()
        {
            var seed = JObject.Parse(File.ReadAllText(AppHost.SeedPath));
            // The geologo1 user's vClave is stored encoded, and DecryptString must give back its
            // plain text.
            var user = seed["SistemaUsuario"].First(u => (string)u["vUsuario"] == "geologo1");
            Assert.Equal("Geologo2024", Encryptation.DecryptString((string)user["vClave"]));
        }

        [Fact]
        public void UtmOnTheCentralMeridianAndAcrossTheEquator()
        {
            // WGS 84; at 45 degrees the meridian arc is 4 984 944.378 m, scaled by 0.9996.
            var geo = new LatLngUTMConverterDatum("WGS 84", 6378137.0, 6356752.314245);
            // A longitude of -75 is a UTM central meridian, so the easting is exactly the 500 000
            // m false easting.
            var north = geo.convertLatLngToUtm(45, -75);
            Assert.Equal(500000.0, north.Easting, 3);
            Assert.Equal(4982950.40, north.Northing, 1);
            // South of the equator UTM adds a 10 000 000 m false northing, so the mirrored point's
            // northing is 5 017 049.60.
            var south = geo.convertLatLngToUtm(-45, -75);
            Assert.Equal(10000000.0 - 4982950.40, south.Northing, 1);
            var east = geo.convertLatLngToUtm(-12.05, -77.04);
            Assert.InRange(east.Easting, 270000, 290000);
            Assert.InRange(east.Northing, 8660000, 8680000);
        }

        [Fact]
        public void ExcelUtilWritesASpreadsheetThatReadsBack()
        {
            var rows = new List<ExpandoObject>();
            foreach (var (code, depth) in new[] { ("DDH-1", "120.5"), ("DDH-2", "80") })
            {
                dynamic row = new ExpandoObject();
                row.Sondaje = code;
                row.Profundidad = depth;
                rows.Add(row);
            }
            Assert.True(ConsolePlatform.Run(() => new ExcelUtil().GenerateSpreadsheet(null, "RptPrueba", rows)));

            // Single needs exactly one RptPrueba_ file in the storage folder, so no other test may
            // write this report.
            var file = Directory.GetFiles(Path.Combine(AppHost.DataFolder, "storage"), "RptPrueba_*.xlsx").Single();
            using (var book = new XLWorkbook(file))
            {
                var sheet = book.Worksheet(1);
                // Row 1 holds the property names as headers and rows 2 and 3 hold the records in
                // list order. So cell (3,1) is the second code, and cell (2,2) is the first depth,
                // still the text "120.5".
                Assert.Equal("Sondaje", sheet.Cell(1, 1).GetString());
                Assert.Equal("DDH-2", sheet.Cell(3, 1).GetString());
                Assert.Equal("120.5", sheet.Cell(2, 2).GetString());
            }
        }
    }
}
