using UnityEngine;
using Core.Utils;
using UI;

namespace Core.Utils
{
    public class PopupBase : RequestBaseBehaviour
    {
        private static int s_popupsActive = 0;
        
        private static bool s_popupPending = false;

        protected System.Action<int> m_callback;

        private const string ANIM_INTRO      = "Intro";
        private const string ANIM_OUTRO      = "Outro";

        private const string AUDIO_CLOSE    = "BUTTON_BACK";

        public static void LogPendingPopup()
        {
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
            if (NumPopupsActive() == 1)
            {
                Close();
            }
        }

    }
}
