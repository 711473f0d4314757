// Stand-in for UnityEngine.PlayerPrefs: kept in a JSON file. The environment variable
// UNITY_PLAYERPREFS names the file (default: PlayerPrefs.json in the working folder); when it
// points elsewhere the store is read from there, so a test can start from a fresh store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception { public PlayerPrefsException(string message) : base(message) { } }

    public static class PlayerPrefs
    {
        public const string PathVariable = "UNITY_PLAYERPREFS";
        static string loadedPath;
        static Dictionary<string, string[]> store = new Dictionary<string, string[]>();

        static string FilePath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable(PathVariable);
                return string.IsNullOrEmpty(p) ? Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.json") : p;
            }
        }

        static Dictionary<string, string[]> Store
        {
            get
            {
                string p = FilePath;
                if (p != loadedPath)
                {
                    loadedPath = p;
                    store = File.Exists(p)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(p)) ?? new Dictionary<string, string[]>()
                        : new Dictionary<string, string[]>();
                }
                return store;
            }
        }

        static void Set(string key, string type, string value)
        {
            Store[key] = new[] { type, value };
            // Each set, DeleteKey and DeleteAll writes the whole file at once, whereas Unity keeps
            // changes in memory until Save is called or the application quits.
            Save();
        }

        static string Get(string key, string type)
        {
            return Store.TryGetValue(key, out var v) && v[0] == type ? v[1] : null;
        }

        public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { var v = Get(key, "int"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { var v = Get(key, "float"); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, "string") ?? defaultValue; }
        public static bool HasKey(string key) { return Store.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Store.Remove(key)) Save(); }
        public static void DeleteAll() { Store.Clear(); Save(); }

        public static void Save()
        {
            string p = FilePath;
            string dir = Path.GetDirectoryName(p);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(p, JsonSerializer.Serialize(Store));
        }
    }
}
