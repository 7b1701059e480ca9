using UnityEngine;

public class KillZone : MonoBehaviour
{
	private void OnTriggerExit2D( Collider2D other )
	{
		Ball ball = other.gameObject.GetComponent<Ball>();
		if( (bool)ball )
		{
			Destroy( ball.gameObject );
		}
		else
		{
			Shape shape = other.gameObject.GetComponent<Shape>();
			if( (bool)shape )
			{
				shape.KillShape();
			}
		}
	}
}
