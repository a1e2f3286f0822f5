using DrameVia.Common;

namespace DrameVia.Helpers
{
    /// <summary>
    /// Texts of the bar-code scanner stand-in (CustomScanPage). They are not in the SistemaMensajes
    /// table, so they are chosen on each read with the constructor's rule: Spanish unless a
    /// non-empty language other than "ES" is selected.
    /// </summary>
    public partial class Idiomas
    {
        private static bool EsEspanolPages => string.IsNullOrEmpty(Variables.currentLanguageAv) || Variables.currentLanguageAv.ToUpper().Equals("ES");

        public static string TitEscanear => EsEspanolPages ? "Escanear" : "Scan";
        public static string TitRutaImagenCodigo => EsEspanolPages ? "Ruta de la imagen con el código" : "Path of the image with the code";
        // {0} is filled with the path that was typed.
        public static string MsgCodigoNoLeido => EsEspanolPages ? "No se pudo leer un código en la imagen {0}" : "No code could be read in the image {0}";
    }
}
