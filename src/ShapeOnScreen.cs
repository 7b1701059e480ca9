/*
 * Declares a 2D trigger-enter callback whose body runs no statements.
 */
using UnityEngine;

public class ShapeOnScreen : MonoBehaviour
{
    public ShapeOnScreen () {
    
    }

    void OnTriggerEnter2D (Collider2D other)
    {
    
    }
}
