// Stand-in for the Unity engine (UnityEngine): Object with Instantiate (hierarchy copy by reflection), Destroy and lookups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public HideFlags hideFlags;

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        /// <summary>
        /// Two different destroyed objects are not equal here, whereas Unity's Equals treats any
        /// two destroyed objects as equal, as its == does.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj, float t = 0)
        {
            if (!IsNull(obj))
                Engine.AddDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (!IsNull(g))
                g.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject g in Engine.objects)
            {
                if (g is T t && !g.destroyed && g.activeInHierarchy)
                    found.Add(t);
            }
            foreach (Component c in Engine.components)
            {
                if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy)
                    found.Add(t);
            }
            return found.ToArray();
        }

        public static Object Instantiate(Object original) { return Clone(original, null, true, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        static Object Clone(Object original, Transform parent, bool worldStays, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Objects that are neither a GameObject nor a component get a shallow memberwise
                // copy, so non-serialized fields keep their values and reference fields are
                // shared, unlike Unity, which copies serialized data.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> pairs = new List<Component>();
            GameObject root = CloneTree(source, map, pairs);
            root.name = source.name + "(Clone)";
            for (int i = 0; i < pairs.Count; i += 2)
                CopyFields(pairs[i], pairs[i + 1], map);

            Transform t = root.transform, st = source.transform;
            if (parent != null)
                t.SetParentCore(parent, false);
            if (setPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            else if (parent == null ? st.parent != null : worldStays)
            {
                t.position = st.position;
                t.rotation = st.rotation;
            }
            if (root.activeInHierarchy)
                Engine.Propagate(root, true);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<Component> pairs)
        {
            GameObject g = new GameObject(source.name, source.transform is RectTransform, false);
            g.activeSelfField = source.activeSelf;
            g.tag = source.tag;
            map[source] = g;
            map[source.transform] = g.transform;
            g.transform.CopyLocal(source.transform);
            foreach (Component c in source.components.ToArray())
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component n = g.AddInternal(c.GetType());
                if (c is Behaviour b)
                    ((Behaviour)n).enabledSelf = b.enabledSelf;
                map[c] = n;
                pairs.Add(c);
                pairs.Add(n);
            }
            foreach (Transform child in source.transform.children.ToArray())
            {
                if (!child.destroyed)
                    CloneTree(child.gameObject, map, pairs).transform.SetParentCore(g.transform, false);
            }
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Fields Unity would serialize: public or [SerializeField], not [NonSerialized], static, readonly or delegates.
        static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] cached;
            if (fieldCache.TryGetValue(type, out cached))
                return cached;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Copyable(f.FieldType))
                        list.Add(f);
                }
            }
            fieldCache[type] = cached = list.ToArray();
            return cached;
        }

        static bool Copyable(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t))
                return false;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Copyable(t.GetGenericArguments()[0]);
            // Any value type passes, as do jagged arrays and lists of lists through the recursion
            // above, while Unity serializes neither nested collections nor custom structs lacking
            // [Serializable].
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t);
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t);
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map));
        }

        // Objects inside the copied hierarchy map to their copies; lists, arrays and [Serializable] objects are copied.
        static object CopyValue(object value, Dictionary<object, object> map)
        {
            // A null [Serializable] class field stays null here, whereas Unity fills such a field
            // with a new instance when it deserializes.
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            object done;
            if (map.TryGetValue(value, out done))
                return done;
            if (value is Object)
                return value;
            Type t = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                map[value] = copy;
                foreach (object item in (IList)value)
                    copy.Add(CopyValue(item, map));
                return copy;
            }
            if (IsSerializableClass(t))
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                // Recording the copy first lets two fields that shared one [Serializable] object,
                // or a cycle, share one copy, while Unity's default serialization gives each field
                // its own copy.
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
