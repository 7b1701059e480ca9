/*
 * Destroys each Ball whose collider leaves this trigger, clearing balls that fall out of play.
 */
using UnityEngine;

public class BallOffScreen : MonoBehaviour
{
    private void OnTriggerExit2D(Collider2D other)
    {
        Ball ball = other.gameObject.GetComponent<Ball>();

        if (ball)
        {
            Destroy(ball.gameObject);
        }
    }
}
