/*
 * Shows one score marker with a distance, a name and an optional crown. The name is either given
 * by the caller or taken from a high-score record. For the local player's own record it is a
 * localized label; for anyone else it comes from an asynchronous Facebook Graph lookup that fills
 * the name field later.
 */
using Core.Utils;
using EvrarioObjects;
using Core.Analytics;
using UnityEngine;
using UnityEngine.UI;
using DravoviaServerObjects;
using Facebook.Unity;

public class MilestoneWidget : BaseBehaviour
{

	[SerializeField]
	private Text m_distanceText;

	[SerializeField]
	private Text m_name;

	[SerializeField]
	private GameObject m_crown;

	private int m_distance;

	public void Configure(int distance, string name, bool isTop)
	{
		m_distance = distance;
		m_distanceText.text = distance.ToString();
		m_crown.SetActive(isTop);
		m_name.text = name;
	}

	public void Configure(HighScoreObject data, bool isTop)
	{
		m_distance = data.score;
		m_distanceText.text = m_distance.ToString();
		m_crown.SetActive(isTop);

		if (data.playerId == PlayerHandler.Instance.GetPlayerID())
		{
			m_name.text = Core.Localisation.TextManager.Get("GameplayScreen.NewHighScore");
		}
		else
		{
			FB.API(data.facebookId, HttpMethod.GET, NameCallBack);
		}
	}

	public int GetDistance()
	{
		return m_distance;
	}

	private void NameCallBack(IGraphResult result)
	{
		// On an error or a cancel, the name field keeps whatever text it already had.
		if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
		{
			string text = result.ResultDictionary["name"].ToString();
			m_name.text = text;
		}
	}
}
