/*
 * Spawns a batch of balls at random points inside its own RectTransform area, half a second after
 * Configure or SpawnBalls starts it, and parents them to the spawn point. The prefab for each ball
 * comes from GetBallType, which reads the game mode and level from LevelManager and the equipped
 * ball theme. FTUE levels use LevelManager's own ball instead. After spawning, it sets the spawned
 * flag and starts any coroutine given through SetBallSpawnCallBack.
 */
using Core.Audio;
using Core.Utils;
using System.Collections;
using UnityEngine;

public class BallSpawner : BaseBehaviour
{
    private const string BALL_THEME_CATEGORY = "balls";
    private const string BALL_SPAWN_VFX = "BallSpawnVFX";
    private const string STAR_SFX = "StarAwarded1";

    [SerializeField]
    private GameObject m_normalBall;

    [SerializeField]
    private GameObject m_triangleBall;

    [SerializeField]
    private int m_numBalls;

    [SerializeField]
    private Transform m_spawnTransform;

    private Transform m_spawnPoint;
    private bool m_spawnedBalls;

    private IEnumerator m_ballSpawnCallBack;
    private bool m_spawnWithVFX;

    /// <summary>
    /// When m_spawnTransform is assigned, it overrides the spawn point passed in.
    /// </summary>
    public void Configure(Transform spawnPoint)
    {
        if(m_spawnTransform != null)
        {
            m_spawnPoint = m_spawnTransform;
        }
        else
        {
            m_spawnPoint = spawnPoint;
        }

        // Start Ball Spawning after .5 seconds
        StartCoroutine(SpawnBalls());
    }

    /// <summary>
    /// Setting the VFX flag after starting the coroutine still works, because the coroutine waits
    /// 0.5 s before it reads the flag.
    /// </summary>
    public void SpawnBalls(int ballCount, bool withVFX = false)
    {
        SetNumBalls(ballCount);
        StartCoroutine(SpawnBalls());
        m_spawnWithVFX = withVFX;
    }

    private IEnumerator SpawnBalls()
    {
        yield return new WaitForSeconds(0.5f);

        BallSpawn();
        m_spawnedBalls = true;

        // The callback starts only after the balls exist, so it can rely on HasSpawnedBalls being
        // true.
        if (m_ballSpawnCallBack != null)
        {
            StartCoroutine(m_ballSpawnCallBack);
        }
      
    }

    /// <summary>
    /// This object's transform must be a RectTransform, or the cast below throws.
    /// </summary>
    private void BallSpawn()
    {
        // Set up our variables abount the size of the tray
        RectTransform rectTransform = (RectTransform)transform;

        // Set up a temporary variables
        GameObject newBall;

        //Spawn the balls
        for (var i = 0; i < m_numBalls; ++i)
        {
            GameObject ball = GetBallType();
            if (MonoSingleton<LevelManager>.Instance.CurrentLevelIsFTUE())
            {
                newBall = Instantiate(MonoSingleton<LevelManager>.Instance.GetFTUEBall(), m_spawnPoint, false);
            }else
            {
                newBall = Instantiate(ball, m_spawnPoint, false);
            }

            Vector3 spawnPosition = Vector3.zero;
            Vector2 rectSize = rectTransform.sizeDelta;
            // Offsets are centred on this transform's origin. A sizeDelta of (200, 100) gives x in
            // -100..100 and y in -50..50, before TransformPoint maps the point to world space.
            spawnPosition.x = Random.Range(-rectSize.x * 0.5f, rectSize.x * 0.5f);
            spawnPosition.y = Random.Range(-rectSize.y * 0.5f, rectSize.y * 0.5f);
            newBall.transform.position = transform.TransformPoint(spawnPosition);

            if (m_spawnWithVFX)
            {
                GameObject ballSpawnVFX = Resources.Load<GameObject>(BALL_SPAWN_VFX);
                GameObject instance = Instantiate(ballSpawnVFX);
                instance.transform.position = transform.position;
                MonoSingleton<AudioManager>.Instance.PlayOneShot(STAR_SFX, 2);
            }

            // Because the flag is cleared inside the loop, only the first ball of a batch gets the
            // VFX and the sound.
            m_spawnWithVFX = false;
        }
    }

    /// <summary>
    /// Stays true after the first batch, since nothing in this class resets it.
    /// </summary>
    public bool HasSpawnedBalls()
    {
        return m_spawnedBalls;
    }

    public void SetNumBalls(int numBalls)
    {
        m_numBalls = numBalls;
    }

    public void SetBallSpawnCallBack(IEnumerator ballSpawnCallBack)
    {
        m_ballSpawnCallBack = ballSpawnCallBack;
    }

    public Transform GetSpawnPoint()
    {
        return m_spawnPoint;
    }

    /// <summary>
    /// FTUE mode always gets the plain ball, and other modes get the themed ball. In challenge
    /// mode, the level's BallType chooses instead: themed for NORMAL, the triangle ball for
    /// TRIANGLE, and the plain ball for any other value.
    /// </summary>
    public GameObject GetBallType()
    {
        if (MonoSingleton<LevelManager>.Instance.GetGameMode() == LevelManager.GameMode.FTUE)
        {
            return m_normalBall;
        }
        GameObject ball;
        if (MonoSingleton<LevelManager>.Instance.GetGameMode() != LevelManager.GameMode.CHALLENGE)
        {
            ball = GetThemedBall();
        }else
        {
            int currentLevel = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex();

            switch (MonoSingleton<LevelManager>.Instance.GetBallType(false, currentLevel))
            {
                case LevelManager.BallType.NORMAL:
                    ball = GetThemedBall();
                    break;

                case LevelManager.BallType.TRIANGLE:
                    ball = m_triangleBall;
                    break;

                default:
                    ball = m_normalBall;
                    break;
            }
        }

        return ball;
    }

    private GameObject GetThemedBall()
    {
        DravoviaInventoryItemBall dravoviaInventoryBall = null;
        dravoviaInventoryBall = (DravoviaInventoryItemBall)MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(BALL_THEME_CATEGORY);
        if (dravoviaInventoryBall != null)
        {

            //Select a random ball from the array, as they are all possible ball choices
            if (dravoviaInventoryBall.themeItemList.Length > 1)
            {
                // Integer Random.Range excludes the upper bound, so every index of the array can
                // be chosen.
                int index = Random.Range(0, dravoviaInventoryBall.themeItemList.Length);
                return dravoviaInventoryBall.themeItemList[index];
            }
            else
                return dravoviaInventoryBall.themeItemList[0];
        }
        // Falls back to the plain ball when no ball theme is equipped.
        return m_normalBall;

    }
}
