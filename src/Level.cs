/*
 * Sets up one playable level and tracks its shapes and the hint hand. Configure must run first: it
 * copies thresholds, unlock count and boss settings from the level data, swaps arena objects for
 * prefab variants and collects the scene's Shapes, and Update and the hint path read what it
 * stores. Each shape press removes that shape from the list, destroys any hint hand and restarts
 * the idle timer. On non-boss levels Update adds frame time while unpaused and no hand is shown,
 * and past the configured delay puts a hand on the highest remaining shape; finishing the level
 * stops further hints.
 */
using System.Collections.Generic;
using Core.Audio;
using Core.Utils;
using DravoviaServerObjects;
using UnityEngine;

public class Level : DravoviaBaseBehaviour
{
    [SerializeField] private Transform            m_cupSpawn;
    [SerializeField] protected int[]              m_starRequirement; // Represent the number of balls required to reach each star level. e.g. m_starRequirement[0] will the the number of balls required to reach star1. Player can still reach this lvl with more balls resulting in higher star count.
    [SerializeField] protected int                m_unlockRequirement; // number of stars required to unlock the level
    [SerializeField] private   GameObject         m_prefabFtueHand;

    /// <summary>
    /// Cleared by LevelFinished; once false, Update shows no further hints unless a subclass
    /// overrides AllowSelectBlockReminderHand.
    /// </summary>
    private                    bool               m_allowBlockSelectionReminder = true;
    private                    bool               m_paused;
    /// <summary>
    /// Seconds of idle play since the last press or hint removal; it only grows while no hand
    /// exists.
    /// </summary>
    private                    float              m_fTimer;

    protected FtueHand                            m_ftueHand;
    protected DravoviaGameSettings                  m_gameSettings;
    protected DravoviaLevel                         m_settings;
    protected DravoviaLevel.BossSettings            m_bossSettings;
    float                                         bossTargetArea;
    protected List<Shape>                         m_shapeList;


    #region Events

    /// <summary>
    /// Each subscription here must be matched in RemoveEventHandlers, or the static events keep
    /// calling a destroyed level.
    /// </summary>
    protected override void AddEventHandlers()
    {
        base.AddEventHandlers();
        GameplayEvents.GamePaused              += HandleGamePaused;
        GameplayEvents.ShapePressed            += HandleShapePressed;
        GameplayEvents.LevelFinished           += HandleLevelFinished;
    }

    protected override void RemoveEventHandlers()
    {
        base.RemoveEventHandlers();
        GameplayEvents.GamePaused              -= HandleGamePaused;
        GameplayEvents.ShapePressed            -= HandleShapePressed;
        GameplayEvents.LevelFinished           -= HandleLevelFinished;
    }

    protected          override void OnDestroy()
    {
        base.OnDestroy();

        if (m_shapeList != null)
        {
            m_shapeList.Clear();
        }
    }

    #endregion



    public virtual void Configure(DravoviaGameSettings gameSettings, DravoviaLevel settings, bool isFtue = false, bool isAR = false)
    {
        m_gameSettings = gameSettings;
        // With null settings the serialized inspector thresholds and unlock requirement are kept,
        // and IsBossLevel returns false.
        if (settings != null)
        {
            m_settings        = settings;
            m_bossSettings    = settings.bossSettings;
            m_starRequirement = settings.starThresholds;
            m_unlockRequirement = settings.starPlayRequirement;
        }
        if (isFtue == false)
        {
            // The array is taken before the loop, so replacement instances added below are not
            // revisited.
            ArenaObject[] arenaObjects = GetComponentsInChildren<ArenaObject>();
            for (int i = 0; i < arenaObjects.Length; i++)
            {
                ArenaObject prefab = arenaObjects[i].GetPrefab(isAR);
                if (prefab != null)
                {
                    int sibIndex = arenaObjects[i].transform.GetSiblingIndex();
                    // Instantiate appends the copy as the last child; restoring the old sibling
                    // index keeps child order, and removing the old object afterwards leaves the
                    // copy at that index.
                    ArenaObject newRef = Instantiate(prefab, transform, false);
                    newRef.transform.SetSiblingIndex(sibIndex);
                    newRef.transform.position = arenaObjects[i].transform.position;
                    newRef.transform.rotation = arenaObjects[i].transform.rotation;
                    // DestroyImmediate rather than Destroy, because Destroy waits until the end of
                    // the frame and FindObjectsOfType below would then still collect the replaced
                    // shapes.
                    DestroyImmediate(arenaObjects[i].gameObject);
                }
            }
        }
        m_shapeList = new List<Shape>(FindObjectsOfType<Shape>());
    }

    public Shape[] GetShapes()
    {
        return m_shapeList.ToArray();
    }

