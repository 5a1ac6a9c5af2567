// Stand-in for the Unity engine (not Unity's code): scenes, SceneManager and Instantiate's clone.
// There are no scene files: the host registers a builder for each scene name in
// SceneManager.Builders, and LoadScene runs it at the start of the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public class Scene
    {
        internal readonly List<GameObject> roots = new List<GameObject>();
        public string name { get; internal set; }
        public bool isLoaded { get; internal set; } = true;
        public GameObject[] GetRootGameObjects() => roots.ToArray();
    }

    public static class SceneManager
    {
        /// <summary>The host's part: builds a scene's objects by name.</summary>
        public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        internal static readonly List<Scene> scenes = new List<Scene> { new Scene { name = "Untitled" } };
        internal static readonly Scene DontDestroy = new Scene { name = "DontDestroyOnLoad" };
        internal static Scene Loading;
        static Scene active = scenes[0];
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static IEnumerable<GameObject> AllRoots() => scenes.Append(DontDestroy).SelectMany(s => s.roots).ToArray();

        public static Scene GetActiveScene() => active;
        /// <summary>
        /// Always returns true and takes any scene, even an unloaded one, unlike Unity, which
        /// returns false when the scene is not loaded.
        /// </summary>
        public static bool SetActiveScene(Scene s) { active = s; return true; }
        /// <summary>
        /// An unknown name gives a fresh Scene with isLoaded false, where Unity gives an invalid
        /// scene.
        /// </summary>
        public static Scene GetSceneByName(string name) => scenes.FirstOrDefault(s => s.name == name) ?? new Scene { name = name, isLoaded = false };

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode) => pending.Add((name, mode, new AsyncOperation()));

        /// <summary>
        /// Unloads at once and returns a finished operation, unlike Unity, which unloads the scene
        /// over later frames.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string name)
        {
            var op = new AsyncOperation();
            var s = scenes.FirstOrDefault(x => x.name == name);
            if (s != null) Unload(s);
            op.Finish();
            return op;
        }

        static void Unload(Scene s)
        {
            foreach (var g in s.roots.ToArray()) Object.DestroyImmediate(g);
            s.isLoaded = false;
            scenes.Remove(s);
            if (active == s) active = scenes.FirstOrDefault() ?? new Scene { name = "Untitled" };
        }

        internal static void RunPending()
        {
            foreach (var (name, mode, op) in pending.ToArray())
            {
                pending.RemoveAt(0);
                if (!Builders.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); continue; }
                if (mode == LoadSceneMode.Single) foreach (var s in scenes.ToArray()) Unload(s);
                var scene = new Scene { name = name };
                scenes.Add(scene);
                if (mode == LoadSceneMode.Single || scenes.Count == 1) active = scene;
                Load(scene, build);
                op.Finish();
                sceneLoaded?.Invoke(scene, mode);
            }
        }

        /// <summary>Runs a builder with wake-up held back, then wakes the scene's objects in order.</summary>
        internal static void Load(Scene scene, Action build)
        {
            Loading = scene;
            Lifecycle.deferDepth++;
            try { build(); }
            finally { Lifecycle.deferDepth--; Loading = null; }
            if (!Lifecycle.Deferred) Lifecycle.WakeAll(scene.roots);
        }
    }
}

namespace UnityEngine
{
    /// <summary>Instantiate: copies a hierarchy with its components' serialized fields, pointing
    /// references inside the copied hierarchy at their copies.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is ScriptableObject so) return CopyPlain(so);
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            Lifecycle.deferDepth++;
            GameObject copy;
            try
            {
                copy = Copy(src, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform))
                        CopyFields(c, pair.Value, map);
                copy.transform.SetParent(parent, false);
                if (parent == null) { copy.transform.localPosition = src.transform.position; copy.transform.localRotation = src.transform.rotation; }
            }
            finally { Lifecycle.deferDepth--; }
            if (!Lifecycle.Deferred) Lifecycle.WakeAll(new[] { copy });
            copy.name = src.name + "(Clone)";
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject Copy(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeSelfFlag = src.activeSelfFlag };
            map[src] = g;
            var st = src.transform; var t = (RectTransform)g.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform sr) { t.anchoredPosition = sr.anchoredPosition; t.sizeDelta = sr.sizeDelta; t.anchorMin = sr.anchorMin; t.anchorMax = sr.anchorMax; t.pivot = sr.pivot; }
            foreach (var c in src.components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = g;
                if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
                g.components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in st.children) Copy(ch.gameObject, map).transform.SetParent(t, false);
            return g;
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || t.Namespace?.StartsWith("UnityEngine") == true))
                        yield return f;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Value(f.GetValue(from), map));
        }

        static object Value(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                // Delegates are handed to the copy as the same instance, unlike Unity's
                // Instantiate, which does not serialize delegates and leaves such fields at their
                // initial values.
                case string _: case Delegate _: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Value(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(Value(x, map));
                    return nl;
                case IDictionary d:
                    var nd = (IDictionary)Activator.CreateInstance(v.GetType());
                    foreach (DictionaryEntry e in d) nd[Value(e.Key, map)] = Value(e.Value, map);
                    return nd;
            }
            Type t = v.GetType();
            bool unityType = (t.Namespace ?? "").StartsWith("UnityEngine");
            // Objects of non-serializable, non-UnityEngine types are shared with the copy by
            // reference, unlike Unity, which leaves fields it does not serialize at their initial
            // values in the clone.
            if (t.IsPrimitive || t.IsEnum || t.IsValueType && unityType || !t.IsSerializable && !unityType) return v;
            object copy = t.IsValueType ? v : Activator.CreateInstance(t, true);
            CopyFields(v, copy, map);
            return copy;
        }

        static Object CopyPlain(ScriptableObject so)
        {
            var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
            CopyFields(so, copy, new Dictionary<object, object>());
            copy.name = so.name + "(Clone)";
            return copy;
        }
    }
}
