/*
 * Fills the daily challenge intro panel once in Start with today's local day and month, the
 * player's current rank and today's player count, all read from DailyChallenges.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeStart : DravoviaBaseBehaviour
{
	[SerializeField]
	private Text m_date = null;

	[SerializeField]
	private TextMeshProUGUI m_currentRank = null;

	[SerializeField]
	private TextMeshProUGUI m_totalPlayersToday = null;
	
	protected override void Start()
	{
		base.Start();

		m_date.text = string.Format(Core.Localisation.TextManager.Get("DailyChallenge.DateFormat"), new string[] { System.DateTime.Now.Day.ToString(), System.DateTime.Now.Month.ToString() });
		m_currentRank.text = Core.Utils.MonoSingleton<DailyChallenges>.Instance.GetCurrentRank().ToString();
		m_totalPlayersToday.text = Core.Utils.MonoSingleton<DailyChallenges>.Instance.GetTotalPlayers().ToString();
	}
}
