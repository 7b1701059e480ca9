/*
 * Stand-in for the scenes, prefabs and art that are not in the project. A prefab asked for by path
 * is a blank GameObject carrying the component whose class name equals the path's last part
 * (ignoring case), or else the component type asked for; a sprite, clip, texture or ScriptableObject is a blank object of its type. Fill
 * gives the serialized fields an inspector would have set a blank value, to a small fixed depth:
 * a component field gets a child object carrying that component (also the engine's own, such as
 * a ScrollRect's content), an object field a blank asset,
 * a serializable class a new instance, strings "" and arrays and lists empty, as Unity leaves them.
 * Where the names do not tell which component a prefab or a field's object carries, the host's
 * wiring table says it (s_prefabs, s_fieldComponents), which objects start inactive, how many
 * blank slots an object holds, what a button's click calls and the values the inspector sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Placeholder
    {
        /// <summary>How many levels of child objects the filler makes below an object.</summary>
        public const int DEPTH = 3;

        /// <summary>The inspector's wiring where names do not tell it, set by the host: the components a prefab
        /// carries, by its path or its folder ("Levels/"), the one asked for first.</summary>
        public static readonly Dictionary<string, Type[]> s_prefabs = new Dictionary<string, Type[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The same for fields: "Class.m_field" -> the components the object it points at carries.</summary>
        public static readonly Dictionary<string, Type[]> s_fieldComponents = new Dictionary<string, Type[]>();

        /// <summary>And "Class.m_field" whose object the prefab holds inactive (a panel shown later).</summary>
        public static readonly HashSet<string> s_inactiveFields = new HashSet<string>();

        /// <summary>And "Class.m_field" -> the path of the prefab it points at.</summary>
        public static readonly Dictionary<string, string> s_fieldPrefabs = new Dictionary<string, string>();

        /// <summary>And "Class.m_field" of a button -> the method of that class its click calls.</summary>
        public static readonly Dictionary<string, string> s_buttonClicks = new Dictionary<string, string>();

        /// <summary>And "Class.m_field" -> how many blank children its object holds (slots a script fills), or
        /// for an array, how many blank elements it holds.</summary>
        public static readonly Dictionary<string, int> s_fieldChildren = new Dictionary<string, int>();

        /// <summary>And "Class.m_field" -> the value the inspector gives it (a flag, a number).</summary>
        public static readonly Dictionary<string, object> s_fieldValues = new Dictionary<string, object>();

        private static readonly Dictionary<string, Type> s_componentTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The component type whose class name is the given name, ignoring case; the game's own before the stand-in's.</summary>
        public static Type ComponentType(string name)
        {
            lock (s_componentTypes)
            {
                if (s_componentTypes.TryGetValue(name, out Type found))
                    return found;
                found = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(t => t.Assembly == typeof(Object).Assembly ? 1 : 0)
                    .FirstOrDefault();
                return s_componentTypes[name] = found;
            }
        }

        internal static Object Asset(string path, Type type)
        {
            string name = path.Split('/').Last();
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Type[] wired = s_prefabs.TryGetValue(path, out Type[] byPath) ? byPath
                    : path.Contains('/') && s_prefabs.TryGetValue(path.Substring(0, path.LastIndexOf('/') + 1), out Type[] byFolder) ? byFolder : null;
                Type named = wired != null ? wired[0] : ComponentType(name);
                Type component = !typeof(Component).IsAssignableFrom(type) ? named : named != null && type.IsAssignableFrom(named) ? named : type;
                if (component != null && component.IsAbstract)
                    return null;
                GameObject prefab = Prefab(name, component);
                if (wired != null)
                    AddComponents(prefab, wired, DEPTH);
                return type == typeof(GameObject) || type == typeof(Object) ? prefab : (Object)prefab.GetComponent(component);
            }
            if (type.IsAbstract)
                return null;
            Object blank = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)SerializedFields.New(type);
            blank.name = name;
            if (blank is ScriptableObject)
                FillObject(blank, null, DEPTH);
            return blank;
        }

        /// <summary>A prefab asset (outside the scene) named as given, carrying the component if one is given, filled.</summary>
        public static GameObject Prefab(string name, Type component)
        {
            GameObject prefab = new GameObject(name, true, typeof(RectTransform));
            if (component != null)
                prefab.AddComponent(component);
            Fill(prefab, DEPTH);
            return prefab;
        }

        /// <summary>Gives each component's unset serialized fields a blank value, making child objects down to the given depth.</summary>
        public static void Fill(GameObject go, int depth)
        {
            foreach (Component component in go.m_components.ToList())
                FillObject(component, go, depth);
        }

        private static void FillObject(object target, GameObject owner, int depth)
        {
            foreach (FieldInfo field in SerializedFields.Of(target.GetType()))
            {
                Type type = field.FieldType;
                if (field.DeclaringType.Assembly == typeof(Object).Assembly && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
                    continue;
                string wiredKey = field.DeclaringType.Name + "." + field.Name;
                if (s_fieldValues.TryGetValue(wiredKey, out object inspectorValue))
                {
                    field.SetValue(target, inspectorValue);
                    continue;
                }
                object value = field.GetValue(target);
                bool isSet = value is Object existing ? (bool)existing : value != null;
                if (isSet)
                {
                    if (!(value is Object) && !(value is string) && !type.IsValueType && !(value is IList) && depth > 0)
                        FillObject(value, owner, depth - 1);
                    continue;
                }
                // The wiring may name a subclass of the field's type that the prefab holds.
                Type wiredType = s_fieldComponents.TryGetValue(wiredKey, out Type[] wiredTypes) && type.IsAssignableFrom(wiredTypes[0]) ? wiredTypes[0] : type;
                object blank;
                if (type.IsArray && s_fieldChildren.TryGetValue(wiredKey, out int elements))
                {
                    Array array = Array.CreateInstance(type.GetElementType(), elements);
                    for (int i = 0; i < elements; i++)
                    {
                        // A GameObject in an array is a prefab the script instantiates.
                        object element = type.GetElementType() == typeof(GameObject) ? Prefab(field.Name + i, null) : Blank(type.GetElementType(), field.Name + i, owner, depth);
                        if (element is GameObject elementObject && wiredTypes != null)
                            AddComponents(elementObject, wiredTypes, depth - 1);
                        array.SetValue(element, i);
                    }
                    blank = array;
                }
                else
                    blank = s_fieldPrefabs.TryGetValue(wiredKey, out string prefabPath) ? Asset(prefabPath, type) : Blank(wiredType, field.Name, owner, depth);
                if (blank != null)
                    field.SetValue(target, blank);
                if (blank is UI.Button button && target is Object clicked && s_buttonClicks.TryGetValue(wiredKey, out string method))
                    button.onClick.AddPersistentCall(clicked, method);
                if (blank is Component holder && s_fieldChildren.TryGetValue(wiredKey, out int slots))
                {
                    for (int i = 0; i < slots; i++)
                        new GameObject("slot" + i, holder.gameObject.m_isAsset, typeof(RectTransform)).transform.SetParent(holder.transform, false);
                }
                GameObject madeObject = blank as GameObject ?? (blank as Component)?.gameObject;
                if (s_inactiveFields.Contains(wiredKey))
                    madeObject?.SetActive(false);
                if (madeObject != null && wiredTypes != null)
                    AddComponents(madeObject, wiredTypes, depth - 1);
            }
        }

        /// <summary>Adds the wired components an object lacks, then fills their fields.</summary>
        private static void AddComponents(GameObject go, Type[] components, int depth)
        {
            foreach (Type component in components)
            {
                if (go.GetComponent(component) == null)
                    go.AddComponent(component);
            }
            Fill(go, depth);
        }

        private static object Blank(Type type, string name, GameObject owner, int depth)
        {
            if (type == typeof(string))
                return string.Empty;
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (SerializedFields.IsList(type))
                return Activator.CreateInstance(type);
            if (type.IsValueType || type.IsAbstract || depth <= 0)
                return null;
            if (type == typeof(GameObject))
                return Child(owner, name, null, depth);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject child = Child(owner, name, type, depth);
                return child == null ? null : typeof(Transform).IsAssignableFrom(type) ? child.transform : (object)child.GetComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                so.name = name;
                FillObject(so, owner, depth - 1);
                return so;
            }
            object blank = SerializedFields.New(type);
            if (blank is Object asset)
                asset.name = name;
            else
                FillObject(blank, owner, depth - 1);
            return blank;
        }

        private static GameObject Child(GameObject owner, string name, Type component, int depth)
        {
            if (owner == null)
                return null;
            GameObject child = new GameObject(name.StartsWith("m_") ? name.Substring(2) : name, owner.m_isAsset, typeof(RectTransform));
            bool activeParent = owner.m_activeSelf;
            owner.m_activeSelf = false;
            child.transform.SetParent(owner.transform, false);
            if (component != null && !typeof(Transform).IsAssignableFrom(component))
                child.AddComponent(component);
            Fill(child, depth - 1);
            owner.m_activeSelf = activeParent;
            Engine.HierarchyActivationChanged(child, false);
            return child;
        }
    }
}
