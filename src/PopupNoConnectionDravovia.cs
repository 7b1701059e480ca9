/*
 * Simple notice popup: it plays a popup sound each time it is enabled, and its okay button plays a
 * back sound and hides it again.
 */
using UnityEngine.UI;
using Core.Transitions;
using Core.Localisation;
using UnityEngine;

using Core.Utils;
using Core.Ads;
using Core.Personalising;
using Core.Logging;
using Core.Audio;

using UI;

public class PopupNoConnectionDravovia : DravoviaBaseBehaviour
{
	public const string PREFAB_NAME = "PopupNoConnection";

	private const string SFX_BACK = "back";
	private const string SFX_MESSAGE_APPEARS = "dialogPopup";

    protected override void OnEnable()
    {
		base.OnEnable ();
		// Because this is in OnEnable, the sound plays every time the popup is shown again, not
		// only the first time.
		Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(SFX_MESSAGE_APPEARS);
    }

    public void OnOkayPressed()
	{
		Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(SFX_BACK);
		gameObject.SetActive(false);
	}
}
