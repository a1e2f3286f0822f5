/*
 * Walks the surface-sample card screens through the console UI, once online and once offline in
 * each test, then reads the saved card or its child row back to check it. Open restarts the
 * session and downloads master tables at sign-in, so every pass starts on the card search page.
 * CardWith saves a rock card header and moves to one of its screens through the options picker.
 * Card finds a card by number in the store that matches the pass. Most tests first save with a
 * field missing or invalid, check the message, then correct it.
 */
using System;
using System.Linq;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using Xamarin.Forms.Platform.Console;
using Xunit;

namespace DrameVia.Tests
{
    /// <summary>Surface-sample cards: the Tarjetas button's search, card header and its lithology, alteration, mineralogy, structure and breccia screens, online and offline.</summary>
    public class TarjetasTests : UiTest
    {
        /// <summary>
        /// One generator shared by all tests; NewNumber locks it because Random is not thread-safe.
        /// </summary>
        static readonly Random random = new Random();

        // the card header reads its soil and sampling catalogs from the downloaded master tables, online too
        public TarjetasTests() : base(MasterTables.BeforeEverySignIn)
        {
        }

        /// <summary>
        /// The save alert names the card and the section saved, such as the header (collar) or
        /// lithology.
        /// </summary>
        static string Saved(string section) => string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitTarjeta, section);

        /// <summary>Signs in as geologo1 (in a fresh session, after downloading the master tables) and opens the card search.</summary>
        void Open(bool online)
        {
            Restart();
            SignIn(online, spanish: true);
            Do("tap btnTarjetas");
        }

        /// <summary>
        /// Next's upper bound is exclusive, so numbers run 100000000..999999998, always nine
        /// digits.
        /// </summary>
        static string NewNumber() { lock (random) return random.Next(100000000, 999999999).ToString(); }

        /// <summary>On the card header: the kind, the number (when given), the coordinates, the soil descriptors and the pH (when given); returns the save alert.</summary>
        string Fill(string kind, string number, string ph = null)
        {
            // The kind is picked first; for Suelo three descriptor pickers are each set to their
            // first option.
            Do("select ddlTipoTarjeta " + kind);
            // A null number leaves the entry empty, which the header rejects.
            if (number != null)
                Do("entryBardCode = " + number);
            Set(Idiomas.TitEste, "812000");
            Set(Idiomas.TitNorte, "8650000");
            Set(Idiomas.TitCota, "3500");
            if (kind == "Suelo")
                Do("select ddlDescriptor1 0", "select ddlDescriptor2 0", "select ddlDescriptor3 0");
            if (ph != null)
                Set(Idiomas.TitPh, ph);
            return Do("tap Guardar");
        }

        /// <summary>From the search page: a new rock card, saved, then its screen of the options picker; returns the card number.</summary>
        string CardWith(string option)
        {
            var number = NewNumber();
            Do("tap Agregar");
            // A rock card is used, as it needs no soil descriptors or pH.
            Assert.Contains(Saved(Idiomas.TitCollar), Fill("Roca", number));
            Do("Ok");
            // Switching the options picker moves to that screen of the saved card.
            Do(At(Idiomas.TitOpciones) + " = " + option);
            return number;
        }

        /// <summary>From a card screen: the lithology screen, a lithology saved, and back to the given option.</summary>
        void Lithology(string litologia, string subtipo, string composicion, string then)
        {
            // The lithology screen is reached through the same picker; after saving, the helper
            // goes to the screen named by then.
            Do(At(Idiomas.TitOpciones) + " = " + Idiomas.TitLitologia, "select ddlLitologia " + litologia, "select ddlSubTipo " + subtipo, "select ddlComposicion " + composicion);
            Assert.Contains(Saved(Idiomas.TitLitologia), Do("tap Guardar"));
            Do("Ok");
            Do(At(Idiomas.TitOpciones) + " = " + then);
        }

        /// <summary>
        /// Online the card is searched on the server by number and the exact number picked from the
        /// results, giving null when nothing matches.
        /// </summary>
        static MuestraEnt Card(bool online, string number) => online
            ? ConsolePlatform.Run(() => new ProcessAllDataServer().GetTarjetaSearch(Variables.CurrentSede, number, null, null, null, "es-PE")).FirstOrDefault(m => m.vMuestra == number)
            : ConsolePlatform.Run(() => new SqliteServiceMuestraEnt().Get(new MuestraEnt { vMuestra = number }));

