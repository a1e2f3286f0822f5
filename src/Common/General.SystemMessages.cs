/*
 * Loads the system message table and copies each message's text into the Idiomas member of the
 * same name, taking either the Spanish or the English column. AsignarMensajes reads
 * Variables.OnLine to pick one source. That source is either the server, through
 * ProcessAllDataServer with Variables.CurrentSede, or the local SQLite table, through
 * SqliteServiceSistemaMensajesEnt. It then looks up each key by its vAbreviatura text. Where a
 * record exists, it writes vMensaje_ES or vMensaje_EN depending on Variables.language.Av.
 * Variables.OnLine, CurrentSede and language must be set before the call, and callers should await
 * the returned Task before relying on the new texts in Idiomas.
 */
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using DrameVia.Services.Sqlite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrameVia.Common
{
    public partial class General
    {
        /// <summary>
        /// Awaits exactly one data fetch and then runs every lookup with no further awaits, so all
        /// assignments from this call are done once the returned Task completes. Nothing here
        /// catches exceptions. If either fetch throws, the Task faults before any Idiomas member is
        /// touched, and every member keeps its earlier value. The method returns no value; its only
        /// output is the effect on Idiomas. It can be called again, for example after
        /// Variables.language changes, to refill the members from the other language column.
        /// </summary>
        public async Task AsignarMensajes()
        {
            // listMsg ends up holding whatever the chosen branch returns. The null check further
            // down, not this starting value, decides whether any text is copied. A list that is
            // not null but empty makes every Find return null, so every block is skipped and
            // Idiomas is left as it was.
            List<SistemaMensajesEnt> listMsg = new List<SistemaMensajesEnt>();


            // Variables.OnLine is read once here and picks exactly one source, and the two sources
            // are never merged. A key that exists only in the store not chosen therefore leaves
            // its member unchanged. Example: OnLine is true, the server lacks TitFoto and the
            // SQLite table has it; Idiomas.TitFoto is not written in this call.
            if (Variables.OnLine)
            {
                // A new ProcessAllDataServer instance is created on every call and not kept
                // afterwards. Nothing from this fetch is cached by this method, so each call to
                // AsignarMensajes asks the server again.
                ProcessAllDataServer dataAccessServer = new ProcessAllDataServer();
                // The second argument is always the fixed text "es-PE", whatever
                // Variables.language holds, so changing the language setting does not change what
                // is requested here. The language choice happens later, record by record, when one
                // of the two text columns is picked. Variables.CurrentSede is passed as it stands
                // at this moment, so it must already hold the intended value before the method is
                // called.
                listMsg = await dataAccessServer.GetAllSistemaMensajes(Variables.CurrentSede, "es-PE");
            }
            else
            {
                // Offline path: a fresh SqliteServiceSistemaMensajesEnt reads from the local
                // database. The messages available are whatever rows that table holds at the time,
                // and keys that are not stored there leave their members untouched.
                SqliteServiceSistemaMensajesEnt dataAccess = new SqliteServiceSistemaMensajesEnt();
                // GetAll's result goes through an as-cast. When the awaited object is a
                // List<SistemaMensajesEnt> it is used directly. When it is null or any other
                // collection type, the cast yields null, the guard below skips every assignment,
                // and the method completes without an error.
                listMsg = (await dataAccess.GetAll()) as List<SistemaMensajesEnt>;
            }

            // This is the only guard for the whole mapping. With a null list nothing below runs,
            // which is why no block repeats a null check on listMsg. Every block, including those
            // after the region marker, sits inside these braces.
            if (listMsg != null)
            {
                // regmsg is one scratch variable reused by every block. Each block's Find
                // reassigns it before the null test, so the test always checks the lookup that was
                // just made, never a leftover from the block before.
                SistemaMensajesEnt regmsg = new SistemaMensajesEnt();

                // The pattern repeated for every key from here on: List.Find scans listMsg from
                // the front and returns the first record whose vAbreviatura equals the literal
                // exactly, or null when none does. String == is ordinal and case-sensitive, so a
                // record keyed "titsondajes" or "TitSondajes " with a trailing space does not
                // match. Each Find is a separate linear scan, so the total work grows with the
                // number of keys times the length of the list.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSondajes");
                // The null check guards only against a missing record. vMensaje_ES or vMensaje_EN
                // is copied as it is, so a record whose chosen column is null or empty sets the
                // member to null or empty. Av is upper-cased before the comparison, so "es-pe",
                // "Es-Pe" and "ES-PE" all select vMensaje_ES. Any other value, such as "en-US" or
                // plain "es", selects vMensaje_EN.
                if (regmsg != null) { Idiomas.TitSondajes = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Worked case with two records keyed TitLaboratorio: the first has vMensaje_ES "A"
                // and the second "B". Find stops at the first, so with a Spanish setting
                // Idiomas.TitLaboratorio becomes "A" and the second record is ignored. When keys
                // are duplicated, list order decides the result, and that order comes from the
                // data source, not from this code.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitLaboratorio");
                if (regmsg != null) { Idiomas.TitLaboratorio = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitMinaProyecto and the later TitMina_Proyecto are separate keys, because the
                // underscore is part of the literal. Each needs its own record and fills a
                // different member, and a record for one never fills the other.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMinaProyecto");
                if (regmsg != null) { Idiomas.TitMinaProyecto = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // When no record has this key, regmsg is null and Idiomas.TitVetaArea keeps
                // whatever it held before the call; it is not cleared. A missing row is silent:
                // nothing is logged or thrown, and the next block runs normally.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitVetaArea");
                if (regmsg != null) { Idiomas.TitVetaArea = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // The language test is evaluated again in every block rather than once. It only
                // reads Variables.language.Av, so as long as that value does not change during the
                // call, every member gets its text from the same column.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitHasta");
                if (regmsg != null) { Idiomas.TitHasta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitLitologia here and TitLitologiaAbrev later on are distinct literals. Equality
                // requires the whole string to match, and no prefix matching is done, so a record
                // keyed TitLitologiaAbrev never satisfies this lookup.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitLitologia");
                if (regmsg != null) { Idiomas.TitLitologia = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Every block follows the same three steps, find, test and assign, and reads
                // nothing but listMsg and the language setting. No block depends on a value
                // written by an earlier block, so the position of a block in this sequence does
                // not affect its own result.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAlteracion");
                if (regmsg != null) { Idiomas.TitAlteracion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Trace with Variables.language.Av = "en-US": ToUpper gives "EN-US", which differs
                // from "ES-PE". Idiomas.TitMineralogia therefore takes vMensaje_EN from the
                // TitMineralogia record.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMineralogia");
                if (regmsg != null) { Idiomas.TitMineralogia = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Adding a new text takes three matching pieces: a member on Idiomas, a block here
                // whose literal equals the record key, and a record with that vAbreviatura in the
                // source in use. Without the record the block does nothing. A typo in the literal
                // has the same effect and raises no compile-time warning, because the key is just
                // a string.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEstructura");
                if (regmsg != null) { Idiomas.TitEstructura = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Only this string literal links the record to the member, and the compiler does
                // not check that the two agree. If the key is renamed in the data but not here,
                // Idiomas.TitBrecha keeps its prior value from then on.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitBrecha");
                if (regmsg != null) { Idiomas.TitBrecha = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Letter case matters for this key. The literal is TitRQD, so a record written as
                // TitRqd would not match. The later TitRqdRmr block uses a separate key and fills
                // a separate member.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitRQD");
                if (regmsg != null) { Idiomas.TitRQD = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // The assigned text is a plain string taken from the chosen column. This method
                // does no trimming, formatting or placeholder substitution on any of the texts.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitFoto");
                if (regmsg != null) { Idiomas.TitFoto = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Records whose vAbreviatura matches none of the literals in this method are never
                // found and have no effect, so extra rows in the source do no harm to the mapping.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAssay");
                if (regmsg != null) { Idiomas.TitAssay = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Worked case for switching languages: a first call with Av "es-PE" sets TitDatos
                // to the record's vMensaje_ES. After Av changes to "en-US", a second call sets it
                // to vMensaje_EN. If the TitDatos record disappeared between the two calls, the
                // member would keep the Spanish text from the first call.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDatos");
                if (regmsg != null) { Idiomas.TitDatos = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Each block touches one member and reads one record, so a failed lookup here has
                // no effect on TitUCreacion or any later key. Partial data gives a partial
                // refresh, not an all-or-nothing one. With only half the keys present, half the
                // members get new text and the rest keep their old text.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitOpciones");
                if (regmsg != null) { Idiomas.TitOpciones = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitUCreacion and TitFCreacion below differ by a single letter. Matching is exact
                // and covers the whole string, so each needs its own record. Swapping the two
                // literals would cross-wire the members without any error.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitUCreacion");
                if (regmsg != null) { Idiomas.TitUCreacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitFCreacion");
                if (regmsg != null) { Idiomas.TitFCreacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Keys that begin with Msg are handled exactly like the Tit keys above. The prefix
                // is only part of the literal and changes neither the lookup nor the language
                // choice. The same list is reused, so message texts cost no extra fetch.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgNoHayRegistroAValidar");
                if (regmsg != null) { Idiomas.MsgNoHayRegistroAValidar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidacionOK");
                if (regmsg != null) { Idiomas.MsgValidacionOK = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Worked case for a record whose vMensaje_EN is null while vMensaje_ES holds text.
                // With Av "EN-GB" the assignment still runs, because regmsg itself is not null,
                // and Idiomas.MsgValidarAntesSincronizar becomes null. There is no fallback to the
                // other column.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidarAntesSincronizar");
                if (regmsg != null) { Idiomas.MsgValidarAntesSincronizar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgNoHayRegistroASincronizar");
                if (regmsg != null) { Idiomas.MsgNoHayRegistroASincronizar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // The literal is compared character by character, so a long key like this one is
                // treated no differently. It matches only a record whose key has the identical
                // text and length.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgConfirmaSincronizacionAServidor");
                if (regmsg != null) { Idiomas.MsgConfirmaSincronizacionAServidor = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // MsgSincronizacionOK and MsgSincronizacionError further down are set
                // independently in the same pass. If the source holds only one of these records,
                // one call can leave one member in the new language and the other in the old one.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgSincronizacionOK");
                if (regmsg != null) { Idiomas.MsgSincronizacionOK = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // These NoRegistrado keys share a naming pattern, but the code treats them as
                // unrelated strings; nothing builds them from a common stem. Renaming the pattern
                // in the data means editing each literal here separately.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgSondajeNoRegistrado");
                if (regmsg != null) { Idiomas.MsgSondajeNoRegistrado = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgCanalNoRegistrado");
                if (regmsg != null) { Idiomas.MsgCanalNoRegistrado = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgTarjetaNoRegistrada");
                if (regmsg != null) { Idiomas.MsgTarjetaNoRegistrada = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgEnvioNoRegistrado");
                if (regmsg != null) { Idiomas.MsgEnvioNoRegistrado = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Only the text is set here. If the source lacks this key, MsgSincronizacionError
                // keeps the text it held before the call, which may be the text of a previously
                // chosen language.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgSincronizacionError");
                if (regmsg != null) { Idiomas.MsgSincronizacionError = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgNoHayDatosADescargar");
                if (regmsg != null) { Idiomas.MsgNoHayDatosADescargar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgConfirmaCargaEnBDLocal");
                if (regmsg != null) { Idiomas.MsgConfirmaCargaEnBDLocal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // This key ends in Ok, while MsgValidacionOK above ends in OK. Each literal is
                // matched exactly, so the data must spell each key with the same letter case as
                // its own literal.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgDescargaDatosOk");
                if (regmsg != null) { Idiomas.MsgDescargaDatosOk = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgIngresarFiltro");
                if (regmsg != null) { Idiomas.MsgIngresarFiltro = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitCorrecto, TitAdvertencia and TitError are three independent lookups. A source
                // holding only TitError updates that one member and leaves the other two as they
                // were.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitCorrecto");
                if (regmsg != null) { Idiomas.TitCorrecto = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAdvertencia");
                if (regmsg != null) { Idiomas.TitAdvertencia = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitError");
                if (regmsg != null) { Idiomas.TitError = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // The Validando, Sincronizando and Descargando groups that follow write out one
                // literal per item; no loop runs over a list of names. Each new item needs its own
                // find-and-assign pair added by hand, and leaving a pair out compiles without
                // complaint.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidandoSondaje");
                if (regmsg != null) { Idiomas.MsgValidandoSondaje = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidandoCanal");
                if (regmsg != null) { Idiomas.MsgValidandoCanal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidandoTarjeta");
                if (regmsg != null) { Idiomas.MsgValidandoTarjeta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidandoEnvio");
                if (regmsg != null) { Idiomas.MsgValidandoEnvio = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgSincronizandoSondaje");
                if (regmsg != null) { Idiomas.MsgSincronizandoSondaje = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgSincronizandoCanal");
                if (regmsg != null) { Idiomas.MsgSincronizandoCanal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgSincronizandoTarjeta");
                if (regmsg != null) { Idiomas.MsgSincronizandoTarjeta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgSincronizandoEnvio");
                if (regmsg != null) { Idiomas.MsgSincronizandoEnvio = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Find always starts from the first record of listMsg and does not resume where
                // the previous lookup stopped. Record order in the source therefore does not need
                // to follow the order of these blocks.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgDescargandoSondaje");
                if (regmsg != null) { Idiomas.MsgDescargandoSondaje = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgDescargandoCanal");
                if (regmsg != null) { Idiomas.MsgDescargandoCanal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgDescargandoTarjeta");
                if (regmsg != null) { Idiomas.MsgDescargandoTarjeta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgGuardandoRespaldoBDLocal");
                if (regmsg != null) { Idiomas.MsgGuardandoRespaldoBDLocal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgDescargandoTablasSistema");
                if (regmsg != null) { Idiomas.MsgDescargandoTablasSistema = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Example of a miss: listMsg holds records for every key except
                // MsgConsultandoDatosServidor. Find walks all records and returns null, the if
                // fails, the member keeps its old text, and the next block runs normally.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgConsultandoDatosServidor");
                if (regmsg != null) { Idiomas.MsgConsultandoDatosServidor = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitElegirEnvioAValidar");
                if (regmsg != null) { Idiomas.TitElegirEnvioAValidar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitNroEnvio");
                if (regmsg != null) { Idiomas.TitNroEnvio = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitObservaciones here and TitObservacion later are separate exact keys. The
                // singular is one character shorter, so it never matches the plural record, and
                // each fills its own member.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitObservaciones");
                if (regmsg != null) { Idiomas.TitObservaciones = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitElegirCanalAValidar");
                if (regmsg != null) { Idiomas.TitElegirCanalAValidar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitNroCanal");
                if (regmsg != null) { Idiomas.TitNroCanal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitElegirSondajeAValidar");
                if (regmsg != null) { Idiomas.TitElegirSondajeAValidar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitNroSondaje");
                if (regmsg != null) { Idiomas.TitNroSondaje = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitTema here and TitTemas a few blocks later are separate keys. The plural adds
                // one character, so exact comparison keeps them apart.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTema");
                if (regmsg != null) { Idiomas.TitTema = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitElegirTarjetaAValidar");
                if (regmsg != null) { Idiomas.TitElegirTarjetaAValidar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitNroTarjeta");
                if (regmsg != null) { Idiomas.TitNroTarjeta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitFiltros");
                if (regmsg != null) { Idiomas.TitFiltros = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitCodigo");
                if (regmsg != null) { Idiomas.TitCodigo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitSeleccionarMinaProy and TitSelVetaArea further on use two different prefixes
                // for similar keys. The code gives no meaning to either prefix; it only needs the
                // literal to equal the stored vAbreviatura.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSeleccionarMinaProy");
                if (regmsg != null) { Idiomas.TitSeleccionarMinaProy = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDesde");
                if (regmsg != null) { Idiomas.TitDesde = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTemas");
                if (regmsg != null) { Idiomas.TitTemas = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitResultados");
                if (regmsg != null) { Idiomas.TitResultados = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitElegirCanal");
                if (regmsg != null) { Idiomas.TitElegirCanal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitElegirSondaje");
                if (regmsg != null) { Idiomas.TitElegirSondaje = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitElegirTarjeta");
                if (regmsg != null) { Idiomas.TitElegirTarjeta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitCargarMasDatos");
                if (regmsg != null) { Idiomas.TitCargarMasDatos = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // MsgAcercaDe receives the whole stored text in one assignment. Any line breaks in
                // the stored text are copied unchanged, because nothing is applied between the
                // record and the member.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgAcercaDe");
                if (regmsg != null) { Idiomas.MsgAcercaDe = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitPelbefenConfiguracion");
                if (regmsg != null) { Idiomas.TitPelbefenConfiguracion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgBaseDatosExportada");
                if (regmsg != null) { Idiomas.MsgBaseDatosExportada = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgArchivoNoSeleccionado");
                if (regmsg != null) { Idiomas.MsgArchivoNoSeleccionado = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgImportarBDLocalOk");
                if (regmsg != null) { Idiomas.MsgImportarBDLocalOk = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgLimpiarBDLocalOk");
                if (regmsg != null) { Idiomas.MsgLimpiarBDLocalOk = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgDescargarBDLocalOk");
                if (regmsg != null) { Idiomas.MsgDescargarBDLocalOk = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEnvios");
                if (regmsg != null) { Idiomas.TitEnvios = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitElegirMetodoBusqueda");
                if (regmsg != null) { Idiomas.TitElegirMetodoBusqueda = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMuestra");
                if (regmsg != null) { Idiomas.TitMuestra = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSondaje");
                if (regmsg != null) { Idiomas.TitSondaje = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitRegistrosEncontrados");
                if (regmsg != null) { Idiomas.TitRegistrosEncontrados = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitListadoSondajes");
                if (regmsg != null) { Idiomas.TitListadoSondajes = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitMina_Proyecto is the underscored companion of TitMinaProyecto above. Both
                // blocks run on every call, so a source with both records fills both members, and
                // a source with only one record fills only that member.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMina_Proyecto");
                if (regmsg != null) { Idiomas.TitMina_Proyecto = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitFecha");
                if (regmsg != null) { Idiomas.TitFecha = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidacionFechaHasta");
                if (regmsg != null) { Idiomas.MsgValidacionFechaHasta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitPelbefenEliminacion");
                if (regmsg != null) { Idiomas.TitPelbefenEliminacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgConfirmaEliminarSondajes");
                if (regmsg != null) { Idiomas.MsgConfirmaEliminarSondajes = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // The blocks from here on depend on the same fetch. If the fetch fails and the
                // method throws, this member and every other one keep the text from an earlier
                // successful call, or their initial value if no call ever succeeded.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgEspereUnMomento");
                if (regmsg != null) { Idiomas.MsgEspereUnMomento = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitLector");
                if (regmsg != null) { Idiomas.TitLector = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitDatum and TitSeleccionarDatum are filled by separate lookups. A source may
                // supply either one alone, and the code keeps no link between the two.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDatum");
                if (regmsg != null) { Idiomas.TitDatum = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSeleccionarDatum");
                if (regmsg != null) { Idiomas.TitSeleccionarDatum = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitOrigen");
                if (regmsg != null) { Idiomas.TitOrigen = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSeleccionarOrigen");
                if (regmsg != null) { Idiomas.TitSeleccionarOrigen = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitZonaProyectoTrim");
                if (regmsg != null) { Idiomas.TitZonaProyectoTrim = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Values are written one at a time, not swapped in as a set. Code that reads
                // Idiomas from another thread while this runs can see some members already updated
                // and others not yet.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSeleccionarZonaProyecto");
                if (regmsg != null) { Idiomas.TitSeleccionarZonaProyecto = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitObjetivo");
                if (regmsg != null) { Idiomas.TitObjetivo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSeleccionarObjetivo");
                if (regmsg != null) { Idiomas.TitSeleccionarObjetivo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitCompaniaPerforadora");
                if (regmsg != null) { Idiomas.TitCompaniaPerforadora = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelCompaniaPerforadora");
                if (regmsg != null) { Idiomas.TitSelCompaniaPerforadora = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitProfundidadPlaneada");
                if (regmsg != null) { Idiomas.TitProfundidadPlaneada = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitProfundidadFinal");
                if (regmsg != null) { Idiomas.TitProfundidadFinal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitFechaInicio");
                if (regmsg != null) { Idiomas.TitFechaInicio = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitFechaFin");
                if (regmsg != null) { Idiomas.TitFechaFin = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEsOrientado");
                if (regmsg != null) { Idiomas.TitEsOrientado = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitComentario");
                if (regmsg != null) { Idiomas.TitComentario = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitDashboard, TitPlanvsReal, TitPlan and TitReal are compared ordinally.
                // "TitPlan" does not match a record keyed "TitPlanvsReal", or the reverse, because
                // equality requires the same length and the same characters.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDashboard");
                if (regmsg != null) { Idiomas.TitDashboard = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitPlanvsReal");
                if (regmsg != null) { Idiomas.TitPlanvsReal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitPlan");
                if (regmsg != null) { Idiomas.TitPlan = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitReal");
                if (regmsg != null) { Idiomas.TitReal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitCaracteristicas");
                if (regmsg != null) { Idiomas.TitCaracteristicas = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTipo");
                if (regmsg != null) { Idiomas.TitTipo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDiametro");
                if (regmsg != null) { Idiomas.TitDiametro = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitLogueo");
                if (regmsg != null) { Idiomas.TitLogueo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMuestras");
                if (regmsg != null) { Idiomas.TitMuestras = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgGuardarAntesDeCerrar");
                if (regmsg != null) { Idiomas.MsgGuardarAntesDeCerrar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Last lookup before the region marker. The marker only groups code in the editor.
                // The blocks after it sit inside the same if (listMsg != null) and behave the same
                // way.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgConfirmaEliminarSondaje");
                if (regmsg != null) { Idiomas.MsgConfirmaEliminarSondaje = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }
                #region Fase 2
                // First block after the marker. Nothing separates these blocks from the earlier
                // ones at run time: same list, same language test, and the same skip on a missing
                // record.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitPelbefenRegistro");
                if (regmsg != null) { Idiomas.TitPelbefenRegistro = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgSondajeBloqueado");
                if (regmsg != null) { Idiomas.MsgSondajeBloqueado = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgSondajeIDGuardarOk");
                if (regmsg != null) { Idiomas.MsgSondajeIDGuardarOk = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgOcurrioError");
                if (regmsg != null) { Idiomas.MsgOcurrioError = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgIngresarSondaje");
                if (regmsg != null) { Idiomas.MsgIngresarSondaje = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // This block only copies text. Any validation that uses this message runs
                // elsewhere, and this method never inspects the content of the two text columns.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgProfundidadPlanEsNro");
                if (regmsg != null) { Idiomas.MsgProfundidadPlanEsNro = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidacionFechaFinal");
                if (regmsg != null) { Idiomas.MsgValidacionFechaFinal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgSondajeYaExiste");
                if (regmsg != null) { Idiomas.MsgSondajeYaExiste = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgSondajeNoExiste");
                if (regmsg != null) { Idiomas.MsgSondajeNoExiste = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // The Abrev keys are complete literals, not suffixes added at run time. A record
                // keyed TitLitologiaAbrev fills only this member and leaves Idiomas.TitLitologia
                // untouched.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitLitologiaAbrev");
                if (regmsg != null) { Idiomas.TitLitologiaAbrev = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAlteracionAbrev");
                if (regmsg != null) { Idiomas.TitAlteracionAbrev = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMineralogiaAbrev");
                if (regmsg != null) { Idiomas.TitMineralogiaAbrev = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEstructuraAbrev");
                if (regmsg != null) { Idiomas.TitEstructuraAbrev = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Worked case for this pair: the source has TitTipoCoordenada but not
                // TitSelTipoCoordenada. The first block assigns, the second finds null and skips,
                // so only Idiomas.TitTipoCoordenada changes in this call.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTipoCoordenada");
                if (regmsg != null) { Idiomas.TitTipoCoordenada = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelTipoCoordenada");
                if (regmsg != null) { Idiomas.TitSelTipoCoordenada = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEste");
                if (regmsg != null) { Idiomas.TitEste = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitNorte");
                if (regmsg != null) { Idiomas.TitNorte = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitElevacion");
                if (regmsg != null) { Idiomas.TitElevacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAzimuth");
                if (regmsg != null) { Idiomas.TitAzimuth = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDip");
                if (regmsg != null) { Idiomas.TitDip = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMetodo");
                if (regmsg != null) { Idiomas.TitMetodo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelMetodo");
                if (regmsg != null) { Idiomas.TitSelMetodo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Av is compared with a fixed literal that uses a hyphen. A setting of "es_PE"
                // with an underscore would not match, and TitCollar would take vMensaje_EN. Only
                // the exact form "ES-PE", in any letter case, selects the Spanish column.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitCollar");
                if (regmsg != null) { Idiomas.TitCollar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgGuardarSondajeRegistroOk");
                if (regmsg != null) { Idiomas.MsgGuardarSondajeRegistroOk = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgConfirmaEliminarRegistro");
                if (regmsg != null) { Idiomas.MsgConfirmaEliminarRegistro = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaFaltaRegistro");
                if (regmsg != null) { Idiomas.MsgValidaFaltaRegistro = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaCampoNumerico");
                if (regmsg != null) { Idiomas.MsgValidaCampoNumerico = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaCampoRangoPermitido");
                if (regmsg != null) { Idiomas.MsgValidaCampoRangoPermitido = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaCampoYaExiste");
                if (regmsg != null) { Idiomas.MsgValidaCampoYaExiste = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitProfundidad, TitProfundidadPlaneada and TitProfundidadFinal are distinct
                // keys. The shorter one is not a wildcard, so a source holding only the longer
                // keys leaves Idiomas.TitProfundidad unchanged.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitProfundidad");
                if (regmsg != null) { Idiomas.TitProfundidad = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEquipoMedicion");
                if (regmsg != null) { Idiomas.TitEquipoMedicion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitObservacion");
                if (regmsg != null) { Idiomas.TitObservacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSurvey");
                if (regmsg != null) { Idiomas.TitSurvey = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTipoSondaje");
                if (regmsg != null) { Idiomas.TitTipoSondaje = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelTipoSondaje");
                if (regmsg != null) { Idiomas.TitSelTipoSondaje = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelDiametro");
                if (regmsg != null) { Idiomas.TitSelDiametro = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Only the first record with this key is used. If a source held this key twice
                // with different texts, the later copy would never reach
                // Idiomas.MsgValidacionCruceTramos through this method.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidacionCruceTramos");
                if (regmsg != null) { Idiomas.MsgValidacionCruceTramos = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitCaracteristica");
                if (regmsg != null) { Idiomas.TitCaracteristica = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidacionHasta");
                if (regmsg != null) { Idiomas.MsgValidacionHasta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitGeologo");
                if (regmsg != null) { Idiomas.TitGeologo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelGeologo");
                if (regmsg != null) { Idiomas.TitSelGeologo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTramoLogueado");
                if (regmsg != null) { Idiomas.TitTramoLogueado = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelTipo");
                if (regmsg != null) { Idiomas.TitSelTipo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSubTipo");
                if (regmsg != null) { Idiomas.TitSubTipo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitComposicion");
                if (regmsg != null) { Idiomas.TitComposicion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEscala");
                if (regmsg != null) { Idiomas.TitEscala = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitZoom");
                if (regmsg != null) { Idiomas.TitZoom = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitPelbefenFoto");
                if (regmsg != null) { Idiomas.TitPelbefenFoto = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitSelLitologia is looked up separately from TitLitologia and TitLitologiaAbrev,
                // so three members are driven by three different records.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelLitologia");
                if (regmsg != null) { Idiomas.TitSelLitologia = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelSubTipo");
                if (regmsg != null) { Idiomas.TitSelSubTipo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelComposicion");
                if (regmsg != null) { Idiomas.TitSelComposicion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitForma");
                if (regmsg != null) { Idiomas.TitForma = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelForma");
                if (regmsg != null) { Idiomas.TitSelForma = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAmbiente");
                if (regmsg != null) { Idiomas.TitAmbiente = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelAmbiente");
                if (regmsg != null) { Idiomas.TitSelAmbiente = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitFormacion");
                if (regmsg != null) { Idiomas.TitFormacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelFormacion");
                if (regmsg != null) { Idiomas.TitSelFormacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTamanioGrano");
                if (regmsg != null) { Idiomas.TitTamanioGrano = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelTamanioGrano");
                if (regmsg != null) { Idiomas.TitSelTamanioGrano = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTextura");
                if (regmsg != null) { Idiomas.TitTextura = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelTextura");
                if (regmsg != null) { Idiomas.TitSelTextura = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitPorcentaje");
                if (regmsg != null) { Idiomas.TitPorcentaje = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitInterpretada");
                if (regmsg != null) { Idiomas.TitInterpretada = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelLitologiaInterpreatada");
                if (regmsg != null) { Idiomas.TitSelLitologiaInterpreatada = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgNoSeEliminoRegistro");
                if (regmsg != null) { Idiomas.MsgNoSeEliminoRegistro = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelAlteracion");
                if (regmsg != null) { Idiomas.TitSelAlteracion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitIntensidad");
                if (regmsg != null) { Idiomas.TitIntensidad = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelIntensidad");
                if (regmsg != null) { Idiomas.TitSelIntensidad = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEstilon");
                if (regmsg != null) { Idiomas.TitEstilon = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelEstilo");
                if (regmsg != null) { Idiomas.TitSelEstilo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMineral");
                if (regmsg != null) { Idiomas.TitMineral = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelMineral");
                if (regmsg != null) { Idiomas.TitSelMineral = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMagnetico");
                if (regmsg != null) { Idiomas.TitMagnetico = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelMagnetico");
                if (regmsg != null) { Idiomas.TitSelMagnetico = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Keys such as TitDensidadFracturacion are compared in full, including the capital
                // letters inside the word. A record stored as Titdensidadfracturacion would be
                // skipped.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDensidadFracturacion");
                if (regmsg != null) { Idiomas.TitDensidadFracturacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelDensidadFracturacion");
                if (regmsg != null) { Idiomas.TitSelDensidadFracturacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSusceptibilidadMagnetica");
                if (regmsg != null) { Idiomas.TitSusceptibilidadMagnetica = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMeteorizacion");
                if (regmsg != null) { Idiomas.TitMeteorizacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelMeteorizacion");
                if (regmsg != null) { Idiomas.TitSelMeteorizacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitVenilla");
                if (regmsg != null) { Idiomas.TitVenilla = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAlteracionInterpretada");
                if (regmsg != null) { Idiomas.TitAlteracionInterpretada = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelAlteracionInterpretada");
                if (regmsg != null) { Idiomas.TitSelAlteracionInterpretada = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitZonaMin");
                if (regmsg != null) { Idiomas.TitZonaMin = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitJarosita");
                if (regmsg != null) { Idiomas.TitJarosita = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelJarosita");
                if (regmsg != null) { Idiomas.TitSelJarosita = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitHematita");
                if (regmsg != null) { Idiomas.TitHematita = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelHematita");
                if (regmsg != null) { Idiomas.TitSelHematita = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitGoethita");
                if (regmsg != null) { Idiomas.TitGoethita = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelGoethita");
                if (regmsg != null) { Idiomas.TitSelGoethita = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitLimonita");
                if (regmsg != null) { Idiomas.TitLimonita = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Variables.language.Av is read inside each ternary, so the choice follows the
                // live setting rather than a copy taken at the start. If other code changed the
                // setting while this runs, the members after that point would take the other
                // column.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitVenillaPorTramo");
                if (regmsg != null) { Idiomas.TitVenillaPorTramo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitZonaMineralizada");
                if (regmsg != null) { Idiomas.TitZonaMineralizada = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelZonaMineraliazada");
                if (regmsg != null) { Idiomas.TitSelZonaMineraliazada = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTipoEstructura");
                if (regmsg != null) { Idiomas.TitTipoEstructura = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelTipoEstructura");
                if (regmsg != null) { Idiomas.TitSelTipoEstructura = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTipoRelleno");
                if (regmsg != null) { Idiomas.TitTipoRelleno = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelTipoRelleno");
                if (regmsg != null) { Idiomas.TitSelTipoRelleno = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAngEje");
                if (regmsg != null) { Idiomas.TitAngEje = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitComponente");
                if (regmsg != null) { Idiomas.TitComponente = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelComponente");
                if (regmsg != null) { Idiomas.TitSelComponente = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidacionComponenteTramos");
                if (regmsg != null) { Idiomas.MsgValidacionComponenteTramos = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidacionNoExisteTramoBrecha");
                if (regmsg != null) { Idiomas.MsgValidacionNoExisteTramoBrecha = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Any Idiomas member can be driven from the data by adding a block with its key.
                // Removing a block means this method stops updating that member, which then keeps
                // whatever text was last assigned to it.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAgregar");
                if (regmsg != null) { Idiomas.TitAgregar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitRecuperacion");
                if (regmsg != null) { Idiomas.TitRecuperacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitInclinacion");
                if (regmsg != null) { Idiomas.TitInclinacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitResistencia");
                if (regmsg != null) { Idiomas.TitResistencia = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelResistencia");
                if (regmsg != null) { Idiomas.TitSelResistencia = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitValorResistencia");
                if (regmsg != null) { Idiomas.TitValorResistencia = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEspaciamiento");
                if (regmsg != null) { Idiomas.TitEspaciamiento = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelEspaciamiento");
                if (regmsg != null) { Idiomas.TitSelEspaciamiento = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitValorEspaciamiento");
                if (regmsg != null) { Idiomas.TitValorEspaciamiento = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitPersistencia");
                if (regmsg != null) { Idiomas.TitPersistencia = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelPersistencia");
                if (regmsg != null) { Idiomas.TitSelPersistencia = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitPersistencia, TitSelPersistencia and TitValorPersistencia form a group of
                // three separate lookups. Each can succeed or fail on its own, depending only on
                // whether its exact key is present in listMsg.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitValorPersistencia");
                if (regmsg != null) { Idiomas.TitValorPersistencia = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitApertura");
                if (regmsg != null) { Idiomas.TitApertura = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelApertura");
                if (regmsg != null) { Idiomas.TitSelApertura = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitValorApertura");
                if (regmsg != null) { Idiomas.TitValorApertura = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitRugosidad");
                if (regmsg != null) { Idiomas.TitRugosidad = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelRugosidad");
                if (regmsg != null) { Idiomas.TitSelRugosidad = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitValorRugosidad");
                if (regmsg != null) { Idiomas.TitValorRugosidad = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitRelleno");
                if (regmsg != null) { Idiomas.TitRelleno = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelRelleno");
                if (regmsg != null) { Idiomas.TitSelRelleno = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitValorRelleno");
                if (regmsg != null) { Idiomas.TitValorRelleno = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitValueAlteracion sits among keys that begin with TitValor. Its spelling is
                // part of the literal, so the record must carry exactly TitValueAlteracion for
                // this member to change.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitValueAlteracion");
                if (regmsg != null) { Idiomas.TitValueAlteracion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAgua");
                if (regmsg != null) { Idiomas.TitAgua = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelAgua");
                if (regmsg != null) { Idiomas.TitSelAgua = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitValorAgua");
                if (regmsg != null) { Idiomas.TitValorAgua = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitRqdRmr");
                if (regmsg != null) { Idiomas.TitRqdRmr = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelRqdRmr");
                if (regmsg != null) { Idiomas.TitSelRqdRmr = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitValorRqdRmr");
                if (regmsg != null) { Idiomas.TitValorRqdRmr = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitIntemperismo");
                if (regmsg != null) { Idiomas.TitIntemperismo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelIntemperismo");
                if (regmsg != null) { Idiomas.TitSelIntemperismo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTomarFoto");
                if (regmsg != null) { Idiomas.TitTomarFoto = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAbrirImagen");
                if (regmsg != null) { Idiomas.TitAbrirImagen = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitParticiones and TitParticion are separate exact keys. The singular is a
                // prefix of the plural but never matches it, because the comparison is equality,
                // not StartsWith.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitParticiones");
                if (regmsg != null) { Idiomas.TitParticiones = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitParticion");
                if (regmsg != null) { Idiomas.TitParticion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitItem");
                if (regmsg != null) { Idiomas.TitItem = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgConfirmaEliminarParticion");
                if (regmsg != null) { Idiomas.MsgConfirmaEliminarParticion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaPermisoGaleria");
                if (regmsg != null) { Idiomas.MsgValidaPermisoGaleria = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaTamanioMaxImagen");
                if (regmsg != null) { Idiomas.MsgValidaTamanioMaxImagen = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgFotoImagenNoSoportado");
                if (regmsg != null) { Idiomas.MsgFotoImagenNoSoportado = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitGenerar");
                if (regmsg != null) { Idiomas.TitGenerar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitElementos");
                if (regmsg != null) { Idiomas.TitElementos = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaCantidadElementosSel");
                if (regmsg != null) { Idiomas.MsgValidaCantidadElementosSel = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgNoHayRegistrosMostrar");
                if (regmsg != null) { Idiomas.MsgNoHayRegistrosMostrar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgGenerando");
                if (regmsg != null) { Idiomas.MsgGenerando = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitHojaLogueo");
                if (regmsg != null) { Idiomas.TitHojaLogueo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgProcesandoDatos");
                if (regmsg != null) { Idiomas.MsgProcesandoDatos = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgObteniendoDatos");
                if (regmsg != null) { Idiomas.MsgObteniendoDatos = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitImpacto");
                if (regmsg != null) { Idiomas.TitImpacto = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitCota");
                if (regmsg != null) { Idiomas.TitCota = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTramo");
                if (regmsg != null) { Idiomas.TitTramo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDescripcion");
                if (regmsg != null) { Idiomas.TitDescripcion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitLeyes");
                if (regmsg != null) { Idiomas.TitLeyes = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Worked case with Av "ES-pe": ToUpper turns it into "ES-PE", so
                // TitRegistroLogueoGeo takes vMensaje_ES. Case differences in the setting are
                // ignored only because of this upper-casing.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitRegistroLogueoGeo");
                if (regmsg != null) { Idiomas.TitRegistroLogueoGeo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitPagina");
                if (regmsg != null) { Idiomas.TitPagina = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTipoDeMuestra");
                if (regmsg != null) { Idiomas.TitTipoDeMuestra = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelTipoDeMuestra");
                if (regmsg != null) { Idiomas.TitSelTipoDeMuestra = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitNroMuestra");
                if (regmsg != null) { Idiomas.TitNroMuestra = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMuestraPrecedente");
                if (regmsg != null) { Idiomas.TitMuestraPrecedente = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTipoQAQC");
                if (regmsg != null) { Idiomas.TitTipoQAQC = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelTipoQAQC");
                if (regmsg != null) { Idiomas.TitSelTipoQAQC = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitOriginal");
                if (regmsg != null) { Idiomas.TitOriginal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // As far as this code is concerned, TitLongitud and TitLongitudMuestreo further
                // down are unrelated. Each fills its own member from its own record.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitLongitud");
                if (regmsg != null) { Idiomas.TitLongitud = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelVetaArea");
                if (regmsg != null) { Idiomas.TitSelVetaArea = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgMuestraYaExiste");
                if (regmsg != null) { Idiomas.MsgMuestraYaExiste = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgMuestraYaExisteTramo");
                if (regmsg != null) { Idiomas.MsgMuestraYaExisteTramo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgMuestraYaExisteComo");
                if (regmsg != null) { Idiomas.MsgMuestraYaExisteComo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgMuestraYaExisteComoQaqc");
                if (regmsg != null) { Idiomas.MsgMuestraYaExisteComoQaqc = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgDiferenciaTramoMax");
                if (regmsg != null) { Idiomas.MsgDiferenciaTramoMax = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgDiferenciaTramoMin");
                if (regmsg != null) { Idiomas.MsgDiferenciaTramoMin = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMuestraOriginal");
                if (regmsg != null) { Idiomas.TitMuestraOriginal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaMuestraIgualOriginal");
                if (regmsg != null) { Idiomas.MsgValidaMuestraIgualOriginal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgRegistroNoExiste");
                if (regmsg != null) { Idiomas.MsgRegistroNoExiste = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Example where the list holds one record, keyed TitMuestraEstandar. Every other
                // Find scans that one record and returns null, so Idiomas.TitMuestraEstandar is
                // the only member the whole call updates.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMuestraEstandar");
                if (regmsg != null) { Idiomas.TitMuestraEstandar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitCanal");
                if (regmsg != null) { Idiomas.TitCanal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitListadoCanales");
                if (regmsg != null) { Idiomas.TitListadoCanales = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitCanales");
                if (regmsg != null) { Idiomas.TitCanales = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgConfirmarEliminarAllRegistrosBD");
                if (regmsg != null) { Idiomas.MsgConfirmarEliminarAllRegistrosBD = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAlias");
                if (regmsg != null) { Idiomas.TitAlias = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMetodoCalculo");
                if (regmsg != null) { Idiomas.TitMetodoCalculo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitVeta");
                if (regmsg != null) { Idiomas.TitVeta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelVeta");
                if (regmsg != null) { Idiomas.TitSelVeta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitNivel");
                if (regmsg != null) { Idiomas.TitNivel = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelNivel");
                if (regmsg != null) { Idiomas.TitSelNivel = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitLabor");
                if (regmsg != null) { Idiomas.TitLabor = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelLabor");
                if (regmsg != null) { Idiomas.TitSelLabor = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitCorte");
                if (regmsg != null) { Idiomas.TitCorte = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelCorte");
                if (regmsg != null) { Idiomas.TitSelCorte = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAzimutBuzVeta");
                if (regmsg != null) { Idiomas.TitAzimutBuzVeta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAnguloBuzVeta");
                if (regmsg != null) { Idiomas.TitAnguloBuzVeta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAnchoLabor");
                if (regmsg != null) { Idiomas.TitAnchoLabor = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAnchoDeVeta");
                if (regmsg != null) { Idiomas.TitAnchoDeVeta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // The text is stored exactly as the source provides it. If the stored message is
                // meant to have values inserted, that happens wherever
                // Idiomas.MsgGuardarRegistroTipoOk is read, not here.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgGuardarRegistroTipoOk");
                if (regmsg != null) { Idiomas.MsgGuardarRegistroTipoOk = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitIngresarCanal");
                if (regmsg != null) { Idiomas.TitIngresarCanal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelMetodoCalculo");
                if (regmsg != null) { Idiomas.TitSelMetodoCalculo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaCampoNoNegativo");
                if (regmsg != null) { Idiomas.MsgValidaCampoNoNegativo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgObteniendoCoordenadas");
                if (regmsg != null) { Idiomas.MsgObteniendoCoordenadas = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgFaltaDefinirSistCoord");
                if (regmsg != null) { Idiomas.MsgFaltaDefinirSistCoord = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitCoordenadas");
                if (regmsg != null) { Idiomas.TitCoordenadas = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitPotencia");
                if (regmsg != null) { Idiomas.TitPotencia = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMetodoMuestreo");
                if (regmsg != null) { Idiomas.TitMetodoMuestreo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelMetodoMuestreo");
                if (regmsg != null) { Idiomas.TitSelMetodoMuestreo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitCajaVeta");
                if (regmsg != null) { Idiomas.TitCajaVeta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelCajaVeta");
                if (regmsg != null) { Idiomas.TitSelCajaVeta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDestino");
                if (regmsg != null) { Idiomas.TitDestino = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelDestino");
                if (regmsg != null) { Idiomas.TitSelDestino = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgTramoSinMuestra");
                if (regmsg != null) { Idiomas.MsgTramoSinMuestra = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitDipDireccion is distinct from TitDip above. Neither literal matches the
                // other's record, since the comparison covers the full string.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDipDireccion");
                if (regmsg != null) { Idiomas.TitDipDireccion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitComposicionBrecha");
                if (regmsg != null) { Idiomas.TitComposicionBrecha = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelComposicionBrecha");
                if (regmsg != null) { Idiomas.TitSelComposicionBrecha = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTexturaBrecha");
                if (regmsg != null) { Idiomas.TitTexturaBrecha = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelTexturaBrecha");
                if (regmsg != null) { Idiomas.TitSelTexturaBrecha = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgTramoSinMuestraTipoBrecha");
                if (regmsg != null) { Idiomas.MsgTramoSinMuestraTipoBrecha = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDespacho");
                if (regmsg != null) { Idiomas.TitDespacho = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDespachos");
                if (regmsg != null) { Idiomas.TitDespachos = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMuestraControl");
                if (regmsg != null) { Idiomas.TitMuestraControl = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // This literal begins with Tip, not Tit or Msg. The lookup does not care, because
                // only the full string is compared, and the member with the same spelling receives
                // the text.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TipEnvio");
                if (regmsg != null) { Idiomas.TipEnvio = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitProyecto");
                if (regmsg != null) { Idiomas.TitProyecto = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitNroControl");
                if (regmsg != null) { Idiomas.TitNroControl = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelLaboratorio");
                if (regmsg != null) { Idiomas.TitSelLaboratorio = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMetodoPreparacion");
                if (regmsg != null) { Idiomas.TitMetodoPreparacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelMetodoPreparacion");
                if (regmsg != null) { Idiomas.TitSelMetodoPreparacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAnalisisSuite");
                if (regmsg != null) { Idiomas.TitAnalisisSuite = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelAnalisisSuite");
                if (regmsg != null) { Idiomas.TitSelAnalisisSuite = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMetodoLaboratorio");
                if (regmsg != null) { Idiomas.TitMetodoLaboratorio = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTransportista");
                if (regmsg != null) { Idiomas.TitTransportista = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTipoDeTarjeta");
                if (regmsg != null) { Idiomas.TitTipoDeTarjeta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelTipoDeTarjeta");
                if (regmsg != null) { Idiomas.TitSelTipoDeTarjeta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTipoMuestreo");
                if (regmsg != null) { Idiomas.TitTipoMuestreo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelTipoMuestreo");
                if (regmsg != null) { Idiomas.TitSelTipoMuestreo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitInstruccionesAnalisis");
                if (regmsg != null) { Idiomas.TitInstruccionesAnalisis = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgConfirmarEliminarEnvio");
                if (regmsg != null) { Idiomas.MsgConfirmarEliminarEnvio = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Each Find restarts at index zero. The cost of a lookup depends on where the
                // matching record sits in listMsg, not on how far down this method the block
                // appears.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitPrincipal");
                if (regmsg != null) { Idiomas.TitPrincipal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEnvio");
                if (regmsg != null) { Idiomas.TitEnvio = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitIngresar");
                if (regmsg != null) { Idiomas.TitIngresar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitLugarDeEnvio");
                if (regmsg != null) { Idiomas.TitLugarDeEnvio = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitNroSaco");
                if (regmsg != null) { Idiomas.TitNroSaco = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgMuestraExisteEnEnvio");
                if (regmsg != null) { Idiomas.MsgMuestraExisteEnEnvio = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitInterlab");
                if (regmsg != null) { Idiomas.TitInterlab = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitLamuestra");
                if (regmsg != null) { Idiomas.TitLamuestra = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaMuestraEnRango");
                if (regmsg != null) { Idiomas.MsgValidaMuestraEnRango = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaMuestraUsadaComo");
                if (regmsg != null) { Idiomas.MsgValidaMuestraUsadaComo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitDuplicado, TitEstandarBlanco and TitEstandar are three exact keys.
                // TitEstandar is a prefix of TitEstandarBlanco but still matches only a record
                // whose key is exactly TitEstandar.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDuplicado");
                if (regmsg != null) { Idiomas.TitDuplicado = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEstandarBlanco");
                if (regmsg != null) { Idiomas.TitEstandarBlanco = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEstandar");
                if (regmsg != null) { Idiomas.TitEstandar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaMuestraDiferente");
                if (regmsg != null) { Idiomas.MsgValidaMuestraDiferente = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaMuestraRegistrada");
                if (regmsg != null) { Idiomas.MsgValidaMuestraRegistrada = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitListadoTarjetas");
                if (regmsg != null) { Idiomas.TitListadoTarjetas = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTarjetas");
                if (regmsg != null) { Idiomas.TitTarjetas = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMaterialMuestreo");
                if (regmsg != null) { Idiomas.TitMaterialMuestreo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAnchoRoca");
                if (regmsg != null) { Idiomas.TitAnchoRoca = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitLargoRoca");
                if (regmsg != null) { Idiomas.TitLargoRoca = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSedimento");
                if (regmsg != null) { Idiomas.TitSedimento = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAnchoAgua");
                if (regmsg != null) { Idiomas.TitAnchoAgua = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitLongitudMuestreo");
                if (regmsg != null) { Idiomas.TitLongitudMuestreo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitPh");
                if (regmsg != null) { Idiomas.TitPh = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitFlujo");
                if (regmsg != null) { Idiomas.TitFlujo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitInclinacionPendiente");
                if (regmsg != null) { Idiomas.TitInclinacionPendiente = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitPuntosAu");
                if (regmsg != null) { Idiomas.TitPuntosAu = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Keys that contain digits, such as TitFeO3, TitMnO3 and TitAlO3, are compared
                // like any other text, including letter case. A record keyed TitFeo3 would not
                // match.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitFeO3");
                if (regmsg != null) { Idiomas.TitFeO3 = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMnO3");
                if (regmsg != null) { Idiomas.TitMnO3 = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAlO3");
                if (regmsg != null) { Idiomas.TitAlO3 = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitPresenciaMaterialOrg");
                if (regmsg != null) { Idiomas.TitPresenciaMaterialOrg = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTipoSuperficie");
                if (regmsg != null) { Idiomas.TitTipoSuperficie = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTamizCampo");
                if (regmsg != null) { Idiomas.TitTamizCampo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDimMuestraAncho");
                if (regmsg != null) { Idiomas.TitDimMuestraAncho = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDimMuestraLargo");
                if (regmsg != null) { Idiomas.TitDimMuestraLargo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitHumedoSeco");
                if (regmsg != null) { Idiomas.TitHumedoSeco = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitGrava");
                if (regmsg != null) { Idiomas.TitGrava = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitArena");
                if (regmsg != null) { Idiomas.TitArena = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitArenaFina");
                if (regmsg != null) { Idiomas.TitArenaFina = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitArcilla");
                if (regmsg != null) { Idiomas.TitArcilla = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitOrganico");
                if (regmsg != null) { Idiomas.TitOrganico = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitHorizonte");
                if (regmsg != null) { Idiomas.TitHorizonte = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitHorizonteDescriptor");
                if (regmsg != null) { Idiomas.TitHorizonteDescriptor = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Same behaviour as the other blocks. This block and the TitSuelo block right
                // after it run one after the other, with no dependency between them.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSeleccionar");
                if (regmsg != null) { Idiomas.TitSeleccionar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSuelo");
                if (regmsg != null) { Idiomas.TitSuelo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTarjeta");
                if (regmsg != null) { Idiomas.TitTarjeta = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaTipoLitBrecha");
                if (regmsg != null) { Idiomas.MsgValidaTipoLitBrecha = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaBrechaConLitologia");
                if (regmsg != null) { Idiomas.MsgValidaBrechaConLitologia = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Another prefix, Val, appears here. As with Tip, the code gives it no meaning and
                // needs only an exact match between this literal and the stored vAbreviatura.
                regmsg = listMsg.Find(z => z.vAbreviatura == "ValNoDuplicarComponenteBrecha");
                if (regmsg != null) { Idiomas.ValNoDuplicarComponenteBrecha = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitReloguear");
                if (regmsg != null) { Idiomas.TitReloguear = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSelVersion");
                if (regmsg != null) { Idiomas.TitSelVersion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgConfirmarRelogueo");
                if (regmsg != null) { Idiomas.MsgConfirmarRelogueo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaDesdeMinimo");
                if (regmsg != null) { Idiomas.MsgValidaDesdeMinimo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaHastaMaximo");
                if (regmsg != null) { Idiomas.MsgValidaHastaMaximo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTramosParticion");
                if (regmsg != null) { Idiomas.TitTramosParticion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Nothing in this method ties Idiomas.TitSede to Variables.CurrentSede.
                // CurrentSede is only read for the server call and is never written here.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSede");
                if (regmsg != null) { Idiomas.TitSede = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitResultadoDeBusqueda");
                if (regmsg != null) { Idiomas.TitResultadoDeBusqueda = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitNombres");
                if (regmsg != null) { Idiomas.TitNombres = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitApellidos");
                if (regmsg != null) { Idiomas.TitApellidos = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitRol");
                if (regmsg != null) { Idiomas.TitRol = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgErrorRegistrosExportar");
                if (regmsg != null) { Idiomas.MsgErrorRegistrosExportar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitBuscar");
                if (regmsg != null) { Idiomas.TitBuscar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitExportar");
                if (regmsg != null) { Idiomas.TitExportar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEjecutar");
                if (regmsg != null) { Idiomas.TitEjecutar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgExportarOk");
                if (regmsg != null) { Idiomas.MsgExportarOk = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitHoja");
                if (regmsg != null) { Idiomas.TitHoja = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTipoSesion");
                if (regmsg != null) { Idiomas.TitTipoSesion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTerminal");
                if (regmsg != null) { Idiomas.TitTerminal = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitIP");
                if (regmsg != null) { Idiomas.TitIP = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitVersionApp");
                if (regmsg != null) { Idiomas.TitVersionApp = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitServidor");
                if (regmsg != null) { Idiomas.TitServidor = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitBaseDatos");
                if (regmsg != null) { Idiomas.TitBaseDatos = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEstado");
                if (regmsg != null) { Idiomas.TitEstado = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgVerificandoConexionSede");
                if (regmsg != null) { Idiomas.MsgVerificandoConexionSede = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // TitFileID and TitFileType must appear in the data with exactly these capitals.
                // Ordinal comparison treats TitFileId as a different key.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitFileID");
                if (regmsg != null) { Idiomas.TitFileID = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitFileType");
                if (regmsg != null) { Idiomas.TitFileType = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDrive");
                if (regmsg != null) { Idiomas.TitDrive = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitNombreLogico");
                if (regmsg != null) { Idiomas.TitNombreLogico = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitNombreFisico");
                if (regmsg != null) { Idiomas.TitNombreFisico = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTamanioArchivoMB");
                if (regmsg != null) { Idiomas.TitTamanioArchivoMB = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEspacioUtilizadoMB");
                if (regmsg != null) { Idiomas.TitEspacioUtilizadoMB = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEspacioLibre");
                if (regmsg != null) { Idiomas.TitEspacioLibre = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTamanioMaximo");
                if (regmsg != null) { Idiomas.TitTamanioMaximo = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitPorcCrecimientoHabilitado");
                if (regmsg != null) { Idiomas.TitPorcCrecimientoHabilitado = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitRatioCrecimiento");
                if (regmsg != null) { Idiomas.TitRatioCrecimiento = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitFechaActual");
                if (regmsg != null) { Idiomas.TitFechaActual = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTabla");
                if (regmsg != null) { Idiomas.TitTabla = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMensaje");
                if (regmsg != null) { Idiomas.TitMensaje = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitHoleId");
                if (regmsg != null) { Idiomas.TitHoleId = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSampleId");
                if (regmsg != null) { Idiomas.TitSampleId = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitDensidad");
                if (regmsg != null) { Idiomas.TitDensidad = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitFragmentoDeRoca");
                if (regmsg != null) { Idiomas.TitFragmentoDeRoca = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // For keys such as TitItrioPpm, TitTorioPpm and TitCerioPpm, the copied text is
                // whatever the record holds in the chosen column. No unit or number formatting is
                // added here.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitItrioPpm");
                if (regmsg != null) { Idiomas.TitItrioPpm = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitEnvioMuestras");
                if (regmsg != null) { Idiomas.TitEnvioMuestras = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitValidacion");
                if (regmsg != null) { Idiomas.TitValidacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitIncorrecto");
                if (regmsg != null) { Idiomas.TitIncorrecto = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitSincronizacion");
                if (regmsg != null) { Idiomas.TitSincronizacion = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitInicio");
                if (regmsg != null) { Idiomas.TitInicio = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitFin");
                if (regmsg != null) { Idiomas.TitFin = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitProceso");
                if (regmsg != null) { Idiomas.TitProceso = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitResumen");
                if (regmsg != null) { Idiomas.TitResumen = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitGenerarReporte");
                if (regmsg != null) { Idiomas.TitGenerarReporte = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgGenerandoReporte");
                if (regmsg != null) { Idiomas.MsgGenerandoReporte = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgReporteGeneradoOk");
                if (regmsg != null) { Idiomas.MsgReporteGeneradoOk = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgReporteGeneradoError");
                if (regmsg != null) { Idiomas.MsgReporteGeneradoError = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgDespachoSinMuestras");
                if (regmsg != null) { Idiomas.MsgDespachoSinMuestras = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // When adding blocks near keys such as TitTotalFilas, place them inside the if
                // (listMsg != null) braces. A block placed after the guard would call Find on a
                // list that can be null when the fetch yields nothing.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTotalFilas");
                if (regmsg != null) { Idiomas.TitTotalFilas = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMbUsados");
                if (regmsg != null) { Idiomas.TitMbUsados = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitMbAsignados");
                if (regmsg != null) { Idiomas.TitMbAsignados = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaCampoDistintoCero");
                if (regmsg != null) { Idiomas.MsgValidaCampoDistintoCero = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitTorioPpm");
                if (regmsg != null) { Idiomas.TitTorioPpm = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitCerioPpm");
                if (regmsg != null) { Idiomas.TitCerioPpm = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Worked case with an empty vMensaje_EN: with Av "en-US" the record is found, and
                // TitCopiarTema becomes the empty string, replacing any earlier text. An empty
                // string counts as valid text, not as a missing record.
                regmsg = listMsg.Find(z => z.vAbreviatura == "TitCopiarTema");
                if (regmsg != null) { Idiomas.TitCopiarTema = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgConfirmarCopiaTemas");
                if (regmsg != null) { Idiomas.MsgConfirmarCopiaTemas = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgCopiarDatosOk");
                if (regmsg != null) { Idiomas.MsgCopiarDatosOk = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitAceptar");
                if (regmsg != null) { Idiomas.TitAceptar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                regmsg = listMsg.Find(z => z.vAbreviatura == "TitCancelar");
                if (regmsg != null) { Idiomas.TitCancelar = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }

                // Final lookup of the method. After it the guard closes and the Task completes.
                // Keys in the source that are not listed above are ignored, and listed members
                // whose records are missing keep their old values.
                regmsg = listMsg.Find(z => z.vAbreviatura == "MsgValidaProfundidadSondaje");
                if (regmsg != null) { Idiomas.MsgValidaProfundidadSondaje = Variables.language.Av.ToUpper() == "ES-PE" ? regmsg.vMensaje_ES : regmsg.vMensaje_EN; }


                #endregion


            }
        }
    }
}
