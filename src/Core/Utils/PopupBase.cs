/*
 * Tracks open popups through static state shared by every subclass and handles their opening and
 * closing. ShowPopup instantiates a prefab under the screen manager's canvas and raises the active
 * count. It also clears any pending flag and subscribes the popup to the system back event. Close
 * lowers the count, drops the subscription and destroys the object, after the outro when an
 * animator is present. A back press closes a popup only while it is the sole one open.
 */
using UnityEngine;
using Core.Utils;
using UI;

namespace Core.Utils
{
    public class PopupBase : RequestBaseBehaviour
    {
        /// <summary>
        /// Count of popups shown and not yet closed; only ShowPopup raises it and only Close lowers
        /// it.
        /// </summary>
        private static int s_popupsActive = 0;
        
        private static bool s_popupPending = false;

        protected System.Action<int> m_callback;

        private const string ANIM_INTRO      = "Intro";
        private const string ANIM_OUTRO      = "Outro";

        private const string AUDIO_CLOSE    = "BUTTON_BACK";

        public static void LogPendingPopup()
        {
            // Lets IsTherePopupActive report true before the popup exists; the next ShowPopup
            // clears it again.
            s_popupPending = true;
        }

        public static bool IsTherePopupActive()
        {
            return s_popupsActive > 0 || s_popupPending;
        }

        public static int NumPopupsActive()
        {
            return s_popupsActive;
        }

        /// <summary>
        /// Shows the popup made from the prefab at the path on top of the screens; the callback gets
        /// the popup's answer. Close undoes what this does.
        /// </summary>
        public static T ShowPopup<T>(string prefabPath, System.Action<int> callback = null) where T : PopupBase
        {
            Canvas canvas = MonoSingleton<ScreenManager>.Instance.GetCanvas();
            T popup = Instantiate(Resources.Load<T>(prefabPath), canvas != null ? canvas.transform : null, false);
            popup.transform.SetAsLastSibling();
            popup.m_callback = callback;
            s_popupsActive++;
            s_popupPending = false;
            Core.Events.GeneralEvents.SystemBackPressed += popup.OnBackPressed;

            UIAnimator animator = popup.GetComponent<UIAnimator>();
            if (animator != null)
                animator.PlayAnimation(ANIM_INTRO);
            return popup;
        }

        protected virtual void Close()
        {
            s_popupsActive--;

            UIAnimator animator = GetComponent<UIAnimator>();

            Core.Audio.AudioManager.Instance.PlayOneShot(AUDIO_CLOSE);

            if (animator != null)
                animator.PlayAnimation(ANIM_OUTRO, () =>
                {
                    Destroy(gameObject);
                }
                , 0f, false);
            else
                Destroy(gameObject);

            Core.Events.GeneralEvents.SystemBackPressed -= OnBackPressed;
        }

        protected virtual void OnBackPressed()
        {
            // With two popups open, each subscribed popup sees a count of 2 and stays open, so a
            // back press does nothing until one is closed another way.
            if (NumPopupsActive() == 1)
            {
                Close();
            }
        }

    }
}
