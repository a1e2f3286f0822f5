/*
 * Supplies the synchronization screen's captions and messages as static read-only properties that
 * check Variables.currentLanguageAv again on every read, so a language switch shows on the next
 * lookup without building anything again. There are two groups. The plain texts choose directly
 * between a Spanish and an English literal. The *Sync wrappers pass an existing Idiomas text
 * through TextoSync, which gives the stored server text priority and uses the built-in pair only
 * when that text is null, so they also work before any messages are loaded.
 */
using DrameVia.Common;

namespace DrameVia.Helpers
{
    /// <summary>
    /// Texts of the synchronization screen. The new texts follow the language rule of the
    /// constructor. The *Sync texts wrap a text that the server's SistemaMensajes fill (General):
    /// the server's text wins, and the built-in one is used only while that text is missing.
    /// </summary>
    public partial class Idiomas
    {
        /// <summary>
        /// Same rule as the constructor: Spanish unless a non-empty language other than ES is set.
        /// </summary>
        static bool EsEspanolSync => string.IsNullOrEmpty(Variables.currentLanguageAv) || Variables.currentLanguageAv.ToUpper().Equals("ES");

        /// <summary>
        /// Only null triggers the fallback, so an empty string from the server is returned as it
        /// is. Example: with valor null and language "EN", TextoSync(null, "Fecha", "Date") yields
        /// "Date"; with valor "Datum" it yields "Datum" whatever the language.
        /// </summary>
        static string TextoSync(string valor, string es, string en) => valor ?? (EsEspanolSync ? es : en);

        // New texts
        public static string TitLocalServidor => EsEspanolSync ? "Local → Servidor" : "Local → Server";
        /// <summary>
        /// These five texts have no server counterpart, so they change only with the language code
        /// and no loaded message can override them.
        /// </summary>
        public static string TitServidorLocal => EsEspanolSync ? "Servidor → Local" : "Server → Local";
        public static string TitSeleccionarTodo => EsEspanolSync ? "Seleccionar todo" : "Select all";
        public static string TitEnviarSync => EsEspanolSync ? "Enviar" : "Send";
        public static string MsgValidacionConErroresSync => EsEspanolSync ? "Hay registros con errores. Revise los resultados." : "Some records have errors. Check the results.";
        /// <summary>
        /// Contains a {0} format item; without a formatting call the braces appear literally in the
        /// message.
        /// </summary>
        public static string MsgPendientesNoDescargadosSync => EsEspanolSync ? "Pendientes de envío, no se sobrescribieron: {0}" : "Pending upload, not overwritten: {0}";

