/*
 * Tappable arena block. Awake caches its renderer, colliders, bodies and child particle system,
 * holds pinned 2D bodies still, assigns the physics material from DravoviaAR and subscribes to
 * pause and interaction events. A mouse press while unpaused and interactive calls Tapped, which
 * tells the owning block, sends the shape-pressed event for player taps only, and then Die hides
 * the mesh, plays the particle pop and destroys the object once particles end, or falls back to a
 * VFX prefab from Resources. Collisions with anything other than balls and cups play an impact
 * sound graded by speed.
 */
using System;
using System.Collections;
using Core;
using Core.Audio;
using Core.Utils;
using UnityEngine;

public class Shape: ArenaObject
{
    private   ParticleSystem           m_explosion;
    private   MeshRenderer             m_renderer;
    private   Collider[]               m_colliders;
    private   Rigidbody                m_rigidBody;
    private   Rigidbody2D              m_rigidBody2D;

    [SerializeField] private  bool     m_pin;

    private   bool                     m_selectionAllowed = true;
    private   bool                     m_paused;

    /// <summary>
    /// Static, so the debounce window is shared by every shape: at most one debounced sound per 0.1
    /// seconds across all of them.
    /// </summary>
    private static float               m_timeOfLastSFX;
    private const  float               DEBOUNCE_TIMEOUT = 0.1f;
    private const  float               MIN_IMPACT_FOR_SHAPE_SFX = 2f;
    private const  float               MAX_IMPACT_FOR_SHAPE_SFX = 8f;
    /// <summary>
    /// Scales 3D collision speeds before grading, so a speed of 10 is graded as 6.
    /// </summary>
    public const   float               IMPACT_SPEED_MODIFIER_FOR_AR = 0.6f;

    /// <summary>
    /// Rows are impact levels from soft to hard, chosen by CollisionSFX; columns are three variants
    /// picked at random.
    /// </summary>
    private        string[,]           shapeCollisionSFX = new string[,]{
                                            { "blockHit1A", "blockHit1B",  "blockHit1C" },
                                            { "blockHit2A", "blockHit2B",  "blockHit2C" },
                                            { "blockHit3A", "blockHit3B",  "blockHit3C" },
                                            { "blockHit4A", "blockHit4B",  "blockHit4C" },
                                            { "blockHit5A", "blockHit5B",  "blockHit5C" }};

    private        string[]           shapeDisappearsSFX = new string[] {"blockDisappears1","blockDisappears2","blockDisappears3"};


    public bool IsPin()
    {
        return m_pin;
    }

    protected override void Awake()
    {
        m_explosion = GetComponentInChildren<ParticleSystem>();
        m_renderer  = GetComponent<MeshRenderer>();
        m_rigidBody = GetComponent<Rigidbody>();
        m_rigidBody2D = GetComponent<Rigidbody2D>();
        m_colliders = GetComponents<Collider>();

        if (m_pin)
        {
            if (m_rigidBody2D != null)
            {
                // Kinematic bodies ignore gravity and impacts, so pinned shapes stay where they
                // were placed.
                m_rigidBody2D.isKinematic = true; // 'static not pieced' blocks
            }
        }

        foreach (var col in m_colliders)
        {
            PhysicMaterial pm = DravoviaAR.Instance.ShapePhysicsMaterial(); // Get the right physics material depending if we are in AR or not
            col.material = pm; // inject it into our shape colliders
        }

        GameplayEvents.GamePaused    += HandleGamePaused;
        GameplayEvents.SetInteraction += HandleInteraction;
    }

    protected override void OnDestroy()
    {
        GameplayEvents.GamePaused    -= HandleGamePaused;
        GameplayEvents.SetInteraction -= HandleInteraction;
    }

    private void HandleGamePaused(bool paused)
    {
        m_paused = paused;
    }

    private void HandleInteraction(bool allowInteraction)
    {
        m_selectionAllowed = allowInteraction;
    }

    public void SetSelectionAllowed(bool allowed)
    {
        m_selectionAllowed = allowed;
    }

    /// <summary>
    /// Removes the shape with no pop, sound or shape-pressed event, unlike Tapped.
    /// </summary>
    public void KillShape()
    {
        if (m_block != null)
        {
            m_block.ShapeDestoryed(this);
        }

        for (int i = 0; i < m_colliders.Length; i++)
        {
            Destroy(m_colliders[i]);
        }

        Destroy(m_rigidBody);
        Destroy(gameObject);
    }

