/*
 * Starts the game against the test server and checks what the start sequence leaves behind. It
 * covers the start screen and the loaded managers, one player reused on the next start, and a
 * consent answer that stops the popup on later starts. It also checks the back key, the debug log
 * console and frame counter, an analytics event's params, and the fields the server stores on the
 * player: acquisition, push token and country. ServerPlayer reads the server's document for
 * player-1, and tests poll it with RunUntil because the game sends its updates over later frames.
 */
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using GameAnalyticsSDK;
using Core.Utils;
using Evrario.Market;
using UI;
using UI.Menus;
using UI.Popups;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DravoviaBootstrapTests : ServerTest
    {
        private JsonObject ServerPlayer()
        {
            // Yields null until the server has the player, so pollers can call it from the first
            // frame.
            return m_server.Store.FindPlayer("player-1")?.Document;
        }

        [Fact]
        public void TheStartRunsEveryStepShowsTheStartScreenAndASecondStartGetsTheSamePlayer()
        {
            MainScene.Load(false);
            Engine.Frame();
            // The start screen is current after one frame, before the player and settings have
            // loaded.
            Assert.IsType<StartScreen>(ScreenManager.Instance.GetCurrentScreen());
            RunUntil(() => PlayerHandler.Instance.GetPlayer() != null);
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null && LevelManager.Instance.GetWorldSettings() != null);
            RunUntil(() => ProductManager.Instance.GetNoAdsProduct() != null && InventoryItemManager.Instance.GetInventoryItems() != null);

            Engine.Quit();
            MainScene.Load(false);
            RunUntil(() => PlayerHandler.Instance.GetPlayer() != null);
            Assert.Equal("player-1", PlayerHandler.Instance.GetPlayerID());
            // The second start reuses the saved player id instead of registering again, so the
            // server never creates a player-2.
            Assert.Null(m_server.Store.FindPlayer("player-2"));
        }

        [Fact]
        public void TheFirstStartAsksForConsentUntilTheAnswerIsKept()
        {
            // Agreed at once, before the player exists: the consent reaches the server once it does.
            MainScene.Load(false);
            Engine.Frame();
            // Consent is agreed on the first frame, before any player exists.
            Program.Run("tap", "PopUpGDPR.OnAgreePressed", "true");
            RunUntil(() => m_server.Store.GetConsents("player-1") != null);

            Engine.Quit();
            MainScene.Load(false);
            Engine.Frame();
            // With the answer kept, a later start shows no consent popup.
            Assert.Null(Object.FindObjectOfType<PopUpGDPR>());
        }

        [Fact]
        public void TheBackKeyClosesTheTopPopup()
        {
            MainScene.Load(false);
            Engine.Frame();
            // A first start has exactly one popup open, and Escape closes it.
            Assert.Equal(1, PopupBase.NumPopupsActive());
            Input.PressKey(KeyCode.Escape);
            Engine.Frame();
            Assert.Equal(0, PopupBase.NumPopupsActive());
        }

        [Fact]
        public void ADebugStartShowsTheLogConsoleAndCountsFrames()
        {
            // Load(true) is the debug start that adds the log console and the frame counter.
            MainScene.Load(true);
            Engine.Frames(10);
            Debug.Log("a line for the console");
            // The console's toggle, then its log.
            GUI.Click(0);
            Engine.Frame();
            GUI.Click(1);
            Engine.Frame();
            // GUI.Drawn collects what the console drew, which must include the logged line.
            Assert.Contains(GUI.Drawn, drawn => drawn.Contains("a line for the console"));
            Assert.Contains("fps", Object.FindObjectOfType<FPSCounter>().GetComponentInChildren<TMPro.TMP_Text>().text);
        }

        [Fact]
        public void TheGamesEventsReachTheAnalyticsSdkWithTheirParams()
        {
            MainScene.Load(false);
            // The last gdpr_popup_shown event must carry no_consent_allowed set to true in its
            // params.
            var shown = GameAnalytics.s_events.Last(e => e.Key == "gdpr_popup_shown");
            Assert.Equal(true, shown.Value["no_consent_allowed"]);
        }

        [Fact]
        public void TheInstallsConversionDataBecomesThePlayersAcquisition()
        {
            MainScene.Load(false);
            // With the install's conversion data, the server's player gets an acquisition status
            // of "Organic".
            RunUntil(() => (string)ServerPlayer()?["acquisition"]?["status"] == "Organic");
        }

        [Fact]
        public void ThePushTokenAndTheCountryReachThePlayer()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The country comes from the current culture, so en-GB is set here and the old culture
            // is restored in finally so other tests keep theirs.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-GB");
            try
            {
                MainScene.Load(false);
                RunUntil(() => PlayerHandler.Instance.GetPlayer() != null);
                // The device hands its token each time the game becomes active.
                Engine.Pause(true);
                // Pausing then resuming makes the game active again, which hands over the push
                // token.
                Engine.Pause(false);
                RunUntil(() => !string.IsNullOrEmpty((string)ServerPlayer()["push_notification_token"]));

                // The country is asked for once the shop knows its products, as on the next start.
                RunUntil(() => ProductManager.Instance.GetNoAdsProduct() != null);
                Engine.Quit();
                MainScene.Load(false);
                // After the restart, the server's player has the country "GB", taken from the
                // en-GB culture.
                RunUntil(() => (string)ServerPlayer()["country"] == "GB");
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
