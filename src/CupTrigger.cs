/*
 * Paired trigger volumes that track balls entering and leaving a cup. An entry trigger
 * (m_isExitTrigger false) reacts only to enters, and an exit trigger reacts only to exits. Each
 * crossing by a Ball moves it to m_toBallLayer and updates the cup's count, and in 2D it also
 * notifies the Ball.
 */
using UnityEngine;
using Core.Utils;

/// <summary>
/// Used to activate ball physics only when Ball or Shape is inside the cup.
/// (Keeps the game running fast.)
/// </summary>
public class CupTrigger : BaseBehaviour
{
    [SerializeField] private Cup m_cup;
    [SerializeField] private bool m_isExitTrigger;
    [SerializeField, Layer] private int m_toBallLayer;

    [SerializeField, Layer] private int m_toShapeLayer;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!m_isExitTrigger)
        {
            // Handling is decided by tag, so a ball without the "Ball" tag is never counted.
            if (other.tag == "Ball")
            {
            	other.gameObject.layer = m_toBallLayer;
                m_cup.AddBall();

                Ball ball = other.gameObject.GetComponent<Ball>();

                if( ball )
                {
                    ball.InTheCup();
                }
            }

            if(other.tag == "Shape")
            {
				// The dot of the trigger's local up with the direction to the shape is positive
				// only when the shape's centre lies on the up side, for example above an unrotated
				// trigger.
				Vector3 forward = transform.rotation * Vector3.up;
                Vector3 v = ( other.transform.position - transform.position ).normalized;
                float dotProduct = Vector3.Dot( forward, v);

                if ( dotProduct > 0 )
                {
                    other.gameObject.layer = m_toShapeLayer;
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (m_isExitTrigger)
        {
            if (other.tag == "Ball")
            {
	            other.gameObject.layer = m_toBallLayer;
                m_cup.RemoveBall();

                Ball ball = other.gameObject.GetComponent<Ball>();

                if( ball )
                {
                    ball.OutOfTheCup();
                }
            }

            if(other.tag == "Shape")
            {
                other.gameObject.layer = m_toShapeLayer;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // AR version for the "Ball Hole"
        if (!m_isExitTrigger)
        {
            // The 3D path updates the count and layer but makes no Ball callbacks.
            if (other.tag == "Ball")
            {
                other.gameObject.layer = m_toBallLayer;
                m_cup.AddBall();
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (m_isExitTrigger)
        {
            if (other.tag == "Ball")
            {
                m_cup.RemoveBall();
                other.gameObject.layer = m_toBallLayer;
            }
        }
    }
}
