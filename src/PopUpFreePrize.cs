/*
 * Shows a free-prize offer pop-up whose buttons either ask the Android activity to play a video or
 * close the pop-up. A finished video result pushes a reward screen set up with an item chosen by
 * the XP manager. Collecting pops that screen and then closes. Closing always zeroes the saved
 * levels-since-shown counter and hides the object.
 */
using Core.Ads;
using Core.Analytics;
using Core.Localisation;
using Core.Utils;
using Core.XP;
using EvrarioObjects;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class PopUpFreePrize : BaseBehaviour
{
    private const string FREE_PRIZE_REWARD_AD = "free_prize_reward_ad";
    [SerializeField] private UI.Screen m_rewardScreen;
    [SerializeField] private PopupNoConnection m_noConnectionPopup;
    [SerializeField] private Text m_titleText;

    protected override void Start()
    {
        base.Start();
        
        m_titleText.text = TextManager.Get("FreePrizePopUp.Title");

        Dispatcher.SendEvent("free_reward_popup_shown");
        Debug.LogError(transform.name + "      PopUpFreePrize");
    }

    public void OnFreePrizePressed()
    {
        Debug.LogError(transform.name + "     PopUpFreePrize");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call("showVideo", transform.name);
    }

    private void OnAdFinished(AdsManager.VideoResult result)
    {
        // Any result other than Finished returns without giving a prize.
        if (result != AdsManager.VideoResult.Finished)
        {
            return;
        }

        GivePrize();
    }

    private void GivePrize()
    {
        UI.Screen rewardScreenInstantiated = ScreenManager.Instance.PushScreen(m_rewardScreen, false);
        XPRewardScreen rewardScreen = rewardScreenInstantiated.gameObject.GetComponent<XPRewardScreen>();
        InventoryItem reward = XPManager.Instance.CalculateItemToUnlock(string.Empty, false);
        rewardScreen.Config(OnGivePressReturn, reward, true, true);
    }

    private void OnGivePressReturn()
    {
        // The reward screen is popped before this pop-up hides, so the screen stack leaves no
        // reward screen behind.
        ScreenManager.Instance.PopScreen();
        Close();
    }

    public void OnNoThanksPressed()
    {
        Close();
    }

    private void Close()
    {
        // Both declining and collecting reach this reset, because both paths end in Close.
        SaveDataManager.SetInt("number_of_levels_since_free_prize_shown", 0);
        gameObject.SetActive(false);
    }
}