    public void OnMouseDown()
    {
        if ( !m_paused && m_selectionAllowed)
        {
            Tapped();
        }
    }

    // called by input, or the boss
    public void Tapped(bool byBoss = false)
    {
        if (m_block != null)
        {
            m_block.ShapeDestoryed(this);
        }
        if (!byBoss)
        {
            // Only player taps raise the shape-pressed event, so the level's shape list and
            // pending power-up countdowns react to those alone.
            GameplayEvents.SendShapePressedEvent(this);
        }

        Die();

    }
    IEnumerator WaitAndDestroy()
    {
        // Polls once per frame until the particle system and its children have no live particles.
        while (m_explosion.IsAlive())
        {
            yield return null;
        }
        Destroy(gameObject);
    }

    // main method for when player taps the shape
    protected virtual void Die()
    {

        // The in-place pop needs all three cached parts; otherwise the fallback effect is spawned.
        if (m_explosion != null && m_renderer != null && m_colliders != null)
        {
            m_renderer.enabled = false;
            m_explosion.gameObject.SetActive(true);  // do the pop anim

            for (int i = 0; i < m_colliders.Length; i++)
            {
                // Physics parts are removed at once so the hidden shape stops colliding while its
                // explosion plays.
                Destroy(m_colliders[i]);
            }

            Destroy(m_rigidBody);
            StartCoroutine(WaitAndDestroy());
        }
        else
        {
            // Use a default explosion effect
            GameObject vfxPrefab = Resources.Load<GameObject>("VFX");
            // Spawned under the shape's parent, not the shape, so it outlives the Destroy below;
            // the position is then set in world space.
            GameObject clone     = Instantiate(vfxPrefab, transform.parent, false);
            clone.transform.position = transform.position;
            Destroy(gameObject);
        }

        // Random.Range with ints excludes the upper bound, so any clip in the array can be picked
        // and no index runs past the end.
        AudioManager.Instance.PlayOneShot(shapeDisappearsSFX[UnityEngine.Random.Range(0, shapeDisappearsSFX.Length)], (int)GameplayAudioChannels.ShapeChannel, 1.0f);
        HapticFeedbackManager.LIGHT_IMPACT_HAPTIC.Trigger();
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.GetComponent<Ball>() != null || col.gameObject.GetComponent<Cup>() != null) 
        {
            return;     // Ignore collisions with balls and cups
        }

        float mag = col.relativeVelocity.magnitude;
        CollisionSFX(mag);
    }

    private void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.GetComponent<Ball>() != null || col.gameObject.GetComponent<Cup>() != null)
        {
            return;     // Ignore collisions with balls and cups
        }

        float mag = col.relativeVelocity.magnitude;
        CollisionSFX(mag * IMPACT_SPEED_MODIFIER_FOR_AR);
    }

    private void CollisionSFX(float mag)
    {
        if (mag < MIN_IMPACT_FOR_SHAPE_SFX)
        {
            return;
        }

        int numChannels = 5;
        // Maps speeds 2 to 8 onto levels 0 to 4: speed 5 gives 5 × 3 / 6 = 2.5, cast to 2; speed 8
        // or more gives 5 or above and is clamped to 4.
        int magLevel = (int)(numChannels * (mag - MIN_IMPACT_FOR_SHAPE_SFX) / (MAX_IMPACT_FOR_SHAPE_SFX - MIN_IMPACT_FOR_SHAPE_SFX));
        if (magLevel >= numChannels)
        {
            magLevel = numChannels - 1;
        }
        string sfxName = shapeCollisionSFX[magLevel, UnityEngine.Random.Range(0, 3)]; // get one of the 3 sound approptiate for this velocity
        AudioManager.Instance.PlayOneShot(sfxName, (int)GameplayAudioChannels.BallChannel, 1.0f);
    }

    private void PlaySoundWithDebounce(string sfxName)
    {
        // Plays only if 0.1 seconds have passed since the last debounced sound from any shape.
        if (Time.timeSinceLevelLoad - m_timeOfLastSFX >= DEBOUNCE_TIMEOUT)
        {
            m_timeOfLastSFX = Time.timeSinceLevelLoad;
           AudioManager.Instance.PlayOneShot(sfxName, (int)GameplayAudioChannels.BallChannel, 1.0f);
        }
    }
}
