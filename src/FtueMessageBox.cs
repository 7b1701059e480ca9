/*
 * Shows a message with its close button optional and plays a popup sound. On close it plays a back
 * sound and invokes the callback that Initialise stored.
 */
using UnityEngine;
using UnityEngine.UI;

using Core.Audio;
using Core.Utils;

public class FtueMessageBox : DravoviaBaseBehaviour
{
    private const string SFX_MESSAGE_APPEARS = "dialogPopup";
    private const string SFX_CLOSE_MESSAGE = "back";

    [SerializeField]
    Text m_textBody;

    [SerializeField]
    GameObject m_closeButtonObject;

    System.Action m_closedCallback;

    public void Initialise(string textBody, bool showClose, System.Action closedCallback)
    {
        m_textBody.text = textBody;
        m_closedCallback = closedCallback;

        m_closeButtonObject.SetActive(showClose);

        AudioManager.Instance.PlayOneShot(SFX_MESSAGE_APPEARS, (int)AudioManager.StandardChannels.VoiceOver, 1.0f);
    }

    public void OnClosePress()
    {
        AudioManager.Instance.PlayOneShot(SFX_CLOSE_MESSAGE, (int)AudioManager.StandardChannels.VoiceOver, 1.0f);

        // A null callback leaves the close press with only its sound.
        if (m_closedCallback != null) m_closedCallback();
    }
}
