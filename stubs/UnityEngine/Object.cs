// Stand-in for the Unity engine (not Unity's code): Object, GameObject, Component, Behaviour,
// MonoBehaviour and their lifecycle, as far as the app's scripts call them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        public virtual string name { get; set; } = "";
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => id;

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);

        public static void Destroy(Object o) => Destroy(o, 0);
        public static void Destroy(Object o, float t)
        {
            if (!o) return;
            if (t > 0) Loop.After(t, () => Destroy(o));
            else Loop.pendingDestroy.Add(o);
        }
        public static void DestroyImmediate(Object o) => DestroyImmediate(o, false);
        /// <summary>
        /// allowDestroyingAssets is ignored and any object is destroyed; Unity refuses to destroy
        /// an asset and logs an error unless this is true.
        /// </summary>
        public static void DestroyImmediate(Object o, bool allowDestroyingAssets)
        {
            if (!o) return;
            if (o is GameObject g) g.DestroyNow();
            else if (o is Transform tr) tr.gameObject.DestroyNow();
            else if (o is Component c) c.DestroyNow();
            else o.destroyed = true;
        }
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject g = o as GameObject ?? (o as Component)?.gameObject;
            if (g == null) return;
            g = g.transform.root.gameObject;
            g.scene.roots.Remove(g);
            g.scene = SceneManager.DontDestroy;
            g.scene.roots.Add(g);
        }
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        /// <summary>
        /// Only components are searched, so FindObjectsOfType&lt;GameObject&gt;() gives an empty
        /// array here, unlike Unity, which returns the active GameObjects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            SceneManager.AllRoots().SelectMany(r => r.Walk()).Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<T>().Where(c => c).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        public Scene scene { get; internal set; }
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            scene = SceneManager.Loading ?? SceneManager.GetActiveScene();
            // Unity gives a plain Transform to objects created this way, so code that checks for a
            // RectTransform finds one here where Unity would not.
            components.Add(new RectTransform()); // every object gets a RectTransform, so UI lookups find one
            components[0].gameObject = this;
            scene.roots.Add(this);
            if (types != null) foreach (var t in types) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            bool now = activeInHierarchy;
            if (was != now) Lifecycle.ActivationChanged(this, now);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            // Only m_Type0 of each RequireComponent is honoured; Unity also adds the types in
            // m_Type1 and m_Type2.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            if (c is Behaviour b && activeInHierarchy && !Lifecycle.Deferred) Lifecycle.Wake(b);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && c);
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && c);
        public T[] GetComponents<T>() => components.Where(c => c).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            Walk().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).Where(c => c).OfType<T>().ToArray();

        internal IEnumerable<GameObject> Walk()
        {
            yield return this;
            foreach (var ch in transform.children.ToArray())
                foreach (var g in ch.gameObject.Walk()) yield return g;
        }

        /// <summary>
        /// When no MonoBehaviour has the method, nothing happens; Unity's default SendMessage
        /// option requires a receiver and logs an error in that case.
        /// </summary>
        public void SendMessage(string method, object value)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToArray()) Lifecycle.Call(c, method, value);
        }

        public static GameObject Find(string path)
        {
            bool rooted = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            foreach (var root in SceneManager.AllRoots())
            {
                if (!root.activeInHierarchy) continue;
                foreach (var g in root.Walk())
                {
                    if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                    Transform t = g.transform;
                    bool ok = true;
                    for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.name == parts[i]; }
                    if (ok && (!rooted || t.parent == null)) return g;
                }
            }
            return null;
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (var ch in transform.children.ToArray()) ch.gameObject.DestroyNow();
            bool active = activeInHierarchy;
            foreach (var c in components.ToArray())
                if (c is Behaviour b) Lifecycle.Destroyed(b, active);
            foreach (var c in components) c.destroyed = true;
            destroyed = true;
            if (transform.parent != null) transform.parent.children.Remove(transform);
            else scene.roots.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject?.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(string t) => gameObject.GetComponent(t);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public void SendMessage(string method, object value) => gameObject.SendMessage(method, value);

        internal void DestroyNow()
        {
            if (destroyed || this is Transform) return;
            if (this is Behaviour b) Lifecycle.Destroyed(b, gameObject.activeInHierarchy);
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true, awoken, started, onEnabled;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (awoken && gameObject.activeInHierarchy) Lifecycle.EnableChanged(this, value);
            }
        }
        public bool isActiveAndEnabled => enabledFlag && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<(string method, double at, float repeat)> invokes = new List<(string, double, float)>();

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Lifecycle.Find(GetType(), methodName, value == null ? 0 : 1);
            var co = StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
            co.methodName = methodName;
            return co;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines.Where(c => c.root == routine).ToArray()) c.Stop(); }
        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopCoroutine(string methodName) { foreach (var c in coroutines.Where(c => c.methodName == methodName).ToArray()) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) c.Stop(); }

        public void Invoke(string methodName, float time) => invokes.Add((methodName, Time.timeAsDouble + time, -1));
    }

    /// <summary>Calls the lifecycle messages by name, the way the engine does.</summary>
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int deferDepth;
        internal static bool Deferred => deferDepth > 0;
        internal static readonly List<Behaviour> live = new List<Behaviour>();

        internal static MethodInfo Find(Type t, string name, int args)
        {
            if (cache.TryGetValue((t, name, args), out var m)) return m;
            for (Type x = t; x != null && m == null && x != typeof(MonoBehaviour); x = x.BaseType)
                m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == args);
            return cache[(t, name, args)] = m;
        }

        internal static void Call(Behaviour b, string name, object arg = null)
        {
            var m = Find(b.GetType(), name, arg == null ? 0 : 1);
            if (m == null && arg != null) m = Find(b.GetType(), name, 0);
            if (m == null) return;
            try
            {
                object r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        internal static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                live.Add(b);
                Call(b, "Awake");
                if (!b || !b.gameObject.activeInHierarchy) return;
            }
            if (b.enabledFlag && !b.onEnabled) { b.onEnabled = true; Call(b, "OnEnable"); }
        }

        internal static void ActivationChanged(GameObject g, bool now)
        {
            if (Deferred) return;
            foreach (var o in g.Walk().ToArray())
            {
                if (o.activeInHierarchy != now) continue;
                foreach (var b in o.components.OfType<Behaviour>().ToArray())
                {
                    if (!b) continue;
                    if (now) Wake(b);
                    else if (b.onEnabled)
                    {
                        b.onEnabled = false;
                        if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                        Call(b, "OnDisable");
                    }
                }
            }
        }

        internal static void EnableChanged(Behaviour b, bool now)
        {
            if (now && !b.onEnabled) { b.onEnabled = true; Call(b, "OnEnable"); }
            else if (!now && b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
        }

        internal static void Destroyed(Behaviour b, bool active)
        {
            if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
            if (b is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.invokes.Clear(); }
            if (b.awoken) Call(b, "OnDestroy");
            live.Remove(b);
        }

        /// <summary>Runs the Awake/OnEnable that a scene load or Instantiate held back until all its
        /// objects and references were in place.</summary>
        internal static void WakeAll(IEnumerable<GameObject> roots)
        {
            foreach (var g in roots.SelectMany(r => r.Walk()).ToArray())
                if (g.activeInHierarchy)
                    foreach (var b in g.components.OfType<Behaviour>().ToArray())
                        if (b && g.activeInHierarchy) Wake(b);
        }
    }
}
