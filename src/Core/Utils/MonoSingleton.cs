/*
 * A component of which the game keeps one live instance. Instance finds it in the scene or, when
 * there is none, creates it on a new object that is kept across scenes; Init runs once, when the
 * instance wakes. A subclass of a singleton (a game's own save manager, server or bootstrap) is
 * found through its base: MonoSingleton<Base>.Instance and MonoSingleton<Subclass>.Instance both
 * reach the one live object.
 */
using System;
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

        private static T Find(Type type)
        {
            T found = (T)FindObjectOfType(type);
            if (found != null || type.IsAbstract)
                return found;
            GameObject holder = new GameObject(type.Name);
            return (T)holder.AddComponent(type);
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
