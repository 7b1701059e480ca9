/*
 * Shows a ball spout above a cup and spawns balls through the base class. StartSpout ignores calls
 * while a spout is already showing. Otherwise it places the spout above the cup, plays the appear
 * sound and intro animation, and starts spouting. When spawning ends, it plays the disappear
 * sound, calls Die and clears the display flag.
 */
using Core.Analytics;
using Core.Audio;
using Core.Utils;
using UnityEngine;

public class EndlessCentralSpout : CentralSpout
{
    private const string CHALLENGES_AFTER_SPOUT_SHOWN = "challenges_after_spout_shown";
    private const string SESSION_CHALLENGES_PLAYED = "session_challenges_played";

    //| Constants:
    private const float ENDLESS_SPOUT_OFFSET = 8f;

    private const string AUDIO_PIPE_APPEARS = "pipeWhooshOn";
    private const string AUDIO_PIPE_DISAPPEARS = "pipeWhooshOff";
    //| Private:
    private Vector3 m_globalPosition;


    //| PUBLIC METHODS:
    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        if (m_isDisplaying)
        {
            // Re-applied each frame while displaying, so the spout stays at the stored world
            // position.
            transform.position = m_globalPosition;
        }
    }

    public void StartSpout(Transform cupTransform, int numBalls)
    {
        if (m_isDisplaying) return;

        m_isDisplaying = true;
        // With the cup at y = 2, the spout is placed at y = 10.
        m_globalPosition = transform.position = cupTransform.position + Vector3.up * ENDLESS_SPOUT_OFFSET;
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AUDIO_PIPE_APPEARS, 2, 1);

        m_spoutContainer.SetActive(true);
        m_spoutObject.PlayAnimation(ANIM_TOPSPOUTIN, null, 0, false);

        SpoutBalls(numBalls, m_ballSpawner, OnFinishedSpawningBalls);
    }

    //| PRIVATE METHODS:
    // Called internally when finished displaying
    private void OnFinishedSpawningBalls()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AUDIO_PIPE_DISAPPEARS, 2, 1);

        Die();
        m_isDisplaying = false;
    }
}
