/*
 * Shows the current level's star thresholds and animates stars as the cup's ball count crosses
 * them. Configure must run before the first Update, because Update reads the arena's cup each
 * frame. RefreshStars is called only when the reward differs from the stars shown.
 */
using Core.Utils;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class StarRequirementWidget : BaseBehaviour
{
    private const string ANIM_STARLOSE = "StarLose";
    private const string ANIM_STARENTRY = "StarEntry";
    private const string ANIM_STARGAIN = "StarGain";
    [SerializeField]
    private UIAnimator[] m_starAnimators;
    [SerializeField]
    private Text[] m_starTexts;

    private int[] m_starRequirements;

    private bool[] m_hasLostStarArray;
    private Level m_level;
    private Arena m_arena;
    private int m_balls;
    private int m_currentStars = 3;

    public void Configure(Arena arena)
    {
        m_arena = arena;
        m_level = arena.level;

        m_currentStars = m_starAnimators.Length;

        m_hasLostStarArray = new bool[m_starAnimators.Length];

        // Entry animations and texts are set only while the object is active in the hierarchy.
        // m_starTexts needs at least as many entries as m_starAnimators.
        if (gameObject.activeInHierarchy)
        {
            for (int i = 0; i < m_starAnimators.Length; ++i)
            {
                m_starAnimators[i].PlayAnimation(ANIM_STARENTRY);

                m_starTexts[i].text = m_level.GetStarRequirement(i).ToString();

                m_hasLostStarArray[i] = false;
            }
        }
    }

    protected override void Update()
    {
        m_balls = m_arena.cup.GetNumBallsInCup();

        // A cup holding zero balls leaves the stars unchanged.
        if (m_balls > 0)
        {
            int starReward = m_level.GetStarReward(m_balls);

            if (starReward != m_currentStars)
            {
                RefreshStars(starReward);
            }
        }
    }

    /// <summary>
    /// Example with three stars: a reward falling from 3 to 1 plays StarLose on stars 1 and 2, and
    /// rising back to 3 plays StarGain on them. The flags keep either animation from replaying
    /// while a star's state holds.
    /// </summary>
    private void RefreshStars(int starReward)
    {
        for (int i = 0; i < m_starAnimators.Length; ++i)
        {
            if (i < starReward)
            {
                if (m_hasLostStarArray[i])
                {
                    m_hasLostStarArray[i] = false;
                    m_starAnimators[i].PlayAnimation(ANIM_STARGAIN);
                }

                m_starTexts[i].text = m_level.GetStarRequirement(i).ToString();
            }
            else
            {
                if (!m_hasLostStarArray[i])
                {
                    m_hasLostStarArray[i] = true;
                    m_starAnimators[i].PlayAnimation(ANIM_STARLOSE);
                }
            }
        }

        m_currentStars = starReward;
    }

    public int GetCurrentStars()
    {
        return m_currentStars;
    }
}
