/*
 * Shows the end-of-challenge panel: Initialise picks the localised heading from the outcome, where
 * a perfect run takes precedence over the star count, and may spawn a celebration effect. The
 * animation-driven methods play the outro state and invoke an optional share callback. IsAnimating
 * reports whether the stars widget is still animating.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Core.Localisation;

public class ChallengeComplete : DravoviaBaseBehaviour
{
    private const string OUTRO_ANIM = "ChallengeEndFinishedState";

    [SerializeField] Text m_completedText;
    [SerializeField] GameObject m_perfectVFX;
    [SerializeField] StarsWidget m_starsWidget;

    Action m_shareMomentCallback;

    public void Initialise(int starsAwarded, bool isAR, bool wasPerfect = false)
    {
        if (wasPerfect)
        {
            m_completedText.text = TextManager.Get("ChallengeComplete.LevelPerfect");

            if (m_perfectVFX)
            {
                // Instantiated without a parent, so the effect is not a child of this panel.
                Instantiate(m_perfectVFX);
            }
        }
        else if (starsAwarded > 0)
        {
            m_completedText.text = TextManager.Get("ChallengeComplete.LevelComplete");
        }
        else
        {
            m_completedText.text = TextManager.Get("ChallengeComplete.LevelFailed");
        }
    }

    public void AnimEventChallengeOutro()
    {
        Animator anim = gameObject.GetComponent<Animator>();
        anim.Play(OUTRO_ANIM);
    }

    public void AnimEventShareMoment()
    {
        // Does nothing until a callback has been set, or after it has been cleared by passing
        // null.
        if(m_shareMomentCallback != null)
        {
            m_shareMomentCallback();
        }
    }

    public void SetShareMomentCallback(Action callback = null)
    {
        m_shareMomentCallback = callback;
    }

    public bool IsAnimating()
    {
        return m_starsWidget.IsAnimating();
    }
}
