/*
 * Plays the game's sounds on numbered channels, each its own AudioSource: music loops on the music
 * channel, one-shots go to the channel asked for. Channels pause and unpause with a fade. The sound
 * setting (on or off) is kept in PlayerPrefs; while it is off nothing plays, and the effects can be
 * let through for a moment (SetSFXEnable) so the switch itself is heard.
 */
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

namespace Core.Audio
{
    public class AudioManager : MonoSingleton<AudioManager>
    {
        public enum StandardChannels
        {
            Music = 0,
            SoundEffects = 1,
            VoiceOver = 2
        }

        public enum AudioType
        {
            UI_FX = 3
        }

        public static class Channel
        {
            public const int UI = 3;
            public const int GAMEPLAY = 4;
        }

        private const string AUDIO_KEY = "audio";
        private const string PREFAB_PATH = "Prefabs/AudioManager";

        [SerializeField]
        private List<AudioClip> m_clips = new List<AudioClip>();

        private readonly Dictionary<int, AudioChannel> m_channels = new Dictionary<int, AudioChannel>();

        public bool AudioEnabled { get; private set; }

        public bool SFXEnabled { get; private set; }

        /// <summary>Makes the manager from its prefab, which holds the clips, unless it exists.</summary>
        public static void Instantiate()
        {
            if (FindObjectOfType<AudioManager>() == null)
                Instantiate(Resources.Load<AudioManager>(PREFAB_PATH));
        }

        protected override void Init()
        {
            base.Init();
            AudioEnabled = PlayerPrefs.GetInt(AUDIO_KEY, 1) == 1;
            SFXEnabled = AudioEnabled;
        }

        public void SetAudioEnable(bool enabled)
        {
            AudioEnabled = enabled;
            SFXEnabled = enabled;
            PlayerPrefs.SetInt(AUDIO_KEY, enabled ? 1 : 0);
            PlayerPrefs.Save();
            GetChannel((int)StandardChannels.Music).Source.mute = !enabled;
        }

        public void SetSFXEnable(bool enabled)
        {
            SFXEnabled = enabled;
        }

        public AudioClipReference GetClipAtIndex(int index)
        {
            return new AudioClipReference(index, index < m_clips.Count ? m_clips[index] : null);
        }

        public AudioChannel GetChannel(int channel)
        {
            if (!m_channels.TryGetValue(channel, out AudioChannel audioChannel))
            {
                GameObject holder = new GameObject("Channel " + channel);
                holder.transform.SetParent(transform, false);
                m_channels[channel] = audioChannel = new AudioChannel(holder.AddComponent<AudioSource>());
            }
            return audioChannel;
        }

        private AudioClip FindClip(string clipName)
        {
            return m_clips.Find(clip => clip != null && clip.name == clipName);
        }

        /// <summary>Loops the named clip as the music.</summary>
        public void Play(string clipName)
        {
            AudioChannel music = GetChannel((int)StandardChannels.Music);
            music.Play(FindClip(clipName), 1f, true);
            music.Source.mute = !AudioEnabled;
        }

        public void PlayOneShot(string clipName)
        {
            PlayOneShot(clipName, (int)StandardChannels.SoundEffects, 1f);
        }

        public void PlayOneShot(string clipName, int channel)
        {
            PlayOneShot(clipName, channel, 1f);
        }

        public void PlayOneShot(string clipName, int channel, float volume)
        {
            PlayOneShot(new AudioClipReference(-1, FindClip(clipName)), channel, volume);
        }

        public void PlayOneShot(AudioClipReference clip, int channel, float volume)
        {
            AudioChannel audioChannel = GetChannel(channel);
            if (SFXEnabled && !audioChannel.GetChannelPaused())
                audioChannel.Play(clip.clip, volume, false);
        }

        public void PauseChannel(int channel, float fadeTime = 0f)
        {
            StartCoroutine(GetChannel(channel).Fade(true, fadeTime));
        }

        public void UnpauseChannel(int channel, float fadeTime = 0f)
        {
            StartCoroutine(GetChannel(channel).Fade(false, fadeTime));
        }
    }
}
