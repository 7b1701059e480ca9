/*
 * Popup that starts today's daily challenge and then closes when Go Now is pressed; it can also
 * just be closed.
 */
using Core.Audio;
using Core.Utils;
using DravoviaServerObjects;

public class PopUpDailyChallenge : PopupBase
{
    #region CONSTS

    public const string PREFAB_NAME = "Prefabs/Popups/PopUpDailyChallenge";

    #endregion

    #region PUBLIC METHODS

    public void OnGoNowPressed()
    {
        DailyChallenges.Instance.PlayTodaysChallenge();
        Close();
    }

    public void ClosePopup()
    {
        Close();
    }

    #endregion
}
