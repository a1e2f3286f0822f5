// Stand-in for Plugin.Settings: CrossSettings.Current as src/Helpers/Settings.cs uses it, with the values kept in a JSON file whose path the console head sets (CrossSettings.FilePath).
using System;
using System.IO;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly object Gate = new object();
        static string filePath;
        static JsonFileSettings current;

        /// <summary>
        /// The JSON file that holds the settings. The app's console head sets it at start, next to
        /// the database. Until then it is settings.json in a DrameVia folder under the user's
        /// local application data (or the working directory when there is none).
        /// </summary>
        public static string FilePath
        {
            get
            {
                lock (Gate)
                {
                    return filePath ?? (filePath = DefaultFilePath());
                }
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                    throw new ArgumentException("The settings file path is empty.", nameof(value));
                lock (Gate)
                {
                    filePath = Path.GetFullPath(value);
                }
            }
        }

        /// <summary>The settings stored in <see cref="FilePath"/>; a new path is picked up on the next read.</summary>
        public static ISettings Current
        {
            get
            {
                var path = FilePath;
                lock (Gate)
                {
                    if (current == null || current.Path != path)
                        current = new JsonFileSettings(path);
                    return current;
                }
            }
        }

        static string DefaultFilePath()
        {
            var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(root))
                root = Directory.GetCurrentDirectory();
            return Path.Combine(root, "DrameVia", "settings.json");
        }
    }
}
