/*
 * Popup that fills its text fields on Start with saved integers: the best rank and the top 5, top
 * 10, top 100 and top 1000 counts.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Utils;

public class PopupDailyChallengeHistory : PopupBase
{
    #region CONSTS

    public const string PREFAB_NAME = "Prefabs/Popups/PopupDailyChallengeHistory";

    #endregion

	#region MEMBERS

	[SerializeField]
	private Text m_bestRank;
	[SerializeField]
	private Text m_top5;
	[SerializeField]
	private Text m_top10;
	[SerializeField]
	private Text m_top100;
	[SerializeField]
	private Text m_top1000;

	#endregion

	#region START

	protected override void Start()
    {
        base.Start();

		// -1 is the fallback for a missing key, and each field shows a dash for -1 instead of a
		// number. For example, a stored best_rank of 42 shows "42", and an absent one shows "-".
		int bestPosition = SaveDataManager.GetInt("best_rank", -1);
		m_bestRank.text = bestPosition!=-1 ? bestPosition.ToString() : "-";

		int top5Count = SaveDataManager.GetInt("top_5", -1);
		m_top5.text = top5Count!=-1 ? top5Count.ToString() : "-";

		int top10Count = SaveDataManager.GetInt("top_10", -1);
		m_top10.text = top10Count!=-1 ? top10Count.ToString() : "-";

		int top100Count = SaveDataManager.GetInt("top_100", -1);
		m_top100.text = top100Count!=-1 ? top100Count.ToString() : "-";

		int top1000Count = SaveDataManager.GetInt("top_1000", -1);
		m_top1000.text = top1000Count!=-1 ? top1000Count.ToString() : "-";
    }

    #endregion

    #region PUBLIC METHODS

    public void ClosePopup()
    {
        Close();
    }

    #endregion
}
