// Stand-in for Unity's Debug, Screen, Application, PlayerPrefs, JsonUtility and Resources (plain
// replacement for the engine, not Unity's code).
// PlayerPrefs live in a JSON file (setting UNITY_PREFS, default ~/.unity-prefs.json), written on each change.
// JsonUtility reads public and [SerializeField] fields with System.Text.Json; keys match exactly,
// missing keys keep the field initializers.
// Resources.Load gives what Resources.Register stored under the path, else a TextAsset read from
// <output>/Resources/<path>(.txt|.json|).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class Logger
    {
        public bool logEnabled { get; set; } = true;
    }

    // Log goes to standard output, LogError to standard error, both only while logEnabled.
    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();

        public static void Log(object message)
        {
            if (unityLogger.logEnabled) Console.Out.WriteLine(message);
        }

        public static void LogError(object message)
        {
            if (unityLogger.logEnabled) Console.Error.WriteLine(message);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 in this stub, unlike Unity, where Screen.width and Screen.height
        /// report the actual size of the game window or display.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Application
    {
        // Raised by Quit; the host decides what quitting means.
        public static event Action quitting;

        /// <summary>
        /// Only the quitting event fires here, and the process keeps running; in Unity, Quit also
        /// shuts the player down.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, object> store;
        static string loadedPath;

        static string FilePath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PREFS");
                return string.IsNullOrEmpty(p) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-prefs.json") : p;
            }
        }

        static Dictionary<string, object> Store()
        {
            string path = FilePath;
            if (store != null && path == loadedPath) return store;
            store = new Dictionary<string, object>();
            loadedPath = path;
            if (!File.Exists(path)) return store;
            try
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(path));
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    if (p.Value.ValueKind == JsonValueKind.String) store[p.Name] = p.Value.GetString();
                    else if (p.Value.ValueKind != JsonValueKind.Number) continue;
                    else if (p.Value.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && p.Value.TryGetInt32(out int i)) store[p.Name] = i;
                    else store[p.Name] = (float)p.Value.GetDouble();
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("PlayerPrefs: cannot read " + path + ": " + e.Message);
            }
            return store;
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (gate) return Store().TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        static void Set(string key, object value)
        {
            lock (gate)
            {
                if (value == null) Store().Remove(key);
                else Store()[key] = value;
                Write();
            }
        }

        static void Write()
        {
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                w.WriteStartObject();
                foreach (var kv in Store())
                {
                    if (kv.Value is int i) w.WriteNumber(kv.Key, i);
                    else if (kv.Value is string s) w.WriteString(kv.Key, s);
                    else
                    {
                        float f = (float)kv.Value;
                        string text = float.IsFinite(f) ? f.ToString("R", CultureInfo.InvariantCulture) : "0";
                        if (text.IndexOfAny(new[] { '.', 'E' }) < 0) text += ".0";
                        w.WritePropertyName(kv.Key);
                        w.WriteRawValue(text);
                    }
                }
                w.WriteEndObject();
            }
            string path = loadedPath, dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            string tmp = path + ".tmp";
            File.WriteAllBytes(tmp, ms.ToArray());
            File.Move(tmp, path, true);
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static bool HasKey(string key)
        {
            lock (gate) return Store().ContainsKey(key);
        }

        public static void DeleteKey(string key) => Set(key, null);

        public static void DeleteAll()
        {
            lock (gate)
            {
                Store().Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                Store();
                Write();
            }
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json ?? "");
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                object obj = Activator.CreateInstance(typeof(T), true);
                Fill(obj, typeof(T), doc.RootElement);
                return (T)obj;
            }
        }

        static void Fill(object obj, Type t, JsonElement e)
        {
            foreach (var f in Object.SerializedFields(t))
            {
                if (e.TryGetProperty(f.Name, out JsonElement v) && TryRead(v, f.FieldType, f.GetValue(obj), out object r)) f.SetValue(obj, r);
            }
        }

        static bool TryRead(JsonElement e, Type t, object existing, out object r)
        {
            r = null;
            JsonValueKind k = e.ValueKind;
            if (t == typeof(string))
            {
                // Numbers and booleans are taken as their text (a server may send an id or time as a number).
                if (k == JsonValueKind.String) r = e.GetString();
                else if (k == JsonValueKind.Number || k == JsonValueKind.True || k == JsonValueKind.False) r = e.GetRawText();
                return k != JsonValueKind.Object && k != JsonValueKind.Array;
            }
            if (t == typeof(bool))
            {
                if (k == JsonValueKind.True || k == JsonValueKind.False) r = k == JsonValueKind.True;
                else if (k == JsonValueKind.Number) r = e.GetDouble() != 0;
                return r != null;
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(decimal))
            {
                if (k != JsonValueKind.Number) return false;
                try
                {
                    Type nt = t.IsEnum ? Enum.GetUnderlyingType(t) : t;
                    object n = e.TryGetInt64(out long l) ? Convert.ChangeType(l, nt) : Convert.ChangeType(e.GetDouble(), nt, CultureInfo.InvariantCulture);
                    r = t.IsEnum ? Enum.ToObject(t, n) : n;
                    return true;
                }
                catch (OverflowException)
                {
                    return false;
                }
            }
            bool isList = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
            if (isList || (t.IsArray && t.GetArrayRank() == 1))
            {
                if (k != JsonValueKind.Array) return false;
                Type et = isList ? t.GetGenericArguments()[0] : t.GetElementType();
                var items = new List<object>();
                foreach (var item in e.EnumerateArray())
                {
                    items.Add(TryRead(item, et, null, out object v) ? v : (et.IsValueType ? Activator.CreateInstance(et) : null));
                }
                if (isList)
                {
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (var v in items) list.Add(v);
                    r = list;
                }
                else
                {
                    var arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    r = arr;
                }
                return true;
            }
            if (Object.IsSerializableClass(t) || (t.IsValueType && t.Assembly != typeof(object).Assembly))
            {
                if (k != JsonValueKind.Object) return false;
                r = existing ?? Activator.CreateInstance(t, true);
                Fill(r, t, e);
                return true;
            }
            return false;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        public static void Register(string path, Object obj)
        {
            registered[path] = obj;
        }

        public static T Load<T>(string path) where T : Object
        {
            if (registered.TryGetValue(path, out Object o) && o is T found && found != null) return found;
            // Only a TextAsset can come from disk in this stub, unlike Unity, where Resources.Load
            // also loads other asset types such as textures or prefabs.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (var ext in new[] { ".txt", ".json", "" })
            {
                if (File.Exists(basePath + ext)) return new TextAsset(File.ReadAllText(basePath + ext)) { name = Path.GetFileName(path) } as T;
            }
            return null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // The scripts only import this namespace; scenes are loaded through UnityEngine.FrameDriver.LoadScene.
    public static class SceneManager
    {
    }
}
