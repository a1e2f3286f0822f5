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
    }
}
