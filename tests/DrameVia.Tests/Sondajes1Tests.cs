/*
 * Drives the drill-hole screens through the console session: the search grid, creating, editing
 * and deleting a hole's header, and the collar, survey, characteristic and logged-interval
 * sub-screens chosen in the options picker. Fields are addressed by the bracketed target numbers
 * the console prints, found by Num and After in the current screen text. Each test makes a hole
 * with a fresh random code, so runs and tests do not collide. Results are then read back either
 * from the server through ProcessAllDataServer or from the local SQLite tables, as the online flag
 * says. Ground gives a new hole its collar and depth-0 survey without using the screens, by a sync
 * send online or by local inserts offline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels;
using DrameVia.ViewModels.Base;
using Xamarin.Forms.Platform.Console;
using Xunit;

namespace DrameVia.Tests
{
    /// <summary>
    /// Drill holes I: the search, the hole's header page (EnvioSondajeIDPage), collar, survey,
    /// characteristics and logged intervals, reached through the options picker, online and offline.
    /// </summary>
    public class Sondajes1Tests : UiTest
    {
        /// <summary>Number of the first screen target whose line contains the text.</summary>
        string Num(string text) => Regex.Match(session.Screen.Split('\n').First(l => l.Contains(text) && l.TrimStart().StartsWith("[")), @"\[(\d+)\]").Groups[1].Value;

        /// <summary>Number of the target on the line after the label.</summary>
        string After(string label)
        {
            // The label must start a line exactly, and the target is read from the next line. If
            // no line starts with the label, FindIndex gives -1 and the first screen line is read
            // instead.
            var lines = session.Screen.Split('\n').ToList();
            return Regex.Match(lines[lines.FindIndex(l => l.StartsWith(label)) + 1], @"\[(\d+)\]").Groups[1].Value;
        }

        /// <summary>
        /// Eight upper-case hex digits of a new GUID, for example DDH-S1-3F9A0C12. The search
        /// test's Substring(4) drops the DDH- prefix.
        /// </summary>
        static string NewCode() => "DDH-S1-" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();

        /// <summary>Signs in as geologo1 in Spanish (the labels looked up are Spanish) and opens the drill-hole search (offline after the master tables are downloaded).</summary>
        void OpenSearch(bool online)
        {
            // UiTest's SignIn with spanish: true, so the labels matched below are found.
            SignIn(online, spanish: true);
            Assert.Contains("gridSondajes", Do("tap btnSondaje"));
        }

        /// <summary>Agregar on the search, the header filled in and saved; returns the alert shown.</summary>
        string CreateHole(string code, string plannedDepth = "120")
        {
            // Chooses the first origin and first drilling company and the second objective, by
            // list index.
            Do("tap Agregar", "entryBardCode = " + code, "select ddlOrigen 0", "select ddlObjetivo 1", "select ddlCiaPerforadora 0");
            // Planned depth has no automation id, so its entry is the target printed under its
            // label.
            Do(After("Prof. planeada") + " = " + plannedDepth);
            var shown = Do("tap Guardar");
            // Closes the alert so later commands act on the page, while its text is still returned
            // to the caller.
            Do("Ok");
            return shown;
        }

        /// <summary>Chooses a sub-screen of the hole in the options picker.</summary>
        string Option(string name) => Do(Num("1 Collar") + " = " + name);

        /// <summary>
        /// GetSondaje returns a list. FirstOrDefault gives null once the hole is deleted, which the
        /// delete test checks.
        /// </summary>
        static SondajeEnt ServerHole(string code) =>
            ConsolePlatform.Run(() => new ProcessAllDataServer().GetSondaje(Variables.CurrentSede, code, "es-PE")).FirstOrDefault();

        /// <summary>
        /// Reads every local hole and matches by code, so a repeated code would give the first one
        /// stored.
        /// </summary>
        static SondajeEnt LocalHole(string code) =>
            ConsolePlatform.Run(() => new SqliteServiceSondajeEnt().GetAll()).FirstOrDefault(s => s.vSondaje == code);

        /// <summary>Gives the hole a collar and a depth-0 survey (sub-screens that log intervals require them).</summary>
        static void Ground(string code, bool online)
        {
            // The hole must already exist. A null here throws when the collar reads iIdSondaje.
            var hole = online ? ServerHole(code) : LocalHole(code);
            var collar = new SondajeCollarEnt { iIdSondajeCollar = Guid.NewGuid(), iIdSondaje = hole.iIdSondaje, iIdTipoCoordenada = 1, fEste = 1, fNorte = 1, fCota = 1, fAzimuth = 90, fDip = -60, fVersion = 1, bActivo = true, vUsuarioCreacion = "geologo1", dFechaCreacion = DateTime.Now };
            var survey = new SondajeSurveyEnt { iIdSondajeSurvey = Guid.NewGuid(), iIdSondaje = hole.iIdSondaje, fProfundidad = 0, fAzimuth = 90, fDip = -60, fVersion = 1, bActivo = true, vUsuarioCreacion = "geologo1", dFechaCreacion = DateTime.Now };
            if (online)
            {
                hole.Status = true;
                var unit = new EnviarSondajesEnt { Sede = Variables.CurrentSede, Sondaje = hole, SondajesCollar = new List<SondajeCollarEnt> { collar }, SondajesSurvey = new List<SondajeSurveyEnt> { survey } };
                // Sends hole, collar and survey as one unit through the sync view model the app
                // itself uses. The call reports success as a bool.
                Assert.True(ConsolePlatform.Run(() => new SynchronizationViewModel(null).ServiceSendDataSondajeVersion(unit)));
            }
            else
                ConsolePlatform.Run(async () =>
                {
                    await new SqliteServiceSondajeCollarEnt().Insert(collar);
                    await new SqliteServiceSondajeSurveyEnt().Insert(survey);
                });
        }

        [Fact]
        public void SearchFindsAHoleByDateByHoleAndByProject()
        {
            OpenSearch(online: true);
            var code = NewCode();
            Assert.Contains(Idiomas.MsgSondajeIDGuardarOk, CreateHole(code));
            Do("tap Inicio", "tap btnSondaje");
            // LoadUntil, from UiTest, waits until the new code shows in the grid.
            Assert.Contains(code, LoadUntil(code));

            // Switches the filter to hole code and types the code without DDH-, so part of the
            // code finds exactly one record.
            Do(Num("choice") + " = " + Idiomas.TitSondaje);
            var found = Do(After(Idiomas.TitSondaje + ":") + " = " + code.Substring(4));
            Assert.Contains(code, found);
            Assert.Contains(Idiomas.TitRegistrosEncontrados + ": 1", found);

            // Picking the project starts a search the setter does not await (so the console does
            // not wait for it): wait until the page is no longer busy.
            Do(Num("choice") + " = " + Idiomas.TitProyecto, After(Idiomas.TitProyecto + ":") + " = Proyecto Norte Uno");
            // Pumps the console until the view model reports it is no longer busy, so the grid
            // reflects the project search.
            ConsolePlatform.RunUntil(() => !((BaseViewModel)session.CurrentPage.BindingContext).IsBusy);
            Assert.Contains(code + " | Proyecto Norte Uno", LoadUntil(code));

            Do(Num("choice") + " = " + Idiomas.TitFecha, "tap DateLabelInit");
            // A start date three days after today is refused with the date alert.
            Assert.Contains(Idiomas.MsgValidacionFechaHasta, Do(DateTime.Today.AddDays(3).ToString("yyyy-MM-dd")));
            Do("Ok");
        }

        [Fact]
        public void HoleIsCreatedEditedAndDeletedOnTheServer()
        {
            OpenSearch(online: true);
            var code = NewCode();
            Do("tap Agregar");
            // An empty header is refused before anything is sent, and the page is left by going
            // back home.
            Assert.Contains(Idiomas.MsgIngresarSondaje, Do("tap Guardar"));
            Do("Ok", "tap Inicio", "tap btnSondaje");

            Assert.Contains(Idiomas.MsgSondajeIDGuardarOk, CreateHole(code, "150"));
            // The hole-number label followed by the code on the next line shows the page stayed on
            // the saved hole.
            Assert.Matches("N° de sondaje: *\n" + code, session.Screen);
            Assert.Equal(150, ServerHole(code).fProfundidadPlaneada);
            Do("tap Inicio", "tap btnSondaje");
            // Saving the same code again is refused as existing.
            Assert.Contains(Idiomas.MsgSondajeYaExiste, CreateHole(code));

            // Opened from the search, the header shows the stored code and planned depth, and the
            // dashboard its plan bar.
            Do("tap Inicio", "tap btnSondaje");
            LoadUntil(code);
            // Opening the row from the grid loads the stored header. Its planned-depth entry shows
            // 150, and the dashboard shows the plan bar and zero samples.
            var edit = Do("select gridSondajes " + code);
            Assert.Contains("entryBardCode: \"" + code + "\"", edit);
            Assert.Matches("entry: \"150\"", edit);
            Assert.Contains(code + "(" + Idiomas.TitPlan + ")", edit);
            Assert.Contains(Idiomas.TitMuestras + ": 0", edit);
            // Raises the planned depth to 180 and checks that the server copy changed.
            Do(After("Prof. planeada") + " = 180", "tap Guardar", "Ok");
            Assert.Equal(180, ServerHole(code).fProfundidadPlaneada);

            Assert.Contains(Idiomas.MsgConfirmaEliminarSondaje, Do("tap Eliminar"));
            // "si" confirms the delete prompt. The hole is then gone from the server.
            Do("si");
            Assert.Null(ServerHole(code));
        }

        [Fact]
        public void OfflineHoleIsStoredLocallyAndARepeatedCodeIsRefused()
        {
            OpenSearch(online: false);
            var code = NewCode();
            Assert.Contains(Idiomas.MsgSondajeIDGuardarOk, CreateHole(code));
            // Offline, the header goes only to SQLite.
            Assert.NotNull(LocalHole(code));
            Do("tap Inicio", "tap btnSondaje");
            Assert.Contains(Idiomas.MsgSondajeYaExiste, CreateHole(code));
            // Exactly one local row with this code shows the refused save wrote nothing.
            Assert.Single(ConsolePlatform.Run(() => new SqliteServiceSondajeEnt().GetAll()), s => s.vSondaje == code);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CollarChecksTheAzimuthAndGivesTheHoleItsPosition(bool online)
        {
            OpenSearch(online);
            var code = NewCode();
            CreateHole(code);
            Option("Collar");
            Do("tap Agregar", "select ddlTipoCoordenada 0");
            // Coordinates and dip are typed into the targets under each label. An azimuth of 400
            // is outside 0 to 360 and is refused with that range.
            Do(After("Este") + " = 812000.5", After("Norte") + " = 8650000.25", After("Elevación") + " = 3400", After("Dip") + " = -60");
            Do(After("Azimuth") + " = 400");
            Assert.Contains(string.Format(Idiomas.MsgValidaCampoRangoPermitido, Idiomas.TitAzimuth, 0, 360), Do("tap Guardar"));
            Do("Ok", After("Azimuth") + " = 45");
            // 45 is accepted.
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitCollar), Do("tap Guardar"));
            Do("Ok");
            var hole = online ? ServerHole(code) : LocalHole(code);
            // Saving the collar copies easting and elevation onto the hole. It also adds a depth-0
            // survey with the collar's azimuth, checked below.
            Assert.Equal(812000.5, hole.fEste);
            Assert.Equal(3400, hole.fCota);
            // Online the survey comes from the server by hole id, offline from SQLite.
            var survey = online ? ConsolePlatform.Run(() => new ProcessAllDataServer().GetAllSondajeSurvey(Variables.CurrentSede, hole.iIdSondaje.ToString()))
                : ConsolePlatform.Run(() => new SqliteServiceSondajeSurveyEnt().GetBySondaje(hole.iIdSondaje.Value));
            Assert.Contains(survey, s => s.fProfundidad == 0 && s.fAzimuth == 45);

            // A header edit keeps that position.
            Option("Identificación");
            Do(After("Comentario") + " = editado", "tap Guardar", "Ok");
            hole = online ? ServerHole(code) : LocalHole(code);
            // Saving the header again with only a comment changed must not clear the position the
            // collar set.
            Assert.Equal(new double?[] { 812000.5, 3400 }, new[] { hole.fEste, hole.fCota });
            Assert.Equal("editado", hole.vObservacion);
        }

        [Fact]
        public void SurveyDeeperThanThePlannedDepthIsRefused()
        {
            OpenSearch(online: true);
            var code = NewCode();
            CreateHole(code, "150");
            // With a planned depth of 150, a survey at 200 is refused with both depths in the
            // message, and 50 is then accepted.
            Ground(code, online: true);
            Option("Survey");
            Do("tap Agregar");
            Do(After("Azimuth") + " = 46", After("Dip") + " = -61", After("Profundidad") + " = 200");
            Assert.Contains(string.Format(Idiomas.MsgValidaProfundidadSondaje, 200, 150), Do("tap Guardar"));
            Do("Ok", After("Profundidad") + " = 50");
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitSurvey), Do("tap Guardar"));
            Do("Ok");
            var surveys = ConsolePlatform.Run(() => new ProcessAllDataServer().GetAllSondajeSurvey(Variables.CurrentSede, ServerHole(code).iIdSondaje.ToString(), "es-PE"));
            Assert.Contains(surveys, s => s.fProfundidad == 50 && s.fAzimuth == 46);
        }

        [Fact]
        public void CharacteristicIsSavedForTheHole()
        {
            OpenSearch(online: false);
            var code = NewCode();
            CreateHole(code);
            Ground(code, online: false);
            Option("Características");
            Do("tap Agregar");
            // Interval 0 to 30 with the first hole type and diameter.
            Do(After("Desde") + " = 0", After("Hasta") + " = 30", "select ddlTipoSondaje 0", "select ddlDiametro 0");
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitCaracteristica), Do("tap Guardar"));
            // Each list row reads "index: desde | hasta | …", so after Ok the new interval shows
            // as row 0.
            Assert.Contains("0: 0 | 30 |", Do("Ok"));
            var rows = ConsolePlatform.Run(() => new SqliteServiceSondajeCaracteristicaEnt().GetBySondaje(LocalHole(code).iIdSondaje.Value));
            Assert.Contains(rows, r => r.fDesde == 0 && r.fHasta == 30);
        }

        [Fact]
        public void LoggedIntervalIsSavedAndAnOverlapIsRefused()
        {
            OpenSearch(online: true);
            var code = NewCode();
            CreateHole(code);
            Ground(code, online: true);
            Option("Tramo logueado");
            Do("tap Agregar");
            // A logged interval 0 to 40 for geologo1, shown as row 0 once saved.
            Do(After("Desde") + " = 0", After("Hasta") + " = 40", "select ddlGeologo geologo1");
            Assert.Contains(string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitTramoLogueado), Do("tap Guardar"));
            Assert.Contains("0: 0 | 40 | geologo1", Do("Ok"));
            Do("tap Agregar");
            Do(After("Desde") + " = 20", After("Hasta") + " = 50", "select ddlGeologo geologo1");
            // 20 to 50 overlaps 0 to 40. The alert names the interval it crosses, and nothing is
            // saved.
            Assert.Contains(string.Format(Idiomas.MsgValidacionCruceTramos, 0, 40), Do("tap Guardar"));
            Do("Ok");
        }
    }
}