    public DravoviaLevel.BossSettings GetBossSettings()
    {
        return m_bossSettings;
    }

    public bool IsBossLevel()
    {
        if (m_settings == null)
        {
            return false;
        }

        // Boss detection is an exact string match; any other levelType, including different
        // casing, counts as a normal level.
        return m_settings.levelType == "boss";
    }

    public float GetBossArea()
    {
        return m_gameSettings.gamePlaySettings.bossTargetZone;
    }
    public Transform GetCupContainer()
    {
        return m_cupSpawn;
    }
    void HandleGamePaused(bool paused)
    {
        m_paused = paused;
    }

    protected virtual void HandleShapePressed(Shape shapePressed)
    {
        if (shapePressed != null && !LevelManager.Instance.CurrentLevelIsFTUE())
        {
            if (m_shapeList.Contains(shapePressed))
            {
                m_shapeList.Remove(shapePressed);
            }
        }
        // Runs for every press, so any tap resets the hint countdown to zero.
        RemoveFtueHand();
    }

    private void HandleLevelFinished()
    {
        m_allowBlockSelectionReminder = false;
    }

    protected void RemoveFtueHand()
    {
        m_fTimer = 0.0f;
        if (m_ftueHand != null)
        {
            Destroy(m_ftueHand.gameObject);
            m_ftueHand = null;
        }
    }

    public int GetStarRequirement(int star)
    {
        // Star indexes past the table return 0.
        if (star < m_starRequirement.Length)
        {
            return m_starRequirement[star];
        }
        return 0;
    }
    /// <summary>
    /// Counts the thresholds the ball total reaches, stopping at the first unmet one, so the table
    /// is read as ascending and an exact match earns the star. With {10, 20, 30}: 25 balls stops at
    /// index 2 for 2 stars, 30 balls passes all for 3, 5 balls earns 0.
    /// </summary>
    public int GetStarReward(int balls)
    {
        for (int i = 0; i < m_starRequirement.Length; i++)
        {
            if (m_starRequirement[i] > balls)
            {
                return i;
            }
        }
        return m_starRequirement.Length;
    }

    protected virtual bool AllowSelectBlockReminderHand()
    {
        return m_allowBlockSelectionReminder;
    }

    protected override void Update()
    {
        base.Update();

        if (IsBossLevel() == false)
        {
            // work out a timer to activate ftue, on screen hand to start smashing some shapes.. but only if any shapes on the screen to do so
            if (m_paused == false && AllowSelectBlockReminderHand())
            {
                if( m_ftueHand == null )
                {
                    if (m_prefabFtueHand != null)
                    {
                        m_fTimer += Time.deltaTime;
                        // m_gameSettings must already be set by Configure when this delay is read.
                        if (m_fTimer > m_gameSettings.gamePlaySettings.timeDelayShowSmashShapeHint)
                        {
                            // If no live shape is left nothing is created, and the timer, already
                            // past the delay, retries every frame.
                            ShowSmashShapeHint();
                        }
                    }
                }
            }
        }
    }

    public int GetUnlockRequirement()
    {
        return m_unlockRequirement;
    }

    /// <summary>
    /// Picks the shape with the greatest world y, so the hint points at the top of the stack;
    /// returns null when no live shape remains.
    /// </summary>
    public Shape GetShapeToInciteSmash()
    {
        Shape shapeToPop = null;
        float heightCheck = -9999999.0f;
        foreach (Shape shape in m_shapeList)
        {
            // Destroyed shapes can stay in the list, and Unity's overloaded null test skips them
            // here.
            if (shape != null)
            {
                Vector3 pos = shape.transform.position;
                if (pos.y > heightCheck)
                {
                    heightCheck = shape.transform.position.y;
                    shapeToPop = shape;
                }
            }
        }

        return shapeToPop;
    }

    private void ShowSmashShapeHint()
    {
        Shape shapeToInciteSmash = GetShapeToInciteSmash();
        if (shapeToInciteSmash != null)
        {
            CreateFtueHand();
            m_ftueHand.SetPosition(shapeToInciteSmash.transform.position);
            // FtueHandFinished is the completion callback, so the hand is removed and the timer
            // restarted when its prompt ends.
            m_ftueHand.ShowAsTakeGoPrompt(FtueHandFinished);
        }
    }

    protected void CreateFtueHand()
    {
        if (m_ftueHand == null)
        {
            var newRef = Instantiate(m_prefabFtueHand);

            // Parenting with worldPositionStays false keeps the prefab's local transform relative
            // to the level.
            newRef.transform.SetParent(transform, false);
            m_ftueHand = newRef.GetComponent<FtueHand>();
        }
    }

    void FtueHandFinished()
    {
        RemoveFtueHand();
    }
}
