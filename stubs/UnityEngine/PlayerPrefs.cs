// Stand-in for UnityEngine.PlayerPrefs (Unity engine, not available here): int and float values by
// key, written through to PlayerPrefs.json under Application.persistentDataPath; DeleteAll empties them.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
        }

        private static Store s_Store;
        private static string s_Path;

        private static Store Current
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Store != null && s_Path == path) return s_Store;
                s_Path = path;
                s_Store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                return s_Store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Current.Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Current.Floats.TryGetValue(key, out var v) ? v : defaultValue;

        /// <summary>
        /// SetInt and SetFloat write the file at once; Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); Current.Ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); Current.Floats[key] = value; Save(); }

        public static void DeleteAll()
        {
            Current.Ints.Clear();
            Current.Floats.Clear();
            Save();
        }

        private static void Remove(string key)
        {
            Current.Ints.Remove(key);
            Current.Floats.Remove(key);
        }

        public static void Save()
        {
            var store = Current;
            Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
            File.WriteAllText(s_Path, JsonSerializer.Serialize(store));
        }

        internal static void Reset() => s_Store = null;
    }
}
