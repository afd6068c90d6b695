// Stand-in for Plugin.Settings (Xam.Plugins.Settings): the app's key/value settings, kept in a JSON file that is rewritten on each change.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only string, long and bool values here; Plugin.Settings' ISettings also has overloads for
    /// other types such as int, double and Guid, and Remove, Clear and Contains.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        long GetValueOrDefault(string key, long defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, long value);
        bool AddOrUpdateValue(string key, bool value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly object gate = new object();
        static JsonFileSettings current;

        public static ISettings Current
        {
            get
            {
                lock (gate)
                    return current ??= new JsonFileSettings(FilePath);
            }
        }

        // SOLLARIA_SETTINGS_FILE, else <LocalApplicationData>/SollaRia/settings.json.
        public static string FilePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("SOLLARIA_SETTINGS_FILE");
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SollaRia", "settings.json")
                    : path;
            }
        }

        // A new start of the program: the next use of Current reads the file again.
        public static void Reset()
        {
            lock (gate)
                current = null;
        }
    }

    class JsonFileSettings : ISettings
    {
        readonly string path;
        readonly JObject values;

        public JsonFileSettings(string path)
        {
            this.path = path;
            values = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        T Get<T>(string key, T defaultValue)
        {
            lock (values)
            {
                var token = values[key];
                return token == null || token.Type == JTokenType.Null ? defaultValue : token.ToObject<T>();
            }
        }

        bool Set(string key, JToken value)
        {
            lock (values)
            {
                if (value.Type == JTokenType.Null)
                    values.Remove(key);
                else
                    values[key] = value;
                var directory = Path.GetDirectoryName(Path.GetFullPath(path));
                Directory.CreateDirectory(directory);
                File.WriteAllText(path, values.ToString(Formatting.Indented));
            }
            return true;
        }

        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);
        public long GetValueOrDefault(string key, long defaultValue) => Get(key, defaultValue);
        public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);
        public bool AddOrUpdateValue(string key, string value) => Set(key, value == null ? JValue.CreateNull() : new JValue(value));
        public bool AddOrUpdateValue(string key, long value) => Set(key, new JValue(value));
        public bool AddOrUpdateValue(string key, bool value) => Set(key, new JValue(value));
    }
}
