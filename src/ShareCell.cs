/*
 * A card of the share-moment popup: the screenshot of the moment and the score. Pressed, it asks
 * the popup to share it, which captures the part of the card that is posted.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareCell : MonoBehaviour
{
	[SerializeField] private RawImage m_screenShot;
	[SerializeField] private Text m_score;
	[SerializeField] private RectTransform m_partToRender;

	private PopupShareMoment m_popup;
	private int m_index;

	public void Init(PopupShareMoment popup, int index, Texture2D screenShot, int score, string shareLink)
	{
		m_popup = popup;
		m_index = index;
		m_screenShot.texture = screenShot;
		m_score.text = score.ToString();
	}

	public void OnPressed()
	{
		m_popup.PressedCell(m_index);
	}

	public RectTransform PartOfCellToBeRendered()
	{
		return m_partToRender;
	}
}
