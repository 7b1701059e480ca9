/*
 * A full screen of the game's UI, shown by the ScreenManager. When it shows it tells the
 * MenuObserver which screen is current; its id is the ScreenID whose prefab it was made from.
 * The back button takes the player back from it (the screens subscribe themselves) unless a popup
 * is open or another screen is on top.
 */
using System;
using Core.Utils;

namespace UI
{
    public class Screen : BaseBehaviour
    {
        protected UIAnimator m_uiAnimator;

        protected override void Awake()
        {
            base.Awake();
            m_uiAnimator = GetComponent<UIAnimator>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_uiAnimator == null)
                m_uiAnimator = GetComponent<UIAnimator>();
            ScreenID screenID = GetScreenID();
            if (screenID != ScreenID.NONE)
                MonoSingleton<MenuObserver>.Instance.SetCurrentScreen(screenID);
        }

        /// <summary>The screen whose prefab (the last part of its path) this object was made from.</summary>
        public ScreenID GetScreenID()
        {
            string prefab = name.Replace("(Clone)", string.Empty);
            for (int i = 1; i < DravoviaScreenManager.ScreenNames.Length; i++)
            {
                string path = DravoviaScreenManager.ScreenNames[i];
                if (string.Equals(path.Substring(path.LastIndexOf('/') + 1), prefab, StringComparison.OrdinalIgnoreCase))
                    return (ScreenID)i;
            }
            return ScreenID.NONE;
        }

        public virtual void OnBackPressed()
        {
            if (!PopupBase.IsTherePopupActive() && MonoSingleton<ScreenManager>.Instance.GetCurrentScreen() == this)
                MonoSingleton<ScreenManager>.Instance.PopScreen();
        }
    }
}
