/*
 * Destroys any object tagged Ball that enters this 2D trigger.
 */
using UnityEngine;

public class SplashCollider : MonoBehaviour
{
    public SplashCollider() { }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.tag == "Ball")
        {
            Destroy(other.gameObject);
        }
    }
}
