/*
 * A popup that sends an event carrying its built-in game version as soon as it wakes. Its upgrade
 * button opens a fixed web page and leaves the popup open.
 */
using UnityEngine;
using Application = UnityEngine.Application;

using Core.Analytics;
using Core.Events;
using Core.Utils;
using Core.Audio;
using UnityEngine.SceneManagement;
using UI;

namespace UI.Popups
{
    public class PopupForceUpgrade : PopupBase
    {
        public const string PREFAB_NAME = "Prefabs/Popups/ForceUpgradePopup";

        private const string GAME_VERSION = "1.1.8.3542";

        private const string UPGRADE_URL = "http://game-gallery.example/";

        protected override void Awake()
        {
            base.Awake();
            
            Dispatcher.SendEvent("forced_upgrade_popup", "game_edition_version", GAME_VERSION);
        }

        public void OnUpgradePressed()
        {
            Application.OpenURL(UPGRADE_URL);
        }
    }
}
