// Stand-in for Plugin.Settings' platform store: key/value settings kept in one JSON object on disk, read at first use and rewritten on every change so they last from one start to the next.
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    /// <summary>
    /// Keeps settings as one JSON object in a file. Load parses the file once and caches it, and
    /// Get and Set both work on that cache under one lock. Set rewrites the whole file, through a
    /// temporary file, only when the value changes. A stored null reads back as the type's default,
    /// and a value that cannot be converted reads back as the caller's default.
    /// </summary>
    internal sealed class JsonFileSettings : ISettings
    {
        readonly object gate = new object();
        JObject values;

        public JsonFileSettings(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue);
        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);
        public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);

        public bool AddOrUpdateValue(string key, int value) => Set(key, new JValue(value));
        public bool AddOrUpdateValue(string key, string value) => Set(key, value == null ? JValue.CreateNull() : new JValue(value));
        public bool AddOrUpdateValue(string key, bool value) => Set(key, new JValue(value));

        T Get<T>(string key, T defaultValue)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (gate)
            {
                var token = Load()[key];
                if (token == null)
                    return defaultValue;
                if (token.Type == JTokenType.Null)
                    return default(T);
                try
                {
                    return token.ToObject<T>();
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is JsonException || e is OverflowException)
                {
                    // A value stored under this key with another type: the caller's default stands.
                    return defaultValue;
                }
            }
        }

        bool Set(string key, JValue value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (gate)
            {
                var all = Load();
                if (JToken.DeepEquals(all[key], value))
                    return true;
                all[key] = value;
                Save(all);
                return true;
            }
        }

        JObject Load()
        {
            if (values != null)
                return values;
            if (File.Exists(Path))
            {
                var text = File.ReadAllText(Path, Encoding.UTF8);
                try
                {
                    values = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                }
                catch (JsonReaderException e)
                {
                    throw new InvalidDataException($"The settings file {Path} is not a JSON object: {e.Message}", e);
                }
            }
            else
            {
                values = new JObject();
            }
            return values;
        }

        void Save(JObject all)
        {
            var dir = System.IO.Path.GetDirectoryName(Path);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            // Written to a temporary file first and then moved over, so a crash never leaves half a file.
            var temp = Path + ".tmp";
            File.WriteAllText(temp, all.ToString(Formatting.Indented), new UTF8Encoding(false));
            if (File.Exists(Path))
                File.Replace(temp, Path, null);
            else
                File.Move(temp, Path);
        }
    }
}
