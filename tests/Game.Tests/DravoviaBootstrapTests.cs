using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DravoviaBootstrapTests : ServerTest
    {
        private JsonObject ServerPlayer()
        {
            return m_server.Store.FindPlayer("player-1")?.Document;
        }

        [Fact]
        public void TheStartLoadsTheGamesContent()
        {
            MainScene.Load(false);
            RunUntil(() => PlayerHandler.Instance.GetPlayer() != null);
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null && LevelManager.Instance.GetWorldSettings() != null);
        }

        [Fact]
        public void TheGamesEventsReachTheAnalyticsSdkWithTheirParams()
        {
            MainScene.Load(false);
            var shown = GameAnalytics.s_events.Last(e => e.Key == "gdpr_popup_shown");
            Assert.Equal(true, shown.Value["no_consent_allowed"]);
        }

        [Fact]
        public void TheInstallsConversionDataBecomesThePlayersAcquisition()
        {
            MainScene.Load(false);
            RunUntil(() => (string)ServerPlayer()?["acquisition"]?["status"] == "Organic");
        }

        [Fact]
        public void ThePushTokenAndTheCountryReachThePlayer()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-GB");
            try
            {
                MainScene.Load(false);
                RunUntil(() => PlayerHandler.Instance.GetPlayer() != null);
                // The device hands its token each time the game becomes active.
                Engine.Pause(true);
                Engine.Pause(false);
                RunUntil(() => !string.IsNullOrEmpty((string)ServerPlayer()["push_notification_token"]));

                // The country is asked for once the shop knows its products, as on the next start.
                RunUntil(() => global::Evrario.Market.ProductManager.Instance.GetNoAdsProduct() != null);
                Engine.Quit();
                MainScene.Load(false);
                RunUntil(() => (string)ServerPlayer()["country"] == "GB");
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
