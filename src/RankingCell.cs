/*
 * One leaderboard row. Configure writes the score, shows the crown for rank 0, and sends two
 * Facebook Graph requests, one for the player's name and one for their profile picture URL. It
 * uses "me" for the local player and the stored Facebook id for others. The picture callback then
 * starts a coroutine that downloads the image into the raw image.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using EvrarioObjects;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class RankingCell : BaseBehaviour
{
	[SerializeField]
	private Text m_nameField;

	[SerializeField]
	private Text m_score;

	[SerializeField]
	private RawImage m_profilePic;

	[SerializeField]
	private GameObject m_crown;

    public void Configure(HighScoreObject data, int rank)
    {
        m_score.text = data.score.ToString();

        m_crown.SetActive(rank == 0);

        if (data.playerId == PlayerHandler.Instance.GetPlayerID())
        {
            FB.API("me/picture?type=normal&redirect=false", HttpMethod.GET, ProfilePhotoCallback);
            FB.API("me", HttpMethod.GET, NameCallBack);
        }
        else
        {
            // With redirect=false, the Graph answer is a data object holding the picture URL
            // instead of the image itself, which is why the callback reads data["url"].
            FB.API(data.facebookId + "/picture?type=normal&redirect=false", HttpMethod.GET, ProfilePhotoCallback);
            FB.API(data.facebookId, HttpMethod.GET, NameCallBack);
        }
    }
	
	private void NameCallBack(IGraphResult result)
	{
		// The cell may be gone, with its list, before the answer comes
		if (this != null && string.IsNullOrEmpty(result.Error) && !result.Cancelled)
		{
			string text = result.ResultDictionary["name"].ToString();
			m_nameField.text = text;
		}
	}

	private void ProfilePhotoCallback(IGraphResult result)
	{
		if (this != null && string.IsNullOrEmpty(result.Error) && !result.Cancelled)
		{
			var data = result.ResultDictionary["data"] as IDictionary; 

			string url = data["url"] as string;

			StartCoroutine(FetchProfilePic(url));
		}
	}

	private IEnumerator FetchProfilePic(string url)
	{
		using WWW www = new WWW(url);
		yield return www;

		m_profilePic.texture = www.texture;
	}
}
