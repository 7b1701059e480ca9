/*
 * Stand-in for Unity's player loop: the scene's object registry and the driver that runs frames.
 * Messages are found by reflection and called as Unity calls them: Awake and OnEnable when a
 * behaviour becomes active, Start before its first Update, then each frame FixedUpdate, Update,
 * Invoke, coroutines, LateUpdate, end-of-frame coroutines and the deferred Destroy. An exception in
 * a message is logged and the loop goes on, as in Unity. The host (stubs/Player) and play-mode
 * style tests drive it with Frame/Frames, Pause and Quit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal enum Stage
        {
            Outside,
            Fixed,
            Update,
            Late,
            EndOfFrame
        }

        private class InvokeEntry
        {
            public MonoBehaviour m_target;
            public string m_method;
            public double m_due;
        }

        private const BindingFlags MEMBERS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        private static readonly List<GameObject> s_roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        private static readonly List<Object> s_destroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<double, Object>> s_timedDestroys = new List<KeyValuePair<double, Object>>();
        private static readonly List<AsyncOperation> s_operations = new List<AsyncOperation>();
        private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        internal static Stage s_stage = Stage.Outside;

        /// <summary>Raised after each frame; the host uses it for its own per-frame work.</summary>
        public static event Action FrameEnded;

        // ---- Registry ----

        internal static void Register(GameObject go)
        {
            s_gameObjects.Add(go);
            if (!go.m_isAsset)
                s_roots.Add(go);
        }

        internal static void MarkAsset(GameObject go)
        {
            go.m_isAsset = true;
            s_roots.Remove(go);
            foreach (Transform child in go.transform.m_children)
                MarkAsset(child.gameObject);
        }

        internal static void AddRoot(GameObject go)
        {
            if (!go.m_isAsset && !s_roots.Contains(go))
                s_roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            s_roots.Remove(go);
        }

        internal static int RootIndex(GameObject go)
        {
            return Math.Max(0, s_roots.IndexOf(go));
        }

        internal static void SetRootIndex(GameObject go, int index)
        {
            if (!s_roots.Remove(go))
                return;
            s_roots.Insert(Mathf.Clamp(index, 0, s_roots.Count), go);
        }

        /// <summary>The scene's root objects in their order.</summary>
        public static IEnumerable<GameObject> Roots()
        {
            return s_roots.Where(go => !go.m_destroyed).ToList();
        }

        /// <summary>Every live object of the scene, not the assets.</summary>
        public static IEnumerable<GameObject> AllGameObjects()
        {
            return s_gameObjects.Where(go => !go.m_destroyed && !go.m_isAsset).ToList();
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.m_components.ToList())
                {
                    if (type.IsInstanceOfType(c))
                        yield return c;
                }
            }
        }

        internal static IEnumerable<Object> AllObjects(Type type)
        {
            foreach (GameObject go in s_gameObjects.Where(g => !g.m_destroyed).ToList())
            {
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.m_components.Where(c => type.IsInstanceOfType(c)).ToList())
                    yield return c;
            }
        }

        // ---- Lifecycle ----

        internal static void ComponentAdded(Component component)
        {
            if (component is MonoBehaviour mb)
                s_behaviours.Add(mb);
            if (component is Behaviour b && component.gameObject.activeInHierarchy)
                Activate(b);
        }

        private static void Activate(Behaviour b)
        {
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                CallMessage(b, "Awake");
                // As Unity does for each object as it starts, just after Awake.
                if (b is MonoBehaviour)
                    CallMessage(b, "OnApplicationPause", false);
            }
            if (b.m_enabled && !b.m_enableCalled && !b.m_destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_enableCalled = true;
                CallMessage(b, "OnEnable");
            }
        }

        private static void Deactivate(Behaviour b)
        {
            if (b.m_enableCalled)
            {
                b.m_enableCalled = false;
                CallMessage(b, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_destroyed || !b.gameObject.activeInHierarchy)
                return;
            if (b.m_enabled)
                Activate(b);
            else
                Deactivate(b);
        }

        internal static void HierarchyActivationChanged(GameObject go, bool before)
        {
            bool after = go.activeInHierarchy;
            if (before != after)
                Propagate(go, after);
        }

        private static void Propagate(GameObject go, bool active)
        {
            foreach (Component c in go.m_components.ToList())
            {
                if (!(c is Behaviour b) || b.m_destroyed)
                    continue;
                if (active && go.activeInHierarchy)
                {
                    Activate(b);
                }
                else if (!active)
                {
                    Deactivate(b);
                    if (b is MonoBehaviour mb)
                        Coroutines.Stop(mb, co => true);
                }
            }
            foreach (Transform child in go.transform.m_children.ToList())
            {
                if (child.gameObject.m_activeSelf)
                    Propagate(child.gameObject, active);
            }
        }

        // ---- Messages ----

        private static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + ":" + name + ":" + parameters;
            if (s_methods.TryGetValue(key, out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(MEMBERS).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition);
                if (found != null)
                    break;
            }
            s_methods[key] = found;
            return found;
        }

        /// <summary>Calls a Unity message if the behaviour has it; exceptions are logged.</summary>
        internal static bool CallMessage(object target, string name, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), name, args.Length);
            if (method == null)
                return false;
            try
            {
                object result = method.Invoke(target, args.Length == 0 ? null : args);
                // Here any message whose method returns an IEnumerator is started as a coroutine
                // while the object is active, unlike Unity, where Update, FixedUpdate and
                // LateUpdate cannot be coroutines.
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                    Coroutines.Start(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        internal static bool SendMessageTo(MonoBehaviour target, string name, object value)
        {
            if (value != null && FindMethod(target.GetType(), name, 1) != null)
                return CallMessage(target, name, value);
            if (CallMessage(target, name))
                return true;
            return FindMethod(target.GetType(), name, 1) != null && CallMessage(target, name, new object[] { null });
        }

        private static void Broadcast(string name, params object[] args)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToList())
            {
                if (mb.m_started && mb.isActiveAndEnabled)
                    CallMessage(mb, name, args);
            }
        }

        private static void RunPendingStarts()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToList())
            {
                if (!mb.m_started && mb.isActiveAndEnabled)
                {
                    mb.m_started = true;
                    CallMessage(mb, "Start");
                }
            }
        }

        // ---- The frame ----

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame()
        {
            Time.Advance();
            RunPendingStarts();

            while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1e-6)
            {
                Time.s_fixedTime += Time.fixedDeltaTime;
                s_stage = Stage.Fixed;
                Broadcast("FixedUpdate");
            }

            s_stage = Stage.Update;
            RunPendingStarts();
            Broadcast("Update");
            RunInvokes();
            CompleteOperations();
            Coroutines.Resume(Stage.Update);

            s_stage = Stage.Late;
            Broadcast("LateUpdate");
            GUI.BeginFrame();
            // OnGUI gets one call a frame here, unlike Unity, which calls it several times a
            // frame, once for each GUI event such as layout and repaint.
            Broadcast("OnGUI");
            GUI.EndFrame();

            s_stage = Stage.EndOfFrame;
            Coroutines.Resume(Stage.EndOfFrame);
            ProcessDestroys();
            Input.EndFrame();
            s_stage = Stage.Outside;

            FrameEnded?.Invoke();
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        /// <summary>OnApplicationPause to every active behaviour, as when the app goes to the background or returns.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToList())
            {
                if (mb.isActiveAndEnabled)
                    CallMessage(mb, "OnApplicationPause", paused);
            }
        }

        /// <summary>OnApplicationQuit, PlayerPrefs saved, then every object destroyed, as Unity does on quit.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToList())
            {
                if (mb.gameObject.activeInHierarchy)
                    CallMessage(mb, "OnApplicationQuit");
            }
            PlayerPrefs.Save();
            Reset();
        }

        /// <summary>Destroys every object and starts time again: a fresh scene.</summary>
        public static void Reset()
        {
            // OnDestroy may make new objects (a singleton asked for again): repeat until none is left.
            for (int pass = 0; pass < 5 && s_gameObjects.Count > 0; pass++)
            {
                foreach (GameObject go in s_gameObjects.ToList())
                    DestroyNow(go);
            }
            s_gameObjects.Clear();
            s_roots.Clear();
            s_behaviours.Clear();
            s_invokes.Clear();
            s_destroyQueue.Clear();
            s_timedDestroys.Clear();
            lock (s_operations)
                s_operations.Clear();
            Coroutines.Clear();
            Resources.Clear();
            PlayerPrefs.Unload();
            Time.Restart();
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            s_invokes.Add(new InvokeEntry { m_target = target, m_method = method, m_due = Time.s_time + time });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            s_invokes.RemoveAll(i => i.m_target == (object)target && (method == null || i.m_method == method));
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry entry in s_invokes.ToList())
            {
                if (!s_invokes.Contains(entry) || entry.m_due > Time.s_time + 1e-6)
                    continue;
                if (entry.m_target.m_destroyed)
                {
                    s_invokes.Remove(entry);
                    continue;
                }
                s_invokes.Remove(entry);
                if (entry.m_target.gameObject.activeInHierarchy)
                {
                    if (!CallMessage(entry.m_target, entry.m_method))
                        Debug.LogError("Trying to Invoke method: " + entry.m_target.GetType().Name + "." + entry.m_method + " couldn't be called.");
                }
            }
        }

        // ---- Async operations ----

        internal static void Track(AsyncOperation operation)
        {
            lock (s_operations)
                s_operations.Add(operation);
        }

        private static void CompleteOperations()
        {
            List<AsyncOperation> done;
            lock (s_operations)
            {
                done = s_operations.Where(o => o.isDone).ToList();
                s_operations.RemoveAll(o => o.isDone);
            }
            foreach (AsyncOperation operation in done)
                operation.FireCompleted();
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f)
                s_timedDestroys.Add(new KeyValuePair<double, Object>(Time.s_time + t, obj));
            else if (!s_destroyQueue.Contains(obj))
                s_destroyQueue.Add(obj);
        }

        private static void ProcessDestroys()
        {
            foreach (KeyValuePair<double, Object> timed in s_timedDestroys.ToList())
            {
                if (timed.Key <= Time.s_time + 1e-6)
                {
                    s_timedDestroys.Remove(timed);
                    s_destroyQueue.Add(timed.Value);
                }
            }
            while (s_destroyQueue.Count > 0)
            {
                Object obj = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj))
                return;
            if (obj is GameObject go)
            {
                List<GameObject> hierarchy = new List<GameObject>();
                Collect(go, hierarchy);
                foreach (GameObject g in hierarchy)
                {
                    foreach (Behaviour b in g.m_components.OfType<Behaviour>().ToList())
                        Deactivate(b);
                }
                foreach (GameObject g in hierarchy)
                {
                    foreach (Component c in g.m_components.ToList())
                        DestroyComponent(c, false);
                    g.m_destroyed = true;
                    s_gameObjects.Remove(g);
                    s_roots.Remove(g);
                }
                Transform parent = go.transform.m_parent;
                if (parent != null)
                    parent.m_children.Remove(go.transform);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component component)
            {
                if (component is Behaviour b)
                    Deactivate(b);
                DestroyComponent(component, true);
            }
            else
            {
                if (obj is ScriptableObject so)
                {
                    CallMessage(so, "OnDisable");
                    CallMessage(so, "OnDestroy");
                }
                obj.m_destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.m_children.ToList())
                Collect(child.gameObject, into);
        }

        private static void DestroyComponent(Component c, bool detach)
        {
            if (c.m_destroyed)
                return;
            if (c is Behaviour b && b.m_awoken)
                CallMessage(b, "OnDestroy");
            if (c is MonoBehaviour mb)
            {
                Coroutines.Stop(mb, co => true);
                CancelInvoke(mb, null);
                s_behaviours.Remove(mb);
            }
            c.m_destroyed = true;
            if (detach)
                c.gameObject.m_components.Remove(c);
        }
    }
}
