using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Core.Events;
using Core.Utils;
using FenvaDex;
using EvrarioObjects;
using UI;
using UI.Popups;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Evrario
{
    public class ServerTests : ServerTest, LeaderboardServer.IDelegate
    {
        /// <summary>
        /// Holds each leaderboard answer as text, "scores N" or "failed CODE", so a test can check
        /// both kind and order in one assertion.
        /// </summary>
        private readonly List<string> m_answers = new List<string>();

        void LeaderboardServer.IDelegate.LeaderboardSuccess(List<HighScoreObject> scores)
        {
            m_answers.Add("scores " + scores.Count);
        }

        void LeaderboardServer.IDelegate.LeaderboardFail(Hashtable error)
        {
            m_answers.Add("failed " + error["code"]);
        }

        private void ServerUnreachable()
        {
            // Replaces the whole host map with one entry, api.example to loopback port 1. The
            // storage and image hosts lose their mapping too.
            System.Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "api.example=127.0.0.1:1");
        }

        [Fact]
        public void AnUploadThatCouldNotBeSentGoesAtTheNextStart()
        {
            CreatePlayer();
            // The working map is saved so it can be put back once the engine has quit.
            string reachable = System.Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
            ServerUnreachable();
            new GDPRServer().UpdateGDPRAgreed("v3", true, 5L);
            RunUntil(() => m_log.Contains("[HTTP_REQUEST] Kept to send again: PUT /gdpr"));
            Assert.Null(m_server.Store.GetConsents("player-1"));

            Engine.Quit();
            System.Environment.SetEnvironmentVariable("UNITY_HOST_MAP", reachable);
            // Touch starts the server singleton again, as a new start would; that is when the kept
            // upload goes out.
            global::Evrario.Server.Instance.Touch();
            RunUntil(() => m_server.Store.GetConsents("player-1") != null);
        }

        [Fact]
        public void UploadsOfOneDocumentGoOutOneAfterAnother()
        {
            CreatePlayer();
            GDPRServer gdpr = new GDPRServer();
            gdpr.UpdateGDPRAgreed("v1", true, 1L);
            gdpr.UpdateGDPRAgreed("v2", true, 2L);
            gdpr.UpdateGDPRAgreed("v3", true, 3L);

            // The first is out in the next frame; the others wait for its answer, so they meet the cut link.
            Engine.Frame();
            ServerUnreachable();
            // Two of the three uploads, v2 and v3, are kept. The server holds only v1, which got
            // out before the link was cut.
            RunUntil(() => m_log.Count(line => line == "[HTTP_REQUEST] Kept to send again: PUT /gdpr") == 2);
            Assert.Equal(new[] { "v1" }, m_server.Store.GetConsents("player-1")["consents"].AsArray().Select(c => (string)c["consent_id"]));
        }

        [Fact]
        public void AConsentAgreedOnAnOfflineFirstStartReachesTheServerOnceAPlayerIsMadeAtALaterStart()
        {
            // No player is created first: the scene loads with the backend cut, so there is no
            // player to send the agreement for yet.
            string reachable = System.Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
            ServerUnreachable();
            MainScene.Load(false);
            Engine.Frame();
            Program.Run("tap", "PopUpGDPR.OnAgreePressed", "true");
            Engine.Quit();

            System.Environment.SetEnvironmentVariable("UNITY_HOST_MAP", reachable);
            MainScene.Load(false);
            RunUntil(() => m_server.Store.GetConsents("player-1") != null);
        }

        [Fact]
        public void AGetAskedAgainWithinItsCacheTimeIsAnsweredFromTheCache()
        {
            CreatePlayer();
            LeaderboardServer leaderboard = new LeaderboardServer(this);
            leaderboard.GetLeaderboard("daily");
            RunUntil(() => m_answers.Count == 1);

            ServerUnreachable();
            leaderboard.GetLeaderboard("daily");
            leaderboard.GetLeaderboard("weekly");
            // The second "daily" request is answered from the cache with "scores 0" although the
            // host is cut. "weekly" has no cached copy, so it fails with code "network".
            RunUntil(() => m_answers.Count == 3);
            Assert.Equal(new[] { "scores 0", "scores 0", "failed network" }, m_answers);
        }

        [Fact]
        public void AnOutdatedEditionOpensTheForceUpgradePopup()
        {
            m_server.Store.MinEdition = "1.2";
            int popups = PopupBase.NumPopupsActive();
            CreatePlayer();

            Assert.NotNull(Object.FindObjectOfType<PopupForceUpgrade>());
            Assert.Equal(popups + 1, PopupBase.NumPopupsActive());
            // The client edition 1.1.8.3542 is below the server's minimum of 1.2, and this opens
            // the popup.
            Assert.Contains("Analytics: forced_upgrade_popup {game_edition_version=1.1.8.3542}", m_log);

            // Later answers do not open it again.
            CreatePlayer();
            Assert.Equal(popups + 1, PopupBase.NumPopupsActive());
            GeneralEvents.SendSystemBackPressedEvent();
        }

        [Fact]
        public void TheServersMessageOpensTheGodMessagePopup()
        {
            m_server.Store.GodMessage = new JsonObject { ["title"] = "Maintenance", ["body"] = "Back at noon." };
            CreatePlayer();

            GodMessagePopup popup = Object.FindObjectOfType<GodMessagePopup>();
            Assert.Equal(new[] { "Maintenance", "Back at noon." }, popup.GetComponentsInChildren<Text>().Select(t => t.text));
            GeneralEvents.SendSystemBackPressedEvent();
        }

        [Fact]
        public void TheLoadingSpinnerShowsWhileARequestIsOut()
        {
            ScreenManager.Instance.SetRootCanvas(new GameObject("Canvas").AddComponent<Canvas>());
            CreatePlayer();
            new GDPRServer().UpdateGDPRAgreed("v1", false, 1L);

            bool shown = false;
            RunUntil(() =>
            {
                // Uses |= because the spinner may be up for only some frames. The loop ends once
                // the consent is stored, the spinner was seen at least once, and it is hidden
                // again.
                shown |= FullScreenLoading.Instance.IsActive();
                return m_server.Store.GetConsents("player-1") != null && shown && !FullScreenLoading.Instance.IsActive();
            });
        }
    }
}
