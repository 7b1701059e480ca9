/*
 * Releases balls from a spout one at a time and reports when it is done. SpoutBalls starts the
 * spawning coroutine and a sound coroutine, whose delay subclasses set through GetSpoutSFXDelay.
 * Calls made while a run is in progress are ignored. DisableFunnelCollision shows a collision
 * object for a timer taken from settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Audio;
using Core.Utils;
using Evrario;
using DravoviaServerObjects;
using UnityEngine;

public class Spout : BaseBehaviour
{
    private const float SPAWN_REPEAT_DELAY = 0.1f;
    protected const string SPOUT_BALLS_SFX = "extraBalls";
    [SerializeField]
    private GameObject m_spawnPos;

    [SerializeField]
    private GameObject m_ballPrefab;

    [SerializeField]
    private GameObject m_collision;

    [SerializeField]
    protected GameObject m_videoButton;

    protected Action m_onFinish;
    protected bool m_spawningBalls;
    protected DravoviaGameSettings m_gameSettings;

    protected IEnumerator SpawnBalls(int numBalls, BallSpawner spawner)
    {
        m_spawningBalls = true;

        for (int i = 0; i < numBalls; ++i)
        {
            GameObject balls = spawner.GetBallType();
            // Each ball is parented under the spawner's spawn point, then moved to this spout's
            // spawn position and placed second among its siblings.
            GameObject newBall = Instantiate(balls, spawner.GetSpawnPoint(), false);
            newBall.transform.position = m_spawnPos.transform.position;
            newBall.transform.SetSiblingIndex(1);
            yield return new WaitForSeconds(SPAWN_REPEAT_DELAY);
        }

        // A second wait as long as the spawning itself: 20 balls take 2 s to spawn plus 2 s more
        // before m_onFinish runs. The callback is then cleared so it runs once.
        yield return new WaitForSeconds(SPAWN_REPEAT_DELAY * numBalls);
        {
            m_spawningBalls = false;
            if (m_onFinish != null)
            {
                m_onFinish();
                m_onFinish = null;
            }
        }
    }

    public bool IsSpawningBalls()
    {
        return m_spawningBalls;
    }

    public void SpoutBalls(int numBalls, BallSpawner spawner, Action onFinish)
    {
		if (!m_spawningBalls)
		{
			m_onFinish = onFinish;
			// The coroutine sets m_spawningBalls before its first yield, so a repeat call in the
			// same frame is already blocked.
			StartCoroutine(SpawnBalls(numBalls, spawner));
			StartCoroutine(SpoutBallsSFXAfterADelay());
		}
    }

    protected IEnumerator SpoutBallsSFXAfterADelay()
    {
        yield return new WaitForSeconds(GetSpoutSFXDelay());

        AudioManager.Instance.PlayOneShot(SPOUT_BALLS_SFX);
    }

    protected virtual float GetSpoutSFXDelay()
    {
        return 0f;
    }

    protected IEnumerator DisableFunnelCollision()
    {
        m_collision.SetActive(true);

        yield return new WaitForSeconds(DravoviaGameSettingsManager.Instance.GetGameSettings().gamePlaySettings.funnelDestoryTimer);

        m_collision.SetActive(false);
    }
}
