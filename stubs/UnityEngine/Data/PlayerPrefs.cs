// Stand-in for the Unity engine (not Unity's code): PlayerPrefs kept in memory and in a JSON file
// whose path the host sets, so a later launch of the process reads the earlier one's values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.Ordinal);
        static string filePath;

        // Host side: setting a path switches the store to that file (its values, or none if it does
        // not exist yet); null keeps values in memory only.
        public static string FilePath
        {
            get { lock (gate) return filePath; }
            set { lock (gate) { filePath = string.IsNullOrEmpty(value) ? null : value; values = Load(filePath); } }
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);

        public static bool HasKey(string key)
        {
            lock (gate) return values.ContainsKey(key ?? "");
        }

        public static void DeleteKey(string key)
        {
            lock (gate) { if (values.Remove(key ?? "")) Persist(); }
        }

        public static void Save()
        {
            lock (gate) Persist();
        }

        static void Set(string key, object value)
        {
            lock (gate) { values[key ?? ""] = value; Persist(); }
        }

        // A key holding another type reads as the default, as in Unity.
        static T Get<T>(string key, T defaultValue)
        {
            lock (gate) return values.TryGetValue(key ?? "", out object v) && v is T typed ? typed : defaultValue;
        }

        static Dictionary<string, object> Load(string path)
        {
            var result = new Dictionary<string, object>(StringComparer.Ordinal);
            if (path == null || !File.Exists(path)) return result;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllBytes(path));
                JsonElement root = doc.RootElement;
                if (root.TryGetProperty("int", out JsonElement ints))
                    foreach (JsonProperty p in ints.EnumerateObject())
                        if (p.Value.TryGetInt32(out int i)) result[p.Name] = i;
                if (root.TryGetProperty("string", out JsonElement strings))
                    foreach (JsonProperty p in strings.EnumerateObject())
                        if (p.Value.ValueKind == JsonValueKind.String) result[p.Name] = p.Value.GetString();
            }
            catch (Exception e) when (e is JsonException || e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException)
            {
                Debug.LogWarning($"PlayerPrefs: could not read {path}: {e.Message}");
                result.Clear();
            }
            return result;
        }

        // Written to a temporary file and moved into place, so a crash never leaves half a file.
        static void Persist()
        {
            if (filePath == null) return;
            try
            {
                var stream = new MemoryStream();
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    w.WriteStartObject();
                    WriteGroup<int>(w, "int", (k, v) => w.WriteNumber(k, v));
                    WriteGroup<string>(w, "string", (k, v) => w.WriteString(k, v));
                    w.WriteEndObject();
                }
                string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                string tmp = filePath + ".tmp";
                File.WriteAllBytes(tmp, stream.ToArray());
                File.Move(tmp, filePath, true);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Debug.LogWarning($"PlayerPrefs: could not write {filePath}: {e.Message}");
            }
        }

        static void WriteGroup<T>(Utf8JsonWriter w, string name, Action<string, T> write)
        {
            w.WriteStartObject(name);
            foreach (KeyValuePair<string, object> pair in values)
                if (pair.Value is T v) write(pair.Key, v);
            w.WriteEndObject();
        }
    }
}
