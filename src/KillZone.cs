/*
 * Removes objects leaving its trigger: a Ball is destroyed, otherwise a Shape is killed via
 * KillShape, and anything else is left alone.
 */
using UnityEngine;

public class KillZone : MonoBehaviour
{
	private void OnTriggerExit2D( Collider2D other )
	{
		Ball ball = other.gameObject.GetComponent<Ball>();
		if( ball )
		{
			Destroy( ball.gameObject );
		}
		else
		{
			Shape shape = other.gameObject.GetComponent<Shape>();
			if( shape )
			{
				shape.KillShape();
			}
		}
	}
}