        [Fact]
        public void CardsAreFoundBySampleNumberOnlineAndOffline()
        {
            // Each pass opens a fresh session, so the online and offline passes share no screen
            // state.
            foreach (var online in new[] { true, false })
            {
                Open(online);
                var wanted = NewNumber();
                var other = NewNumber();
                foreach (var number in new[] { wanted, other })
                {
                    Do("tap Agregar");
                    Assert.Contains(Saved(Idiomas.TitCollar), Fill("Roca", number));
                    // Back to the search page after each card, answering No to the prompt shown on
                    // leaving.
                    Do("Ok", "tap Inicio", "No");
                }
                Assert.IsType<DrameVia.Views.ListSearchTarjetasPage>(session.CurrentPage);
                Assert.Contains(wanted, LoadUntil(wanted)); // today's cards, the date search shown first
                // The first choice target on the screen is the search-by picker; setting it to
                // Muestra searches by sample number.
                var choice = session.LastScreen.Targets.First(t => t.Kind == "choice").Number;
                // offline the number is looked up in the project the search selects, the site's main one (origin 63)
                Do(choice + " = " + Idiomas.TitMuestra);
                var found = Do(At(Idiomas.TitMuestra) + " = " + wanted);
                // Only the wanted card is listed, with its project, and the count reads 1.
                Assert.Contains(wanted + " | Proyecto Norte Uno", found);
                Assert.DoesNotContain(other, found);
                Assert.Contains(Idiomas.TitRegistrosEncontrados + ": 1", found);
            }
        }

