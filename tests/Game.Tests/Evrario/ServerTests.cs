using System.Linq;
using System.Text.Json.Nodes;
using Core.Events;
using Core.Utils;
using FenvaDex;
using UI;
using UI.Popups;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Evrario
{
    public class ServerTests : ServerTest
    {
        [Fact]
        public void AnOutdatedEditionOpensTheForceUpgradePopup()
        {
            m_server.Store.MinEdition = "1.2";
            int popups = PopupBase.NumPopupsActive();
            CreatePlayer();

            Assert.NotNull(Object.FindObjectOfType<PopupForceUpgrade>());
            Assert.Equal(popups + 1, PopupBase.NumPopupsActive());
            Assert.Contains("[ANALYTICS] Event forced_upgrade_popup {game_edition_version=1.1.8.3542}", m_log);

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
                shown |= FullScreenLoading.Instance.IsActive();
                return m_server.Store.GetConsents("player-1") != null && shown && !FullScreenLoading.Instance.IsActive();
            });
        }
    }
}
