/*
 * Shows frame time and frames per second in a TextMeshPro label: Update keeps a smoothed frame
 * time, and OnGUI turns it into current, minimum, maximum and average readings, refreshing the
 * label on every seventh OnGUI call.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class FPSCounter : MonoBehaviour {

	private float m_deltaTime = 0.0f;
	/// <summary>
	/// Starts at 400, above the 120 cap, so the first reading always replaces it.
	/// </summary>
	private float m_minFPS = 400.0f;
	private float m_maxFPS = 0.0f;
	private float m_avgFPS = 0.0f;
	private int m_counter = 0;
	private int DisplayEveryFrames = 6;

	int m_updateFrameCounter = 0;

	[SerializeField]
	private TextMeshProUGUI m_fpsText;

	void Update()
	{
		// Moves the smoothed value 10% toward the latest frame time, e.g. 0.020 and a 0.010 frame
		// give 0.019.
		m_deltaTime += ( Time.deltaTime - m_deltaTime ) * 0.1f;
	}
	
	void OnGUI()
	{
		m_counter++;

		float msec = m_deltaTime * 1000.0f;
		float fps = 1.0f / m_deltaTime;


		if ( fps > 120.0f ) {
			fps = 120.0f;
		}

		if ( fps < m_minFPS ) {
			m_minFPS = fps;
		}

		if ( fps > m_maxFPS ) {
			m_maxFPS = fps;
		}

		// Running mean over OnGUI calls; Unity can call OnGUI more than once per frame, so calls,
		// not frames, are counted.
		m_avgFPS = ( m_avgFPS * ( m_counter - 1 ) + fps ) / m_counter;

		if ( m_updateFrameCounter < DisplayEveryFrames ) {
			++m_updateFrameCounter;
		} else {
			m_updateFrameCounter = 0;


			m_fpsText.text = string.Format ( "{0:0.0} ms (now:{1:0.} min:{2:0.} max:{3:0.} avg: {4:0.} fps)", msec, fps, m_minFPS, m_maxFPS, m_avgFPS );
		}
	}
}
