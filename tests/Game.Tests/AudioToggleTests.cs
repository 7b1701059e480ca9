using Core.Audio;
using UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AudioToggleTests : EngineTest
    {
        private static AudioToggle MakeToggle(out Animator animator)
        {
            GameObject go = new GameObject("AudioToggle");
            go.SetActive(false);
            animator = go.AddComponent<Animator>();
            go.AddComponent<UIAnimator>();
            AudioToggle toggle = go.AddComponent<AudioToggle>();
            go.SetActive(true);
            return toggle;
        }

        [Fact]
        public void SoundToggleFlipsAndIsKeptForTheNextRun()
        {
            AudioToggle toggle = MakeToggle(out Animator animator);
            Assert.True(AudioManager.Instance.AudioEnabled);
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("AudioOn"));

            toggle.OnToggleSFX();
            Assert.False(AudioManager.Instance.AudioEnabled);
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("AudioOn2Off"));
            Assert.Contains("Analytics: pause_menu_sound {enabled=False}", m_log);

            Engine.Quit();
            MakeToggle(out animator);
            Assert.False(AudioManager.Instance.AudioEnabled);
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("AudioOff"));
        }

        [Fact]
        public void TurningSoundOffLetsTheSwitchBeHeardThenMutes()
        {
            AudioToggle toggle = MakeToggle(out _);
            toggle.OnToggleSFX();
            Assert.True(AudioManager.Instance.SFXEnabled);

            Engine.Frames(31);
            Assert.False(AudioManager.Instance.SFXEnabled);
        }
    }
}
