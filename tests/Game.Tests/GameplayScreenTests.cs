using Core.XP;
using Evrario.Market;
using UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GameplayScreenTests : ServerTest
    {
        /// <summary>The physics engine's message as a body enters a trigger.</summary>
        private static void Enter(Component body, Component trigger)
        {
            trigger.gameObject.SendMessage("OnTriggerEnter2D", body.GetComponent<Collider2D>(), SendMessageOptions.DontRequireReceiver);
        }

        [Fact]
        public void ATimedLevelEndsWhenItsTimeRunsOut()
        {
            MainScene.Load(false);
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null);
            GameplayScreen screen = (GameplayScreen)DravoviaScreenManager.PushScreen(ScreenID.GAMEPLAY_SCREEN);
            LevelManager.Instance.SetGameMode(LevelManager.GameMode.CHALLENGE);
            screen.Configure(LevelManager.Instance.LoadChallengeLevel(2, 0, false));
            Assert.Equal("30", Object.FindObjectOfType<StarRequirementPopup>().transform.Find("timerText").GetComponent<UnityEngine.UI.Text>().text);
            Program.Run("tap", "StarRequirementPopup.OnStartPressed");

            Engine.Frames(29 * 60);
            Assert.Null(Object.FindObjectOfType<ChallengeComplete>());
            Engine.Frames(2 * 60);
            Assert.NotNull(Object.FindObjectOfType<ChallengeComplete>());
            Assert.Equal(0, ChallengesDataManager.Instance.GetLevelStars(LevelManager.Instance.GetCurrentCup().Identifier, 2));
        }

        [Fact]
        public void ALevelPausesResumesRetriesAndQuitsToTheMap()
        {
            MainScene.Load(false);
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null);
            GameplayScreen screen = (GameplayScreen)DravoviaScreenManager.PushScreen(ScreenID.GAMEPLAY_SCREEN);
            LevelManager.Instance.SetGameMode(LevelManager.GameMode.CHALLENGE);
            screen.Configure(LevelManager.Instance.LoadChallengeLevel(0, 0, false));
            Program.Run("tap", "StarRequirementPopup.OnStartPressed");

            Program.Run("tap", "GameplayScreen.OnPausePressed");
            Program.Run("tap", "PausePopUp.OnAnimationFinished");
            Assert.Equal(0f, Time.timeScale);
            Program.Run("tap", "GameplayScreen.OnResumePressed");
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(Object.FindObjectOfType<PausePopUp>());

            Arena played = screen.GetArena();
            Program.Run("tap", "GameplayScreen.OnRetryPressed");
            Assert.True(played == null);
            Assert.NotNull(screen.GetArena());
            Assert.True(Object.FindObjectOfType<StarRequirementPopup>().gameObject.activeSelf);

            Program.Run("tap", "GameplayScreen.OnQuitPressed");
            Assert.IsType<ChallengeMapScreen>(global::UI.ScreenManager.Instance.GetCurrentScreen());
            Assert.Empty(Object.FindObjectsOfType<Arena>());
        }

        [Fact]
        public void ALevelPlaysToItsEndWithItsStarsKeptUploadedAndXPGiven()
        {
            MainScene.Load(false);
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null && InventoryItemManager.Instance.GetInventoryItems() != null);
            int xp = XPManager.Instance.GetXP();

            // As the level list does when a level is pressed.
            GameplayScreen screen = (GameplayScreen)DravoviaScreenManager.PushScreen(ScreenID.GAMEPLAY_SCREEN);
            LevelManager.Instance.SetGameMode(LevelManager.GameMode.CHALLENGE);
            Arena arena = LevelManager.Instance.LoadChallengeLevel(0, 0, false);
            screen.Configure(arena);
            StarRequirementPopup targets = Object.FindObjectOfType<StarRequirementPopup>();
            Assert.Equal("5", targets.transform.Find("text1StarRequirement").GetComponent<UnityEngine.UI.Text>().text);

            Program.Run("tap", "StarRequirementPopup.OnStartPressed");
            Engine.Frames(60);
            Ball[] balls = arena.GetComponentsInChildren<Ball>();
            Assert.Equal(MainScene.BALLS, balls.Length);
            CupTrigger cupTrigger = arena.GetComponentInChildren<CupTrigger>();
            for (int i = 0; i < 7; i++)
                Enter(balls[i], cupTrigger);

            GameObject shape = new GameObject("Shape");
            shape.AddComponent<Collider2D>();
            shape.AddComponent<Rigidbody2D>();
            shape.AddComponent<Shape>();
            shape.transform.SetParent(arena.level.transform, false);
            Program.Run("touch", "Shape");
            Engine.Frames(2);
            Assert.True(shape == null);

            Program.Run("trigger", "Cup", "Finish");
            string cup = LevelManager.Instance.GetCurrentCup().Identifier;
            Assert.Equal(1, ChallengesDataManager.Instance.GetLevelStars(cup, 0));
            Assert.Equal(xp + 7, XPManager.Instance.GetXP());
            Assert.True(Object.FindObjectOfType<ChallengeComplete>() != null);
            RunUntil(() => m_server.Store.GetProgress("player-1", cup)?["progress"]?.AsArray().Count == 1);
        }
    }
}
