/*
 * Stand-in for Unity's packages other than UI: TextMeshPro's text component, the video player
 * (there is no decoder: a video never gets ready), scene management, and the tilt input of the
 * standard assets (the device lies still: every axis reads zero).
 */
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = string.Empty;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1
    }

    public enum VideoAudioOutputMode
    {
        None = 0,
        AudioSource = 1
    }

    public sealed class VideoPlayer : Behaviour
    {
        public bool playOnAwake { get; set; } = true;

        public VideoAudioOutputMode audioOutputMode { get; set; }

        public VideoSource source { get; set; }

        public string url { get; set; }

        public bool isPrepared
        {
            get { return false; }
        }

        public bool isPlaying
        {
            get { return false; }
        }

        public Texture texture
        {
            get { return null; }
        }

        public ulong frameCount
        {
            get { return 0UL; }
        }

        public long frame
        {
            get { return -1L; }
        }

        public float frameRate
        {
            get { return 0f; }
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
        }

        public void Prepare()
        {
        }

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The game runs in its one scene; the files that import this namespace call nothing in it.</summary>
    public static class SceneManager
    {
    }
}

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        public static float GetAxis(string name)
        {
            return 0f;
        }
    }
}
