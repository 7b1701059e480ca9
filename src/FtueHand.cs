/*
 * Moves a guiding hand to a world position and plays one of its animations on the inherited
 * animator: a take-go prompt with a completion callback, an FTUE loop or a spout loop.
 */
using UnityEngine;

public class FtueHand : DravoviaBaseBehaviour
{
	const string ANIM_STARTSTATE = "StartState";
	const string ANIM_TAKEGOPROMPT = "TakeGoPrompt";
	const string ANIM_FTUELOOP = "FtueLoop";
	const string ANIM_SPOUTLOOP = "SpoutLoop";

    [SerializeField]
	GameObject m_hand;
	
	public void ShowAsTakeGoPrompt(System.Action finished)
    {
        m_uiAnimator.PlayAnimation(ANIM_TAKEGOPROMPT, finished);
    }
    public void ShowAsFTUELoop()
    {
        m_uiAnimator.PlayAnimation(ANIM_FTUELOOP);
    }

	public void PlaySpoutAnim()
	{
		m_uiAnimator.PlayAnimation(ANIM_SPOUTLOOP);
	}

    public void SetPosition(Vector3 position)
    {
        m_hand.transform.position = position;
    }
}
