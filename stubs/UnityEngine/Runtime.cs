// Stand-in for the Unity engine (not Unity's code): Application, Screen, SystemInfo, PlayerPrefs,
// Debug, Input, Resources, AssetBundle, JsonUtility, ScriptableObject and the inspector attributes.
// Settings (environment variables): UNITY_PERSISTENT_DATA_PATH (default ./persistent) and
// UNITY_DEVICE_ID (default stand-in-device); src/Resources and src/StreamingAssets are copied
// beside the built assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3 }
    public enum LogType { Error, Warning, Log, Exception }
    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Application
    {
        static string persistent;
        /// <summary>The host switches the network off and on with this.</summary>
        public static bool NetworkOff;
        /// <summary>
        /// Starts at 30 in this stub, unlike Unity, where targetFrameRate starts at -1 (the
        /// platform's default rate).
        /// </summary>
        public static int targetFrameRate = 30;
        /// <summary>
        /// Read from UNITY_PERSISTENT_DATA_PATH, or ./persistent, and cached on first use; Unity
        /// gives a fixed per-platform folder.
        /// </summary>
        public static string persistentDataPath => persistent ??= Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? "persistent");
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// Follows only the NetworkOff flag and never reports ReachableViaCarrierDataNetwork,
        /// unlike Unity, which reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability =>
            NetworkOff ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// Listeners get an empty stack trace here; Unity passes the message's stack trace when
        /// stack trace logging is on.
        /// </summary>
        internal static void Logged(string m, LogType t) => logMessageReceived?.Invoke(m, "", t);
        public static void Quit() { Debug.Log("Application.Quit"); Loop.Quit = true; }
        /// <summary>
        /// Only logs the URL, unlike Unity, which opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, assignable values here, unlike Unity, where width and height are read-only and
        /// report the actual display.
        /// </summary>
        public static int width = 1080, height = 1920;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static int sleepTimeout;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Environment.GetEnvironmentVariable("UNITY_DEVICE_ID") ?? "stand-in-device";
    }

    public static class Input
    {
        /// <summary>
        /// Always false in this stub, unlike Unity, which returns true during the frame the key was
        /// pressed.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => false;
    }
    public enum KeyCode { Space = 32 }

    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();
        static void Write(object m, LogType t)
        {
            if (!unityLogger.logEnabled) return;
            string s = m?.ToString() ?? "Null";
            Console.WriteLine((t == LogType.Log ? "" : "[" + t + "] ") + s);
            Application.Logged(s, t);
        }
        public static void Log(object m) => Write(m, LogType.Log);
        public static void LogWarning(object m) => Write(m, LogType.Warning);
        public static void LogError(object m) => Write(m, LogType.Error);
        public static void LogException(Exception e) => Write(e, LogType.Exception);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
                return values;
            }
        }
        static string Get(string key, char type) => Values.TryGetValue(key, out var v) && v[0] == type ? v.Substring(1) : null;
        /// <summary>
        /// Each set writes the whole file at once, unlike Unity, which keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        static void Set(string key, char type, string v) { Values[key] = type + v; Save(); }
        public static string GetString(string key, string def = "") => Get(key, 's') ?? def;
        public static int GetInt(string key, int def = 0) => Get(key, 'i') is string v ? int.Parse(v) : def;
        public static float GetFloat(string key, float def = 0) => Get(key, 'f') is string v ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : def;
        public static void SetString(string key, string v) => Set(key, 's', v);
        public static void SetInt(string key, int v) => Set(key, 'i', v.ToString());
        public static void SetFloat(string key, float v) => Set(key, 'f', v.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(values ?? Values));
        }
        /// <summary>The stand-in's own: forget the cached values (the next read loads the file).</summary>
        public static void Reload() => values = null;
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type t) => (ScriptableObject)Activator.CreateInstance(t, true);
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (loaded.TryGetValue((path, type), out var o)) return o;
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".meta")) : null;
            if (file == null) return null;
            o = Assets.FromFile(file, type, Path.GetFileName(path));
            return loaded[(path, type)] = o;
        }
        /// <summary>
        /// Finishes at once and frees nothing; assets stay in the Load cache. Unity unloads
        /// unreferenced assets over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
    }

    /// <summary>Turns a file into an asset of the asked type: text, image, or a ScriptableObject from JSON.</summary>
    internal static class Assets
    {
        internal static Object FromFile(string file, Type type, string name)
        {
            Object o;
            if (type == typeof(TextAsset) || type == typeof(Object)) o = new TextAsset(File.ReadAllBytes(file));
            else if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture))
            {
                var tex = new Texture2D(2, 2) { name = name };
                tex.LoadImage(File.ReadAllBytes(file));
                o = type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : (Object)tex;
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                o = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), o);
            }
            else o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
    }

    /// <summary>An asset bundle of the stand-in is a text file: one asset name a line, with an optional
    /// length in seconds after a space (for clips).</summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, float> assets = new Dictionary<string, float>();
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var ab = new AssetBundle { name = Path.GetFileName(path) };
            foreach (var line in File.ReadAllLines(path).Where(l => l.Trim() != ""))
            {
                var p = line.Trim().Split(' ');
                ab.assets[p[0]] = p.Length > 1 ? float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture) : 1;
            }
            return ab;
        }
        public string[] GetAllAssetNames() => assets.Keys.ToArray();
        public T LoadAsset<T>(string name) where T : Object
        {
            if (!assets.TryGetValue(name, out float length)) return null;
            // Gives a blank instance with only its name (and, for clips, the listed length),
            // unlike Unity, which loads the asset's stored data.
            var o = (T)Activator.CreateInstance(typeof(T), true);
            o.name = name;
            if (o is AudioClip c) c.length = length;
            return o;
        }
        /// <summary>
        /// The argument is ignored and only the bundle is marked destroyed; in Unity, passing true
        /// also destroys the assets loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }

    public static class JsonUtility
    {
        /// <summary>Public fields and [SerializeField] ones, no properties, as the engine serialises.</summary>
        class Fields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) =>
                t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
            {
                var p = base.CreateProperty(m, ms);
                p.Readable = p.Writable = true;
                if (((FieldInfo)m).FieldType == typeof(string)) p.ValueProvider = new NullAsEmpty(p.ValueProvider);
                return p;
            }
        }
        class NullAsEmpty : IValueProvider
        {
            readonly IValueProvider inner;
            public NullAsEmpty(IValueProvider inner) { this.inner = inner; }
            public object GetValue(object target) => inner.GetValue(target) ?? "";
            public void SetValue(object target, object value) => inner.SetValue(target, value);
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new Fields(), ReferenceLoopHandling = ReferenceLoopHandling.Ignore };

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type t)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try { return JsonConvert.DeserializeObject(json, t, settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }
        public static void FromJsonOverwrite(string json, object o) => JsonConvert.PopulateObject(json, o, settings);
        public static string ToJson(object o) => ToJson(o, false);
        public static string ToJson(object o, bool pretty) => JsonConvert.SerializeObject(o, pretty ? Formatting.Indented : Formatting.None, settings);
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type t) { m_Type0 = t; }
    }
}
