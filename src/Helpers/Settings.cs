/*
 * Persists a few values across app launches in the Plugin.Settings store. Each property reads and
 * writes CrossSettings.Current under a key equal to its own name, and a missing key gives 0, an
 * empty string or false. Because the keys come from nameof, renaming a property changes its key,
 * and values stored under the old name are no longer read.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace DrameVia.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Fetched on every access rather than cached in a field.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        public static int IDSede
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(IDSede), 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IDSede), value);
            }
        }
        public static string UserName
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(UserName), string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(UserName), value);
            }
        }

        public static string Language
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(Language), string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Language), value);
            }
        }
        public static bool OnLine
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(OnLine), false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(OnLine), value);
            }
        }
        public static bool MasterTables
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(MasterTables), false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MasterTables), value);
            }
        }
    }
}
