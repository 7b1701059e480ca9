/*
 * Popup whose close action plays the back sound and deactivates its own game object.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;
using Core.Audio;
using Core.Visitor;
using Core.Data;
using Core.Environment;
using Core.Plugin;
using FenvaDex;
using Core.IAP;
using Core.Transitions;
using Core.Utils;
using UI.Popups;

public class RankingsPopup : DravoviaBaseBehaviour
{
    /// <summary>
    /// This is the same "back" sound name the other popups use when closing.
    /// </summary>
    private const string SFX_CLOSE_WINDOW = "back";

    public void OnClosePressed()
    {
        Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(SFX_CLOSE_WINDOW);
        gameObject.SetActive(false);
    }
}
