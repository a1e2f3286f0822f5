/*
 * Tests the synchronisation page in both directions, with the app signed in offline. The upload
 * test inserts records straight into the local database, validates and sends them through the
 * page, then reads the server's database file directly to see what arrived. It also checks the
 * local exported flags. The download test searches the server by project and dates, turns off one
 * topic on a found hole, saves to the local database and checks which related records came down.
 * Master tables are refreshed before each test.
 */
using System;
using System.Linq;
using DrameVia.Helpers;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using Xamarin.Forms.Platform.Console;
using Xunit;

namespace DrameVia.Tests
{
    /// <summary>Sincronización: local → server upload and server → local download.</summary>
    public class SyncTests : UiTest
    {
        static readonly Guid NorteUno = Guid.Parse("94365ad7-e1de-5332-97a6-27609180ce92");

        public SyncTests() : base(MasterTables.BeforeEachTest)
        {
        }

        /// <summary>
        /// A new Store over the server's database file on each use, so every check reads the file
        /// as it is at that moment.
        /// </summary>
        static DrameVia.Server.Store Server => new DrameVia.Server.Store(AppHost.Server.DbPath, null);

        [Fact]
        public void LocalRecordsAreValidatedAndSent()
        {
            // Six upper-case hex characters make the codes of this run's records distinct from
            // earlier runs.
            string k = Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            var sondaje = new SondajeEnt { iIdSondaje = Guid.NewGuid(), vSondaje = "SY-DDH-" + k, iIdProyecto = NorteUno, fVersion = 1, vUsuarioCreacion = "geologo1", dFechaCreacion = DateTime.Now };
            var canal = new CanalEnt { iIdCanal = Guid.NewGuid(), vCanal = "SY-CH-" + k, iIdProyecto = NorteUno, vUsuarioCreacion = "geologo1", dFechaCreacion = DateTime.Now };
            // A channel the server refuses: its code belongs to another channel there.
            var refused = new CanalEnt { iIdCanal = Guid.NewGuid(), vCanal = "CH-NOR-001", iIdProyecto = NorteUno, vUsuarioCreacion = "geologo1", dFechaCreacion = DateTime.Now };
            var despacho = new DespachoEnt { iIdDespacho = Guid.NewGuid(), vDespacho = "SY-D-" + k, iIdProyecto = NorteUno, vUsuarioCreacion = "geologo1", dFechaCreacion = DateTime.Now };
            var tarjeta = new MuestraEnt { iIdMuestra = Guid.NewGuid(), vMuestra = "SYT" + k, iIdTipoMuestra = 1, iIdProyecto = NorteUno, vUsuarioCreacion = "geologo1", dFechaCreacion = DateTime.Now };
            SignIn(online: false);
            ConsolePlatform.Run(async () =>
            {
                // Records other tests left pending are taken as sent, so the lists hold only these.
                var db = new SQLite.SQLiteAsyncConnection(Xamarin.Forms.DependencyService.Get<IPathService>().GetDatabasePath());
                foreach (var table in new[] { "Sondaje", "Canal", "Despacho", "Muestra" })
                    await db.ExecuteAsync("UPDATE " + table + " SET bExportado = 1");
                await new SqliteServiceSondajeEnt().Insert(sondaje);
                await new SqliteServiceCanalEnt().Insert(canal);
                await new SqliteServiceCanalEnt().Insert(refused);
                await new SqliteServiceDespachoEnt().Insert(despacho);
                await new SqliteServiceMuestraEnt().Insert(tarjeta);
                return true;
            });

            // The page lists pending local records, which after the update hold only the records
            // inserted above.
            var page = Do("tap btnSync");
            Assert.Contains(sondaje.vSondaje, page);
            Do("tap Seleccionar todo");
            // Validating everything reports errors because the refused channel is selected too;
            // after OK its code is shown marked incorrect.
            var validated = Do("tap A1");
            Assert.Contains(Idiomas.MsgValidacionConErroresSync, validated);
            var shown = Do("OK");
            Assert.Contains("CH-NOR-001", shown);
            Assert.Contains(Idiomas.TitIncorrectoSync, shown);

            // Send needs every selected record validated: the selection is cleared and the
            // accepted records are picked one by one, then validated again and sent.
            Do("tap Seleccionar todo", "select dataGridSyncSondaje 0", "tap 11", "select dataGridSyncCanal 1", "tap 13", "select dataGridSyncDespacho 0");
            var again = Do("tap A1");
            // With only the accepted records selected, validation passes and A2 then asks for
            // confirmation before sending.
            Assert.Contains(Idiomas.MsgValidacionOKSync, again);
            Do("OK");
            Assert.Contains(Idiomas.MsgConfirmaSincronizacionAServidorSync, Do("tap A2"));
            var sent = Do("si");
            Assert.Contains(Idiomas.MsgSincronizacionOKSync, sent);
            Do("OK");

            // Server rows are checked by code, and the refused channel by its id, since its code
            // already exists there under another channel.
            Assert.Contains(Server.All("Sondaje"), r => (string)r["vSondaje"] == sondaje.vSondaje);
            Assert.Contains(Server.All("Canal"), r => (string)r["vCanal"] == canal.vCanal);
            Assert.DoesNotContain(Server.All("Canal"), r => (string)r["iIdCanal"] == refused.iIdCanal.ToString());
            Assert.Contains(Server.All("Despacho"), r => (string)r["vDespacho"] == despacho.vDespacho);
            Assert.Contains(Server.All("Muestra"), r => (string)r["vMuestra"] == tarjeta.vMuestra);
            // Sent records are marked exported locally; the refused one stays pending.
            Assert.True(ConsolePlatform.Run(() => new SqliteServiceCanalEnt().Get(canal)).bExportado);
            Assert.True(ConsolePlatform.Run(() => new SqliteServiceMuestraEnt().Get(tarjeta)).bExportado);
            Assert.False(ConsolePlatform.Run(() => new SqliteServiceCanalEnt().Get(refused)).bExportado);
        }
    
