/*
 * Sends the level-finished event once, the first time an object tagged Cup enters its 2D or 3D
 * trigger; m_hasTriggered is never reset, so later entries do nothing.
 */
using UnityEngine;

public class Finish : MonoBehaviour
{
	private bool m_hasTriggered = false;

	private void OnTriggerEnter2D( Collider2D other )
	{
		if( other.tag == "Cup" )
		{
			if( !m_hasTriggered )
			{
				GameplayEvents.SendLevelFinishedEvent();

				m_hasTriggered = true;
			}
		}
	}

	private void OnTriggerEnter( Collider other )
	{
		if( other.tag == "Cup" )
		{
			if( !m_hasTriggered )
			{
				GameplayEvents.SendLevelFinishedEvent();

				m_hasTriggered = true;
			}
		}
	}
}
