using System;

namespace DrameVia
{
    public class AppSettings
    {
        public AppSettings()
        {
        }
        /// <summary>
        /// This is static and not readonly, so it is shared by all code and can be reassigned.
        /// </summary>
        public static string DatabaseName = "DrameVia.db3";

        /// <summary>
        /// Base address of the REST back end, ending in "/". The DRAMEVIA_API_BASE environment
        /// variable overrides the local default; set it (or this field) before UrlServices is first used.
        /// </summary>
        public static string ApiBaseUrl = NormalizarBase(Environment.GetEnvironmentVariable("DRAMEVIA_API_BASE"));

        /// <summary>
        /// Address of the app's store page, where LoginViewModel reads the published version ("Versión actual"),
        /// when the DRAMEVIA_STORE_URL environment variable (or this field) gives one; else LoginViewModel reads its own.
        /// </summary>
        public static string StoreUrl = Environment.GetEnvironmentVariable("DRAMEVIA_STORE_URL");

        private static string NormalizarBase(string valor)
        {
            return (string.IsNullOrWhiteSpace(valor) ? "http://127.0.0.1:5080/" : valor.Trim()).TrimEnd('/') + "/";
        }
    }
}
