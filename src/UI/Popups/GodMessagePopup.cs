/*
 * A popup that only fills its serialized title and body text through Init; showing and closing
 * come from PopupBase.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Audio;

namespace UI.Popups
{
    public class GodMessagePopup : Core.Utils.PopupBase
    {
        public const string PREFAB_NAME = "Prefabs/Popups/GodMessagePopup";

        [SerializeField]
        Text m_title;

        [SerializeField]
        Text m_body;

        public void Init(string title, string body)
        {
            m_title.text = title;
            m_body.text = body;
        }

    }
}
