/*
 * Pushes balls and a cup inside a trigger zone while cycling between on and off phases. Initialise
 * scales the forces and starts the first on phase. Update advances m_timer, ramps
 * m_forceMultiplier, switches particle emission ahead of each change and fades the fan sound.
 * FixedUpdate applies the forces scaled by that multiplier. Moving from on to off takes two calls:
 * Update raises m_requestingStopFan, and AnimEventFanLoopEnd must then run StopFan.
 */
using System.Collections.Generic;
using UnityEngine;

public class FanWidget : DravoviaBaseBehaviour {
    const string ANIM_START = "Start";
    const string ANIM_STARTFAN = "StartFan";
    const string ANIM_FANONLOOP = "FanOnLoop";
    const string ANIM_STOPFAN = "StopFan";

    const float STOP_TIME = 0.25f;
    const float START_TIME = 0.25f;
    const float TIME_PARTICLE_EFFECT_DELAY_START = 0.8f;
    const float TIME_PARTICLE_EFFECT_DELAY_END = 1.2f;

    const float FAN_VOLUME_RATE_OF_CHANGE = 1.8f;

    [SerializeField]
    [Layer]
    int m_outsideBallLayer = 0;
    [SerializeField]
    bool m_includeBallsInCup = false;

    [SerializeField]
    AudioSource m_fanAudioSource;

    [SerializeField]
    ParticleSystem m_particleSystem1;
    [SerializeField]
    ParticleSystem m_particleSystem2;
    [SerializeField]
    GameObject m_particleParent;

    bool m_on = true;
    /// <summary>
    /// FixedUpdate applies no force while this is zero. It starts at 1, so with a negative on time
    /// the fan pushes at full strength and never cycles.
    /// </summary>
    float m_forceMultiplier = 1f;

    Vector2 m_maxForceBall = new Vector2();
    Vector2 m_maxForceBallInCup = new Vector2();
    Vector2 m_maxForceCup = new Vector2();
    Vector2 m_maxForceCupDropOff = new Vector2();
    float m_onTime, m_offTime;

    // Objects Inside Fan Range
    Rigidbody2D m_cupInZone;
    List<Rigidbody2D> m_ballInZone;

    float m_timer = 0f;
    /// <summary>
    /// Once set, Update freezes the phase logic and the multiplier until AnimEventFanLoopEnd clears
    /// it.
    /// </summary>
    bool m_requestingStopFan = false;

    float m_fanVolume = 0.0f;
    float m_fanTargetVolume = 0.0f;

    protected override void Awake()
    {
        base.Awake();

        m_ballInZone = new List<Rigidbody2D>();

        // Removed in OnDestroy so the static event stops calling into a destroyed fan.
        GameplayEvents.PlayableGameplayFinished += HandlePlayableGameplayFinished;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameplayEvents.PlayableGameplayFinished -= HandlePlayableGameplayFinished;
    }

    public void Initialise(Vector2 forceBall, Vector2 forceBallInCup, Vector2 forceCup, Vector2 forceCupDropOff, float onTime, float offTime)
    {
        // Each force is multiplied by the parent's x scale, so a parent scaled to 0.5 halves every
        // push.
        m_maxForceBall = forceBall * transform.parent.localScale.x;
        m_maxForceBallInCup = forceBallInCup * transform.parent.localScale.x;
        m_maxForceCup = forceCup * transform.parent.localScale.x;
        m_maxForceCupDropOff = forceCupDropOff * transform.parent.localScale.x;
        m_onTime = onTime;
        m_offTime = offTime;

        StartFan();
    }

