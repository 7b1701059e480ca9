/*
 * Moves the camera vertically, with x and z pinned to zero. In normal play it eases toward the
 * cup, optionally never below a minimum height. LerpToPosition runs a timed, curve-shaped move to
 * a given height, fires a callback near the end and then switches to following the cup. In endless
 * mode the camera scrolls downward at a speed that rises over time, and drops faster only when the
 * cup is lower. Orthographic size is raised for screens taller than the design ratio. Sound volume
 * is scaled by an object's vertical distance from the camera.
 */
using UnityEngine;

public class CameraTracker : Core.Utils.BaseBehaviour
{
    /// <summary>
    /// Within 3 units vertically of the camera a sound plays at full volume; beyond 9 units it is
    /// silent.
    /// </summary>
    private const float AUDIO_MAX_VOLUME_RANGE = 3.0f;
    private const float AUDIO_VOLUME_DROPOFF_RANGE = 9.0f;

    private const float BASE_CANVAS_SIZE_X = 1242;
    private const float BASE_CANVAS_SIZE_Y = 2208;
    private const float BASE_ORTHOGRAPHIC_SIZE = 8.2f;
    /// <summary>
    /// Orthographic units added for each unit of aspect ratio above the 2208/1242 design ratio.
    /// </summary>
    private const float RATIO_DIFF_TO_ORTH_SIZE_FACTOR = 4.644f;

    [SerializeField]
    private float m_timeTakenToLerp = 2.0f;

    [Range(0, 1)]
    [SerializeField]
    private float m_endingPercentShowStarWidget = 0.9f;

    [SerializeField]
    private float m_heightToAddAdditionTime = 1000.0f;

    [SerializeField]
    private float m_additionalTime = 1.0f;

    [SerializeField]
    private float m_maxLerpTime = 10.0f;

    [SerializeField]
    private float m_minChallengeCameraHeight;

    [SerializeField]
    private AnimationCurve m_curve;

    [SerializeField]
    private float m_tallScreenCameraSize = 10.0f;

    [SerializeField]
    private GameObject m_offScreen;

    [SerializeField]
    private GameObject m_onScreen;

    [SerializeField]
    private Camera m_camera;

    [SerializeField]
    private float m_endlessCamMoveStartSpeed;
    [SerializeField]
    private float m_endlessCamAcceleration;
    [SerializeField]
    private float m_endlessCamMoveMaxSpeed;

    private Arena m_arena;
    private bool m_endless;
    private bool m_followCup;
    private bool m_lerpToPosition;
    private Vector3 m_startPos;
    private Vector3 m_endPos;
    private float m_timeStarted;
    private System.Action m_callback;
    private float m_completeTime;


    /// <summary>
    /// Current downward scroll speed in endless mode; SetArena resets it to the start speed.
    /// </summary>
    private float m_endlessMoveSpeed;

    protected override void Awake()
    {
        base.Awake();
        float ratio = (float)Screen.height / (float)Screen.width;

        // Height/width above 1.8 counts as a tall screen. A 16:9 screen (about 1.78) keeps its
        // size; a 19.5:9 screen (about 2.17) uses m_tallScreenCameraSize.
        if (ratio > 1.8f)
        {
            this.GetComponent<Camera>().orthographicSize = m_tallScreenCameraSize;
        }
    }

    public void SetArena(Arena arena)
    {
        m_arena = arena;
        m_endlessMoveSpeed = m_endlessCamMoveStartSpeed;
    }

    public void SetEndless (bool endless)
    {
        m_endless = endless;
    }

    public void SetFollow(bool follow) {
        m_followCup = follow;
    }

    public void SetLerpToPosition(bool lerp)
    {
        m_lerpToPosition = lerp;
    }

    public void SetOffScreenEnabled(bool enabled)
    {
        if (m_offScreen)
        {
            m_offScreen.SetActive(enabled);
        }
    }

    public void SetOnScreenEnabled(bool enabled)
    {
        if (m_onScreen)
        {
            m_onScreen.SetActive(enabled);    
        }
    }

    public void LerpToPosition(Vector3 pos, System.Action callBack)
    {
        // Need to set the camera lerp so it hits the target under or at the same time as the whiteout.
        // Take into account the amount of time it has to travel.
        // Default is 2 seconds.
        m_completeTime = m_timeTakenToLerp;

        float extraHeight = pos.y - m_heightToAddAdditionTime;

        // With the defaults and a target y of 2500, the extra height is 1500. The loop runs for
        // 1500 and then 500, adding 1 second each time, so the lerp takes 4 seconds before the
        // clamp to m_maxLerpTime.
        while(extraHeight > 0) {
            m_completeTime += m_additionalTime;

            extraHeight -= m_heightToAddAdditionTime;
        }

        m_completeTime = Mathf.Clamp(m_completeTime, 0, m_maxLerpTime);

        m_callback = callBack;

        // The lerp always starts from y = 0, not from where the camera is now.
        m_startPos = new Vector3(0, 0, 0);
        m_endPos = pos;
        m_timeStarted = Time.time;
        // The timed lerp only runs outside endless mode and while m_followCup is false; LateUpdate
        // checks both.
        m_lerpToPosition = true;
    }

