// Stand-in for UnityEngine.PlayerPrefs: kept in <persistentDataPath>/playerprefs.json, read on first
// use (again when persistentDataPath changes) and written after every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // Values carry their type ("s:" string, "i:" int): a key read as another type gives the default.
        static Dictionary<string, string> prefs;
        static string file;

        static Dictionary<string, string> Prefs
        {
            get
            {
                string f = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (prefs == null || f != file)
                {
                    file = f;
                    try { prefs = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) : null; }
                    catch (JsonException) { prefs = null; }
                    prefs ??= new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        static string Get(string key, string tag) => Prefs.TryGetValue(key, out var v) && v.StartsWith(tag) ? v.Substring(2) : null;
        static void Set(string key, string value)
        {
            if (value == null) Prefs.Remove(key); else Prefs[key] = value;
            // Every change rewrites the whole file at once in this stub, unlike Unity, which
            // writes PlayerPrefs to disk only on PlayerPrefs.Save or when the application quits.
            File.WriteAllText(file, JsonSerializer.Serialize(prefs));
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, "s:") ?? defaultValue;
        public static void SetString(string key, string value) => Set(key, "s:" + value);
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => int.TryParse(Get(key, "i:"), out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, "i:" + value);
        public static void DeleteKey(string key) => Set(key, null);
    }
}
