/*
 * Stand-in for Unity's rendering, animation, audio and device types. Nothing is drawn, played or
 * animated: each keeps the values set on it, and a method that must answer gives the plain answer
 * of an empty device (no touches, a state of length 0, a video that never gets ready). The screen
 * is a 1080x1920 portrait phone; Camera maps viewport and world with an orthographic projection.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Copies pixels from the screen; there is no renderer, so none are read.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; set; }

        public Texture2D texture { get; set; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new Shader with the name asked for, while Unity returns null when no
        /// shader has that name.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }

        public bool enableInstancing { get; set; }

        public void SetFloat(string name, float value)
        {
            m_properties[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            m_properties[name] = value;
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Canvas : Behaviour
    {
    }

    public sealed class Camera : Behaviour
    {
        private static Camera s_current;

        public float orthographicSize { get; set; } = 5f;

        /// <summary>
        /// With no current camera, this takes a camera tagged MainCamera and falls back to the
        /// first camera found when none is tagged, whereas Unity gives null when no camera has that
        /// tag.
        /// </summary>
        public static Camera main
        {
            get
            {
                if (s_current)
                    return s_current;
                Camera found = null;
                foreach (Object camera in Engine.FindObjects(typeof(Camera), false))
                {
                    if (found == null || ((Camera)camera).tag == "MainCamera")
                        found = (Camera)camera;
                }
                return found;
            }
        }

        public static void SetupCurrent(Camera cur)
        {
            s_current = cur;
        }

        private Vector3 Extent
        {
            get { return new Vector3(orthographicSize * Screen.width / Screen.height, orthographicSize, 1f); }
        }

        /// <summary>
        /// The mapping ignores the camera's rotation and is always orthographic, so it differs from
        /// Unity for a rotated or perspective camera.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 extent = Extent;
            Vector3 centre = transform.position;
            return new Vector3(centre.x + (position.x * 2f - 1f) * extent.x, centre.y + (position.y * 2f - 1f) * extent.y, centre.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 extent = Extent;
            Vector3 local = position - transform.position;
            return new Vector3((local.x / extent.x + 1f) / 2f, (local.y / extent.y + 1f) / 2f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }
    }

    /// <summary>The machine the host runs on.</summary>
    public static class SystemInfo
    {
        public static int processorCount
        {
            get { return System.Environment.ProcessorCount; }
        }

        /// <summary>Megabytes of memory.</summary>
        public static int systemMemorySize
        {
            // Reports the memory the .NET garbage collector sees as available, which can be less
            // than the device's physical RAM that Unity reports.
            get { return (int)(System.GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }

    public static class QualitySettings
    {
        public static int level { get; private set; }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = index;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysDown.Contains(key);
        }

        /// <summary>The host's key press: GetKeyDown answers true for it during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            s_keysDown.Add(key);
        }

        internal static void EndFrame()
        {
            s_keysDown.Clear();
        }
    }

    public class AnimationCurve
    {
        /// <summary>A curve is drawn in the inspector; a blank one evaluates to 0.</summary>
        public float Evaluate(float time)
        {
            return 0f;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;

        public float length
        {
            get { return 0f; }
        }

        public bool loop
        {
            get { return false; }
        }

        public bool IsName(string name)
        {
            return m_name == name;
        }
    }

    public class Animator : Behaviour
    {
        private string m_state;

        public float speed { get; set; } = 1f;

        public void Play(string stateName)
        {
            m_state = stateName;
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName;
        }

        public void PlayInFixedTime(string stateName, int layer, float fixedTime)
        {
            m_state = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_name = m_state };
        }
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve { constant = constant };
            }
        }

        public struct MainModule
        {
            internal ParticleSystem m_system;

            public float duration
            {
                get { return m_system.m_duration; }
                set { m_system.m_duration = value; }
            }
        }

        public struct EmissionModule
        {
            internal ParticleSystem m_system;

            public MinMaxCurve rateOverTime
            {
                get { return m_system.m_rateOverTime; }
                set { m_system.m_rateOverTime = value; }
            }
        }

        [SerializeField] private float m_duration = 5f;
        private MinMaxCurve m_rateOverTime = 10f;

        /// <summary>
        /// IsAlive returns the same value as isPlaying, while in Unity it stays true after Stop
        /// until the emitted particles have died.
        /// </summary>
        public bool isPlaying { get; private set; }

        public MainModule main
        {
            get { return new MainModule { m_system = this }; }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule { m_system = this }; }
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public bool IsAlive()
        {
            return isPlaying;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool mute { get; set; }

        public bool loop { get; set; }

        /// <summary>
        /// Nothing plays on awake here: isPlaying stays false until Play is called, whereas Unity
        /// starts a clip when this is true.
        /// </summary>
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    /// <summary>The Java side of an Android build; here there is none, so calls reach nothing.</summary>
    public class AndroidJavaObject
    {
        public T GetStatic<T>(string fieldName)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T);
        }

        public void Call(string methodName, params object[] args)
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