    void HandlePlayableGameplayFinished()
    {
        m_particleParent.SetActive(false);
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "Ball")
        {
            // Add Ball To Fan List
            Rigidbody2D ball = col.gameObject.GetComponent<Rigidbody2D>();
            if (ball != null)
            {
                m_ballInZone.Add(ball);
            }
        }
        else if (col.gameObject.tag == "Cup")
        {
            // Set Cup In Fan Range
            Rigidbody2D cup = col.gameObject.GetComponentInParent<Rigidbody2D>();
            // The body is found through the parent chain, so the trigger may touch a child
            // collider of the cup. Only one cup is tracked, and a second cup that enters replaces
            // the first.
            if (cup != null)
            {
                m_cupInZone = cup;
            }
        }
    }

    /// <summary>
    /// Any collider tagged Cup that leaves clears the tracked cup, even if another cup is still
    /// inside.
    /// </summary>
    void OnTriggerExit2D(Collider2D col)
    {
        if (col.gameObject.tag == "Ball")
        {
            // Remove Ball From Fan List
            Rigidbody2D ball = col.gameObject.GetComponent<Rigidbody2D>();
            if (ball != null)
            {
                m_ballInZone.Remove(ball);
            }
        }
        else if (col.gameObject.tag == "Cup")
        {
            // Clear Cup In Fan Range
            m_cupInZone = null;
        }
    }

    protected override void Update()
    {
        base.Update();
        m_timer += Time.deltaTime;
        if (!m_requestingStopFan && m_onTime >= 0)
        {
            if (m_on)
            {
                if (m_timer > m_onTime)
                {
                    // m_timer keeps growing until StopFan resets it.
                    m_requestingStopFan = true;
                }
                else
                {
                    // Ramps the push up over STOP_TIME. At 0.1 s the multiplier is 0.4, and it is
                    // full from 0.25 s.
                    m_forceMultiplier = Mathf.Min(m_timer / STOP_TIME, 1);
                    // With an on time of 3 s, emission is cut from 1.8 s on. In the off phase it
                    // resumes 0.8 s before the fan restarts, so the particles lead the push.
                    if (m_timer > m_onTime - TIME_PARTICLE_EFFECT_DELAY_END)
                    {
                        StartFanEffect(m_particleSystem1, false);
                        StartFanEffect(m_particleSystem2, false);
                    }
                }
            }
            else if (!m_on)
            {
                if (m_timer > m_offTime)
                {
                    m_timer = 0.0f;
                    m_on = true;
                    StartFan();
                }
                else
                {
                    // Ramps down over START_TIME. At 0.1 s into the off phase the multiplier is
                    // 0.6, and it is zero from 0.25 s.
                    float startUpTime = Mathf.Min(m_timer / START_TIME, 1.0f);
                    m_forceMultiplier = 1.0f - startUpTime;
                    if (m_timer > m_offTime - TIME_PARTICLE_EFFECT_DELAY_START)
                    {
                        StartFanEffect(m_particleSystem1, true);
                        StartFanEffect(m_particleSystem2, true);
                    }
                }
            }
        }

        UpdateFanAudioVolume();
    }

    public void AnimEventFanLoopEnd()
    {
        if (m_requestingStopFan)
        {
            m_requestingStopFan = false;
            StopFan();
        }
    }

    void StartFan()
    {
        m_timer = 0.0f;
        m_on = true;
        m_uiAnimator.PlayAnimation(ANIM_STARTFAN);
    }

    void StopFan()
    {
        m_timer = 0.0f;
        m_on = false;
        m_uiAnimator.PlayAnimation(ANIM_STOPFAN);
    }

    void StartFanEffect(ParticleSystem particleSystem, bool start)
    {
        ParticleSystem.EmissionModule fanMod = particleSystem.emission;
        ParticleSystem.MinMaxCurve rate = fanMod.rateOverTime;
        // MinMaxCurve is a struct, so the new rate takes effect only when the curve is assigned
        // back.
        rate.constant = (start == false) ? 0 : 1000;
        fanMod.rateOverTime = rate;
    }

    void FixedUpdate()
    {
        if (m_forceMultiplier > 0.0f)
        {
            // Add Force To All Balls In List
            foreach (Rigidbody2D ball in m_ballInZone)
            {
                if (ball == null)
                    continue;

                if (ball.gameObject.layer == m_outsideBallLayer)
                {
                    ball.AddForce(m_maxForceBall * m_forceMultiplier);
                }
                else if (m_includeBallsInCup)
                {
                    ball.AddForce(m_maxForceBallInCup * m_forceMultiplier);
                }
            }

            // Add Force To Cup In Range
            if (m_cupInZone != null)
            {
                float screenWidth = Screen.width;
                Vector2 cupScreenPos = Camera.main.WorldToScreenPoint(m_cupInZone.position);
                // Gives t, with 0 at the left screen edge and 1 at the right. At t 0.25 the force
                // is 0.75 of m_maxForceCup plus 0.25 of m_maxForceCupDropOff. A cup off screen
                // extrapolates past both.
                float cupScreenPosT = cupScreenPos.x / screenWidth;

                // Get Required Force Value, lerp based on cups relative horizontal pos on screen
                Vector2 forceToAdd = m_maxForceCup * (1f - cupScreenPosT) + m_maxForceCupDropOff * cupScreenPosT;

                // Get Position To Apply Force
                Vector2 fanPos = transform.position;
                // The force is applied at the fan's position rather than the cup's centre, so it
                // can also turn the cup.
                m_cupInZone.AddForceAtPosition(forceToAdd * m_forceMultiplier, fanPos);
            }
        }
    }

    void UpdateFanAudioVolume()
    {
        // The volume drops to zero at once, with no fade, when sound effects are off, their
        // channel is paused or time is stopped.
        if (!Core.Audio.AudioManager.Instance.SFXEnabled ||
            Core.Audio.AudioManager.Instance.GetChannel((int)Core.Audio.AudioManager.StandardChannels.SoundEffects).GetChannelPaused() ||
            Time.timeScale == 0.0f)
        {
            m_fanVolume = 0.0f;
            m_fanAudioSource.volume = 0.0f;
            return;
        }

        CameraTracker cameraTracker = LevelManager.Instance.GetCameraTracker();
        float volumeAttenuation = cameraTracker.AudioDistanceAttenuation(base.gameObject.transform.position);

        m_fanTargetVolume = (m_on == true) ? 1.0f : 0.0f;

        if (m_fanVolume < m_fanTargetVolume)
        {
            // Moves 1.8 per second toward the target, so a fade from 0 to 1 takes about 0.56 s.
            // The clamp below stops any overshoot.
            m_fanVolume += Time.deltaTime * FAN_VOLUME_RATE_OF_CHANGE;
        }
        else if (m_fanVolume > m_fanTargetVolume)
        {
            m_fanVolume -= Time.deltaTime * FAN_VOLUME_RATE_OF_CHANGE;
        }

        m_fanVolume = Mathf.Clamp(m_fanVolume, 0.0f, 1.0f);

        m_fanAudioSource.volume = volumeAttenuation * m_fanVolume;
    }
}
