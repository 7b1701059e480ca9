/*
 * Cup behaviour that tracks how many balls are inside, plays tiered glass-impact sounds with
 * haptics, runs a timed lid, and switches low gravity on and off for itself and its child balls.
 * Awake caches the Rigidbody2D defaults and treats a missing body as AR mode. It then subscribes
 * to settings updates and applies them at once, so the centre of mass is set from the current
 * difficulty. Collisions from 2D and 3D physics feed one shared routine that maps impact speed to
 * one of five sound tiers. The lid needs ActivateLid before StartLidTimer, because only
 * ActivateLid fetches the animator that the timer uses.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core.Audio;
using Core.Utils;
using TMPro;
using Evrario.Utils;

/// <summary>
/// Script to hold metadata for each cup.
/// Cup shape and position is set in the editor.
/// </summary>
public class Cup : Core.Utils.BaseBehaviour
{
    private const float DEBOUNCE_TIMEOUT = 0.1f;

    private const float MIN_IMPACT_FOR_CUP_SFX = 2f;
    private const float MAX_IMPACT_FOR_CUP_SFX = 8f;

    /// <summary>
    /// Bitmask of every layer except 2, 10 and 11, so the raycast in OnMouseDown ignores colliders
    /// on those three.
    /// </summary>
    private const int LAYER_MASK_EXCLUDING_CUP = ~((1 << 2) | (1 << 10) | (1 << 11));

    private const float LID_DEACTIVATION_DURATION = 0.5f;

    private const string LID_DISAPPEARS_ANIM = "LidDisappears";
    private const string LID_DISAPPEARS_SOUND = "cupLidDisappears";

    private const float SLOMO_GRAVITY_SCALE = 0.1f;
    private const float SLOMO_LINEAR_DRAG = 0.5f;

    private const string SLOMO_STARTS_SFX = "lowGravityStart";
    private const string SLOMO_ENDS_SFX = "lowGravityEnd";

    //  Sound defs

    private const int NUMBER_OF_IMPACT_LEVELS = 5;
    private const int HIGH_HAPTIC_IMPACT_LEVEL = 4;
    private const int LOW_HAPTIC_IMPACT_LEVEL = 2;
    private const int NUM_COLLISION_SFX_PER_IMPACT_LEVEL = 3;

    public string Identifier { get { return m_identifier; } }

    [SerializeField] private string m_identifier;
	[SerializeField] private DravoviaInventoryItemAccessor m_itemDetails;
    [SerializeField] private GameObject m_lid;
    [SerializeField] private Vector2 m_centerOfMass;

    /// <summary>
    /// Changed by CupTrigger through AddBall and RemoveBall as balls cross its triggers; it is not
    /// clamped, and SetNumBallsInCup overwrites it.
    /// </summary>
    private int m_ballsInCup;
    /// <summary>
    /// Starts at 0, so PlaySoundWithDebounce plays nothing during the first 0.1 s after level load.
    /// </summary>
    private float m_timeOfLastSFX;
    private Animator m_lidAnimator;
    private Rigidbody2D m_rigidBody2D;
    /// <summary>
    /// Captured in Awake so CancelLowGravity can restore the values from before slow motion.
    /// </summary>
    private float m_defaultGravityScale;
    private float m_defaultLinearDrag;
    private BallSpawner m_ballSpawner;
    private Collider2D[] m_lidColliders;

    private DravoviaServerObjects.DravoviaGameSettings m_settings;
    private bool m_isAR = false;

    /// <summary>
    /// Five rows, one per impact level, each with three variants; the sizes match
    /// NUMBER_OF_IMPACT_LEVELS and NUM_COLLISION_SFX_PER_IMPACT_LEVEL.
    /// </summary>
    string[ , ] glassCollisionSFX = new string[ ,]
    {
        { "glassHit1A", "glassHit1B", "glassHit1C" },
        { "glassHit2A", "glassHit2B", "glassHit2C" },
        { "glassHit3A", "glassHit3B", "glassHit3C" },
        { "glassHit4A", "glassHit4B", "glassHit4C" },
        { "glassHit5A", "glassHit5B", "glassHit5C" },
    };

    protected override void Awake ()
    {
        m_rigidBody2D = GetComponent<Rigidbody2D>();
        
        if (m_rigidBody2D)
        {
            m_defaultGravityScale = m_rigidBody2D.gravityScale;
            m_defaultLinearDrag = m_rigidBody2D.drag;
        }

        // AR cups carry no Rigidbody2D, and this flag keeps SetCenterOfMass from touching a
        // missing body.
        m_isAR = m_rigidBody2D == null;

        // Reads m_lid directly, so the lid reference must be assigned before Awake runs.
        m_lidColliders = m_lid.GetComponentsInChildren<Collider2D>();

        EvrarioEvents.GameSettingsUpdated += HandleRecievedGameSettings;
        // Called once here so the settings and centre of mass are in place before any update event
        // arrives.
        HandleRecievedGameSettings();
    }

    protected override void OnDestroy ()
    {
        base.OnDestroy();
        // Unsubscribing keeps the static event from calling into a destroyed cup.
        EvrarioEvents.GameSettingsUpdated -= HandleRecievedGameSettings;
    }

    private void HandleRecievedGameSettings()
    {
        m_settings = DravoviaGameSettingsManager.Instance.GetGameSettings();
        SetCenterOfMass();
    }

    public void SetNumBallsInCup(int num)
    {
        m_ballsInCup = num;
    }
    
    public void Configure(Transform ballSpawnPoint)
    {
        m_ballSpawner = GetComponentInChildren<BallSpawner>();

        if (m_ballSpawner)
        {
            m_ballSpawner.Configure(ballSpawnPoint);
        }
    }

    private void SetCenterOfMass()
    {
        if (!m_isAR)
        {
            // Skipped only when the level is endless, is a daily challenge, and the
            // challenge-settings flag is off; every other combination applies the difficulty's
            // centre of gravity.
            if (!LevelManager.Instance.IsCurrentLevelEndless() || !LevelManager.Instance.IsDailyChallenge() || m_settings.difficultySettings.difficultyUseChallengeSettingsInEndless)
            {
                int level = LevelManager.Instance.CurrentDifficultyLevel();

                Vector3 c = Vector3.zero;
                // Only y comes from the settings and x stays 0, so a centreOfGravity of -0.5 gives
                // a centerOfMass of (0, -0.5) in local space.
                c.y = m_settings.difficultySettings.difficultyLevels[level].centreOfGravity;
                m_rigidBody2D.centerOfMass = (Vector2)c;
            }
        }
    }

    protected override void Update ()
    {
        base.Update();
    }

    public BallSpawner GetBallSpawner()
    {
        return m_ballSpawner;
    }

    public DravoviaInventoryItemAccessor GetDetails()
    {
        return m_itemDetails;
    }

    public int GetNumBallsInCup()
    {
        return m_ballsInCup;
    }

    public void AddBall()
    {
        m_ballsInCup++;
    }

    public void RemoveBall()
    {
        m_ballsInCup--;
    }

	public int GetProduct()
	{
        return -1;
	}

	public CupProductDetails GetCupProductDetails()
	{
        return null;
	}

    private void OnCollisionEnter2D( Collision2D col )
    {
        // collisions with other balls should not make sound. 
        if ( col.gameObject.GetComponent<Ball>() != null )
        {
            return;
        }

        float mag = col.relativeVelocity.magnitude;

        CollisionSFX( mag );
    }

    // you get 3 dimensions for collision velocity instead of 2, so scale it down
    private void OnCollisionEnter( Collision col )
    {
        // collisions with other balls should not make sound. 
        if ( col.gameObject.GetComponent<Ball>() != null )
        {
            return;
        }

        float mag = col.relativeVelocity.magnitude * 0.6f;

        CollisionSFX( mag );
    }

    private void CollisionSFX( float mag )
    {
        if ( mag < MIN_IMPACT_FOR_CUP_SFX )
        {
            return;
        }

        // Maps the speed range 2–8 onto levels 0–4: mag 5 gives 5*(3/6)=2.5, truncated to 2 (light
        // haptic), while mag 8 gives 5 and is clamped below.
        int impactLevel = (int)( NUMBER_OF_IMPACT_LEVELS * ( mag - MIN_IMPACT_FOR_CUP_SFX ) / ( MAX_IMPACT_FOR_CUP_SFX - MIN_IMPACT_FOR_CUP_SFX ) );

        // don't over index, while also not considering any collision beneath the floor division to be higher
        if ( impactLevel >= NUMBER_OF_IMPACT_LEVELS )
        {
            impactLevel = NUMBER_OF_IMPACT_LEVELS - 1;
        }

        // pick which random variant at random
        string sfx = glassCollisionSFX[ impactLevel, UnityEngine.Random.Range( 0, NUM_COLLISION_SFX_PER_IMPACT_LEVEL ) ];

        AudioManager.Instance.PlayOneShot( sfx, 3 );

            // Levels 0 and 1 give sound only, levels 2 and 3 add a light haptic, and level 4 adds
            // a medium one.
            if ( impactLevel >= HIGH_HAPTIC_IMPACT_LEVEL )
            {
                HapticFeedbackManager.MEDIUM_IMPACT_HAPTIC.Trigger();
            }
            else if ( impactLevel >= LOW_HAPTIC_IMPACT_LEVEL )
            {
                HapticFeedbackManager.LIGHT_IMPACT_HAPTIC.Trigger();
            }
    }
    
    //  Sound management logic
    //  ======================

    private void PlaySoundWithDebounce(string sfxName)
    {
        // Plays at most one sound per 0.1 s window for each cup.
        if (Time.timeSinceLevelLoad - m_timeOfLastSFX >= DEBOUNCE_TIMEOUT)
        {
            m_timeOfLastSFX = Time.timeSinceLevelLoad;
            AudioManager.Instance.PlayOneShot(sfxName, 3);
        }
    }

    private void OnMouseDown ()
    {
        // A zero direction makes the ray test just the point under the cursor, so it returns a
        // collider overlapping that point and passes the click to its Shape.
        RaycastHit2D hit = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (Input.mousePosition), Vector2.zero, Mathf.Infinity, LAYER_MASK_EXCLUDING_CUP);

        if ( hit.collider != null )
        {
            Shape shape = hit.collider.gameObject.GetComponent<Shape> ();
            if (shape != null)
            {
                shape.OnMouseDown ();
            }
        }
    }

    public void ActivateLid()
    {
        if (m_lid != null)
        {
            m_lid.SetActive(true);
            // The animator is fetched only here, so DeactivateLidAfterDelay depends on ActivateLid
            // having run first.
            m_lidAnimator = m_lid.GetComponent<Animator>();
        }
    }
    
    public void StartLidTimer(float duration)
    {
        StartCoroutine(DeactivateLidAfterDelay(duration));
    }
    
    private IEnumerator DeactivateLidAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        
        m_lidAnimator.Play(LID_DISAPPEARS_ANIM);
        // Lid colliders stay off for the half-second animation and are switched back on just
        // before the lid object is hidden, so they are active the next time ActivateLid shows it.
        SetEnabledColliders(false);
        AudioManager.Instance.PlayOneShot(LID_DISAPPEARS_SOUND, 2);
        
        yield return new WaitForSeconds(LID_DEACTIVATION_DURATION);
        
        SetEnabledColliders(true);
        
        m_lid.SetActive(false);
    }
    
    //  External Global Effects
    //  =======================
    
    public void ActivateLowGravity()
    {
        if (m_rigidBody2D) {
            m_rigidBody2D.gravityScale = SLOMO_GRAVITY_SCALE;
            m_rigidBody2D.drag = SLOMO_LINEAR_DRAG;
        }
        
        // Only Ball components under this cup's hierarchy are slowed; balls elsewhere keep their
        // gravity.
        Ball[] BallsInCup = GetComponentsInChildren<Ball>();
        
        foreach (Ball b in BallsInCup)
        {
            b.SetGravityScale(SLOMO_GRAVITY_SCALE, SLOMO_LINEAR_DRAG);
        }
        
        
        AudioManager.Instance.PlayOneShot(SLOMO_STARTS_SFX, 2);
    }
    
    public void CancelLowGravity()
    {
        if (m_rigidBody2D) {
            // Restores the values saved in Awake rather than fixed constants.
            m_rigidBody2D.gravityScale = m_defaultGravityScale;
            m_rigidBody2D.drag = m_defaultLinearDrag;
        }
        
        Ball[] BallsInCup = GetComponentsInChildren<Ball>();
        
        foreach (Ball b in BallsInCup)
        {
            b.RestoreGravityScale();
        }
        
        AudioManager.Instance.PlayOneShot(SLOMO_ENDS_SFX, 2);
    }
    
    private void SetEnabledColliders(bool enabled)
    {
        foreach (Collider2D c in m_lidColliders)
        {
            c.enabled = enabled;
        }
    }
    
    public void SetIsKinematic(bool isKinematic)
    {
        // Looks the body up again instead of using m_rigidBody2D, and does nothing on AR cups that
        // have none.
        Rigidbody2D cupRigidBody = gameObject.GetComponent<Rigidbody2D>();
        
        if (cupRigidBody != null)
        {
            cupRigidBody.isKinematic = isKinematic;
        }
    }
}
