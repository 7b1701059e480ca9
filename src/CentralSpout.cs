/*
 * A spout at the top of the screen offers extra balls. It is hidden when configured and animated
 * away by Die. m_isDisplaying tracks whether it is currently shown, while m_wasDisplaying keeps
 * recording that an offer was made.
 */
using DravoviaServerObjects;
using UnityEngine;

public class CentralSpout : Spout
{
    protected const string ANIM_TOPSPOUTOUT = "TopSpoutOUT";
    protected const string ANIM_TOPSPOUTIN = "TopSpoutIN";
    private const float DELAY_BEFORE_SPOUT_BALLS_SFX = 1f;

    [SerializeField]
    protected UI.UIAnimator m_spoutObject;

    [SerializeField]
    protected GameObject m_spoutContainer;

    protected BallSpawner m_ballSpawner;

    protected bool m_isDisplaying;
    protected bool m_ballsTaken;
    protected bool m_isSpawningBalls;
    protected bool m_wasDisplaying;
    
    public void Configure(DravoviaGameSettings settings, BallSpawner ballSpawner)
    {
        m_gameSettings = settings;
        m_ballSpawner = ballSpawner;

        // Hidden until a subclass decides to display it.
        m_spoutContainer.SetActive(false);
    }

    public virtual void Die()
    {
        // Only a displayed spout animates out; calling Die again does nothing.
        if (m_isDisplaying)
        {
            m_spoutObject.PlayAnimation(ANIM_TOPSPOUTOUT, () =>
            {
                // The container is hidden only after the exit animation completes.
                m_spoutContainer.SetActive(false);
            });
            if (m_videoButton != null)
            {
                m_videoButton.gameObject.SetActive(false);
            }

            m_isDisplaying = false;
        }
    }

    public bool GetWasBallsOffered()
    {
        // Stays true after Die, so it reports whether balls were ever offered, not whether they
        // are offered now.
        return m_wasDisplaying;
    }

    protected override float GetSpoutSFXDelay()
    {
        return DELAY_BEFORE_SPOUT_BALLS_SFX;
    }
}
