/*
 * Plays a named state on the object's Animator and calls back when the state has played through
 * (after its length, in real time, so a paused game still animates its menus). The state starts
 * after the given delay; a looping state plays on and does not call back.
 */
using System;
using System.Collections;
using UnityEngine;

namespace UI
{
    public class UIAnimator : MonoBehaviour
    {
        private Animator m_animator;
        private Coroutine m_playing;

        public void PlayAnimation(string name)
        {
            PlayAnimation(name, null, 0f, false);
        }

        public void PlayAnimation(string name, Action onDone)
        {
            PlayAnimation(name, onDone, 0f, false);
        }

        public void PlayAnimation(string name, Action onDone, float delay, bool loop)
        {
            if (m_animator == null)
                m_animator = GetComponent<Animator>();
            if (m_playing != null)
                StopCoroutine(m_playing);
            m_playing = StartCoroutine(Play(name, onDone, delay, loop));
        }

        private IEnumerator Play(string name, Action onDone, float delay, bool loop)
        {
            if (delay > 0f)
                yield return new WaitForSecondsRealtime(delay);
            if (m_animator != null)
                m_animator.Play(name, 0, 0f);
            do
            {
                // The state begins in the next frame; then its length is known.
                yield return null;
                float length = m_animator != null ? m_animator.GetCurrentAnimatorStateInfo(0).length : 0f;
                if (length > 0f)
                    yield return new WaitForSecondsRealtime(length);
            }
            while (loop);
            m_playing = null;
            if (onDone != null)
                onDone();
        }
    }
}
