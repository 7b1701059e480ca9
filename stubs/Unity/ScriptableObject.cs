/*
 * Stand-in for UnityEngine.ScriptableObject: a data object made by CreateInstance, which gets its
 * Awake and OnEnable at once, as in Unity.
 */
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.CallMessage(instance, "Awake");
            Engine.CallMessage(instance, "OnEnable");
            return instance;
        }
    }
}
