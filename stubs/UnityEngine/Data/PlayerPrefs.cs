// Stand-in for Unity's PlayerPrefs: typed key/values kept in memory and written to PlayerPrefs.json under Application.persistentDataPath on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object sync = new object();
        static Dictionary<string, object> values;
        static string loadedFrom;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static int GetInt(string key) => Get(key, 0);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");

        public static bool HasKey(string key) { lock (sync) return Store().ContainsKey(key); }
        public static void DeleteKey(string key) { lock (sync) if (Store().Remove(key)) Write(); }
        public static void DeleteAll() { lock (sync) { Store().Clear(); Write(); } }
        public static void Save() { lock (sync) { Store(); Write(); } }

        static T Get<T>(string key, T defaultValue)
        {
            lock (sync) return Store().TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        static void Set(string key, object value)
        {
            lock (sync) { Store()[key] = value; Write(); }
        }

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Store()
        {
            string path = FilePath;
            if (values != null && loadedFrom == path) return values;
            values = new Dictionary<string, object>();
            loadedFrom = path;
            if (!File.Exists(path)) return values;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    JsonElement v = p.Value.GetProperty("value");
                    switch (p.Value.GetProperty("type").GetString())
                    {
                        case "int": values[p.Name] = v.GetInt32(); break;
                        case "float": values[p.Name] = v.ValueKind == JsonValueKind.String ? float.Parse(v.GetString(), System.Globalization.CultureInfo.InvariantCulture) : v.GetSingle(); break;
                        case "string": values[p.Name] = v.GetString(); break;
                    }
                }
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is KeyNotFoundException || e is FormatException)
            {
                Debug.LogWarning("PlayerPrefs: unreadable file " + path + ": " + e.Message);
            }
            return values;
        }

        static void Write()
        {
            string path = loadedFrom;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string tmp = path + ".tmp";
            using (var stream = File.Create(tmp))
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var kv in values)
                {
                    w.WriteStartObject(kv.Key);
                    switch (kv.Value)
                    {
                        case int i: w.WriteString("type", "int"); w.WriteNumber("value", i); break;
                        case float f when float.IsFinite(f): w.WriteString("type", "float"); w.WriteNumber("value", f); break;
                        case float f: w.WriteString("type", "float"); w.WriteString("value", f.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); break;
                        default: w.WriteString("type", "string"); w.WriteString("value", (string)kv.Value); break;
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            File.Move(tmp, path, true);
        }

        // Drops the in-memory copy: the next access reads the file again, as after a restart.
        internal static void Drop() { lock (sync) { values = null; loadedFrom = null; } }
    }
}
