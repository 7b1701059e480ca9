/*
 * A ball that can run on a 2D or a 3D rigidbody, plays a random collision sound on hard impacts,
 * and changes its bounciness and friction as it enters or leaves a cup. Awake caches the
 * components and clones the collider's physics material so that this ball's edits stay on its own
 * copy. When an Image is assigned, Awake also gives it a random color. Game settings supply
 * per-ball-type cup values, and a bounciness modifier taken from the difficulty level scales them;
 * both are reloaded whenever settings update. Gravity and drag can be overridden, and
 * RestoreGravityScale returns them to the values captured in Awake.
 */
using Core.Audio;
using Core.SceneFading;
using Core.Utils;
using Evrario.Billing;
using DravoviaServerObjects;
using UnityEngine;
using UnityEngine.UI;

public class Ball : DravoviaBaseBehaviour {

    [SerializeField] Image m_ballImage; // Image being a UI element for Unity
    [SerializeField] Color[] m_ballColors;
    Rigidbody2D m_rigidBody2D;
    Rigidbody m_rigidBody;
    CircleCollider2D m_coll;
    PolygonCollider2D m_pollyColl;
    PhysicsMaterial2D m_material;
    /// <summary>
    /// Read only from a Rigidbody2D in Awake; they stay 0 on a 3D-only ball.
    /// </summary>
    float m_defaultGravityScale;
    float m_defaultLinearDrag;
    /// <summary>
    /// Multiplies only cup bounciness, not friction, and keeps its last value (1 at start) when
    /// SetBouncinessModifier skips the lookup.
    /// </summary>
    float m_bouncinessModifier = 1;
    DravoviaGameSettings m_settings;
    /// <summary>
    /// Set when no ball image is assigned; such balls never take a difficulty modifier.
    /// </summary>
    bool m_isAR;

    string[] ballCollisionSFX = { "ballCollision1", "ballCollision2", "ballCollision3", "ballCollision4", "ballCollision5", "ballCollision6", "ballCollision7", "ballCollision8" };
    /// <summary>
    /// Threshold on relative speed. 3D impacts are scaled by 0.6 first, so a 3D hit needs about
    /// 3.34 to reach 2.
    /// </summary>
    const float MIN_IMPACT_FOR_BALL_SFX = 2;

    protected override void Awake()
    {
        base.Awake();
        m_rigidBody = GetComponent<Rigidbody>();
        m_rigidBody2D = GetComponent<Rigidbody2D>();
        m_coll = GetComponent<CircleCollider2D>();
        m_pollyColl = GetComponent<PolygonCollider2D>();

        if (m_rigidBody2D != null)
        {
            m_defaultGravityScale = m_rigidBody2D.gravityScale;
            m_defaultLinearDrag = m_rigidBody2D.drag;
        }

        // The cup changes this ball's bounciness and friction alone, so it gets a material of its own.
        Collider2D collider = m_coll ? (Collider2D)m_coll : m_pollyColl;
        // The clone is made only when a collider, its material and a 2D body all exist; otherwise
        // m_material stays null.
        if (collider && collider.sharedMaterial && m_rigidBody2D)
        {
            m_material = Instantiate(collider.sharedMaterial);
            collider.sharedMaterial = m_material;
            // Collider and body now share one clone, so the paired writes in the cup methods land
            // on the same object.
            m_rigidBody2D.sharedMaterial = m_material;
        }

        m_isAR = m_ballImage == null;

        if (m_ballImage)
        {
            SetRandomBallColor();
        }

        // Called once right away so m_settings and the modifier are ready before the first
        // settings update arrives.
        Evrario.Utils.EvrarioEvents.GameSettingsUpdated += HandleRecievedGameSettings;
        HandleRecievedGameSettings();
    }

    protected override void OnDestroy()
    {
        Evrario.Utils.EvrarioEvents.GameSettingsUpdated -= HandleRecievedGameSettings;
        if (m_material)
        {
            // Frees only the per-ball clone made in Awake.
            Destroy(m_material);
        }
    }

    void HandleRecievedGameSettings()
    {
        m_settings = DravoviaGameSettingsManager.Instance.GetGameSettings();
        SetBouncinessModifier();
    }

