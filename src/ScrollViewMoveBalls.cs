/*
 * Each frame, pushes every child Ball against the change in the scroll view's velocity since the
 * last frame.
 */
using UnityEngine;

public class ScrollViewMoveBalls : MonoBehaviour
{
    [SerializeField] private UnityEngine.UI.ScrollRect m_scrollView;

    private const float SCROLL_VELOCITY_SCALE = 0.001f;

    private Ball[] m_allChildBalls;
    private Vector2 previousVelocity = Vector2.zero;

    protected void Update()
    {
        // Children are gathered once, on the first Update; balls added later never receive deltas.
        if (m_allChildBalls == null)
            GetAllChildBalls();

        Vector2 velocity = m_scrollView.velocity;

        // Velocity rising from (0,0) to (0,500) gives a delta of (0,-0.5).
        Vector2 delta = -(velocity - previousVelocity) * SCROLL_VELOCITY_SCALE;

        previousVelocity = velocity;

        foreach (Ball ball in m_allChildBalls)
        {
            ball.AddVelocity2D(delta);
        }
    }

    private void GetAllChildBalls()
    {
        m_allChildBalls = GetComponentsInChildren<Ball>();
    }
}
