/*
 * Covers the logging lists of a hole and the versioning of logged topics, each case run online and
 * offline. NewHole builds a hole with its collar, depth-0 survey and lithology rows, and stores
 * them on the server or in SQLite. OpenList signs in, creates the hole and pushes the chosen list
 * page directly, as the options picker would. D runs commands, waits briefly for the page's timers
 * and server calls, and returns an open alert if there is one. Edit fields are addressed by
 * offsets from the first entry's printed number. Stored and Litologia read saved rows back from
 * whichever store the case used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels;
using DrameVia.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Console;
using Xunit;

namespace DrameVia.Tests
{
    /// <summary>
    /// Drill holes II: the logging screens of a hole (lithology, alteration, mineralogy, structure,
    /// breccia, RQD), re-logging and copying a topic between versions, online and offline.
    /// </summary>
    public class Sondajes2Tests : UiTest
    {
        /// <summary>Signs in as geologo1 (offline after the master tables are downloaded).</summary>
        void SignIn(bool online) => Assert.Contains("btnSondaje", base.SignIn(online));

        /// <summary>
        /// A new hole of project PN1 (100 m) with its collar and depth-0 survey and the given
        /// lithology intervals (version, desde, hasta), stored on the server (one send per version,
        /// the last one being the hole's current version) or in the local database.
        /// </summary>
        SondajeEnt NewHole(bool online, params (double version, double desde, double hasta)[] litologia)
        {
            var id = Guid.NewGuid();
            // The hole starts at version 1 with a depth and planned depth of 100 m. The loop below
            // overwrites fVersion.
            var hole = new SondajeEnt
            {
                iIdSondaje = id, iIdSede = Variables.CurrentSede.iIdSede, iIdProyecto = Guid.Parse("94365ad7-e1de-5332-97a6-27609180ce92"),
                vSondaje = "DDH-T2-" + id.ToString("N").Substring(0, 8), fProfundidad = 100, fProfundidadPlaneada = 100,
                fVersion = 1, bIsActual = true, bActivo = true, vUsuarioCreacion = "geologo1", SendTask = 1, Status = true,
                // an old date keeps these holes out of the date search other tests run for today
                dFechaCreacion = new DateTime(2024, 1, 15), dFechaInicio = new DateTime(2024, 1, 15),
            };
            var collar = new SondajeCollarEnt { iIdSondajeCollar = Guid.NewGuid(), iIdSondaje = id, fEste = 1, fNorte = 1, fCota = 1, fAzimuth = 90, fDip = -60, bActivo = true, vUsuarioCreacion = "geologo1", dFechaCreacion = DateTime.Now };
            var survey = new SondajeSurveyEnt { iIdSondajeSurvey = Guid.NewGuid(), iIdSondaje = id, fProfundidad = 0, fAzimuth = 90, fDip = -60, bActivo = true, vUsuarioCreacion = "geologo1", dFechaCreacion = DateTime.Now };
            // One row per (version, desde, hasta) tuple, all with the same lithology.
            var rows = litologia.Select(l => new LogueoLitologiaEnt
            {
                iIdLogueoLitologia = Guid.NewGuid(), iIdSondaje = id, fVersion = l.version, fDesde = l.desde, fHasta = l.hasta,
                iIdLitologia = Guid.Parse("73344473-5366-5ca6-8c6c-12b07e21c7c0"), bActivo = true, vUsuarioCreacion = "geologo1", dFechaCreacion = DateTime.Now,
            }).ToList();
            // Versions to store are those of the rows plus 1, distinct and ascending, so version 1
            // always exists and the highest comes last. For example, rows at versions 1, 1 and 2
            // give 1 then 2, leaving the hole at version 2.
            foreach (var version in rows.Select(r => r.fVersion).Append(1.0).Distinct().OrderBy(v => v))
            {
                // The same hole object is reused, so each send carries that version, and after the
                // loop fVersion is the highest.
                hole.fVersion = version;
                if (online)
                {
                    // Each send carries only the rows of its version, with the same collar and
                    // survey.
                    var unit = new EnviarSondajesEnt
                    {
                        Sede = Variables.CurrentSede, Sondaje = hole, SondajesLogueoLitologia = rows.FindAll(r => r.fVersion == version),
                        SondajesCollar = new List<SondajeCollarEnt> { collar }, SondajesSurvey = new List<SondajeSurveyEnt> { survey },
                    };
                    Assert.True(ConsolePlatform.Run(() => new SynchronizationViewModel(null).ServiceSendDataSondajeVersion(unit)));
                }
            }
            // Offline, the hole is inserted once with the highest version, and every row goes in
            // whatever its version.
            if (!online)
            {
                ConsolePlatform.Run(async () =>
                {
                    await new SqliteServiceSondajeEnt().Insert(hole);
                    await new SqliteServiceSondajeCollarEnt().Insert(collar);
                    await new SqliteServiceSondajeSurveyEnt().Insert(survey);
                    foreach (var row in rows)
                        await new SqliteServiceLogueoLitologiaEnt().Insert(row);
                });
            }
            return hole;
        }

        /// <summary>Lets the page's loads (timers, server calls) finish.</summary>
        void Settle() => ConsolePlatform.RunFor(TimeSpan.FromSeconds(1.5));

        /// <summary>Runs the commands, lets the page settle and returns the open alert or the screen.</summary>
        string D(params string[] commands)
        {
            Do(commands);
            Settle();
            // Pending alerts are joined in order, so a message can be found in any of them. With
            // no alert open, the screen is returned.
            return session.PendingDialogs.Count > 0 ? string.Join("\n", session.PendingDialogs.Select(x => x.Text)) : session.Screen;
        }

        /// <summary>The number printed for the edit page's first entry (Desde); the others follow it.</summary>
        int Desde() => int.Parse(System.Text.RegularExpressions.Regex.Match(session.Screen, @"\[(\d+)\] entry:").Groups[1].Value);

        /// <summary>Signs in, creates a hole and opens one of its log lists, as the options picker does.</summary>
        SondajeEnt OpenList(bool online, Func<SondajeEnt, Page> list, params (double, double, double)[] litologia)
        {
            SignIn(online);
            var hole = NewHole(online, litologia);
            Variables.CurrentPage = string.Empty; // as coming from the hole's header page
            // Pushes onto the main page's navigation stack and runs the console until idle. Settle
            // then gives the page's own loads time to finish.
            ConsolePlatform.Run(() => session.Application.MainPage.Navigation.PushAsync(list(hole)));
            session.RunUntilIdle();
            Settle();
            session.Refresh(); // commands name what the last printed screen shows
            return hole;
        }

        /// <summary>
        /// One read for both stores: the server lambda gets a new ProcessAllDataServer, and the
        /// local one reads SQLite.
        /// </summary>
        static List<T> Stored<T>(bool online, Func<ProcessAllDataServer, System.Threading.Tasks.Task<List<T>>> server, Func<System.Threading.Tasks.Task<List<T>>> local)
            => ConsolePlatform.Run(() => online ? server(new ProcessAllDataServer()) : local());

        /// <summary>
        /// Offline, GetBySondaje returns rows of every version, so they are filtered to the asked
        /// version here.
        /// </summary>
        List<LogueoLitologiaEnt> Litologia(bool online, SondajeEnt hole, double version) =>
            Stored(online, s => s.GetAllLogueoLitologiaVersion(Variables.CurrentSede, hole.iIdSondaje.ToString(), version),
                async () => (await new SqliteServiceLogueoLitologiaEnt().GetBySondaje(hole.iIdSondaje.Value)).FindAll(r => r.fVersion == version));

        /// <summary>
        /// Online, the code must match exactly one hole, or Single throws. Offline, the stored hole
        /// is looked up by the given entity.
        /// </summary>
        double StoredVersion(bool online, SondajeEnt hole) => ConsolePlatform.Run(async () => online
            ? (await new ProcessAllDataServer().GetSondaje(Variables.CurrentSede, hole.vSondaje)).Single().fVersion
            : (await new SqliteServiceSondajeEnt().Get(hole)).fVersion);

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LithologyIntervalIsSavedAndNeedsALithology(bool online)
        {
            var hole = OpenList(online, h => new ListEnvioSondajesLitologiaPage(h));
            D("tap Agregar");
            // e is the Desde target and e+1 is Hasta. Further offsets follow the page's field
            // order.
            int e = Desde();
            // Interval 0 to 10 without a lithology is refused with the select-lithology prompt.
            Assert.Contains(Idiomas.TitSelLitologia, D(e + " = 0", (e + 1) + " = 10", "tap Guardar"));
            D("Ok");
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitLitologia),
                D("select ddlLitologia Andesita", "select ddlSubTipo Porfirítica", "select ddlComposicion Félsica", "tap Guardar"));
            Assert.Contains("0 | 10", D("Ok"));
            // Only version 1 exists, so the saved row is read from there.
            Assert.Single(Litologia(online, hole, 1), r => r.fDesde == 0 && r.fHasta == 10);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AlterationIntervalIsSaved(bool online)
        {
            var hole = OpenList(online, h => new ListEnvioSondajesAlteracionPage(h));
            D("tap Agregar");
            int e = Desde();
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitAlteracion),
                D(e + " = 0", (e + 1) + " = 12", "select ddlAlteracion1 0", "tap Guardar"));
            Assert.Contains("0 | 12", D("Ok"));
            var rows = Stored(online, s => s.GetAllLogueoAlteracionVersion(Variables.CurrentSede, hole.iIdSondaje.ToString(), 1),
                () => new SqliteServiceLogueoAlteracionEnt().GetBySondaje(hole.iIdSondaje.Value));
            Assert.Single(rows, r => r.fDesde == 0 && r.fHasta == 12);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MineralogyIntervalIsSavedAndRefusesAPercentOver100(bool online)
        {
            var hole = OpenList(online, h => new ListEnvioSondajesMineralogiaPage(h));
            D("tap Agregar");
            int e = Desde();
            // Field e+3 is the first mineral's percent. 150 is outside 0 to 100 and is refused
            // with that range.
            Assert.Contains(string.Format(Idiomas.MsgValidaCampoRangoPermitido, "% " + Idiomas.TitMineral + " 1", 0, 100),
                D(e + " = 0", (e + 1) + " = 8", "select ddlMineral1 0", (e + 3) + " = 150", "tap Guardar"));
            D("Ok");
            // Lowered to 40, the same interval saves.
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitMineralogia), D((e + 3) + " = 40", "tap Guardar"));
            Assert.Contains("0 | 8", D("Ok"));
            var rows = Stored(online, s => s.GetAllLogueoMineralogiaVersion(Variables.CurrentSede, hole.iIdSondaje.ToString(), 1),
                () => new SqliteServiceLogueoMineralogiaEnt().GetBySondaje(hole.iIdSondaje.Value));
            Assert.Single(rows, r => r.fDesde == 0 && r.fHasta == 8);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void StructureIntervalIsSaved(bool online)
        {
            var hole = OpenList(online, h => new ListEnvioSondajesEstructuraPage(h));
            D("tap Agregar");
            int e = Desde();
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitEstructura),
                D(e + " = 0", (e + 1) + " = 5", "select ddlTipoEstructura 0", (e + 4) + " = 45", "tap Guardar"));
            Assert.Contains("0 | 5", D("Ok"));
            var rows = Stored(online, s => s.GetAllLogueoEstructuraVersion(Variables.CurrentSede, hole.iIdSondaje.ToString(), 1),
                () => new SqliteServiceLogueoEstructuraEnt().GetBySondaje(hole.iIdSondaje.Value));
            Assert.Single(rows, r => r.fDesde == 0 && r.fHasta == 5);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BrecciaIntervalIsSaved(bool online)
        {
            var hole = OpenList(online, h => new ListEnvioSondajesBrechaPage(h));
            D("tap Agregar");
            int e = Desde();
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitBrecha),
                D(e + " = 0", (e + 1) + " = 6", "select ddlComponente Matriz", "select ddlMineral 0", "select ddlTexturaBrecha 0",
                  "select ddlAlteracion 0", "select ddlIntensidad 0", "tap Guardar"));
            Assert.Contains("0 | 6", D("Ok"));
            var rows = Stored(online, s => s.GetAllSondajeLitBrechaVersion(Variables.CurrentSede, hole.iIdSondaje.ToString(), 1),
                () => new SqliteServiceLogueoLitologiaBrechaEnt().GetBySondaje(hole.iIdSondaje.Value));
            Assert.Single(rows, r => r.fDesde == 0 && r.fHasta == 6);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RqdIntervalIsSavedAndRefusesARecoveryThatIsNotANumber(bool online)
        {
            var hole = OpenList(online, h => new ListEnvioSondajesRqdPage(h));
            D("tap Agregar");
            int e = Desde();
            // "abc" in recovery (e+2) is refused as not numeric.
            Assert.Contains(string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitRecuperacion),
                D(e + " = 0", (e + 1) + " = 3", (e + 2) + " = abc", (e + 4) + " = 2", "tap Guardar"));
            D("Ok");
            // 8 m recovered over 10 m is 80 %; shortened to 3 m it is over 100 % and refused.
            Assert.Contains(string.Format(Idiomas.MsgValidaCampoRangoPermitido, "% " + Idiomas.TitRecuperacion, 0, 100),
                D((e + 1) + " = 10", (e + 2) + " = 8", (e + 1) + " = 3", "tap Guardar"));
            D("Ok");
            // 2.5 m over 3 m is about 83 %, so it is accepted.
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitRQD), D((e + 2) + " = 2.5", "select ddlResistencia Clase 2", "tap Guardar"));
            Assert.Contains("0 | 3", D("Ok"));
            var rows = Stored(online, s => s.GetAllSondajeRQD(Variables.CurrentSede, hole.iIdSondaje.ToString()),
                () => new SqliteServiceSondajeRqdEnt().GetBySondaje(hole.iIdSondaje.Value));
            // The resistance class chosen as Clase 2 is stored as 12.
            Assert.Single(rows, r => r.fDesde == 0 && r.fHasta == 3 && r.iValorRqdResistencia == 12);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RelogMakesVersionMaxPlusOneTheActiveOne(bool online)
        {
            // One interval 0 to 10 at version 1.
            var hole = OpenList(online, h => new ListEnvioSondajesLitologiaPage(h), (1, 0, 10));
            Assert.Contains(Idiomas.MsgConfirmarRelogueo, D("tap Reloguear"));
            // "si" confirms the relog. The next interval saved belongs to the new version.
            D("si");
            D("tap Agregar");
            int e = Desde();
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitLitologia),
                D(e + " = 0", (e + 1) + " = 4", "select ddlLitologia Andesita", "select ddlSubTipo Porfirítica", "select ddlComposicion Félsica", "tap Guardar"));
            // The version list now holds both 1 and 2.
            Assert.Contains("{0 1 | 1 2}", D("Ok"));
            // The hole's stored version is max + 1 = 2. Version 2 has only the new 0 to 4 row, and
            // version 1 keeps its 0 to 10 row.
            Assert.Equal(2, StoredVersion(online, hole));
            Assert.Single(Litologia(online, hole, 2), r => r.fHasta == 4);
            Assert.Single(Litologia(online, hole, 1), r => r.fHasta == 10);
            // Offline, the old version's rows are also marked inactive. Only the local database is
            // checked for that.
            if (!online)
                Assert.All(Litologia(false, hole, 1), r => Assert.False(r.bActivo));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CopyTopicBringsTheIntervalsOfAnotherVersion(bool online)
        {
            // Version 1 holds 0–10 and 10–25, and version 2 holds 0–3. The hole ends at version 2,
            // the highest one stored.
            var hole = OpenList(online, h => new ListEnvioSondajesLitologiaPage(h), (1, 0, 10), (1, 10, 25), (2, 0, 3));
            Assert.Contains(Idiomas.MsgConfirmarCopiaTemas, D("tap Copiar tema"));
            D("si");
            // Accepting the copy brings version 1's intervals into version 2.
            Assert.Contains(Idiomas.MsgCopiarDatosOk, D("tap btnAceptar"));
            Assert.Contains("10 | 25", D("Ok"));
            // Version 2 then ends at exactly 10 and 25, so its own 0–3 row is replaced, while
            // version 1 still has its two rows.
            Assert.Equal(new double[] { 10, 25 }, Litologia(online, hole, 2).Select(r => r.fHasta).OrderBy(x => x));
            Assert.Equal(2, Litologia(online, hole, 1).Count);
        }
    }
}
