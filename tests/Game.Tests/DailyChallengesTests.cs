/*
 * Plays the daily-challenge flow against the test server: the invite popup that appears after a
 * set number of challenge wins (at most once a day), today's challenge started from the menu
 * widget, the end panel's rank, the history popup's best rank, and a replay that needs a rewarded
 * video. Each test loads the main scene, waits for the server's settings, then drives the game
 * through named taps and frame counts with Program.Run. WinTheLevel is the shared helper that
 * finishes whatever level is in play. A restart is Engine.Quit followed by MainScene.Load, so
 * checks made after it read state the game saved.
 */
using AdNetwork;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DailyChallengesTests : ServerTest
    {
        /// <summary>
        /// Prefers a TextMeshPro text on the named child and falls back to a legacy UI Text when it
        /// has none; the child is looked up twice, so it must exist.
        /// </summary>
        private static string TextOf(Component panel, string child)
        {
            return panel.transform.Find(child).GetComponent<TMPro.TMP_Text>()?.text ?? panel.transform.Find(child).GetComponent<Text>().text;
        }

        /// <summary>Every ball of the level in play reaches the cup, and the cup the finish.</summary>
        private static void WinTheLevel()
        {
            // The balls are searched for only after sixty frames of play, so the search finds
            // those present once the level has been running.
            Program.Run("frames", "60");
            CupTrigger cupTrigger = Object.FindObjectOfType<CupTrigger>();
            // SendMessage calls the cup trigger's OnTriggerEnter2D directly with each ball's
            // collider, counting every ball as caught without any physics contact.
            foreach (Ball ball in Object.FindObjectsOfType<Ball>())
                cupTrigger.gameObject.SendMessage("OnTriggerEnter2D", ball.GetComponent<Collider2D>());
            // Only after every ball is in the cup does the Cup–Finish trigger complete the level.
            Program.Run("trigger", "Cup", "Finish");
        }

        [Fact]
        public void AfterTheConfiguredChallengesTheInviteShowsOnceADay()
        {
            MainScene.Load(false);
            // The invite depends on the server's ratingChallenges value of 1, so the test waits
            // for that value rather than whatever is in effect before the download.
            RunUntil(() => LevelManager.Instance.GetWorldSettings() != null && LevelManager.Instance.GetLevelSettings(false) != null && DravoviaGameSettingsManager.Instance.GetGameSettings().ratingsSettings.ratingChallenges == 1);
            // Three levels won before; the fourth goes past the server's three.
            string cup = LevelManager.Instance.GetCurrentCup().Identifier;
            // SetLevelStars marks levels 0, 1 and 2 of the current cup with MainScene.BALLS and
            // three stars, so the next win is the fourth.
            for (int level = 0; level < 3; level++)
                ChallengesDataManager.Instance.SetLevelStars(cup, level, MainScene.BALLS, 3);
            ChallengeMapScreen map = (ChallengeMapScreen)DravoviaScreenManager.ReplaceScreen(ScreenID.CHALLENGES_MAP_SCREEN);
            // The tile's button is pressed directly; the star-requirement popup's start then
            // begins the level.
            map.GetChunk(1).GetTile(0).transform.Find("button").GetComponent<Button>().Press();
            Program.Run("tap", "StarRequirementPopup.OnStartPressed");
            WinTheLevel();
            Program.Run("tap", "GameplayScreen.OnQuitPressed");
            // Leaving the won level is what brings up the invite.
            Assert.NotNull(Object.FindObjectOfType<PopUpDailyChallenge>());
            Program.Run("tap", "PopUpDailyChallenge.ClosePopup");
            Engine.Frames(60);

            Engine.Quit();
            MainScene.Load(false);
            DravoviaScreenManager.ReplaceScreen(ScreenID.CHALLENGES_MAP_SCREEN);
            // The completed-challenge trigger is fired with 5, well past the threshold, so only
            // the invite having already shown today can keep it away.
            MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.COMPLETED_CHALLENGE, 5);
            Assert.Null(Object.FindObjectOfType<PopUpDailyChallenge>());
        }

        [Fact]
        public void TodaysChallengePlaysFromTheWidgetEndsWithTheRankAndIsKeptInTheHistory()
        {
            MainScene.Load(false);
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null);
            // With the reachability variable set to NotReachable, play shows the no-connection
            // popup instead of starting; the finally clears the variable so the rest of this test
            // runs online.
            System.Environment.SetEnvironmentVariable("UNITY_INTERNET_REACHABILITY", "NotReachable");
            try
            {
                Program.Run("tap", "DailyChallengeWidget.OnPlayPressed");
                Assert.NotNull(Object.FindObjectOfType<PopupNoConnection>());
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("UNITY_INTERNET_REACHABILITY", null);
            }

            Program.Run("tap", "DailyChallengeWidget.OnPlayPressed");
            Assert.True(LevelManager.Instance.IsDailyChallenge());
            // Daily challenge levels are expected at an index of 100 or above.
            Assert.True(LevelManager.Instance.GetCurrentLevelIndex() >= 100);
            Program.Run("tap", "StarRequirementPopup.OnStartPressed");
            WinTheLevel();
            DailyChallengeEnd end = Object.FindObjectOfType<DailyChallengeEnd>();
            // Every ball went into the cup, so "youSaved" reads MainScene.BALLS.
            Assert.Equal(MainScene.BALLS.ToString(), TextOf(end, "youSaved"));
            Assert.True(DailyChallenges.Instance.HasPlayedTodaysChallenge());
            // The first try's rank is kept to compare with the history's best later.
            string rank = TextOf(end, "yourRank");

            // Home leaves no arena behind; a second play, after its video, ends on its panel: slower, it ranks worse.
            Program.Run("tap", "DailyChallengeEnd.OnHomePressed");
            // One frame lets going home remove the arena before the check.
            Engine.Frame();
            Assert.Null(Object.FindObjectOfType<Arena>());
            Program.Run("tap", "DailyChallengeWidget.OnPlayPressed");
            Program.Run("tap", "StarRequirementPopup.OnStartPressed");
            // 1800 frames of waiting make this second run slower than the first.
            Engine.Frames(30 * 60);
            WinTheLevel();
            Assert.NotNull(Object.FindObjectOfType<DailyChallengeEnd>());
            Program.Run("tap", "DailyChallengeEnd.OnHomePressed");
            Program.Run("tap", "DailyChallengeWidget.OnHistroyPressed");
            Assert.Equal(rank, TextOf(Object.FindObjectOfType<PopupDailyChallengeHistory>(), "bestRank"));

            // The next start the same day: the widget shows the day's rank, the history keeps the best.
            Engine.Quit();
            MainScene.Load(false);
            Engine.Frames(2);
            // On the same-day restart, the widget's currentRank text comes from
            // DailyChallenges.GetCurrentRank.
            Assert.Equal(DailyChallenges.Instance.GetCurrentRank().ToString(), TextOf(Object.FindObjectOfType<DailyChallengeWidget>(), "currentRank"));
            Program.Run("tap", "DailyChallengeWidget.OnHistroyPressed");
            // The slower second run did not replace the first run's best rank.
            Assert.Equal(rank, TextOf(Object.FindObjectOfType<PopupDailyChallengeHistory>(), "bestRank"));
        }

        [Fact]
        public void ShowingTheDaysRankAgainAddsNothingToTheTopRanks()
        {
            // The day's result, every ball saved: a rank in the top five at any hour.
            MainScene.Load(false);
            // 100 balls saved are stored as today's result; the restart makes the widget show it
            // from saved data.
            DailyChallenges.Instance.SetDailyChallengeBalls(100);
            Engine.Quit();
            MainScene.Load(false);
            Engine.Frames(2);
            Assert.Equal("1", TextOf(Object.FindObjectOfType<DailyChallengeWidget>(), "currentRank"));
            Program.Run("tap", "DailyChallengeWidget.OnHistroyPressed");
            // Even after the widget showed a rank of 1, the top5 field reads "-": showing the rank
            // did not record it as a top-five result.
            Assert.Equal("-", TextOf(Object.FindObjectOfType<PopupDailyChallengeHistory>(), "top5"));
        }

        [Fact]
        public void AReplayAfterTheDaysTryNeedsARewardedVideo()
        {
            MainScene.Load(false);
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null);
            Program.Run("tap", "DailyChallengeWidget.OnPlayPressed");
            Program.Run("tap", "StarRequirementPopup.OnStartPressed");
            WinTheLevel();
            // The ads shown so far are counted, so s_shown[shown] is the first ad the replay
            // causes.
            int shown = AdProvider.s_shown.Count;

            Program.Run("tap", "DailyChallengeEnd.OnReplayPressed");
            Assert.Equal("rewarded video RewardDailyRetry", AdProvider.s_shown[shown]);
            Assert.True(LevelManager.Instance.IsDailyChallenge());
            // After the video, the daily challenge is loaded again and waits on its start popup.
            Assert.True(Object.FindObjectOfType<StarRequirementPopup>().gameObject.activeSelf);
        }
    }
}
