/*
 * Checks the pause popup's sound toggle in a level started from the challenge map. PauseALevel
 * loads the main scene, waits for level and world settings, opens the map, taps a tile, starts the
 * level and pauses it, then returns the toggle and its Animator. The tests check AudioManager's
 * flags, the animator's state names, the analytics log line and the delay before effects are muted
 * while the game is paused.
 */
using Core.Audio;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AudioToggleTests : ServerTest
    {
        /// <summary>A level from the map, paused by its button: the pause popup's sound toggle.</summary>
        private AudioToggle PauseALevel(out Animator animator)
        {
            MainScene.Load(false);
            // The taps below run only once both settings are present.
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null && LevelManager.Instance.GetWorldSettings() != null);
            DravoviaScreenManager.ReplaceScreen(ScreenID.CHALLENGES_MAP_SCREEN);
            Program.Run("tap", "LevelTile.OnPressedCell");
            Program.Run("tap", "StarRequirementPopup.OnStartPressed");
            Program.Run("tap", "GameplayScreen.OnPausePressed");
            AudioToggle toggle = Object.FindObjectOfType<AudioToggle>();
            animator = toggle.GetComponent<Animator>();
            return toggle;
        }

        [Fact]
        public void SoundToggleFlipsAndIsKeptForTheNextRun()
        {
            PauseALevel(out Animator animator);
            Assert.True(AudioManager.Instance.AudioEnabled);
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("AudioOn"));

            Program.Run("tap", "AudioToggle.OnToggleSFX");
            Assert.False(AudioManager.Instance.AudioEnabled);
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("AudioOn2Off"));
            Assert.Contains("Analytics: pause_menu_sound {enabled=False}", m_log);

            // Quitting and loading again simulates the next launch: the toggle now starts in
            // AudioOff, not the AudioOn2Off transition.
            Engine.Quit();
            PauseALevel(out animator);
            Assert.False(AudioManager.Instance.AudioEnabled);
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("AudioOff"));
        }

        [Fact]
        public void TurningSoundOffLetsTheSwitchBeHeardThenMutesWhileTheGameIsPaused()
        {
            PauseALevel(out _);
            // The popup's opening animation ends: game time stops.
            Program.Run("tap", "PausePopUp.OnAnimationFinished");
            Program.Run("tap", "AudioToggle.OnToggleSFX");
            // Right after the tap effects are still on, so the switch's own sound can play.
            Assert.True(AudioManager.Instance.SFXEnabled);

            // 31 frames later, with game time stopped, the effects are muted.
            Engine.Frames(31);
            Assert.False(AudioManager.Instance.SFXEnabled);
            // Turning sound back on unmutes at once, with no delay.
            Program.Run("tap", "AudioToggle.OnToggleSFX");
            Assert.True(AudioManager.Instance.SFXEnabled);
        }
    }
}
