// Stand-in for the Unity engine (UnityEngine): the host's frame loop, Time, Input, Debug, PlayerPrefs, Application and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Component> deferred = new List<Component>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int counter;
        internal static bool inFrame, building;

        /// <summary>
        /// This loop sends only Start and Update to behaviours and steps physics once per frame
        /// with the scaled frame delta. Unity also sends LateUpdate and steps physics on its fixed
        /// timestep.
        /// </summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                foreach (Component c in components.ToArray())
                {
                    if (c is MonoBehaviour m && !m.started && m.live)
                        CallStart(m);
                }
                Physics.Simulate(Time.deltaTime);
                foreach (Component c in components.ToArray())
                {
                    if (c is MonoBehaviour m && m.live && !m.destroyed)
                    {
                        if (!m.started)
                            CallStart(m);
                        if (m.live)
                            Send(m, "Update");
                    }
                }
                foreach (Coroutine co in coroutines.ToArray())
                {
                    if (!co.done && co.Ready())
                        co.Step();
                }
                coroutines.RemoveAll(co => co.done);
                ProcessDestroys();
                objects.RemoveAll(g => g.destroyed);
                components.RemoveAll(c => c.destroyed);
            }
            finally
            {
                inFrame = false;
            }
            SceneManager.LoadPending();
            Input.EndFrame();
        }

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < frames; i++)
                Frame(deltaTime);
        }

        public static void Reset()
        {
            foreach (Component c in components)
                c.destroyed = true;
            foreach (GameObject g in objects)
                g.destroyed = true;
            foreach (Coroutine co in coroutines)
                co.done = true;
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            deferred.Clear();
            pendingDestroys.Clear();
            building = false;
            inFrame = false;
            PlayerPrefs.DeleteAll();
            Input.Reset();
            SceneManager.Reset();
            Shader.Reset();
            Time.Reset();
            Random.Reset();
        }

        static void CallStart(MonoBehaviour m)
        {
            m.started = true;
            Send(m, "Start");
        }

        // Runs a scene builder: Awake/OnEnable of objects that become active meanwhile wait until it returns.
        internal static void Build(Action build)
        {
            bool was = building;
            building = true;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                building = was;
            }
            if (building)
                return;
            Component[] held = deferred.ToArray();
            deferred.Clear();
            Array.Sort(held, (a, b) => a.id.CompareTo(b.id));
            foreach (Component c in held)
            {
                c.deferredAwake = false;
                if (!c.destroyed && c.gameObject.activeInHierarchy)
                    Activate(c);
            }
        }

        // The component's GameObject is (now) active in the hierarchy: Awake once, then OnEnable.
        internal static void Activate(Component c)
        {
            if (!c.awoken)
            {
                if (building)
                {
                    if (!c.deferredAwake)
                    {
                        c.deferredAwake = true;
                        deferred.Add(c);
                    }
                    return;
                }
                c.awoken = true;
                Send(c, "Awake");
                if (c.destroyed)
                    return;
            }
            Refresh(c);
        }

        // Calls OnEnable/OnDisable when a behaviour's awake, enabled and active state changes.
        internal static void Refresh(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null)
                return;
            bool want = c.awoken && !c.destroyed && b.enabledSelf && c.gameObject.activeInHierarchy;
            if (want == b.live)
                return;
            b.live = want;
            Send(c, want ? "OnEnable" : "OnDisable");
        }

        // The GameObject's activeInHierarchy changed to `on`: update it and its children.
        internal static void Propagate(GameObject g, bool on)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (g.activeInHierarchy != on)
                    return;
                if (c.destroyed)
                    continue;
                if (on)
                    Activate(c);
                else
                {
                    Refresh(c);
                    if (c is MonoBehaviour m)
                        m.StopAllCoroutines();
                }
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf && !child.destroyed)
                    Propagate(child.gameObject, on);
            }
        }

        internal static MethodInfo FindMessage(Type type, string name, int parameters = 0)
        {
            var key = (type, name, parameters);
            MethodInfo found;
            if (messages.TryGetValue(key, out found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name == name && mi.GetParameters().Length == parameters)
                        found = mi;
                }
            }
            messages[key] = found;
            return found;
        }

        internal static void Send(Component c, string name)
        {
            MethodInfo mi = FindMessage(c.GetType(), name);
            if (mi != null)
                Invoke(c, mi, null);
        }

        internal static void Invoke(Component c, MethodInfo mi, object[] args)
        {
            try
            {
                mi.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void AddDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeD + delay));
        }

        static void ProcessDestroys()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                List<Object> due = new List<Object>();
                pendingDestroys.RemoveAll(p =>
                {
                    if (p.Value > Time.timeD + 1e-6)
                        return false;
                    due.Add(p.Key);
                    return true;
                });
                if (due.Count == 0)
                    return;
                foreach (Object obj in due)
                    DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
                return;
            if (obj is GameObject g)
            {
                Transform parent = g.transform.parent;
                if (parent != null)
                    parent.children.Remove(g.transform);
                DestroyTree(g);
            }
            else if (obj is Transform)
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
                obj.destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c is Behaviour b && b.live)
                {
                    b.live = false;
                    Send(c, "OnDisable");
                }
                if (c is MonoBehaviour m)
                    m.StopAllCoroutines();
            }
            foreach (Component c in g.components.ToArray())
                DestroyComponent(c);
            g.destroyed = true;
            foreach (Transform child in g.transform.children.ToArray())
                DestroyTree(child.gameObject);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed)
                return;
            if (c is Behaviour b && b.live)
            {
                b.live = false;
                Send(c, "OnDisable");
            }
            if (c is MonoBehaviour m)
                m.StopAllCoroutines();
            if (c.awoken)
                Send(c, "OnDestroy");
            c.destroyed = true;
        }
    }

    public static class Time
    {
        internal static double timeD, unscaledTimeD;
        static float scale = 1;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get { return (float)timeD; } }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0 ? 0 : value; }
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // There is no cap here. Unity limits deltaTime to Time.maximumDeltaTime, while in this
            // stub one long step advances time by the whole amount.
            deltaTime = dt * scale;
            unscaledTimeD += dt;
            timeD += deltaTime;
        }

        internal static void Reset()
        {
            timeD = unscaledTimeD = 0;
            scale = 1;
            deltaTime = unscaledDeltaTime = 0;
            frameCount = 0;
        }
    }

    /// <summary>
    /// Only these keys are defined; Unity's KeyCode has many more.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Space = 32,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        LeftShift = 304, LeftControl = 306
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>
        /// Reads only what the host passed to SetKey; no device is polled, unlike Unity.
        /// </summary>
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        // Host side: a key that goes down stays "down this frame" until the end of the next frame.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (!pressed)
                held.Remove(key);
            else if (held.Add(key))
                down.Add(key);
        }

        internal static void EndFrame()
        {
            down.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Everything goes to standard output as text, with warnings and errors marked only by a
        /// prefix. Unity writes to its console and log with a severity.
        /// </summary>
        public static void Log(object message) { Console.Out.WriteLine(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Log("Warning: " + message); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogException(Exception exception) { LogError(exception.ToString()); }
    }

    /// <summary>
    /// Values live only in this in-memory dictionary and are gone when the process ends or
    /// Engine.Reset runs. Unity saves them to persistent storage.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return values.TryGetValue(key, out v) && v is T t ? t : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }
    }

    public static class Application
    {
        /// <summary>
        /// The path is resolved under the process's base directory, not under Unity's data folder.
        /// </summary>
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }

    /// <summary>
    /// The constructor arguments of Range, Header and Tooltip are dropped here; Unity's versions
    /// keep them in public fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    // Documentation only: AddComponent does not add the required components.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }
}
