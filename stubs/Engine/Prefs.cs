// Stand-in for Unity's PlayerPrefs, SystemInfo and Caching: a JSON file and host settings, written for this game's scripts.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    // Kept in PlayerPrefs.json under persistentDataPath, written at each change, re-read when the path changes.
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static string loadedFrom;
        static JsonObject values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static JsonObject Values()
        {
            if (loadedFrom != FilePath)
            {
                loadedFrom = FilePath;
                try { values = File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject : null; }
                catch (Exception) { values = null; }
                values ??= new JsonObject();
            }
            return values;
        }

        static void Set(string key, JsonNode value)
        {
            lock (gate)
            {
                Values()[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, values.ToJsonString());
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (gate)
                return Values()[key] is JsonValue v && v.TryGetValue(out T r) ? r : defaultValue;
        }

        public static bool HasKey(string key) { lock (gate) return Values().ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, JsonValue.Create(value));
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetString(string key, string value) => Set(key, JsonValue.Create(value ?? ""));
    }

    public static class SystemInfo
    {
        static string deviceId;
        // Host: the id this device reports (Unity's comes from the hardware).
        public static void SetDeviceId(string id) => deviceId = id;
        public static string deviceUniqueIdentifier => deviceId ??=
            Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
        // As on a device with no battery.
        public static float batteryLevel => -1f;
    }

    public static class Caching
    {
        // The downloaded Addressables bundles are recorded here.
        internal static string Folder => Path.Combine(Application.persistentDataPath, "UnityCache");
        public static bool ClearCache()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            return true;
        }
    }
}
