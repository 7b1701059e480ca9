/*
 * Two-button confirmation popup. Init sets the title and body, and uses localized Yes/No labels
 * for any button text left null or empty. Each button plays a click, reports YES (0) or NO (1)
 * through the base class's callback, and then closes.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using UI;
using Core;

public class PopupYesNo : PopupBase
{
	public const int YES = 0;
	public const int NO = 1;

	public const string PREFAB_NAME = "Prefabs/PopUps/PopupYesNo";

	[SerializeField]
	private Text m_title;

	[SerializeField]
	private Text m_body;

    [SerializeField]
    private Text m_confirm;

    [SerializeField]
    private Text m_cancel;

	private const string SFX_PRESSED_BUTTON = "buttonClick";

	public void Init(string title, string body, string confirm = null, string cancel = null)
	{
		m_title.text = title;
		m_body.text = body;
        m_confirm.text = (!string.IsNullOrEmpty(confirm)) ? confirm : TextManager.Get("PopupYesNo.Yes");
        m_cancel.text = (!string.IsNullOrEmpty(cancel)) ? cancel : TextManager.Get("PopupYesNo.No");
	}

	public void PressedYes()
	{
		Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(SFX_PRESSED_BUTTON);
		// The callback runs before Close is called, so the answer reaches the caller first.
		m_callback(YES);
		Close();
	}

	public void PressedNo()
	{
		Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(SFX_PRESSED_BUTTON);
		m_callback(NO);
		Close();
	}
}
