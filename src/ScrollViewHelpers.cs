/*
 * Animates a ScrollRect's content to a target local position. Each ScrollTo call records the
 * current position as the start, zeroes the velocity and resets the lerp parameter. Update then
 * moves the content along a straight line each frame until the parameter reaches 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewHelpers : MonoBehaviour
{
	[SerializeField] private ScrollRect m_scrollView;

	private Vector2 m_scrollToStartPos;
	private Vector2 m_scrollToEndPos;

	[SerializeField] private float m_scrollToSpeedFactor = 8.0f;
	private float m_scrollToLerpTime;
	private bool m_scrollingToPos = false;

	protected void Update()
	{
		if (m_scrollingToPos == true)
		{
			// With the default factor of 8 the move takes about 0.125 seconds, whatever the
			// distance.
			m_scrollToLerpTime += Time.deltaTime * m_scrollToSpeedFactor;

            // Clamping makes the last frame land exactly on the target before scrolling stops.
            if (m_scrollToLerpTime >= 1.0f)
			{
				m_scrollToLerpTime = 1.0f;
				m_scrollingToPos = false;
			}
			Vector3 temp = m_scrollView.content.localPosition;
			Vector2 scrollPos = Vector2.Lerp(m_scrollToStartPos, m_scrollToEndPos, m_scrollToLerpTime);
			m_scrollView.content.localPosition = scrollPos;
		}
	}

	void ScrollToPositionBegin()
	{
		// Calculate the start scroll position
		m_scrollToStartPos = m_scrollView.content.localPosition;

		// Start scrolling.
		m_scrollingToPos = true;

		// Setup the content spacing lerp variables.
		m_scrollToLerpTime = 0.0f;

		// Make sure we do not have any momentum left whilst scrolling
		m_scrollView.velocity = Vector2.zero;
	}

	public void ScrollToPosition(Vector2 toPos)
	{
		ScrollToPositionBegin();
		m_scrollToEndPos = toPos;
	}

	public void ScrollToPositionX(float toXPos)
	{
		ScrollToPositionBegin();
		// Only x changes, and y stays at its value from the moment of the call.
		m_scrollToEndPos = new Vector2(toXPos, m_scrollView.content.localPosition.y);
	}

	public void ScrollToPositionY(float toYPos)
	{
		ScrollToPositionBegin();
		m_scrollToEndPos = new Vector2(m_scrollView.content.localPosition.x, toYPos);
	}

	private Vector2 GetContentOffset()
	{
		return m_scrollView.content.localPosition;
	}

	public bool GetScrollingToPos()
	{
		return m_scrollingToPos;
	}

	public void StopScrolling()
	{
		// The content stays wherever the last frame put it.
		m_scrollingToPos = false;
	}
}
