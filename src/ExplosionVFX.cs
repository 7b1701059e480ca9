/*
 * An expanding blast that pushes nearby rigidbodies. Initialize turns an area into a base radius,
 * schedules self-destruction after the lifetime and plays a sound. Update grows the scale from
 * that radius toward radius plus deltaSize over the lifetime, and each body staying in the trigger
 * gets an impulse that falls off with squared distance.
 */
using UnityEngine;
using Core.Audio;
using Core.Utils;

[RequireComponent( typeof( CircleCollider2D ) )]
public class ExplosionVFX : BaseBehaviour
{
	private const string BOMB_SFX = "BombSFX";

	private float		m_force;
	private float		m_lifeTime;
	private float		m_area;
	private float       m_radius;
	private float 		m_timer; 
	private Vector3 	m_initialScale;
	private Vector3		m_targetScale;

	public void Initialize( float deltaSize, float lifeTime, float force, float area )
	{
		// Clamping to Epsilon keeps the division in Update off zero; the Invoke below still uses
		// the raw lifeTime.
		m_lifeTime = Mathf.Max( lifeTime, Mathf.Epsilon );
		m_area = area;
		// Radius is half the side of a square of that area, e.g. area 5000 gives sqrt 70.7 and
		// radius about 35.4.
		m_radius = Mathf.Sqrt( m_area ) * 0.5f;
		m_force = force * m_radius;

		m_initialScale = Vector3.one * m_radius;
		m_targetScale = m_initialScale + Vector3.one * deltaSize;

		Invoke( delegate { Die(); }, lifeTime );

		AudioManager.Instance.PlayOneShot( BOMB_SFX, 2 );
	}

	protected override void Update()
	{
		transform.localScale = Vector3.Lerp( m_initialScale, m_targetScale, m_timer / m_lifeTime );
		m_timer += Time.deltaTime;
	}

	private void Die()
	{
		Destroy( this.gameObject );
	}

	private void OnTriggerStay2D( Collider2D other )
	{		
		var body = other.gameObject.GetComponent<Rigidbody2D>();
		if( body != null )
		{
			// The offset is multiplied by the current x scale, so the same world offset counts as
			// farther as the blast grows.
			Vector2 direction = ( body.transform.position - transform.position ) * transform.localScale.x;

			// Flooring distance at m_radius caps the impulse at m_force times mass near the
			// centre; beyond that it is m_force*mass*(radius/distance)².
			var distance = Mathf.Max( direction.magnitude, m_radius );

			direction.Normalize();

			var forceAmount = m_force * body.mass * m_radius * m_radius;
			forceAmount /= distance * distance;

			body.AddForce( direction * forceAmount, ForceMode2D.Impulse );
		}
	}
}
