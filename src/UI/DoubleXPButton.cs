/*
 * Offers a button that grants the given XP amount once more after a rewarded video. Config stores
 * the amount and decides whether to show the button. Pressing it plays the ad at the double_xp
 * location; on a finished video it gives the XP, runs the optional callback and hides the button.
 */
using Core.Audio;
using Core.Utils;
using Core.Ads;
using System;
using Core.Popups;
using Core.Localisation;
using Core.Analytics;
using EvrarioObjects;
using Core.Events;
using UnityEngine;
using Application = UnityEngine.Application;
using Core.XP;

namespace UI
{
    public class DoubleXPButton : BaseBehaviour {

        public const string LOCATION_DOUBLE_XP = "double_xp";
        public const string AUDIO_DOUBLE_XP = "double_xp";

        [SerializeField] GameObject m_doubleXPButton;

        int m_xpToGive = 0;
        Action m_videoCallback = null;

        public void Config(int xpToGive, Action callBack = null)
        {
            m_xpToGive = xpToGive;
            // TryShowDoubleXpButton runs before the callback is stored and reads only m_xpToGive.
            TryShowDoubleXpButton();
            m_videoCallback = callBack;
        }

        public void OnDoubleXPPressed()
        {
            AudioManager.Instance.PlayOneShot(AUDIO_DOUBLE_XP);

            SendDoubleXPPressedAnalytics();

            AdsManager.Instance.ShowUserRequestedAd((AdsManager.VideoResult result) => 
            {
                switch (result)
                {
                    case AdsManager.VideoResult.Finished:

                        int toGive = m_xpToGive;
                        XPManager.Instance.GiveXP(toGive);

                        if(m_videoCallback != null)
                        {
                            m_videoCallback();
                        }

                        // Hiding the button after the award stops the same amount from being
                        // claimed again.
                        m_doubleXPButton.SetActive(false);
                        break;
                    // Failed, and any result not listed here such as Skipped, give nothing and
                    // leave the button shown; only the no-internet failure opens a popup.
                    case AdsManager.VideoResult.Failed:
                        break;
                    case AdsManager.VideoResult.FailedNoInternet:
                        PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
                        break;
                }
            }, LOCATION_DOUBLE_XP);
        }

        void SendDoubleXPAnalytics()
        {
            Dispatcher.SendEvent("double_xp_displayed");
        }

        void SendDoubleXPPressedAnalytics()
        {
            Dispatcher.SendEvent("double_xp_accepted");
        } 

        public void TryShowDoubleXpButton()
        {
            // Zero or negative XP returns before any check, leaving the button as it was.
            if(m_xpToGive <= 0)
            {
                return;
            }

			bool canShow = CanShowDoubleXPButton();
			bool canShowVideoAd = AdsManager.Instance.CanShowUserRequestedAd(LOCATION_DOUBLE_XP);
			bool willLevelUp = XPManager.Instance.WillLevelUp (m_xpToGive);

			bool hasConnection = Application.internetReachability != NetworkReachability.NotReachable;

            // No network, no ad ready, or an award that would level the player up each hide the
            // button. If the random roll fails, the button is left unchanged, and the displayed
            // event is sent only when the button is actually shown.
            if (!hasConnection)
            {
                m_doubleXPButton.SetActive(false);
            }
            else
            {
                //Can't show a video
                if (!canShowVideoAd)
                {
                    m_doubleXPButton.SetActive(false);
                    return;
                }

                //Will level up
                if (willLevelUp)
                {
                    m_doubleXPButton.SetActive(false);
                }
                else
                {
                    if (canShow)
                    {
                        SendDoubleXPAnalytics();
                        m_doubleXPButton.SetActive(true);
                    }
                }
            }
			
        }

		public bool CanShowDoubleXPButton()
		{
			
			GameSettings gameSettings = Evrario.GameSettingsManager.Instance.GetGameSettings();
			GameSettings.XPSystemSettings xpSettings = gameSettings.xpSystemSettings;
			

			// The int overload of Random.Range excludes its upper bound, so the pick runs from 1
			// to 99. A setting of 30 shows the button on picks 1 to 30, 30 times in 99; a setting
			// of 99 or more always shows it.
			int randomPick = UnityEngine.Random.Range(1,100);
			if(randomPick <= xpSettings.xpDoubleButtonShowPercentage)
			{
				return true;
			}

			return false;
		}
    }
}
