/*
 * Plays endless mode against the test server through the start screen, the cup selection and the
 * bonus spinner. Before each game the server's config is rewritten so the spinner has one known
 * prize. Descend moves the cup to a depth and then lets every ball leave, which ends the game with
 * that depth as its score. The tests then check the per-cup saved score, the high-score trigger
 * seen through the MenuObserver delegate this class implements, the milestone widget, the posted
 * leaderboard and its ranking rows, the lid and extra-ball prizes, and the share popup after a big
 * spill. A test can replace the constructor's offer by calling OfferPowerup again before the scene
 * loads.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EndlessTests : ServerTest, MenuObserver.IDelegate
    {
        /// <summary>
        /// Holds the data of the last Notify call, the string given to the registered interest.
        /// </summary>
        private object m_notified;

        public EndlessTests()
        {
            // The server's config offers the spinner's lid alone, for three seconds.
            OfferPowerup("CupLid", 3);
        }

        /// <summary>The server's config offers the spinner's one power-up.</summary>
        private void OfferPowerup(string name, int quantity)
        {
            // A one-element list with probability 1 leaves the spinner a single prize; for CupLid,
            // a quantity of 3 is the lid's time in seconds.
            ServerContent()["remote_config"]["powerUpInfos"] = JsonNode.Parse("[{\"name\": \"" + name + "\", \"probability\": 1, \"quantity\": " + quantity + ", \"description\": \"BonusSpinner." + name + "\"}]");
        }

        void MenuObserver.IDelegate.Notify(object data)
        {
            m_notified = data;
        }

        /// <summary>Once the server's config is in, from the start screen: the endless cup selection, then play, past the bonus spinner.</summary>
        private GameplayScreen PlayEndless()
        {
            // Waiting for a one-element list ensures the server's rewritten config, not an earlier
            // one, decides the spinner's prize.
            RunUntil(() => DravoviaGameSettingsManager.Instance.GetGameSettings().powerUpInfos.Length == 1);
            Program.Run("tap", "StartScreen.OnPlayPressed");
            Program.Run("tap", "EndlessCupSelectionScreen.OnPlayPressed");
            Program.Run("frames", "150");
            Program.Run("tap", "BonusSpinner.StartButtonPressed");
            Program.Run("frames", "360");
            // The cast throws unless the screen reached after the spin is the gameplay screen.
            return (GameplayScreen)global::UI.ScreenManager.Instance.GetCurrentScreen();
        }

        /// <summary>The cup reaches the depth, then every ball leaves the screen.</summary>
        private static void Descend(GameplayScreen screen, int depth)
        {
            // The cup moves straight down; a depth of 12 moves it to y -12.
            Program.Run("move", "Cup", "0", (-depth).ToString());
            // The balls are counted once, and one leave is sent per ball, each taking a ball into
            // the KillZone.
            for (int balls = screen.GetArena().GetComponentsInChildren<Ball>().Length; balls > 0; balls--)
                Program.Run("leave", "Ball", "KillZone");
        }

        [Fact]
        public void AnEndlessGameEndsWithItsScoreKeptPerCupAndABeatenHighScoreCountedAndShownAsTheNextMilestone()
        {
            MainScene.Load(false);
            RunUntil(() => PlayerHandler.Instance.GetPlayer() != null);
            MenuObserver.Observer observer = new MenuObserver.Observer { name = "test", observerInterface = this };
            // The interest fires once TIMES_HIGHSCORE_BEATEN is greater than 0 and hands "beaten"
            // to Notify.
            observer.interests = new[] { MenuObserver.GenerateInterest(ScreenID.NONE, MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, Operator.GREATER, 0, "beaten") };
            MenuObserver.Instance.RegisterInterests(observer);

            GameplayScreen screen = PlayEndless();
            Assert.IsType<EndlessArena>(screen.GetArena());
            // Once its prize is given, the spinner is gone.
            Assert.False(Object.FindObjectOfType<BonusSpinner>() != null);
            Descend(screen, 12);
            Engine.Frames(2);
            string cup = LevelManager.Instance.GetCurrentCup().Identifier;
            Assert.Equal(12, DravoviaSaveManager.Instance.GetEndlessScore(cup));
            Assert.Equal("beaten", m_notified);
            // Only the cup that was played is scored; "beginner" keeps 0.
            Assert.Equal(0, DravoviaSaveManager.Instance.GetEndlessScore("beginner"));

            // The next game's milestone is the player's own best, the score to beat; a lower score keeps it.
            RunUntil(() => m_server.Store.Scores(string.Empty).Any());
            // The server's leaderboard has a single score, the 12 just reached.
            Assert.Equal(12, (int)m_server.Store.Scores(string.Empty).Single()["score"]);
            Program.Run("tap", "GameplayScreen.OnRetryPressed");
            RunUntil(() => Object.FindObjectOfType<MilestoneWidget>() != null);
            Assert.Equal(12, Object.FindObjectOfType<MilestoneWidget>().GetDistance());
            Assert.Equal("New High Score!", Object.FindObjectOfType<MilestoneWidget>().transform.Find("name").GetComponent<UnityEngine.UI.Text>().text);
            // Retry reuses the same gameplay screen, so its arena takes this shallower run of 5.
            Descend(screen, 5);
            Engine.Frames(2);
            // A lower score leaves the saved best at 12.
            Assert.Equal(12, DravoviaSaveManager.Instance.GetEndlessScore(cup));

            // The cup selection shows the cup's high score, after a restart too.
            Program.Run("tap", "GameplayScreen.OnQuitPressed");
            Assert.Equal("12", HighScoreShown());
            Engine.Quit();
            MainScene.Load(false);
            Engine.Frame();
            Program.Run("tap", "StartScreen.OnPlayPressed");
            Assert.Equal("12", HighScoreShown());
        }

        private static string HighScoreShown()
        {
            return Object.FindObjectOfType<EndlessCupSelectionScreen>().transform.Find("highScoreText").GetComponent<TMPro.TextMeshProUGUI>().text;
        }

        [Fact]
        public void TheScoreIsPostedAndTheMilestonesAndRankingsShowTheLeaderboard()
        {
            // Two rivals are on the board before the game starts: 70 and 20.
            m_server.Store.PostScore(string.Empty, "rival-a", 70);
            m_server.Store.PostScore(string.Empty, "rival-b", 20);
            MainScene.Load(false);
            RunUntil(() => PlayerHandler.Instance.GetPlayer() != null);

            GameplayScreen screen = PlayEndless();
            RunUntil(() => Object.FindObjectOfType<MilestoneWidget>() != null);
            // The first milestone is the lowest rival score ahead, 20; once the cup is past it at
            // 30, the next milestone is 70.
            Assert.Equal(20, Object.FindObjectOfType<MilestoneWidget>().GetDistance());
            Program.Run("move", "Cup", "0", "-30");
            Assert.Equal(70, Object.FindObjectOfType<MilestoneWidget>().GetDistance());

            // Ending at 45 puts the player between the two rivals.
            Descend(screen, 45);
            RunUntil(() => m_server.Store.Scores(string.Empty).Count() == 3);
            Program.Run("tap", "GameplayScreen.OnQuitPressed");
            Program.Run("tap", "EndlessCupSelectionScreen.OnEndlessModeBackPressed");
            Program.Run("tap", "StartScreen.OnRankingPressed");
            // The widget's rows, beside the row it copies.
            System.Func<RankingCell[]> rows = () => Object.FindObjectsOfType<RankingCell>().Where(c => c.transform.parent.name == "scrollTransform").ToArray();
            RunUntil(() => rows().Length == 3);
            // Rows are shown from highest score to lowest.
            Assert.Equal(new[] { "70", "45", "20" }, rows().Select(c => c.transform.Find("score").GetComponent<UnityEngine.UI.Text>().text));
        }
    
        [Fact]
        public void TheBonusSpinnersLidHoldsTheBallsForThePowerupTimersTime()
        {
            MainScene.Load(false);
            GameplayScreen screen = PlayEndless();
            GameObject lid = screen.GetArena().cup.transform.Find("lid").gameObject;
            Assert.True(lid.activeSelf);
            // Its time runs from the first block popped.
            GameObject shape = new GameObject("Shape");
            shape.AddComponent<Collider2D>();
            shape.AddComponent<Rigidbody2D>();
            shape.AddComponent<Shape>();
            shape.transform.SetParent(screen.GetArena().transform, false);
            Program.Run("touch", "Shape");
            PowerupTimer timer = Object.FindObjectOfType<PowerupTimer>();
            Assert.NotNull(timer);
            // The lid is checked after 120 frames and again after 240; at sixty frames a second,
            // those fall either side of the three seconds offered.
            Engine.Frames(2 * 60);
            Assert.True(lid.activeSelf);
            Engine.Frames(2 * 60);
            Assert.False(lid.activeSelf);
            // When its time is up, both the lid and the timer are hidden.
            Assert.False(timer.gameObject.activeSelf);
        }
    
        [Fact]
        public void TheSpinnersMoreBallsPrizeAddsItsBallsFromTheEndlessSpout()
        {
            // This replaces the constructor's offer before the scene loads; the quantity of 5 is
            // the number of extra balls.
            OfferPowerup("MoreBalls1", 5);
            MainScene.Load(false);
            GameplayScreen screen = PlayEndless();
            Assert.Equal(MainScene.BALLS + 5, screen.GetArena().GetComponentsInChildren<Ball>().Length);
        }

        [Fact]
        public void ABigSpillInAnEndlessGameIsOfferedForSharingAtItsEnd()
        {
            MainScene.Load(false);
            // The share popup's threshold is 5 lost balls, and the six leaves below pass it.
            RunUntil(() => DravoviaGameSettingsManager.Instance.GetGameSettings().shareMomentSettings.lostBalls == 5);
            GameplayScreen screen = PlayEndless();
            for (int i = 0; i < 6; i++)
                Program.Run("leave", "Ball", "KillZone");
            Program.Run("frames", "60");
            Descend(screen, 12);
            Engine.Frames(2);

            // The popup shows the game's final score, 12.
            Assert.Equal("12", Object.FindObjectOfType<PopupShareMomentDravovia>().transform.Find("scoreText").GetComponent<UnityEngine.UI.Text>().text);
            int posts = NativeShare.s_posts.Count;
            Program.Run("tap", "PopupShareMomentDravovia.PressedShare");
            // Only the posts made after the count are read, and the share press made exactly one.
            Assert.Equal("https://dravovia.example/share", NativeShare.s_posts.Skip(posts).Single().Key);
        }
    }
}