    public void SnapToCup()
    {
        Vector3 cupPosition = m_arena.cup.transform.position;
        cupPosition.x = 0;
        cupPosition.z = 0;

        this.transform.position = cupPosition;
    }

    public bool GetLerping()
    {
        return m_lerpToPosition;
    }

    private void AdjustCameraOrthographicSizeForDeviceResolution()
    {
        float currentDeviceAspectRatio = (float)Screen.height / (float)Screen.width;

        float baseDesignAspectRatio = BASE_CANVAS_SIZE_Y / BASE_CANVAS_SIZE_X;
        float adjustedOrthographicSize = BASE_ORTHOGRAPHIC_SIZE;

        // Only taller screens grow. For a 2436 x 1125 screen the ratio is about 2.165, 0.388 above
        // the design ratio of about 1.778; multiplied by 4.644 that adds about 1.8, giving a size
        // of about 10.0.
        if (currentDeviceAspectRatio > baseDesignAspectRatio)
        {
            float aspectHeightDiff = currentDeviceAspectRatio - baseDesignAspectRatio;
            float calculatedOrthograhpicSize = aspectHeightDiff * RATIO_DIFF_TO_ORTH_SIZE_FACTOR;
            adjustedOrthographicSize += calculatedOrthograhpicSize;
        }

        m_camera.orthographicSize = adjustedOrthographicSize;
    }


    private void LateUpdate()
    {
        if (m_arena != null)
        {
            if (m_endless)
            {
                // Each frame the camera moves 10% of the way toward the cup.
                Vector3 desiredPos = Vector3.Lerp(transform.position, m_arena.cup.transform.position, 0.1f);

                Vector3 pos;
                // The camera first scrolls down by the current speed.
                transform.position = pos = transform.position - new Vector3(0, m_endlessMoveSpeed, 0) * Time.deltaTime;

                // The lower of the two positions wins, so in endless mode the camera never moves
                // up; it only drops faster when the cup is further down.
                desiredPos = (desiredPos.y < pos.y) ? desiredPos : pos;

                desiredPos.x = 0;
                desiredPos.z = 0;

                pos = transform.position;

                float diff = pos.y - desiredPos.y;

                // Don't move the camera if the difference is only slight.
                if (diff > 0.01f || diff < -0.01f)
                {
                    transform.position = desiredPos;
                }

                m_endlessMoveSpeed = Mathf.Min(m_endlessMoveSpeed + (m_endlessCamAcceleration * Time.deltaTime), m_endlessCamMoveMaxSpeed);
            }
            else
            {
                Vector3 desiredPos = Vector3.Lerp(transform.position, m_arena.cup.transform.position, 0.1f);

                desiredPos.x = 0;

                if (m_followCup) {
                    // While following in a challenge, the camera never goes below the minimum
                    // challenge height.
                    desiredPos.y = Mathf.Max(desiredPos.y, m_minChallengeCameraHeight);
                }

                desiredPos.z = 0;

                float diff = transform.position.y - desiredPos.y;

                // Don't move the camera if the difference is only slight.
                if (diff > 0.01f || diff < -0.01f)
                {
                    transform.position = desiredPos;
                }

                if (m_lerpToPosition && !m_followCup)
                {
                    float timeNow = Time.time - m_timeStarted;
                    float percentage = timeNow / m_completeTime;

                    // The timed lerp overrides the follow position written above. The curve maps
                    // elapsed time to progress between the start and end heights.
                    transform.position = new Vector3(0, Mathf.Lerp(m_startPos.y, m_endPos.y, m_curve.Evaluate(percentage)), 0);

                    if (percentage >= 1.0f)
                    {
                        if (m_callback != null)
                        {
                            m_callback();
                            m_callback = null;
                        }

                        // Once the lerp is done, the camera goes back to following the cup, which
                        // also stops this branch from running again.
                        m_followCup = true;
                        m_lerpToPosition = false;
                    }

                    // The callback is cleared after it fires at this threshold, so later frames do
                    // not call it again.
                    if (percentage >= m_endingPercentShowStarWidget)
                    {
                        if (m_callback != null)
                        {
                            m_callback();
                            m_callback = null;
                        }
                    }
                }
            }
        }
    }

    public float AudioDistanceAttenuation(Vector3 objectPosition)
    {
        float distance = Mathf.Abs(objectPosition.y - transform.position.y);
        float value;

        if (distance < AUDIO_MAX_VOLUME_RANGE)
        {
            value = 1.0f;
        }
        else if (distance > AUDIO_VOLUME_DROPOFF_RANGE)
        {
            value = 0.0f;
        }
        else
        {
            // Linear falloff between the two ranges: at a distance of 6 the volume is (9 - 6) / (9
            // - 3) = 0.5.
            value = (AUDIO_VOLUME_DROPOFF_RANGE - distance) / (AUDIO_VOLUME_DROPOFF_RANGE - AUDIO_MAX_VOLUME_RANGE);
        }

        return value;
    }
}
