/*
 * A component of which the game keeps one live instance. Instance finds it in the scene or, when
 * there is none, creates it on a new object that is kept across scenes; Init runs once, when the
 * instance wakes. A singleton that the game subclasses (its own save manager, server or
 * bootstrap) is made as that subclass and found through either name: MonoSingleton<Base>.Instance
 * and MonoSingleton<Subclass>.Instance reach the one live object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Core.Utils
{
    public abstract class MonoSingleton<T> : RequestBaseBehaviour where T : MonoBehaviour
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = Find(typeof(T));
                return s_instance;
            }
        }

        /// <summary>The singleton as the given subclass, made as that subclass when there is none yet.</summary>
        public static U GetTypedInstance<U>() where U : T
        {
            if (s_instance == null)
                s_instance = Find(typeof(U));
            return s_instance as U;
        }

        /// <summary>The live singleton of the type, else a new one of the game's own subclass of it
        /// (the one class at the end of its line of subclasses), else of the type itself.</summary>
        private static T Find(Type type)
        {
            T found = (T)FindObjectOfType(type);
            if (found != null)
                return found;
            Type[] types = type.Assembly.GetTypes();
            HashSet<Type> subclassed = new HashSet<Type>(types.Select(t => t.BaseType));
            Type[] leaves = types.Where(t => type.IsAssignableFrom(t) && !t.IsAbstract && !subclassed.Contains(t)).ToArray();
            Type create = leaves.Length == 1 ? leaves[0] : type;
            if (create.IsAbstract)
                return null;
            GameObject holder = new GameObject(create.Name);
            return (T)holder.AddComponent(create);
        }

        /// <summary>Makes sure the singleton exists.</summary>
        public void Touch()
        {
        }

        protected virtual void Init()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            if (s_instance != null && s_instance != this)
            {
                Debug.LogWarning("A second " + typeof(T).Name + " was destroyed");
                Destroy(this);
                return;
            }
            s_instance = this as T;
            if (transform.parent == null)
                DontDestroyOnLoad(gameObject);
            Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (s_instance == this)
                s_instance = null;
        }
    }
}