        // Server texts with a built-in fallback
        public static string TitEnviosSync => TextoSync(TitEnvios, "Envíos", "Shipments");
        /// <summary>
        /// Each wrapper reads its server field at access time, so a value filled in later is picked
        /// up on the next read, while a field that is still null keeps yielding the built-in text
        /// for the current language.
        /// </summary>
        public static string TitNroTarjetaSync => TextoSync(TitNroTarjeta, "N° de tarjeta", "Card number");
        public static string TitMinaProyectoSync => TextoSync(TitMina_Proyecto, "Mina/Proyecto", "Mine/Project");
        public static string TitUCreacionSync => TextoSync(TitUCreacion, "Usuario creación", "Created by");
        public static string TitFCreacionSync => TextoSync(TitFCreacion, "Fecha creación", "Creation date");
        public static string TitBrechaSync => TextoSync(TitBrecha, "Brecha", "Breccia");
        /// <summary>
        /// The RQD and Assay fallbacks are the same in both languages, so for these two only the
        /// presence of the server text changes the result.
        /// </summary>
        public static string TitRQDSync => TextoSync(TitRQD, "RQD", "RQD");
        public static string TitFotoSync => TextoSync(TitFoto, "Foto", "Photo");
        public static string TitAssaySync => TextoSync(TitAssay, "Assay", "Assay");
        public static string TitSeleccionarMinaProySync => TextoSync(TitSeleccionarMinaProy, "Seleccionar Mina/Proyecto", "Select Mine/Project");
        public static string TitFechaSync => TextoSync(TitFecha, "Fecha", "Date");
        public static string TitResultadosSync => TextoSync(TitResultados, "Resultados", "Results");
        public static string TitEstadoSync => TextoSync(TitEstado, "Estado", "Status");
        public static string TitTablaSync => TextoSync(TitTabla, "Tabla", "Table");
        public static string TitInicioSync => TextoSync(TitInicio, "Inicio", "Start");
        public static string TitFinSync => TextoSync(TitFin, "Fin", "End");
        public static string TitDatosSync => TextoSync(TitDatos, "Datos", "Data");
        public static string TitCorrectoSync => TextoSync(TitCorrecto, "Correcto", "Correct");
        public static string TitIncorrectoSync => TextoSync(TitIncorrecto, "Incorrecto", "Incorrect");
        public static string MsgNoHayRegistroAValidarSync => TextoSync(MsgNoHayRegistroAValidar, "No hay registros seleccionados para validar", "There are no selected records to validate");
        public static string MsgValidacionOKSync => TextoSync(MsgValidacionOK, "Validación correcta", "Validation successful");
        public static string MsgValidarAntesSincronizarSync => TextoSync(MsgValidarAntesSincronizar, "Debe validar los registros seleccionados antes de sincronizar", "You must validate the selected records before synchronizing");
        public static string MsgNoHayRegistroASincronizarSync => TextoSync(MsgNoHayRegistroASincronizar, "No hay registros seleccionados para sincronizar", "There are no selected records to synchronize");
        /// <summary>
        /// The Spanish literal opens with the inverted question mark and both variants end with
        /// one; an edit to either literal should keep that form.
        /// </summary>
        public static string MsgConfirmaSincronizacionAServidorSync => TextoSync(MsgConfirmaSincronizacionAServidor, "¿Está seguro de enviar los registros seleccionados al servidor?", "Are you sure you want to send the selected records to the server?");
        public static string MsgSincronizacionOKSync => TextoSync(MsgSincronizacionOK, "Sincronización correcta", "Synchronization successful");
        /// <summary>
        /// Unlike MsgSincronizacionOKSync, this text tells the user to check the results, in the
        /// same way as MsgValidacionConErroresSync does for validation.
        /// </summary>
        public static string MsgSincronizacionErrorSync => TextoSync(MsgSincronizacionError, "La sincronización terminó con errores. Revise los resultados.", "Synchronization finished with errors. Check the results.");
        public static string MsgNoHayDatosADescargarSync => TextoSync(MsgNoHayDatosADescargar, "No hay datos para descargar", "There is no data to download");
        public static string MsgConfirmaCargaEnBDLocalSync => TextoSync(MsgConfirmaCargaEnBDLocal, "¿Está seguro de cargar los datos en la base de datos local?", "Are you sure you want to load the data into the local database?");
        public static string MsgDescargaDatosOkSync => TextoSync(MsgDescargaDatosOk, "Se descargaron los datos", "The data was downloaded");
        public static string MsgValidacionFechaHastaSync => TextoSync(MsgValidacionFechaHasta, "La fecha hasta no puede ser menor que la fecha desde", "The end date cannot be earlier than the start date");
        /// <summary>
        /// Progress texts per entity for the validate, synchronize and download phases; among the
        /// download texts there is no shipment variant.
        /// </summary>
        public static string MsgValidandoSondajeSync => TextoSync(MsgValidandoSondaje, "Validando sondajes...", "Validating drill holes...");
        public static string MsgValidandoCanalSync => TextoSync(MsgValidandoCanal, "Validando canales...", "Validating channels...");
        public static string MsgValidandoTarjetaSync => TextoSync(MsgValidandoTarjeta, "Validando tarjetas...", "Validating cards...");
        public static string MsgValidandoEnvioSync => TextoSync(MsgValidandoEnvio, "Validando envíos...", "Validating shipments...");
        public static string MsgSincronizandoSondajeSync => TextoSync(MsgSincronizandoSondaje, "Sincronizando sondajes...", "Synchronizing drill holes...");
        public static string MsgSincronizandoCanalSync => TextoSync(MsgSincronizandoCanal, "Sincronizando canales...", "Synchronizing channels...");
        public static string MsgSincronizandoTarjetaSync => TextoSync(MsgSincronizandoTarjeta, "Sincronizando tarjetas...", "Synchronizing cards...");
        public static string MsgSincronizandoEnvioSync => TextoSync(MsgSincronizandoEnvio, "Sincronizando envíos...", "Synchronizing shipments...");
        public static string MsgDescargandoSondajeSync => TextoSync(MsgDescargandoSondaje, "Descargando sondajes...", "Downloading drill holes...");
        public static string MsgDescargandoCanalSync => TextoSync(MsgDescargandoCanal, "Descargando canales...", "Downloading channels...");
        public static string MsgDescargandoTarjetaSync => TextoSync(MsgDescargandoTarjeta, "Descargando tarjetas...", "Downloading cards...");
        public static string MsgConsultandoDatosServidorSync => TextoSync(MsgConsultandoDatosServidor, "Consultando datos del servidor...", "Querying server data...");
    }
}
