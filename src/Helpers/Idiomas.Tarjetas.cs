using DrameVia.Common;

namespace DrameVia.Helpers
{
    /// <summary>
    /// Picker prompts of the card header screen (EnvioTarjetasCollarPage) that have no text among
    /// the Idiomas fields nor in the server messages. They are read-only and pick the language on
    /// every read, so they follow a language change without a new Idiomas instance.
    /// </summary>
    public partial class Idiomas
    {
        /// <summary>
        /// Same rule as the constructor: Spanish when no language is set, or when it is "ES" in any
        /// letter case; English for any other code.
        /// </summary>
        private static bool EsEspanolTarjetas =>
            string.IsNullOrEmpty(Variables.currentLanguageAv) || Variables.currentLanguageAv.ToUpper().Equals("ES");

        public static string TitAzimuthFlujo => EsEspanolTarjetas ? "Azimut de flujo" : "Flow azimuth";

        public static string TitSelFlujo => EsEspanolTarjetas ? "Seleccione flujo" : "Select flow";

        public static string TitSelFeO3 => EsEspanolTarjetas ? "Seleccione FeO3" : "Select FeO3";

        public static string TitSelMnO3 => EsEspanolTarjetas ? "Seleccione MnO3" : "Select MnO3";

        public static string TitSelAlO3 => EsEspanolTarjetas ? "Seleccione AlO3" : "Select AlO3";

        public static string TitSelPresenciaMaterialOrg => EsEspanolTarjetas ? "Seleccione presencia de materia orgánica" : "Select presence of organic matter";

        public static string TitSelTipoSuperficie => EsEspanolTarjetas ? "Seleccione tipo de superficie" : "Select surface type";

        public static string TitSelTamizCampo => EsEspanolTarjetas ? "Seleccione tamiz de campo" : "Select field sieve";

        public static string TitSelHumedoSeco => EsEspanolTarjetas ? "Seleccione húmedo / seco" : "Select wet / dry";

        public static string TitSelHorizonte => EsEspanolTarjetas ? "Seleccione horizonte" : "Select horizon";

        public static string TitSelHorizonteDescriptor => EsEspanolTarjetas ? "Seleccione descriptor de horizonte" : "Select horizon descriptor";

        public static string TitSelMaterialMuestreo => EsEspanolTarjetas ? "Seleccione material de muestreo" : "Select sampling material";
    }
}
