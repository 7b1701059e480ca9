/*
 * A single-button popup whose close handler plays a select sound, passes 0 to the caller's
 * callback if one was given, then closes through the base popup logic.
 */
using UnityEngine;

using Core.Utils;
using UI;

using Core.IAP;
using Core.Audio;

public class PopupNoConnection : PopupBase
{
    private const int POP_UP_CLOSED     = 0;
    
    public const string PREFAB_NAME = "Prefabs/PopUps/PopUpNoConnection";

    private const string MENU_SELECT_SFX        = "MENU_SELECT";

    public void OnClosePressed()
    {
        AudioManager.Instance.PlayOneShot(MENU_SELECT_SFX);

        if (m_callback != null)
            m_callback(POP_UP_CLOSED);

        Close();
    }
}
