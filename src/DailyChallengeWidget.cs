/*
 * Shows the daily challenge entry button with today's date and either the current rank or a
 * not-played label. Pressing play starts today's challenge, and the history button logs an
 * analytics event before opening the history popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Core.Utils;

public class DailyChallengeWidget : BaseBehaviour
{
	[SerializeField]
	private Text m_buttonText = null;

	[SerializeField]
	private Text m_currentRank = null;

	[SerializeField]
	private Text m_date = null;
	
	protected override void Start()
	{
		base.Start();

		m_date.text = string.Format(Core.Localisation.TextManager.Get("DailyChallenge.DateFormat"), new string[] { System.DateTime.Now.Day.ToString(), System.DateTime.Now.Month.ToString() });
		m_buttonText.text = Core.Localisation.TextManager.Get("DailyChallenge.Play");

		// The rank is shown only once today's challenge has been played; before that, the
		// localised not-played text fills the same label.
		if (Core.Utils.MonoSingleton<DailyChallenges>.Instance.HasPlayedTodaysChallenge())
		{
			m_currentRank.text = Core.Utils.MonoSingleton<DailyChallenges>.Instance.GetCurrentRank().ToString();
		}
		else
		{
			m_currentRank.text = Core.Localisation.TextManager.Get("DailyChallengeWidget.NotPlayed");
		}
	}

	public void OnPlayPressed()
	{
		Core.Utils.MonoSingleton<DailyChallenges>.Instance.PlayTodaysChallenge();
	}

	public void OnHistroyPressed()
	{
        Core.Analytics.Dispatcher.SendEvent("daily_challenge_stats_button");
		Core.Utils.PopupBase.ShowPopup<PopupDailyChallengeHistory>("Prefabs/Popups/PopupDailyChallengeHistory");
	}
}
