// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): a key-value store kept as a JSON file in Application.persistentDataPath, written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;
        private static string _path;

        // Loaded on first use, and again when the data folder has moved.
        private static Dictionary<string, object> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (_values == null || _path != path)
                {
                    _path = path;
                    _values = new Dictionary<string, object>();
                    if (File.Exists(path))
                    {
                        using var doc = JsonDocument.Parse(File.ReadAllText(path));
                        foreach (var entry in doc.RootElement.EnumerateObject())
                        {
                            // Each value is written as [kind, value]: "i" int, "s" string.
                            var kind = entry.Value[0].GetString();
                            var value = entry.Value[1];
                            // Only int and string values are read back here, while Unity's
                            // PlayerPrefs also stores floats, which this stub cannot hold.
                            _values[entry.Name] = kind == "i" ? value.GetInt32() : value.GetString();
                        }
                    }
                }
                return _values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        /// <summary>
        /// Each set or delete is written to the file at once here, while Unity keeps changes in
        /// memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream))
            {
                writer.WriteStartObject();
                foreach (var pair in Values)
                {
                    writer.WriteStartArray(pair.Key);
                    if (pair.Value is int i) { writer.WriteStringValue("i"); writer.WriteNumberValue(i); }
                    else { writer.WriteStringValue("s"); writer.WriteStringValue((string)pair.Value); }
                    writer.WriteEndArray();
                }
                writer.WriteEndObject();
            }
            File.WriteAllBytes(_path, stream.ToArray());
        }
    }
}
