/*
 * Treats any Shape entering this trigger as if it had been clicked by calling its OnMouseDown;
 * other colliders are ignored.
 */
using UnityEngine;

public class FunnelCollision : MonoBehaviour
{
	[SerializeField] private GameObject m_VFX;

	private void OnTriggerEnter2D( Collider2D other )
	{
		Shape shape = other.gameObject.GetComponent<Shape>();
		if( shape )
		{
			shape.OnMouseDown();
		}
	}
}
