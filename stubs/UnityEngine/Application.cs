// Stand-in for the Unity engine (UnityEngine): Application, Screen, Debug, Gizmos, PlayerPrefs (kept in playerprefs.json in Engine.DataPath), JsonUtility (public fields over System.Text.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static bool isEditor => false;

        /// <summary>
        /// Returns Engine.DataPath and creates that folder first, whereas Unity gives a fixed
        /// folder for each platform.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (!string.IsNullOrEmpty(Engine.DataPath)) Directory.CreateDirectory(Engine.DataPath);
                return Engine.DataPath;
            }
        }

        public static void Quit() => Engine.Quit();
        /// <summary>
        /// Only logs the address, whereas Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Engine.Log("[url] " + url);
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Debug
    {
        /// <summary>
        /// Fixed at false, whereas Unity reports true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;
        static string Text(object message) => message == null ? "Null" : message.ToString();
        public static void Log(object message) => Engine.Log("[log] " + Text(message));
        public static void LogWarning(object message) => Engine.Log("[warning] " + Text(message));
        public static void LogError(object message) => Engine.Log("[error] " + Text(message));
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    /// <summary>
    /// Kept as playerprefs.json under Engine.DataPath and rewritten on each change, whereas Unity
    /// uses a store for each platform and writes it to disk on Save or on quit.
    /// </summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string loadedFrom;

        static PlayerPrefs() { Engine.Resetting += () => { store = null; loadedFrom = null; }; }

        static string FilePath => string.IsNullOrEmpty(Engine.DataPath) ? null : Path.Combine(Engine.DataPath, "playerprefs.json");

        static Store Data
        {
            get
            {
                string path = FilePath;
                if (store == null || loadedFrom != path)
                {
                    store = path != null && File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                    loadedFrom = path;
                }
                return store;
            }
        }

        static void Write()
        {
            if (loadedFrom == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(store));
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);

        public static void SetInt(string key, int value)
        {
            Data.strings.Remove(key);
            store.ints[key] = value;
            Write();
        }

        public static void SetString(string key, string value)
        {
            Data.ints.Remove(key);
            store.strings[key] = value ?? "";
            Write();
        }

        public static void DeleteKey(string key)
        {
            Data.ints.Remove(key);
            store.strings.Remove(key);
            Write();
        }
    }

    public static class JsonUtility
    {
        // Unity serializes public fields only, so properties are dropped from every object contract.
        static readonly JsonSerializerOptions Options = MakeOptions(false), PrettyOptions = MakeOptions(true);

        static JsonSerializerOptions MakeOptions(bool pretty)
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(info =>
            {
                if (info.Kind != JsonTypeInfoKind.Object) return;
                for (int i = info.Properties.Count - 1; i >= 0; i--)
                    if (!(info.Properties[i].AttributeProvider is FieldInfo)) info.Properties.RemoveAt(i);
            });
            // Only public fields pass, and public [NonSerialized] fields are still written,
            // whereas Unity also writes private [SerializeField] fields and skips [NonSerialized]
            // ones.
            return new JsonSerializerOptions { IncludeFields = true, WriteIndented = pretty, TypeInfoResolver = resolver };
        }

        public static string ToJson(object obj, bool prettyPrint = false) =>
            obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? PrettyOptions : Options);

        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default(T) : JsonSerializer.Deserialize<T>(json, Options);
    }
}
