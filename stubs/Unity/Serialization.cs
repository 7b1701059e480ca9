/*
 * Stand-in for Unity's serializer, shared by Instantiate, JsonUtility and the placeholder filler:
 * which fields Unity serializes (public or [SerializeField], not static, readonly or [NonSerialized],
 * of a type Unity can serialize) and the deep copy Instantiate makes of them, where references to
 * objects inside the cloned hierarchy are re-pointed at their clones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Of(Type type)
        {
            lock (s_fields)
            {
                if (s_fields.TryGetValue(type, out FieldInfo[] cached))
                    return cached;
                List<FieldInfo> fields = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    int baseFirst = 0;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // The engine's own components keep their settings in properties, which Unity serializes.
                        bool engineProperty = t.Assembly == typeof(Object).Assembly && f.IsDefined(typeof(CompilerGeneratedAttribute));
                        if (f.IsInitOnly || f.IsNotSerialized || (f.IsDefined(typeof(CompilerGeneratedAttribute)) && !engineProperty))
                            continue;
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField)) || engineProperty) && IsSerializable(f.FieldType, 0))
                            fields.Insert(baseFirst++, f);
                    }
                }
                return s_fields[type] = fields.ToArray();
            }
        }

        internal static bool IsSerializable(Type type, int depth)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract || type.IsPointer || depth > 1)
                return false;
            if (type.IsArray)
                return type.GetArrayRank() == 1 && !type.GetElementType().IsArray && IsSerializable(type.GetElementType(), depth + 1);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(type.GetGenericArguments()[0], depth + 1);
            if (type.IsGenericType && !type.IsValueType && type.Namespace != null && type.Namespace.StartsWith("System"))
                return false;
            return type.IsSerializable && type != typeof(object) && !typeof(IDictionary).IsAssignableFrom(type);
        }

        internal static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static object New(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static void Copy(object source, object target, IDictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Of(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
        }

        private static object CopyValue(object value, IDictionary<object, object> map, int depth)
        {
            // A null array, list or plain serializable class stays null in the clone here. Unity's
            // serializer has no null for these, so after Instantiate in Unity such a field comes
            // back as an empty array or list, or as a new default instance.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
                return value;
            if (value is Object obj)
                return map.TryGetValue(obj, out object mapped) ? mapped : obj;
            Type type = value.GetType();
            // Past ten levels of nesting, this stub puts the same instance into the clone, so the
            // original and the clone share it. Unity instead copies serialized values rather than
            // sharing them, and leaves out data past its depth limit.
            if (depth > 10 || (type.IsValueType && type.Assembly == typeof(Object).Assembly))
                return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (IsList(type))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            object clone = New(type);
            Copy(value, clone, map, depth + 1);
            return clone;
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace)
        {
            if (!Object.IsAlive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (sourceRoot == null)
            {
                Object copy = (Object)SerializedFields.New(original.GetType());
                map[original] = copy;
                SerializedFields.Copy(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject)
                {
                    Engine.CallMessage(copy, "Awake");
                    Engine.CallMessage(copy, "OnEnable");
                }
                return copy;
            }

            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(sourceRoot, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
                SerializedFields.Copy(pair.Key, pair.Value, map, 0);
            clone.name = sourceRoot.name + "(Clone)";

            Transform t = clone.transform;
            Vector3 worldPosition = sourceRoot.transform.position;
            Quaternion worldRotation = sourceRoot.transform.rotation;
            bool toAsset = parent != null && parent.gameObject.m_isAsset;
            if (!toAsset)
                SetScene(clone);
            if (parent != null)
            {
                t.m_parent = parent;
                parent.m_children.Add(t);
                Engine.RemoveRoot(clone);
            }
            else
            {
                Engine.AddRoot(clone);
            }
            if (worldSpace && parent != null)
            {
                t.position = worldPosition;
                t.rotation = worldRotation;
            }
            Engine.HierarchyActivationChanged(clone, false);
            return map[original] as Object;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject clone = new GameObject(source.name, true);
            if (source.transform is RectTransform)
                Transform.Replace(clone, new RectTransform());
            clone.m_activeSelf = source.m_activeSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            map[source.transform] = clone.transform;
            pairs.Add(new KeyValuePair<Component, Component>(source.transform, clone.transform));
            foreach (Component component in source.m_components)
            {
                if (component is Transform)
                    continue;
                Component copy = (Component)SerializedFields.New(component.GetType());
                copy.m_gameObject = clone;
                if (component is Behaviour b)
                    ((Behaviour)copy).m_enabled = b.m_enabled;
                clone.m_components.Add(copy);
                Engine.ComponentAdded(copy);
                map[component] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(component, copy));
            }
            foreach (Transform child in source.transform.m_children)
            {
                GameObject childClone = CloneTree(child.gameObject, map, pairs);
                childClone.transform.m_parent = clone.transform;
                clone.transform.m_children.Add(childClone.transform);
            }
            return clone;
        }

        private static void SetScene(GameObject go)
        {
            go.m_isAsset = false;
            foreach (Transform child in go.transform.m_children)
                SetScene(child.gameObject);
        }
    }
}
