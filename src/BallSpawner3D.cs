/*
 * At Start, spawns m_numBalls copies of m_ball as children, each at a random local position inside
 * a box of size m_area centred on this transform.
 */
using Core.Utils;
using UnityEngine;

public class BallSpawner3D : BaseBehaviour
{
    [SerializeField]
    private GameObject m_ball;
    [SerializeField]
    private int m_numBalls;

    [SerializeField]
    private Vector3 m_area;

    protected override void Start()
    {
        // Spawn the balls
        for (int i = 0; i < m_numBalls; i++)
        {
            // Spawn the ball
            GameObject newBall = Instantiate<GameObject>(m_ball);

            // Reparent the ball
            newBall.transform.SetParent(transform, false);

            // Create a random position
            Vector3 spawnPosition = Vector3.zero;
            // Each axis ranges over half the area on either side of the centre. For example,
            // m_area (2, 4, 0) gives x in -1..1, y in -2..2 and z always 0.
            spawnPosition.x = UnityEngine.Random.Range(-m_area.x * 0.5f, m_area.x * 0.5f);
            spawnPosition.y = UnityEngine.Random.Range(-m_area.y * 0.5f, m_area.y * 0.5f);
            spawnPosition.z = UnityEngine.Random.Range(-m_area.z * 0.5f, m_area.z * 0.5f);
            newBall.transform.localPosition = spawnPosition;
        }
    }
}
