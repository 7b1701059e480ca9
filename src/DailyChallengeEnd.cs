/*
 * Fills the daily challenge results panel. Configure records the run's time and saved balls with
 * DailyChallenges, shows them with the resulting rank and best rank, and keeps the gameplay screen
 * for retries. The replay button requires connectivity and a rewarded ad before retrying.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeEnd : DravoviaBaseBehaviour
{
	[SerializeField]
	private Text m_date = null;

	[SerializeField]
	private TextMeshProUGUI m_youSaved = null;

	[SerializeField]
	private TextMeshProUGUI m_yourTime = null;

	[SerializeField]
	private TextMeshProUGUI m_yourRank = null;

	[SerializeField]
	private TextMeshProUGUI m_bestRank = null;

	[SerializeField]
	private Button m_retryButton = null;

	[SerializeField]
	private GameObject m_newHighScore = null;

	private GameplayScreen m_screen = null;

    public void Configure(float time, int ballsSaved, GameplayScreen screen)
    {
        Core.Utils.MonoSingleton<DailyChallenges>.Instance.SetDailyChallengeTime(time);
        Core.Utils.MonoSingleton<DailyChallenges>.Instance.SetDailyChallengeBalls(ballsSaved);

        m_screen = screen;

		// The string array binds to string.Format's object array parameter, so the day is {0} and
		// the month {1}, both local and unpadded, e.g. 3 rather than 03.
		m_date.text = string.Format(Core.Localisation.TextManager.Get("DailyChallenge.DateFormat"), new string[] { System.DateTime.Now.Day.ToString(), System.DateTime.Now.Month.ToString() });
		
		m_youSaved.text = ballsSaved.ToString();
		// The #.## format gives at most two decimals and no leading zero, e.g. 0.5 shows as .5.
		m_yourTime.text = time.ToString("#.##");

        int rank = Core.Utils.MonoSingleton<DailyChallenges>.Instance.GetRank(time, ballsSaved);

        int compareRank = Core.Utils.MonoSingleton<DailyChallenges>.Instance.GetCurrentRank();
        // Shown when this run's rank is at or below the current rank, e.g. 5 against 7.
        m_newHighScore.SetActive(rank <= compareRank);

		m_yourRank.text = rank.ToString();
		m_bestRank.text = compareRank.ToString();
	}

    public void OnHomePressed()
    {
        DravoviaScreenManager.ReplaceScreen(ScreenID.START_SCREEN);
    }

	public void OnReplayPressed()
	{
        bool online = Application.internetReachability != NetworkReachability.NotReachable;

        if (!online)
        {
            Core.Utils.PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
            return;
        }

        Core.Utils.MonoSingleton<Core.Ads.AdsManager>.Instance.ShowUserRequestedAd((result) =>
		{
			// Any outcome other than Skipped hides this panel and retries through the screen given
			// to Configure.
			if (result != Core.Ads.AdsManager.VideoResult.Skipped)
			{
				gameObject.SetActive(false);
				m_screen.OnRetryPressed();
			}
		}, "RewardDailyRetry");
    }
}
