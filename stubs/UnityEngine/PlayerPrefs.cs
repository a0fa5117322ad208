// Stand-in for Unity's engine (headless): PlayerPrefs kept in PlayerPrefs.json in Application.persistentDataPath.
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

        static Store s_Store;

        static string FilePath =>
            string.IsNullOrEmpty(Application.persistentDataPath) ? null : Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                if (s_Store != null) return s_Store;
                string p = FilePath;
                s_Store = p != null && File.Exists(p) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(p)) ?? new Store() : new Store();
                return s_Store;
            }
        }

        /// <summary>Forgets the in-memory copy; the next access rereads the file.</summary>
        internal static void Reload() => s_Store = null;

        static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;

        /// <summary>
        /// Every SetInt writes the whole file at once. Unity's SetInt changes only memory until
        /// Save is called or the application quits normally.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; Save(); }

        public static void Save()
        {
            string p = FilePath;
            if (p == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(p));
            File.WriteAllText(p, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
