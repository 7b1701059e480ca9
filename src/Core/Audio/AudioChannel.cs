/*
 * One of the AudioManager's channels: an AudioSource of its own that can be paused and unpaused,
 * fading its volume out and back in.
 */
using System.Collections;
using UnityEngine;

namespace Core.Audio
{
    public class AudioChannel
    {
        private readonly AudioSource m_source;
        private bool m_paused;
        /// <summary>
        /// The volume last passed to Play, which an unpause fades back to; it stays 1 until the
        /// first Play.
        /// </summary>
        private float m_volume = 1f;

        public AudioChannel(AudioSource source)
        {
            m_source = source;
        }

        public AudioSource Source
        {
            get { return m_source; }
        }

        public bool GetChannelPaused()
        {
            return m_paused;
        }

        public void Play(AudioClip clip, float volume, bool loop)
        {
            m_volume = volume;
            m_source.clip = clip;
            m_source.loop = loop;
            // A clip played while the channel is paused starts silent, so the pause holds until
            // Fade(false) brings it up to the kept volume.
            m_source.volume = m_paused ? 0f : volume;
            m_source.Play();
        }

        public IEnumerator Fade(bool pause, float fadeTime)
        {
            m_paused = pause;
            float from = m_source.volume;
            float to = pause ? 0f : m_volume;
            // Unscaled time keeps fades running while the game's time scale is 0; with a fadeTime
            // of 0 the loop never runs and the volume jumps to its target.
            for (float t = 0f; t < fadeTime; t += Time.unscaledDeltaTime)
            {
                m_source.volume = Mathf.Lerp(from, to, t / fadeTime);
                yield return null;
            }
            m_source.volume = to;
        }
    }
}
