/*
 * Plays two game sessions, each completing the first challenge level, and checks the rate-us popup
 * opens only in the second. A low rating dismissed with "not now" is remembered as reviewed at the
 * next start.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class RateAppManagerTests : ServerTest
    {
        /// <summary>The game starts and the remote config arrives (the rate-us rules register then).</summary>
        private void StartGame()
        {
            bool arrived = false;
            // The handler is added before the scene loads so the settings event cannot pass
            // unseen, and removed afterwards so handlers do not pile up across sessions.
            System.Action settingsArrived = () => arrived = true;
            global::Evrario.Utils.EvrarioEvents.GameSettingsUpdated += settingsArrived;
            MainScene.Load(false);
            RunUntil(() => arrived && LevelManager.Instance.GetLevelSettings(false) != null && LevelManager.Instance.GetWorldSettings() != null);
            global::Evrario.Utils.EvrarioEvents.GameSettingsUpdated -= settingsArrived;
        }

        /// <summary>From the map: the first level won with every ball in the cup, then back to the map.</summary>
        private void CompleteAChallenge()
        {
            ChallengeMapScreen map = (ChallengeMapScreen)DravoviaScreenManager.ReplaceScreen(ScreenID.CHALLENGES_MAP_SCREEN);
            map.GetChunk(0).GetTile(0).transform.Find("button").GetComponent<Button>().Press();
            Program.Run("tap", "StarRequirementPopup.OnStartPressed");
            // Sixty frames let the level spawn its balls before they are sent into the cup.
            Engine.Frames(60);
            CupTrigger cupTrigger = Object.FindObjectOfType<CupTrigger>();
            // Every ball found is sent into the cup trigger, so the level is won with all balls in
            // the cup.
            foreach (Ball ball in Object.FindObjectsOfType<Ball>())
                cupTrigger.gameObject.SendMessage("OnTriggerEnter2D", ball.GetComponent<Collider2D>());
            Program.Run("trigger", "Cup", "Finish");
            Program.Run("tap", "GameplayScreen.OnQuitPressed");
        }

        [Fact]
        public void AfterTheConfiguredSessionsAndChallengesTheRateUsPopupOpensAndItsAnswerIsKept()
        {
            StartGame();
            CompleteAChallenge();
            Assert.Null(Object.FindObjectOfType<RateUsPopUpDravovia>());

            // The second session reaches the configured count.
            Engine.Quit();
            StartGame();
            CompleteAChallenge();
            RateUsPopUpDravovia popup = Object.FindObjectOfType<RateUsPopUpDravovia>();
            Assert.NotNull(popup);

            popup.OnStarPressed(2);
            popup.OnNotNowPressed();
            Engine.Quit();
            StartGame();
            Assert.True(RateAppManager.Instance.IsAppReviewed());
        }
    }
}