        [Fact]
        public void ServerRecordsAreSearchedAndDownloaded()
        {
            SignIn(online: false);
            Do("tap btnSync");
            // Sets the direction to server → local, the project, and the same date in both date
            // fields before searching.
            Do("8 = Servidor → Local", "ddlMinaProyecto = Proyecto Norte Uno", "tap 10", "tap 11", "2024-03-01", "tap 12", "2024-03-01");
            var found = Do("tap B1");
            Assert.Contains("DDH-NOR-001", found);

            // The console does not show the grid's template cells, so the hole's Alteración
            // switch is turned off on its row item.
            var vm = (DrameVia.ViewModels.SynchronizationViewModel)session.CurrentPage.BindingContext;
            vm.ItemsSondajeServ.Single(x => x.vSondaje == "DDH-NOR-001").TemaA = false;
            Assert.Contains(Idiomas.MsgConfirmaCargaEnBDLocalSync, Do("tap B2"));
            var saved = Do("si");
            Assert.Contains(Idiomas.MsgDescargaDatosOkSync, saved);
            Do("OK");

            // A seed hole with a fixed id; rows that came down are flagged as exported, like
            // records already sent.
            var hole = ConsolePlatform.Run(() => new SqliteServiceSondajeEnt().Get(new SondajeEnt { iIdSondaje = Guid.Parse("ab192733-9b44-55cb-ab40-4135927cb8fe") }));
            Assert.True(hole.bExportado);
            Assert.NotEmpty(ConsolePlatform.Run(() => new SqliteServiceLogueoLitologiaEnt().GetBySondaje(hole.iIdSondaje.Value)));
            // With its alteration topic off, the hole's lithology logs arrive but none of its
            // alteration logs.
            Assert.Empty(ConsolePlatform.Run(() => new SqliteServiceLogueoAlteracionEnt().GetBySondaje(hole.iIdSondaje.Value)));
            // Channels come down in the same download.
            Assert.NotNull(ConsolePlatform.Run(() => new SqliteServiceCanalEnt().Get(new CanalEnt { vCanal = "CH-NOR-001" })));

            // The offline drill-hole search finds the downloaded hole.
            Do("tap Inicio", "tap btnSondaje", "tap 11");
            var search = Do("12 = DDH-NOR-001", "wait 2", "show");
            // The offline search lists the hole with its project name, read from the local
            // database.
            Assert.Contains("DDH-NOR-001 | Proyecto Norte Uno", search);
        }
    }
}
