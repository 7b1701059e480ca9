/*
 * Plays an Animator state by setting its position by hand each frame, using the deltaTime that
 * TimeScaleIndependentUpdate supplies rather than the Animator's own clock. Play starts the state
 * at its beginning and starts a coroutine that waits one frame to read the state's length and loop
 * flag. Only after that does Update advance the elapsed time, move the state to the matching
 * normalized position, and call the completion handler at the end, replaying when the state loops.
 */
using UnityEngine;
using System.Collections;

public class TimeScaleIndependentAnimation : TimeScaleIndependentUpdate
{
    public bool m_playOnStart;

    System.Action m_currentCompletionHandler;
    /// <summary>
    /// Seconds played so far; Play and the end-of-clip branch reset it to zero.
    /// </summary>
    float m_elapsedTime;
    bool m_playing;

    Animator m_animation;
    float m_animationLength;
    string m_animationName;
    bool m_loop;
    Coroutine m_coroutine;

    public bool IsPlaying
    {
        get { return m_playing; }
    }

    public void Play(string animationName, System.Action completionHandler = null)
    {
        m_currentCompletionHandler = completionHandler;
        m_elapsedTime = 0;
        m_animationName = animationName;
        m_playing = false;

        if( null == m_animation )
        {
            m_animation = GetComponent<Animator>();
        }

        m_animation.Play( m_animationName, 0, 0 );

        // Drops an earlier read that is still waiting, so only the latest Play sets length and
        // loop.
        if( null != m_coroutine )
        {
            StopCoroutine( m_coroutine );
        }

        m_coroutine = StartCoroutine( OneFrameDelayedAction() );
    }

    IEnumerator OneFrameDelayedAction()
    {
        yield return new WaitForEndOfFrame(); // need to wait for the animation to update for at least one frame for
        // the AnimatorStateInfo to update.
        AnimatorStateInfo animatorStateInfo = m_animation.GetCurrentAnimatorStateInfo( 0 );
        m_animationLength = animatorStateInfo.length;
        m_loop = animatorStateInfo.loop;

        // Update advances nothing until this runs, so the stored length always belongs to the
        // current state.
        m_playing = true;
        m_coroutine = null;
    }


    protected override void Update()
    {
        base.Update();

        if( m_playing )
        {
            m_elapsedTime += deltaTime;

            // For example, 0.5 s into a 2 s clip gives 0.25.
            float normalizedTime = m_elapsedTime / m_animationLength;

            if( m_elapsedTime >= m_animationLength )
            {
                m_playing = false;
                m_elapsedTime = 0;
                if( null != m_currentCompletionHandler )
                {
                    m_currentCompletionHandler();
                }

                // Restarts with the same handler, so the handler runs once per cycle and each
                // cycle waits a frame before advancing.
                if( m_loop )
                {
                    Play( m_animationName, m_currentCompletionHandler );
                }
            }
            else
            {
                // Layer -1 makes Unity play the first state found with this name.
                m_animation.Play( m_animationName, -1, normalizedTime );
            }
        }
    }
}
