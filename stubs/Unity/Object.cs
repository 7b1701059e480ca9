/*
 * Stand-in for UnityEngine.Object: names, instance ids, Instantiate (a clone of the whole
 * hierarchy with its serialized field values, references inside the clone re-pointed at the
 * clone), Destroy (deferred to the end of the frame, as Unity does) and the null comparison that
 * makes a destroyed object equal to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSave = 52
    }

    public class Object
    {
        private static int s_nextInstanceID = 1;

        /// <summary>
        /// Ids here count up from 1 in creation order and are never negative, while Unity gives
        /// objects created at runtime negative instance ids.
        /// </summary>
        [NonSerialized] private int m_instanceID = s_nextInstanceID++;
        [NonSerialized] private string m_name = string.Empty;
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] internal bool m_dontDestroyOnLoad;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return m_instanceID;
        }

        public override string ToString()
        {
            return IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null";
        }

        public override int GetHashCode()
        {
            return m_instanceID;
        }

        public override bool Equals(object other)
        {
            Object otherObject = other as Object;
            if (other != null && ReferenceEquals(otherObject, null))
                return false;
            return this == otherObject;
        }

        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null);
            bool bNull = ReferenceEquals(b, null);
            if (aNull && bNull)
                return true;
            if (bNull)
                return a.m_destroyed;
            if (aNull)
                return b.m_destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Clone(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Clone(original, parent, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays);
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj))
                return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (!IsAlive(target))
                return;
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // For a component or child object, this marks the hierarchy's root to survive loading.
            // Unity instead only logs that DontDestroyOnLoad works for root GameObjects and leaves
            // a non-root object alone.
            if (go != null)
                go.transform.root.gameObject.m_dontDestroyOnLoad = true;
            else
                target.m_dontDestroyOnLoad = true;
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.FindObjects(type, false).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.FindObjects(typeof(T), false).Cast<T>().ToArray();
        }
    }
}
