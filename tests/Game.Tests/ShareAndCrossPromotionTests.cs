/*
 * Plays whole sessions against the test server to check when a share moment and cross-promotions
 * appear. Each test loads the main scene and waits with RunUntil for the server-fed settings it
 * depends on. It then steers play with Program.Run commands (taps, trigger and leave events, frame
 * counts) and Engine frame calls. Its assertions read scene objects, the recorded share posts, the
 * log and the ad provider's list of showings. The helper wins a level by delivering every ball in
 * the arena to the cup before firing the cup's finish.
 */
using System.Linq;
using Evrario;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShareAndCrossPromotionTests : ServerTest
    {
        /// <summary>Every ball still in play reaches the cup, and the cup the finish.</summary>
        private static void SaveTheBallsAndFinish(GameplayScreen screen)
        {
            // SendMessage calls each ball's OnTriggerEnter2D on the cup as physics would on
            // contact, so all balls are in the cup before the finish event below ends the level.
            foreach (Ball ball in screen.GetArena().GetComponentsInChildren<Ball>())
                screen.GetArena().GetComponentInChildren<CupTrigger>().gameObject.SendMessage("OnTriggerEnter2D", ball.GetComponent<Collider2D>());
            Program.Run("trigger", "Cup", "Finish");
        }

        [Fact]
        public void ABigSpillIsCapturedAndTheResultPanelSharesItsCardWithTheLink()
        {
            MainScene.Load(false);
            // The wait also requires the lost-balls share setting to read 5, so the six-ball spill
            // below is measured against a threshold the test knows.
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null && DravoviaGameSettingsManager.Instance.GetGameSettings().shareMomentSettings.lostBalls == 5);
            GameplayScreen screen = (GameplayScreen)DravoviaScreenManager.PushScreen(ScreenID.GAMEPLAY_SCREEN);
            LevelManager.Instance.SetGameMode(LevelManager.GameMode.CHALLENGE);
            // The game mode is set before Configure so the screen is set up with challenge level
            // (0, 0) in challenge mode.
            screen.Configure(LevelManager.Instance.LoadChallengeLevel(0, 0, false));
            Program.Run("tap", "StarRequirementPopup.OnStartPressed");
            // 180 frames let the level start and the balls drop in before any is pulled out.
            Program.Run("frames", "180");
            // Six balls fall out at once.
            for (int i = 0; i < 6; i++)
                Program.Run("leave", "Ball", "KillZone");
            // These frames let the six losses register before the remaining balls are saved.
            Program.Run("frames", "60");
            SaveTheBallsAndFinish(screen);

            // The result panel's animation reaches its share moment.
            Program.Run("tap", "ChallengeComplete.AnimEventShareMoment");
            // The share popup offers exactly two cards; the tap below presses one of them.
            ShareCell[] cards = Object.FindObjectOfType<PopupShareMoment>().GetComponentsInChildren<ShareCell>();
            Assert.Equal(2, cards.Length);
            // The post count is taken first, so Skip(posts).Single() proves this tap made exactly
            // one new post, and its key is checked against the share link.
            int posts = NativeShare.s_posts.Count;
            Program.Run("tap", "ShareCell.OnPressed");
            // 90 frames give the share time to post before the check.
            Program.Run("frames", "90");
            Assert.Equal("https://dravovia.example/share", NativeShare.s_posts.Skip(posts).Single().Key);

            // A retry with no ball lost offers none.
            int shown = Object.FindObjectsOfType<PopupShareMoment>().Length;
            // The popup count was taken just before the retry; a new popup after this run's share
            // moment would raise it.
            Program.Run("tap", "GameplayScreen.OnRetryPressed");
            Program.Run("tap", "StarRequirementPopup.OnStartPressed");
            Program.Run("frames", "180");
            // This time every ball reaches the cup, so nothing was lost.
            SaveTheBallsAndFinish(screen);
            Program.Run("tap", "ChallengeComplete.AnimEventShareMoment");
            // An unchanged count means no share popup was added.
            Assert.Equal(shown, Object.FindObjectsOfType<PopupShareMoment>().Length);
        }

        [Fact]
        public void TheAmbientPromotionShowsOnTheStartScreenOncePerBootAndATapOpensItsPage()
        {
            MainScene.Load(false);
            // The "Ambient" location settings must be loaded before the promotion can be judged
            // shown or not.
            RunUntil(() => CrossPromotionManager.Instance.GetLocationSettings("Ambient") != null);
            // First shown offline, the start screen plays it once it shows again with a connection.
            System.Environment.SetEnvironmentVariable("UNITY_INTERNET_REACHABILITY", "NotReachable");
            // The environment variable makes the game see no internet while the start screen first
            // shows; two frames let it run offline.
            DravoviaScreenManager.ReplaceScreen(ScreenID.START_SCREEN);
            Engine.Frames(2);
            // Clearing the variable restores the connection before the start screen shows again.
            System.Environment.SetEnvironmentVariable("UNITY_INTERNET_REACHABILITY", null);
            // An inactive visualContainer means the promotion did not play offline.
            Assert.False(Object.FindObjectOfType<CrossPromotion>().transform.Find("visualContainer").gameObject.activeSelf);
            // Pushing the map and popping back makes the start screen show again; a frame after
            // each lets the change take effect.
            DravoviaScreenManager.PushScreen(ScreenID.CHALLENGES_MAP_SCREEN);
            Engine.Frame();
            global::UI.ScreenManager.Instance.PopScreen();
            Engine.Frame();
            // RunUntil keeps running frames until the promotion's container turns active.
            RunUntil(() => Object.FindObjectOfType<CrossPromotion>().transform.Find("visualContainer").gameObject.activeSelf);
            Program.Run("tap", "CrossPromotionAmbient.PressedButton");
            // Opening the promotion's page appears in m_log as an OpenURL line.
            Assert.Contains("OpenURL: https://apps.example/tower-stack", m_log);

            // Shown in this boot: not again until the next, where the cached locations show it as the game starts.
            DravoviaScreenManager.ReplaceScreen(ScreenID.START_SCREEN);
            // Thirty frames on a fresh start screen are enough for the check that it stays hidden
            // this boot.
            Program.Run("frames", "30");
            Assert.False(Object.FindObjectOfType<CrossPromotion>().transform.Find("visualContainer").gameObject.activeSelf);
            // Quit followed by a new load stands for the next boot; one frame in, the promotion
            // shows without the test waiting on location settings.
            Engine.Quit();
            MainScene.Load(false);
            Engine.Frame();
            RunUntil(() => Object.FindObjectOfType<CrossPromotion>().transform.Find("visualContainer").gameObject.activeSelf);
        }
    
        [Fact]
        public void OnceASessionTheStudiosPromotionTakesALevelEndInterstitialsPlace()
        {
            MainScene.Load(false);
            // Level settings, the "Interstitial" location and the inventory must all be known
            // before play starts.
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null && CrossPromotionManager.Instance.GetLocationSettings("Interstitial") != null
                && global::Evrario.Market.InventoryItemManager.Instance.GetInventoryItems() != null);
            GameplayScreen screen = (GameplayScreen)DravoviaScreenManager.PushScreen(ScreenID.GAMEPLAY_SCREEN);
            LevelManager.Instance.SetGameMode(LevelManager.GameMode.CHALLENGE);
            screen.Configure(LevelManager.Instance.LoadChallengeLevel(0, 0, false));
            Program.Run("tap", "StarRequirementPopup.OnStartPressed");
            // The start's lock skips the session's first chance.
            global::Core.Ads.AdsManager.Instance.ShowInterstitial("level_end");
            // The ad provider's count of showings is kept to prove the finish shows no network ad.
            int shown = AdNetwork.AdProvider.s_shown.Count;
            // The level-end chance goes to the promotion: it is active while the provider's count
            // stays put.
            Program.Run("trigger", "Cup", "Finish");
            Assert.True(global::Core.Ads.AdsManager.Instance.IsCrossPromotionInterstitialActive());
            Assert.Equal(shown, AdNetwork.AdProvider.s_shown.Count);
            // It closes after its time.
            Program.Run("frames", "240");
            // After 240 frames the promotion has closed by itself.
            Assert.False(global::Core.Ads.AdsManager.Instance.IsCrossPromotionInterstitialActive());

            // A second finish in the same session gets no promotion; the last showing on the
            // provider is an interstitial.
            Program.Run("tap", "GameplayScreen.OnRetryPressed");
            Program.Run("tap", "StarRequirementPopup.OnStartPressed");
            Program.Run("trigger", "Cup", "Finish");
            Assert.False(global::Core.Ads.AdsManager.Instance.IsCrossPromotionInterstitialActive());
            Assert.StartsWith("interstitial", AdNetwork.AdProvider.s_shown.Last());
        }
    }
}