    void SetBouncinessModifier()
    {
        if (!m_isAR)
        {
            // The lookup is skipped only for an endless daily challenge whose settings turn off
            // challenge settings in endless. For example, endless and daily challenge with the
            // flag false keeps the old modifier, while plain endless still reads the difficulty
            // level.
            if (!(MonoSingleton<LevelManager>.Instance.IsCurrentLevelEndless()
                && (MonoSingleton<LevelManager>.Instance.IsDailyChallenge() && !m_settings.difficultySettings.difficultyUseChallengeSettingsInEndless)))
            {
                int level = MonoSingleton<LevelManager>.Instance.CurrentDifficultyLevel();
                // The difficulty level is used directly as an index into difficultyLevels.
                m_bouncinessModifier = m_settings.difficultySettings.difficultyLevels[level].bounciness;
            }
        }   
    }

    void SetRandomBallColor()
    {

        
        // m_ballColors must hold at least one color, since Next(0, l) returns 0 to l-1.
        int l = m_ballColors.Length;
        System.Random rand = new System.Random();

        int next = rand.Next(0, l);

        m_ballImage.color = m_ballColors[next];
        
    }

    // VECTOR 2 FORCE ON BALL
    public void AddVelocity2D(Vector2 dVel)
    {
        // Both bodies receive the change when both are present. The 2D change becomes a 3D vector
        // with z equal to 0.
        if (m_rigidBody2D)
        {
            Vector2 v = m_rigidBody2D.velocity;
            v += dVel;
            m_rigidBody2D.velocity = v;
        }

        if (m_rigidBody)
        {
            Vector3 v = m_rigidBody.velocity;
            v += (Vector3)dVel;
            m_rigidBody.velocity = v;
        }
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        // Contacts between two balls make no sound.
        if (col.gameObject.GetComponent<Ball>() != null)
            return;

        float mag = col.relativeVelocity.magnitude;

        CollisionSFX(mag);
    }

