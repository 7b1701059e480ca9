/*
 * Leaderboard list. Each enable creates a new LeaderboardServer with this widget as its delegate
 * and requests the leaderboard. On success, the old rows are destroyed and one RankingCell per
 * score is added under the scroll content in list order, so each row's index is its rank. On
 * failure, the current rows stay as they are. Back, from the button or the system back key, clears
 * the rows, plays a sound and hides the widget.
 */
using System.Collections;
using System.Collections.Generic;
using UI.Menus;
using UI.Popups;
using Core.Audio;
using Core.Utils;
using UI;
using UnityEngine;
using FenvaDex;
using EvrarioObjects;

public class RankingWidget : BaseBehaviour, LeaderboardServer.IDelegate
{
	[SerializeField]
	private RankingCell m_cellPrefab;

	[SerializeField]
	private RectTransform m_scrollTransform;

	private LeaderboardServer m_leaderboardServer;
	private List<RankingCell> m_cells = new List<RankingCell>();

	private const string SFX_BACK = "back";

	protected override void OnEnable()
	{
        m_leaderboardServer = new LeaderboardServer(this);
        m_leaderboardServer.GetLeaderboard();

        base.OnEnable();
        Core.Events.GeneralEvents.SystemBackPressed += OnSystemBackButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Core.Events.GeneralEvents.SystemBackPressed -= OnSystemBackButtonPressed;
    }

    void OnSystemBackButtonPressed()
    {
        // System back is ignored while the full-screen loading overlay is active.
        if (!Core.Utils.MonoSingleton<FullScreenLoading>.Instance.IsActive())
        {
            OnBackClicked();
        }
    }

    private void GotLeaderboard(List<HighScoreObject> scores)
	{
		// Clearing first stops rows from earlier fetches piling up, since every enable fetches
		// again.
		CleanUp();

		if (scores != null)
		{
			for (int i = 0; i < scores.Count; i++)
			{
				RankingCell cell = Instantiate(m_cellPrefab);
				cell.transform.SetParent(m_scrollTransform, false);
				m_cells.Add(cell);
				cell.Configure(scores[i], i);
			}
		}
	}

	private void GetLeaderboardError()
	{
	}

	public void OnBackClicked()
	{
		CleanUp();

		Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(SFX_BACK);

		gameObject.SetActive(false);
	}

	public void CleanUp()
	{
		foreach (RankingCell cell in m_cells)
		{
			Destroy(cell.gameObject);
		}
		m_cells.Clear();
	}

	public void PlayAudioClip(string name)
	{
		Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(name);
	}

	#region LeaderboardServer.IDelegate

	public void LeaderboardSuccess(List<HighScoreObject> scores)
	{
		GotLeaderboard(scores);
	}

	public void LeaderboardFail(Hashtable error)
	{
		GetLeaderboardError();
	}

	#endregion
}
