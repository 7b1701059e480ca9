/*
 * Relays an animation-finished event to its StarsWidget, passing this star's serialized ID.
 */
using Core.Utils;
using UI;
using UnityEngine;

public class StarAnimation : BaseBehaviour
{
    [SerializeField]
    private StarsWidget m_starsWidget;
    [SerializeField]
    private int m_starID;

    public void AnimEventOnFinish()
    {
        m_starsWidget.OnStarFinished(m_starID);
    }
}
