/*
 * Start runs as a coroutine that instantiates the ball prefab under this object's parent at once,
 * then again after every m_waitTime seconds, without end.
 */
using Core.Utils;
using UnityEngine;

using System.Collections;

public class SplashSpawner : BaseBehaviour
{
    [SerializeField]
    private GameObject m_balls;

    [SerializeField]
    private float m_waitTime = 4.0f;

    public SplashSpawner () {}

    IEnumerator Start ()
    {
        while(true)
        {
            Instantiate(m_balls, transform.parent);

            yield return new WaitForSeconds(m_waitTime);
        }
    }
}
