using DrameVia.Common;

namespace DrameVia.Helpers
{
    /// <summary>
    /// Texts of the core-photo partitions (EnvioSondajesFotoPage). They are not in the
    /// SistemaMensajes table, so they are chosen on each read with the constructor's rule: Spanish
    /// unless a non-empty language other than "ES" is selected.
    /// </summary>
    public partial class Idiomas
    {
        private static bool EsEspanolSondajes3 => string.IsNullOrEmpty(Variables.currentLanguageAv) || Variables.currentLanguageAv.ToUpper().Equals("ES");

        public static string TitParticionesFoto => EsEspanolSondajes3 ? "Particiones por fila de testigo (x,y,ancho,alto; separadas por ;)" : "Partitions per core row (x,y,width,height; separated by ;)";
    }
}
