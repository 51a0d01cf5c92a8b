// Stand-in for the Unity engine (UnityEngine): GameObject with its components, activation, tags and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool dontDestroyOnLoad;
        readonly Transform ownTransform;

        /// <summary>
        /// Any string can be stored here, even one never defined as a tag, whereas Unity throws
        /// when a GameObject is given an undefined tag.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, true)
        {
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
            }
        }

        internal GameObject(string name, bool rect, bool unused)
        {
            this.name = name;
            Engine.objects.Add(this);
            ownTransform = (Transform)AddInternal(rect ? typeof(RectTransform) : typeof(Transform));
        }

        public Transform transform { get { return ownTransform; } }
        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get { return activeSelfField && !destroyed && (ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value || destroyed)
                return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy)
                Engine.Propagate(this, !was);
        }

        internal Component AddInternal(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            Engine.components.Add(c);
            return c;
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
                throw new ArgumentException("A GameObject has exactly one Transform.");
            Component c = AddInternal(componentType);
            if (activeInHierarchy)
                Engine.Activate(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            }
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
                return default(T);
            T found = GetComponent<T>();
            if (found != null)
                return found;
            foreach (Transform child in ownTransform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = ownTransform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        /// <summary>
        /// When no component has a matching method, nothing happens here, while Unity by default
        /// logs an error that the message has no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
                return;
            foreach (Component c in components.ToArray())
            {
                if (c.destroyed)
                    continue;
                System.Reflection.MethodInfo mi = Engine.FindMessage(c.GetType(), methodName, 1);
                if (mi != null)
                    Engine.Invoke(c, mi, new[] { value });
                else if ((mi = Engine.FindMessage(c.GetType(), methodName)) != null)
                    Engine.Invoke(c, mi, null);
            }
        }

        /// <summary>
        /// The name is compared as a whole, so a name containing '/' is matched literally here,
        /// while Unity treats it as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject g in Engine.objects)
            {
                if (g.name == name && g.activeInHierarchy)
                    return g;
            }
            return null;
        }
    }
}
