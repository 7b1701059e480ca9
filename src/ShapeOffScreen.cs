/*
 * Kills a Shape when its collider leaves this trigger on the upper side; shapes exiting below the
 * trigger's position are left alone.
 */
using UnityEngine;

public class ShapeOffScreen : MonoBehaviour
{
    public ShapeOffScreen() { }
    private void OnTriggerExit2D(Collider2D other)
    {
        Shape shape = other.gameObject.GetComponent<Shape>();
        if (shape)
        {
            Vector3 dir = (other.gameObject.transform.position - base.gameObject.transform.position).normalized;
            if(dir.y > 0)
            {
                shape.KillShape();
            }
        }
    }
}
