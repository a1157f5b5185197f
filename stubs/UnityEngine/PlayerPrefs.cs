// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed keys kept in <persistentDataPath>/playerprefs.json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly object gate = new object();
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
        };
        static Store store;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        // Loaded on first use, and again whenever persistentDataPath has changed.
        static Store Data
        {
            get
            {
                string path = FilePath;
                if (store != null && path == loadedFrom) return store;
                store = null;
                try
                {
                    if (File.Exists(path)) store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options);
                }
                catch (JsonException e) { Debug.LogWarning("PlayerPrefs: unreadable " + path + ": " + e.Message); }
                store = store ?? new Store();
                loadedFrom = path;
                return store;
            }
        }

        public static void SetString(string key, string value) => Set(key, s => s.strings[key] = value ?? "");
        public static void SetInt(string key, int value) => Set(key, s => s.ints[key] = value);
        public static void SetFloat(string key, float value) => Set(key, s => s.floats[key] = value);

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue)
        {
            lock (gate) return Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (gate) return Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            lock (gate) return Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                var s = Data;
                return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key) => Set(key, s => { });

        public static void Save()
        {
            lock (gate) Write(Data);
        }

        // A key holds one type: setting it drops a value of another type.
        static void Set(string key, System.Action<Store> change)
        {
            lock (gate)
            {
                var s = Data;
                s.ints.Remove(key);
                s.floats.Remove(key);
                s.strings.Remove(key);
                change(s);
                // Each set and DeleteKey writes the file at once here; Unity keeps changes in
                // memory and writes them on Save or when the application quits.
                Write(s);
            }
        }

        static void Write(Store s)
        {
            string path = FilePath;
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(s, options));
            File.Move(tmp, path, true);
        }

        internal static void Unload()
        {
            lock (gate)
            {
                store = null;
                loadedFrom = null;
            }
        }
    }
}
