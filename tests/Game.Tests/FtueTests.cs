/*
 * Drives the first-time user experience with scripted taps, touches and animation events. The
 * first challenge play is a tutorial level with a pointing hand and step messages. Losing every
 * ball shows the retry message, finishing returns to the challenge map, and later starts go
 * straight to the map. A second test checks that the tilt hint shown at level start hides at the
 * first block tap.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class FtueTests : ServerTest
    {
        private static string Message()
        {
            // Returns null when no message box is open, which is how the tests check that a
            // message has closed.
            return Object.FindObjectOfType<FtueMessageBox>()?.transform.Find("textBody").GetComponent<Text>().text;
        }

        [Fact]
        public void TheFirstPlayIsTheTutorialStepByStepAndOnceFinishedPlayGoesToTheLevels()
        {
            MainScene.Load(false);
            Engine.Frame();
            Program.Run("tap", "StartScreen.OnChallengesPressed");
            Assert.NotNull(Object.FindObjectOfType<FtueLevel>());
            // The intro animation's event: the hand points at the first block, which alone may be tapped.
            Program.Run("tap", "FtueLevel.AnimEventStartIntro");
            Assert.NotNull(Object.FindObjectOfType<FtueHand>());
            Assert.Equal("Tap the blocks to clear a path for the balls!", Message());
            Program.Run("touch", "Shape");
            Assert.Null(Message());
            // Waiting after the first block, the reminder hand shows, pointing at a block.
            int frames = 0;
            // Bounded at 360 frames so that a hand which never shows fails the assertion below
            // instead of hanging.
            while (Object.FindObjectOfType<FtueHand>() == null && frames++ < 6 * 60)
                Engine.Frame();
            Assert.NotNull(Object.FindObjectOfType<FtueHand>());
            Program.Run("tap", "FtueLevel.AnimEventStartSmashRestFreeForAll");
            Assert.Equal("Now smash the rest!", Message());

            // Every ball lost: the second attempt shows its own message alone, then plays on.
            for (int balls = Object.FindObjectsOfType<Ball>().Length; balls > 0; balls--)
                Program.Run("leave", "Ball", "KillZone");
            Program.Run("frames", "2");
            Program.Run("tap", "FtueLevel.AnimEventStartRetrySecondAttempt");
            // Single() also shows that the earlier message boxes are gone.
            Assert.Equal("So close! Try again.", Object.FindObjectsOfType<FtueMessageBox>().Single().transform.Find("textBody").GetComponent<Text>().text);
            Program.Run("trigger", "Cup", "Finish");
            Assert.IsType<ChallengeMapScreen>(global::UI.ScreenManager.Instance.GetCurrentScreen());
            Engine.Quit();
            MainScene.Load(false);
            Engine.Frame();
            // After the restart the tutorial is not shown again: Challenges opens the map
            // directly.
            Program.Run("tap", "StartScreen.OnChallengesPressed");
            Assert.IsType<ChallengeMapScreen>(global::UI.ScreenManager.Instance.GetCurrentScreen());
        }

        [Fact]
        public void TheTiltHintShowsAsALevelStartsAndHidesAtTheFirstTap()
        {
            MainScene.Load(false);
            // Waits until the level settings are loaded before the gameplay screen is built from
            // them.
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null);
            GameplayScreen screen = (GameplayScreen)DravoviaScreenManager.PushScreen(ScreenID.GAMEPLAY_SCREEN);
            LevelManager.Instance.SetGameMode(LevelManager.GameMode.CHALLENGE);
            screen.Configure(LevelManager.Instance.LoadChallengeLevel(0, 0, false));
            Program.Run("tap", "StarRequirementPopup.OnStartPressed");
            FTUEPhoneTilt hint = Object.FindObjectOfType<FTUEPhoneTilt>();
            Assert.NotNull(hint);

            // A minimal tappable block is placed under the level's transform so the touch finds it
            // inside the level being played.
            GameObject shape = new GameObject("Shape");
            shape.AddComponent<Collider2D>();
            shape.AddComponent<Rigidbody2D>();
            shape.AddComponent<Shape>();
            shape.transform.SetParent(screen.GetArena().level.transform, false);
            Program.Run("touch", "Shape");
            Assert.False(hint.gameObject.activeSelf);
        }
    }
}