    private void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.GetComponent<Ball>() != null)
            return;

        float mag = col.relativeVelocity.magnitude;

        CollisionSFX(mag * 0.6f);
    }

    void CollisionSFX(float mag)
    {
        if (mag < MIN_IMPACT_FOR_BALL_SFX)
            return;

        // The integer overload of Range excludes the upper bound, so this picks an index from 0 to
        // 7.
        int ran = Random.Range(0, ballCollisionSFX.Length);

        AudioManager.Instance.PlayOneShot(ballCollisionSFX[ran], 3);
    }

    /// <summary>
    /// Ball is inside a hole.
    /// </summary>
    public void InTheCup()
    {
        //Bounciness
        if (m_rigidBody2D && !MonoSingleton<LevelManager>.Instance.CurrentLevelIsFTUE() && MonoSingleton<LevelManager>.Instance.GetGameMode() != LevelManager.GameMode.MENU)
        {
            // The guard above skips all of this for balls without a 2D body, for FTUE levels and
            // for the menu mode.
            int ballType = 0;

            // Endless mode always reads entry 0 of ballSettings; other modes index by the current
            // level's ball type.
            if (MonoSingleton<LevelManager>.Instance.GetGameMode() == LevelManager.GameMode.ENDLESS) //hotfix for AR bouncyness //quickfix for login/disconnect issues in endless
            {
                ballType = 0; //reset ball to basic
            }
            else
            {
                ballType = (int)MonoSingleton<LevelManager>.Instance.GetBallType(false, MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());
            }

            if (m_coll)
            {
                // The collider is disabled and re-enabled around the edit so that it picks up the
                // new material values.
                m_coll.enabled = false;
                // For example, inCupBounciness 0.4 with a modifier of 0.5 gives 0.2.
                m_coll.sharedMaterial.bounciness = m_settings.gamePlaySettings.ballSettings[ballType].inCupBounciness * m_bouncinessModifier;
                m_coll.sharedMaterial.friction = m_settings.gamePlaySettings.ballSettings[ballType].inCupFriction;
                m_coll.enabled = true;
                // When Awake made the clone, this is the same material as the collider's, so these
                // writes repeat the ones above.
                m_rigidBody2D.sharedMaterial.bounciness = m_settings.gamePlaySettings.ballSettings[ballType].inCupBounciness * m_bouncinessModifier;
                m_rigidBody2D.sharedMaterial.friction = m_settings.gamePlaySettings.ballSettings[ballType].inCupFriction;
            }
            else if (m_pollyColl)
            {
                m_pollyColl.enabled = false;
                m_pollyColl.sharedMaterial.bounciness = m_settings.gamePlaySettings.ballSettings[ballType].inCupBounciness * m_bouncinessModifier;
                m_pollyColl.sharedMaterial.friction = m_settings.gamePlaySettings.ballSettings[ballType].inCupFriction;
                m_pollyColl.enabled = true;
                m_rigidBody2D.sharedMaterial.bounciness = m_settings.gamePlaySettings.ballSettings[ballType].inCupBounciness * m_bouncinessModifier;
                m_rigidBody2D.sharedMaterial.friction = m_settings.gamePlaySettings.ballSettings[ballType].inCupFriction;
            }
        }
    }

    /// <summary>
    /// Ball is above a hole.
    /// </summary>
    public void OutOfTheCup()
    {
        //Bounciness
        if (m_rigidBody2D && !MonoSingleton<LevelManager>.Instance.CurrentLevelIsFTUE() && MonoSingleton<LevelManager>.Instance.GetGameMode() != LevelManager.GameMode.MENU)
        {
            // Mirrors InTheCup step for step, but uses the out-of-cup bounciness and friction from
            // the same ballSettings entry.
            int ballType = 0;

            if (MonoSingleton<LevelManager>.Instance.GetGameMode() == LevelManager.GameMode.ENDLESS) //hotfix for AR bouncyness //quickfix for login/disconnect issues in endless
            {
                ballType = 0; //reset ball to basic
            }
            else
            {
                ballType = (int)MonoSingleton<LevelManager>.Instance.GetBallType(false, MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());
            }

            if (m_coll)
            {
                m_coll.enabled = false;
                m_coll.sharedMaterial.bounciness = m_settings.gamePlaySettings.ballSettings[ballType].outCupBounciness * m_bouncinessModifier;
                m_coll.sharedMaterial.friction = m_settings.gamePlaySettings.ballSettings[ballType].outCupFriction;
                m_coll.enabled = true;
                m_rigidBody2D.sharedMaterial.bounciness = m_settings.gamePlaySettings.ballSettings[ballType].outCupBounciness * m_bouncinessModifier;
                m_rigidBody2D.sharedMaterial.friction = m_settings.gamePlaySettings.ballSettings[ballType].outCupFriction;
            }
            else if (m_pollyColl)
            {
                m_pollyColl.enabled = false;
                m_pollyColl.sharedMaterial.bounciness = m_settings.gamePlaySettings.ballSettings[ballType].outCupBounciness * m_bouncinessModifier;
                m_pollyColl.sharedMaterial.friction = m_settings.gamePlaySettings.ballSettings[ballType].outCupFriction;
                m_pollyColl.enabled = true;
                m_rigidBody2D.sharedMaterial.bounciness = m_settings.gamePlaySettings.ballSettings[ballType].outCupBounciness * m_bouncinessModifier;
                m_rigidBody2D.sharedMaterial.friction = m_settings.gamePlaySettings.ballSettings[ballType].outCupFriction;
            }
        }
    }

    /// <summary>
    /// Set gravity scale for this ball.
    /// </summary>
    /// <param name="scale">Desired gravity scale</param>
    /// <param name="linearDrag">Desired linear drag value</param>
    public void SetGravityScale(float scale, float linearDrag)
    {
        // Does nothing on a ball that has only a 3D rigidbody.
        if (m_rigidBody2D)
        {
            m_rigidBody2D.gravityScale = scale;
            m_rigidBody2D.drag = linearDrag;
        }
    }

    /// <summary>
    /// Restore gravity scale.
    /// </summary>
    public void RestoreGravityScale()
    {
        if (m_rigidBody2D)
        {
            // Returns to the gravity and drag read in Awake, not to the last values set.
            m_rigidBody2D.gravityScale = m_defaultGravityScale;
            m_rigidBody2D.drag = m_defaultLinearDrag;
        }
    }

}
