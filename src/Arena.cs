/*
 * Sets up the play area around a cup and an optional level. The cup is configured, its ball
 * spawner is cached, and on boss levels a boss is created and tied to the cup. SwapCup later
 * replaces the cup with a helper cup and repoints the spawner and boss, so Configure must run
 * first.
 */
using Core.Utils;
using DravoviaServerObjects;
using UnityEngine;

public class Arena : BaseBehaviour
{
    [SerializeField]
    protected Transform m_levelContainer;
    [SerializeField]
    protected CentralSpout m_centralSpout;
    [SerializeField]
    private BossHand m_bossPrefab;
    [SerializeField]
    protected Transform m_ballSpawnPoint;
    [SerializeField]
    protected GameObject m_helperCup;
    // Protected objects
    protected BallSpawner m_spawner;
    protected Cup m_cup;
    protected Level m_level;
    private BossHand m_boss;
    ///////////
    /// Get ///
    ///////////
    public BallSpawner spawner
    {
        get { return m_spawner; }
    }
    public Cup cup
    {
        get { return m_cup; }
    }
    public Level level
    {
        get { return m_level; }
    }

    /// <summary>
    /// The cup is configured against the level's transform, or against m_ballSpawnPoint when level
    /// is null, before its spawner is read. On a boss level with no boss prefab assigned, the
    /// method returns early and no boss is created.
    /// </summary>
    public virtual void Configure(Cup cup, Level level)
    {
        m_cup = cup;
        m_level = level;

        if (m_level != null)
        {
            m_cup.Configure(m_level.transform);
        }
        else
        {
            m_cup.Configure(m_ballSpawnPoint);
        }

        m_spawner = m_cup.GetBallSpawner();
        if(level != null && level.IsBossLevel())
        {
            if(m_bossPrefab == null)
            {
                return;
            }
            //Instatiate boss object and set up its paramaters
            DravoviaLevel.BossSettings bossSettings = level.GetBossSettings();
            m_boss = Instantiate(m_bossPrefab, transform);
            m_boss.Configure(bossSettings, level.GetShapes(), level.GetBossArea(), m_cup);
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the search below also catches balls still
    /// parented under the old cup.
    /// </summary>
    protected void RemoveCurrentCup()
    {
        Destroy(m_cup.gameObject);

        //Clean up any seeds left in the container
        Ball[] seedsInScene = GetComponentsInChildren<Ball>();
        for (int i = 0; i < seedsInScene.Length; i++)
        {
            Destroy(seedsInScene[i].gameObject);
        }
    }

    public virtual void SwapCup()
    {
        RemoveCurrentCup();

        GameObject helperCup = m_helperCup;
        // The parent is the level's cup container when a level exists, otherwise the arena's level
        // container.
        var newCup = Instantiate(helperCup, m_level != null ? m_level.GetCupContainer() : GetLevelContainer(), false);
        m_cup = newCup.GetComponent<Cup>();

        // Configure the new cup
        if (m_level != null)
        {
            m_cup.Configure(m_level.transform);
        }
        else
        {
            m_cup.Configure(m_ballSpawnPoint);
        }

        m_spawner = m_cup.GetBallSpawner();

        // The boss keeps its own cup reference, so it has to be pointed at the new cup.
        if(m_boss != null)
        {
            m_boss.SetCup(m_cup);
        }
    }

    ////////////////////
    //Exposed Funtions//
    ////////////////////

    //Challenge
    ///////////
    ///Public//
    ///////////
    public BallSpawner GetChallengeBallSpawner()
    {
        return m_spawner;
    }

    public Transform GetLevelContainer()
    {
        return m_levelContainer;
    }

    public CentralSpout GetCentralSpout()
    {
        return m_centralSpout;
    }

    public void RemoveChallengeSpout()
    {
        m_centralSpout.Die();
    }
}
