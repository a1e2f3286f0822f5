/*
 * Drives the channel screens through UiTest script commands, signed in as geologo1 online or
 * offline. Each test checks what the screens show and what ends up in the local SQLite tables or
 * on the server. Open reaches the channel search, NewChannel and ChannelWith save a header and
 * enter a sub-screen, NewSample adds a sample, and Interval saves a from/to range. Codes and
 * sample numbers are random, so rows kept in the shared data folder and server from other tests
 * don't collide. Local and Server read a channel back by code.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using Xamarin.Forms.Platform.Console;
using Xunit;

namespace DrameVia.Tests
{
    /// <summary>Channel samples: the Canal button's search, header, survey, samples and interval screens, online and offline.</summary>
    public class CanalesTests : UiTest
    {
        /// <summary>
        /// One generator is shared by every test, and NewNumber locks on it because Random is not
        /// thread-safe.
        /// </summary>
        static readonly Random random = new Random();

        /// <summary>Signs in as geologo1 (offline after downloading the master tables) and opens the channel search.</summary>
        void Open(bool online)
        {
            SignIn(online, spanish: true);
            Do("tap btnCanal");
        }

        /// <summary>
        /// "CH-" plus the first 8 hex digits of a new GUID, upper-cased, gives an 11-character code
        /// such as CH-3F2A9C01.
        /// </summary>
        static string NewCode() => "CH-" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();

        /// <summary>
        /// Next excludes its upper bound, so numbers run from 100000000 to 999999998 and always
        /// have nine digits.
        /// </summary>
        static long NewNumber() { lock (random) return random.Next(100000000, 999999999); }

        /// <summary>From the search page: Agregar and a channel with coordinates (method CSUP), saved; returns the save alert.</summary>
        string NewChannel(string code, string este = "812000")
        {
            // Pickers and the code entry are set by control name and the rest by label through
            // Set. Este defaults to 812000, and a negative value exercises the non-negative check.
            Do("tap Agregar", "wait 1", "entryBardCode = " + code, "select ddlMetodoCalculo Coordenadas de superficie", "select ddlOrigen Superficie", "select ddlVeta Veta Ana");
            Set(Idiomas.TitEste, este);
            Set(Idiomas.TitNorte, "8654000");
            Set(Idiomas.TitCota, "3400");
            Set(Idiomas.TitAzimutBuzVeta, "45");
            Set(Idiomas.TitAnguloBuzVeta, "60");
            Set(Idiomas.TitAnchoLabor, "3");
            Set(Idiomas.TitAnchoDeVeta, "1.2");
            return Do("tap Guardar");
        }

        /// <summary>A new channel saved from the search page, then its sub-screen of the options picker; returns its code.</summary>
        string ChannelWith(string option)
        {
            var code = NewCode();
            // A new channel's save alert mentions the collar, and it is checked before Ok
            // dismisses it.
            Assert.Contains(Idiomas.TitCollar, NewChannel(code));
            Do("Ok");
            // Picks an option such as Survey or Assay in the picker labelled TitOpciones, then
            // waits for that sub-screen.
            Do(At(Idiomas.TitOpciones) + " = " + option, "wait 1");
            return code;
        }

        /// <summary>From the sample list: a channel sample of the given number and interval, saved; returns the save alert.</summary>
        string NewSample(long number, string hasta, string litologia = "Andesita", string subtipo = "Porfirítica", string composicion = "FEL - Félsica")
        {
            Do("tap Agregar", "wait 1", "entryBardCode = " + number);
            Set(Idiomas.TitHasta, hasta);
            Do("select ddlLitologia " + litologia, "select ddlSubTipo " + subtipo, "select ddlComposicion " + composicion,
                "select ddlMetodoMuestreo Canal continuo", "select ddlVeta Prospecto principal", "select ddlDestino Laboratorio");
            return Do("tap Guardar");
        }

        string Interval(string desde, string hasta)
        {
            Set(Idiomas.TitDesde, desde);
            Set(Idiomas.TitHasta, hasta);
            return Do("tap Guardar");
        }

        /// <summary>
        /// Gives null once the channel is deleted, which the header test relies on.
        /// </summary>
        CanalEnt Local(string code) => ConsolePlatform.Run(() => new SqliteServiceCanalEnt().Get(new CanalEnt { vCanal = code }));

        /// <summary>
        /// Only an exact code match is kept from the server search results; when there is none the
        /// result is null.
        /// </summary>
        CanalEnt Server(string code) => ConsolePlatform.Run(() => new ProcessAllDataServer().GetCanalSearch(Variables.CurrentSede, code, null, null, null, "es-PE")).FirstOrDefault(c => c.vCanal == code);

        [Fact]
        public void ChannelsAreFoundBySampleDateAndCodeOnlineAndOffline()
        {
            // The same script runs first online, then offline after a Restart.
            foreach (var online in new[] { true, false })
            {
                if (!online)
                {
                    Restart();
                }
                Open(online);
                var code = NewCode();
                var number = NewNumber();
                NewChannel(code);
                Do("Ok");
                Do(At(Idiomas.TitOpciones) + " = Assay");
                NewSample(number, "1");
                Do("Ok", "tap Inicio", "tap btnCanal");
                // The first choice target is the search-mode picker, and its number addresses it
                // in later commands such as "N = Canal".
                var choice = session.LastScreen.Targets.First(t => t.Kind == "choice").Number;
                Assert.Contains(code, LoadUntil(code)); // today's channels, the date search shown first
                // A start date of tomorrow must bring up the MsgValidacionFechaHasta message.
                Do("tap DateLabelInit", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
                Assert.Contains(Idiomas.MsgValidacionFechaHasta, session.LastScreen.Text + output);
                Do("Ok", choice + " = " + Idiomas.TitCanal);
                // Searching with the code minus its "CH-" prefix still finds the channel, and the
                // row also shows its project and vein columns.
                Assert.Contains(code + " | Proyecto Norte Uno | VNA |", Do(At(Idiomas.TitCanal) + " = " + code.Substring(3)));
                Do(choice + " = " + Idiomas.TitMuestra);
                // Searching by the sample number finds the channel the sample was saved under, as
                // a single row.
                var found = Do(At(Idiomas.TitMuestra) + " = " + number);
                Assert.Contains(code, found);
                Assert.Contains("1 rows", found);
                Assert.Contains(Idiomas.TitRegistrosEncontrados + ": 1", found);
            }
        }

        [Fact]
        public void ChannelHeaderIsCheckedSavedEditedAndDeletedOffline()
        {
            Open(online: false);
            // Saving an empty header brings up the TitIngresarCanal alert, and back then no leave
            // the form.
            Assert.Contains(Idiomas.TitIngresarCanal, Do("tap Agregar", "wait 1", "tap Guardar"));
            Do("Ok", "back", "no");
            var code = NewCode();
            // An easting of -5 fails the non-negative check; the same form is then corrected and
            // saved.
            Assert.Contains(string.Format(Idiomas.MsgValidaCampoNoNegativo, Idiomas.TitEste), NewChannel(code, este: "-5"));
            Do("Ok");
            Set(Idiomas.TitEste, "812000");
            Do("tap Guardar", "Ok");
            Assert.Equal(812000, Local(code).fEste);
            Do("back", "no");
            // A second channel with an existing code is refused.
            Assert.Contains(string.Format(Idiomas.MsgValidaCampoYaExiste, Idiomas.TitPrefijoEl, Idiomas.TitCanal), NewChannel(code));
            Do("Ok", "back", "no");
            var choice = session.LastScreen.Targets.First(t => t.Kind == "choice").Number;
            Do(choice + " = " + Idiomas.TitCanal);
            // Row 0 of the result grid opens the found channel for editing.
            Do(At(Idiomas.TitCanal) + " = " + code, "select gridDatos 0", "wait 1");
            Set(Idiomas.TitAlias, "editado");
            Do("tap Guardar", "Ok");
            Assert.Equal("editado", Local(code).vAlias);
            // Confirming the delete with si removes the local row, so Local then returns null.
            Do("tap Eliminar", "si");
            Assert.Null(Local(code));
        }

        [Fact]
        public void SurveyIsSavedOnlineAndARepeatedDepthRefused()
        {
            Open(online: true);
            var code = ChannelWith("Survey");
            // Only azimuth and dip are set. The server ends up with one survey at depth 0, so a
            // depth left untouched is stored as 0.
            Do("tap Agregar", "wait 1");
            Set(Idiomas.TitAzimuth, "120");
            Set(Idiomas.TitDip, "-30");
            Assert.Contains(Idiomas.TitSurvey, Do("tap Guardar"));
            Do("Ok", "tap Agregar", "wait 1");
            Set(Idiomas.TitProfundidad, "0");
            Set(Idiomas.TitAzimuth, "100");
            Set(Idiomas.TitDip, "-10");
            // A second survey at depth 0 is refused, and the server keeps only the first one, with
            // dip -30.
            Assert.Contains(string.Format(Idiomas.MsgValidaCampoYaExiste, Idiomas.TitProfundidad, 0), Do("tap Guardar"));
            Do("Ok");
            var surveys = ConsolePlatform.Run(() => new ProcessAllDataServer().GetAllCanalSurvey(Variables.CurrentSede, Server(code).iIdCanal.ToString(), "es-PE"));
            Assert.Equal(new double?[] { 0 }, surveys.Select(s => (double?)s.fProfundidad));
            Assert.Equal(-30, surveys[0].fDip);
        }

        [Fact]
        public void SamplesProposeTheNextNumberRefuseAUsedOneAndTakeADuplicateOffline()
        {
            Open(online: false);
            ChannelWith("Assay");
            var number = NewNumber();
            Assert.Contains(Idiomas.TitAssay, NewSample(number, "1.5"));
            Do("Ok");
            var muestra = ConsolePlatform.Run(() => new SqliteServiceMuestraEnt().Get(new MuestraEnt { vMuestra = number.ToString() }));
            // A channel sample is expected to be stored with iIdTipoMuestra 2, together with a
            // lithology row tied to both the channel and the sample.
            Assert.Equal(2, muestra.iIdTipoMuestra);
            Assert.NotNull(ConsolePlatform.Run(() => new SqliteServiceCanalLitologiaEnt().GetByCanalAndMuestra(muestra.iIdCanal, muestra.iIdMuestra)));
            // The next sample is proposed after the last channel sample: number + 1, from its hasta.
            Do("tap Agregar", "wait 1");
            // The form proposes the last number plus one and a desde equal to the last hasta. The
            // regex takes the TitDesde line and the line after it, where "1.5" must appear.
            Assert.Contains("entryBardCode: \"" + (number + 1) + "\"", session.LastScreen.Text);
            Assert.Contains("\"1.5\"", Regex.Match(session.LastScreen.Text, Idiomas.TitDesde + @".*\n.*").Value);
            Do("entryBardCode = " + number);
            Set(Idiomas.TitHasta, "3");
            // Reusing the saved number is refused, and the message names it as a channel sample.
            Assert.Contains(string.Format(Idiomas.MsgMuestraYaExisteComo, number, "Muestra de canal"), Do("tap Guardar"));
            // Saved as a duplicate with number + 9 and the first number as its original, the
            // sample is accepted. Its control row points at the original sample's id.
            Do("Ok", "select ddlTipoMuestra Duplicado de canaleta", "entryBardCode = " + (number + 9));
            Set(Idiomas.TitOriginal, number.ToString());
            Assert.Contains(Idiomas.TitAssay, Do("tap Guardar"));
            Do("Ok");
            var duplicado = ConsolePlatform.Run(() => new SqliteServiceMuestraControlEnt().GetByMuestra((number + 9).ToString()));
            Assert.Equal(muestra.iIdMuestra, duplicado.iIdMuestra);
        }

        [Fact]
        public void AlterationNeedsAnIntervalOfASampleOnline()
        {
            Open(online: true);
            var code = ChannelWith("Assay");
            var number = NewNumber();
            NewSample(number, "1.5");
            Do("Ok");
            Do(At(Idiomas.TitOpciones) + " = " + Idiomas.TitAlteracion, "tap Agregar", "wait 1",
                "select ddlAlteracion1 Sericítica", "select ddlIntensidad1 Débil", "select ddlEstilo1 Pervasiva", "select ddlMineral1 Pirita");
            // No sample covers 5 to 6, so that interval is refused; 0 to 1.5 matches the saved
            // sample and is accepted.
            Assert.Contains(string.Format(Idiomas.MsgTramoSinMuestra, 5, 6), Interval("5", "6"));
            Do("Ok");
            Assert.Contains(Idiomas.TitAlteracion, Interval("0", "1.5"));
            // The list row shows the sample number, desde and hasta.
            Assert.Contains(number + " | 0 | 1.5", Do("Ok"));
            var alteraciones = ConsolePlatform.Run(() => new ProcessAllDataServer().GetAllCanalAlteracion(Variables.CurrentSede, Server(code).iIdCanal.ToString(), "es-PE"));
            Assert.Equal(1.5, Assert.Single(alteraciones).fHasta);
        }

        [Fact]
        public void MineralogyNeedsAnIntervalOfASampleOffline()
        {
            Open(online: false);
            var code = ChannelWith("Assay");
            NewSample(NewNumber(), "1.5");
            Do("Ok");
            // Same interval rule as for alteration, checked offline; the mineral 1 percentage of
            // 20 must reach the local table.
            Do(At(Idiomas.TitOpciones) + " = " + Idiomas.TitMineralogia, "tap Agregar", "wait 1", "select ddlMineral1 Pirita", "select ddlEstilo1 Diseminado");
            Set("% " + Idiomas.TitMineral + " 1", "20");
            Assert.Contains(string.Format(Idiomas.MsgTramoSinMuestra, 5, 6), Interval("5", "6"));
            Do("Ok");
            Assert.Contains(Idiomas.TitMineralogia, Interval("0", "1.5"));
            Do("Ok");
            var mineralogias = ConsolePlatform.Run(() => new SqliteServiceCanalMineralogiaEnt().GetByCanal(Local(code).iIdCanal.Value));
            Assert.Equal(20, Assert.Single(mineralogias).fPorcentajeMineral1);
        }

        [Fact]
        public void StructureNeedsAnIntervalOfASampleOffline()
        {
            Open(online: false);
            var code = ChannelWith("Assay");
            NewSample(NewNumber(), "1.5");
            Do("Ok");
            // Same rule for structures; the dip of 45 is read back from the local table.
            Do(At(Idiomas.TitOpciones) + " = " + Idiomas.TitEstructura, "tap Agregar", "wait 1", "select ddlTipoEstructura Falla");
            Set(Idiomas.TitDipDireccion, "120");
            Set(Idiomas.TitDip, "45");
            Assert.Contains(string.Format(Idiomas.MsgTramoSinMuestra, 5, 6), Interval("5", "6"));
            Do("Ok");
            Assert.Contains(Idiomas.TitEstructura, Interval("0", "1.5"));
            Do("Ok");
            var estructuras = ConsolePlatform.Run(() => new SqliteServiceCanalEstructuraEnt().GetByCanal(Local(code).iIdCanal.Value));
            Assert.Equal(45, Assert.Single(estructuras).fDip);
        }

        [Fact]
        public void BrecciaNeedsASampleOfBrecciaLithologyOnline()
        {
            Open(online: true);
            var code = ChannelWith("Assay");
            NewSample(NewNumber(), "1.5");
            Do("Ok");
            var number = NewNumber();
            // The second sample, from 1.5 to 3, has a breccia lithology; the first, from 0 to 1.5,
            // is Andesita.
            NewSample(number, "3", "Brecha hidrotermal", "Matriz soportada", "SIL - Silícea");
            Do("Ok");
            Do(At(Idiomas.TitOpciones) + " = " + Idiomas.TitBrecha, "tap Agregar", "wait 1", "select ddlComponente Matriz", "select ddlTexturaBrecha Clasto soportada",
                "select ddlMineral Pirita", "select ddlAlteracion Sericítica", "select ddlIntensidad Débil");
            // The range 0 to 1.5 has a sample, but not of breccia lithology, so a breccia row is
            // refused there and accepted from 1.5 to 3.
            Assert.Contains(string.Format(Idiomas.MsgTramoSinMuestraTipoBrecha, 0, 1.5), Interval("0", "1.5"));
            Do("Ok");
            Assert.Contains(Idiomas.TitBrecha, Interval("1.5", "3"));
            Assert.Contains(number + " | 1.5 | 3 | Matriz", Do("Ok"));
            // The server holds a single breccia row, starting at 1.5.
            var brechas = ConsolePlatform.Run(() => new ProcessAllDataServer().GetAllCanalLitologiaBrecha(Variables.CurrentSede, Server(code).iIdCanal.ToString(), "es-PE"));
            Assert.Equal(1.5, Assert.Single(brechas).fDesde);
        }
    }
}
