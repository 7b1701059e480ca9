/*
 * Stand-in for UnityEngine.GameObject: a named node that holds components, an active flag, a tag
 * and a layer. Activating or deactivating it runs Awake, OnEnable and OnDisable down its
 * hierarchy as Unity does. Objects made by Resources or the placeholder filler are assets: they
 * stay out of the scene (no messages, not found by Find) until they are instantiated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_components = new List<Component>();
        [NonSerialized] internal Transform m_transform;
        [NonSerialized] internal bool m_activeSelf = true;
        [NonSerialized] internal bool m_isAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false, components)
        {
        }

        internal GameObject(string name, bool isAsset, params Type[] components)
        {
            this.name = name;
            m_isAsset = isAsset;
            bool rect = components != null && components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            m_transform = rect ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Engine.Register(this);
            if (components != null)
            {
                foreach (Type type in components)
                {
                    if (!typeof(Transform).IsAssignableFrom(type))
                        AddComponent(type);
                }
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws a UnityException when the tag is
        /// not defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored here, unlike Unity, which logs an error and keeps the old layer when
        /// the value is outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || !m_activeSelf)
                    return false;
                Transform parent = m_transform.parent;
                return parent == null ? !m_isAsset : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
                return;
            bool before = activeInHierarchy;
            m_activeSelf = value;
            Engine.HierarchyActivationChanged(this, before);
        }

        // ---- Components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_transform is RectTransform))
                    Transform.Replace(this, new RectTransform());
                return m_transform;
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.m_gameObject = this;
            foreach (RequireComponent require in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && GetComponent(required) == null)
                        AddComponent(required);
                }
            }
            m_components.Add(component);
            Engine.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T t)
                    return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return m_components.FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return m_components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.m_isAsset)
                return;
            if (!includeInactive && !go.m_activeSelf)
                return;
            found.AddRange(go.m_components.OfType<T>());
            foreach (Transform child in go.m_transform.m_children.ToList())
                CollectInChildren(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        // ---- Messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in m_components.ToList())
                {
                    if (c is MonoBehaviour mb && Engine.SendMessageTo(mb, methodName, value))
                        received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- Find ----

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject root in Engine.Roots().Where(r => r.name == parts[0] && r.activeInHierarchy))
                {
                    Transform found = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (found != null && found.gameObject.activeInHierarchy)
                        return found.gameObject;
                }
                return null;
            }
            return Engine.AllGameObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
    }
}
