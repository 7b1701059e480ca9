/*
 * The stars a finished level shows, each an animation that tells the widget when it has played;
 * the widget is animating from when it shows until its last star has finished.
 */
using Core.Utils;
using UnityEngine;

public class StarsWidget : BaseBehaviour
{
	[SerializeField]
	private StarAnimation[] m_stars;

	private int m_starsFinished;

	protected override void OnEnable()
	{
		base.OnEnable();
		m_starsFinished = 0;
	}

	public void OnStarFinished(int starID)
	{
		m_starsFinished = Mathf.Max(m_starsFinished, starID + 1);
	}

	public bool IsAnimating()
	{
		return m_starsFinished < m_stars.Length;
	}
}
