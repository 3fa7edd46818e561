// Stand-in for UnityEngine's PlayerPrefs: ints and strings kept in "PlayerPrefs.json" under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";

        private static Store store;
        private static string storePath;

        /// <summary>The file's shape: one table per kind of value; a key is in one table only.</summary>
        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Current().ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Store current = Current();
            current.strings.Remove(key);
            current.ints[key] = value;
            Write();
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Current().strings.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Store current = Current();
            current.ints.Remove(key);
            current.strings[key] = value ?? "";
            Write();
        }

        /// <summary>Every change is written at once, so this only writes the file again.</summary>
        public static void Save()
        {
            Current();
            Write();
        }

        /// <summary>Forgets what was read; the next call reads the file again.</summary>
        internal static void ResetCache()
        {
            store = null;
            storePath = null;
        }

        /// <summary>The values of the file under the current persistentDataPath, read when that path changes.</summary>
        private static Store Current()
        {
            string path = Path.Combine(Application.persistentDataPath, FileName);
            if (store != null && path == storePath)
            {
                return store;
            }
            storePath = path;
            store = new Store();
            if (File.Exists(path))
            {
                try
                {
                    store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store();
                    store.ints ??= new Dictionary<string, int>();
                    store.strings ??= new Dictionary<string, string>();
                }
                catch (JsonException exception)
                {
                    Debug.LogWarning("PlayerPrefs: unreadable " + path + " (" + exception.Message + "), starting empty.");
                }
            }
            return store;
        }

        private static void Write()
        {
            JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true };
            File.WriteAllText(storePath, JsonSerializer.Serialize(store, options));
        }
    }
}