        [Fact]
        public void CardsOfEachKindAreCreatedEditedAndDeletedOnlineAndOffline()
        {
            foreach (var online in new[] { true, false })
            {
                Open(online);
                // Each kind with the iIdTipoTarjeta it must be saved with.
                foreach (var (kind, tipo) in new[] { ("Roca", 78L), ("Suelo", 79L), ("Sedimento", 80L) })
                {
                    var number = NewNumber();
                    Do("tap Agregar");
                    // Saving without a number asks for one.
                    Assert.Contains($"{Idiomas.TitIngresar} {Idiomas.TitNroMuestra}", Fill(kind, null));
                    Do("Ok");
                    if (kind != "Roca")
                    {
                        // Soil and sediment cards take a pH, and text there is rejected as
                        // non-numeric.
                        Assert.Contains(string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitPh), Fill(kind, number, "abc"));
                        Do("Ok");
                    }
                    Assert.Contains(Saved(Idiomas.TitCollar), Fill(kind, number, kind == "Roca" ? null : "6.5"));
                    Do("Ok");
                    var card = Card(online, number);
                    Assert.Equal(tipo, card.iIdTipoTarjeta);
                    // A rock card's pH stays null; the others keep 6.5.
                    Assert.Equal(kind == "Roca" ? (double?)null : 6.5, card.fPH);

                    // The header stays open after saving, so the same form is edited and saved
                    // again.
                    Set(Idiomas.TitObservaciones, "editada");
                    Assert.Contains(Saved(Idiomas.TitCollar), Do("tap Guardar"));
                    Do("Ok");
                    Assert.Equal("editada", Card(online, number).vObservacion);

                    Assert.Contains(Idiomas.MsgConfirmaEliminarRegistro, Do("tap Eliminar"));
                    Do("si");
                    // After deletion the card is not found and the app is back on the search page.
                    Assert.Null(Card(online, number));
                    Assert.IsType<DrameVia.Views.ListSearchTarjetasPage>(session.CurrentPage);
                }
            }
        }

        [Fact]
        public void CardLithologyNeedsALithologyAndIsSavedOnlineAndOffline()
        {
            foreach (var online in new[] { true, false })
            {
                Open(online);
                var number = CardWith(Idiomas.TitLitologia);
                // Saving an empty lithology screen asks for a lithology.
                Assert.Contains(Idiomas.TitSelLitologia, Do("tap Guardar"));
                Do("Ok", "select ddlLitologia Andesita", "select ddlSubTipo Porfirítica", "select ddlComposicion Félsica");
                Set(Idiomas.TitPorcentaje + " 1", "150");
                // A percentage of 150 is outside the allowed 0..100.
                Assert.Contains(string.Format(Idiomas.MsgValidaCampoRangoPermitido, "% 1", 0, 100), Do("tap Guardar"));
                Do("Ok");
                Set(Idiomas.TitPorcentaje + " 1", "60");
                Assert.Contains(Saved(Idiomas.TitLitologia), Do("tap Guardar"));
                Do("Ok");
                var id = Card(online, number).iIdMuestra;
                var row = online
                    ? ConsolePlatform.Run(() => new ProcessAllDataServer().GetAllTarjetaLitologia(Variables.CurrentSede, id, "es-PE")).Single()
                    : ConsolePlatform.Run(() => new SqliteServiceTarjetaLitologiaEnt().GetByMuestra(id.Value));
                // The stored row keeps the corrected 60.
                Assert.Equal(60, row.fTexturaPorcentaje1);
            }
        }

        [Fact]
        public void CardAlterationNeedsTheFirstSetAndIsSavedOnlineAndOffline()
        {
            foreach (var online in new[] { true, false })
            {
                Open(online);
                var number = CardWith(Idiomas.TitAlteracion);
                // Alteration set 1 is required before anything else is checked.
                Assert.Contains($"{Idiomas.TitSelAlteracion} 1", Do("tap Guardar"));
                Do("Ok", "select ddlAlteracion1 0", "select ddlIntensidad1 0", "select ddlEstilo1 0", "select ddlMineral1 0");
                Set(Idiomas.TitSusceptibilidadMagnetica, "alta");
                // A word in the magnetic susceptibility field is rejected as non-numeric.
                Assert.Contains(string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitSusceptibilidadMagnetica), Do("tap Guardar"));
                Do("Ok");
                Set(Idiomas.TitSusceptibilidadMagnetica, "12.5");
                Assert.Contains(Saved(Idiomas.TitAlteracion), Do("tap Guardar"));
                Do("Ok");
                var id = Card(online, number).iIdMuestra;
                var row = online
                    ? ConsolePlatform.Run(() => new ProcessAllDataServer().GetAllTarjetaAlteracion(Variables.CurrentSede, id, "es-PE")).Single()
                    : ConsolePlatform.Run(() => new SqliteServiceTarjetaAlteracionEnt().GetByMuestra(id.Value));
                Assert.Equal(12.5, row.fSusceptibilidadMagnetica);
            }
        }

        [Fact]
        public void CardMineralogyChecksTheFirstMineralAndIsSavedOnlineAndOffline()
        {
            foreach (var online in new[] { true, false })
            {
                Open(online);
                var number = CardWith(Idiomas.TitMineralogia);
                // Mineral 1 is checked first, then its percentage range, and only then its style,
                // so each fix uncovers the next message.
                Assert.Contains($"{Idiomas.TitSelMineral} 1", Do("tap Guardar"));
                Do("Ok", "select ddlMineral1 0");
                Set("% " + Idiomas.TitMineral + " 1", "150");
                Assert.Contains(string.Format(Idiomas.MsgValidaCampoRangoPermitido, "% " + Idiomas.TitMineral + " 1", 0, 100), Do("tap Guardar"));
                Do("Ok");
                Set("% " + Idiomas.TitMineral + " 1", "30");
                Assert.Contains($"{Idiomas.TitSelEstilo} 1", Do("tap Guardar"));
                Do("Ok", "select ddlEstilo1 0");
                Assert.Contains(Saved(Idiomas.TitMineralogia), Do("tap Guardar"));
                Do("Ok");
                var id = Card(online, number).iIdMuestra;
                var row = online
                    ? ConsolePlatform.Run(() => new ProcessAllDataServer().GetAllTarjetaMineralogia(Variables.CurrentSede, id, "es-PE")).Single()
                    : ConsolePlatform.Run(() => new SqliteServiceTarjetaMineralogiaEnt().GetByMuestra(id.Value));
                Assert.Equal(30, row.fPorcentajeMineral1);
            }
        }

        [Fact]
        public void CardStructureNeedsATypeAndNumbersAndIsSavedOnlineAndOffline()
        {
            foreach (var online in new[] { true, false })
            {
                Open(online);
                var number = CardWith(Idiomas.TitEstructura);
                Assert.Contains(Idiomas.TitSelTipoEstructura, Do("tap Guardar"));
                Do("Ok", "select ddlTipoEstructura 0");
                Set(Idiomas.TitDipDireccion, "norte");
                Set(Idiomas.TitDip, "45");
                // Dip holds a valid 45 while dip direction holds text, so the message names only
                // dip direction.
                Assert.Contains(string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDipDireccion), Do("tap Guardar"));
                Do("Ok");
                Set(Idiomas.TitDipDireccion, "120");
                Assert.Contains(Saved(Idiomas.TitEstructura), Do("tap Guardar"));
                Do("Ok");
                var id = Card(online, number).iIdMuestra;
                var row = online
                    ? ConsolePlatform.Run(() => new ProcessAllDataServer().GetAllTarjetaEstructura(Variables.CurrentSede, id, "es-PE")).Single()
                    : ConsolePlatform.Run(() => new SqliteServiceTarjetaEstructuraEnt().GetByMuestra(id.Value));
                Assert.Equal(120, row.fDipDirection);
                Assert.Equal(45, row.fDip);
            }
        }

        [Fact]
        public void CardBrecciaNeedsABrecciaLithologyAndOneRowPerComponentOnlineAndOffline()
        {
            foreach (var online in new[] { true, false })
            {
                Open(online);
                var number = CardWith(Idiomas.TitLitologia);
                // Andesite is saved as the lithology first, so the breccia screen is tried with a
                // non-breccia lithology.
                Do("select ddlLitologia Andesita", "select ddlSubTipo Porfirítica", "select ddlComposicion Félsica");
                Assert.Contains(Saved(Idiomas.TitLitologia), Do("tap Guardar"));
                Do("Ok");
                Do(At(Idiomas.TitOpciones) + " = " + Idiomas.TitBrecha, "tap Agregar", "select ddlComponente Matriz");
                // A breccia component is refused while the card's lithology is not a breccia.
                Assert.Contains(Idiomas.MsgValidaTipoLitBrecha, Do("tap Guardar"));
                Do("Ok");
                // Saving a breccia lithology and returning to the breccia screen lets components
                // be saved.
                Lithology("Brecha hidrotermal", "Matriz soportada", "Silícea", Idiomas.TitBrecha);
                Do("tap Agregar", "select ddlComponente Matriz", "select ddlTexturaBrecha 0", "select ddlMineral 0", "select ddlAlteracion 0", "select ddlIntensidad 0");
                Assert.Contains(Saved(Idiomas.TitBrecha), Do("tap Guardar"));
                Do("Ok", "tap Agregar", "select ddlComponente Matriz");
                // A second Matriz row is refused: only one row per component.
                Assert.Contains(string.Format(Idiomas.ValNoDuplicarComponenteBrecha, "Matriz"), Do("tap Guardar"));
                Do("Ok", "select ddlComponente Clastos", "select ddlTexturaBrecha Clastos angulosos", "select ddlMineral 0", "select ddlAlteracion 0", "select ddlIntensidad 0");
                Assert.Contains(Saved(Idiomas.TitBrecha), Do("tap Guardar"));
                var list = Do("Ok");
                // The Matriz row's third column reads Clasto soportada, and the Clastos row shows
                // the chosen Clastos angulosos.
                Assert.Matches(@"Matriz \| [^|\n]* \| Clasto soportada", list);
                Assert.Matches(@"Clastos \| [^|\n]* \| Clastos angulosos", list);
                var id = Card(online, number).iIdMuestra;
                var rows = online
                    ? ConsolePlatform.Run(() => new ProcessAllDataServer().GetAllTarjetaLitologiaBrecha(Variables.CurrentSede, id, "es-PE"))
                    : ConsolePlatform.Run(() => new SqliteServiceTarjetaLitologiaBrechaEnt().GetByTarjeta(id.Value));
                // Exactly two stored rows, one for each component id, compared in sorted order.
                Assert.Equal(new long?[] { 3030, 3031 }, rows.Select(r => r.iIdComponente).OrderBy(c => c));
            }
        }
    }
}
