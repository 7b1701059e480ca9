/*
 * Decides at the start of each challenge whether to offer extra balls, and hands them out. On a
 * retry it offers them after enough saved retries of the current level. Otherwise it counts
 * challenges played in saved data and offers them after a set number. The offer is only made when
 * a user-requested ad is allowed and the device is online. Pressing the spout gives the balls for
 * free or after a finished ad. Spawning them resets the challenge counter and removes the spout.
 */
using DravoviaServerObjects;
using UnityEngine;

public class ChallengeSpout : CentralSpout
{
    private const string CHALLENGES_AFTER_SPOUT_SHOWN = "challenges_after_spout_shown";
    private const string SELECTED_AUDIO = "buttonClick";

    [SerializeField]
    protected UnityEngine.UI.Image m_videoImage;
    [SerializeField]
    protected UnityEngine.UI.Text m_numBallsText;

    private int m_retries;
    private int m_sessionChallengesPlayed;
    private BallSpawner m_ballSpawn;

    public void Configure(DravoviaGameSettings settings, UnityEngine.Transform cupStart, BallSpawner ballSpawner, bool isRetry = false)
    {
        m_ballSpawn = ballSpawner;

        if (isRetry)
        {
            string level = Core.Utils.MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex().ToString();
            // Retries are counted per level index in saved data and incremented before the check,
            // so with numFailsForChallengeSpout at 3 the third retry shows the spout.
            m_retries = Core.Utils.SaveDataManager.GetInt("level_retries_", level, 0) + 1;
            Core.Utils.SaveDataManager.SetInt("level_retries_", level, m_retries);
        }
        float currentOrthographic = UnityEngine.Camera.main.orthographicSize;

        // The base Configure must run first, because the checks below read m_gameSettings.
        Configure(settings, ballSpawner);

        if (isRetry)
        {
            CheckDisplayOnRetry();
        }
        else
        {
            CheckDisplayOnLevelNumber();
        }
    }

    private void CheckDisplayOnRetry()
    {
        // If num fails for display is less than equal 0 then do not check it.
        if (m_gameSettings.numFailsForChallengeSpout <= 0)
        {
            return;
        }
        if (m_retries >= m_gameSettings.numFailsForChallengeSpout)
        {
            Display();
        }
    }

    private void CheckDisplayOnLevelNumber()
    {
        if (m_gameSettings.challengesBetweenSpouts <= 0)
        {
            return;
        }

        m_sessionChallengesPlayed = Core.Utils.SaveDataManager.GetInt("session_challenges_played", 0);
        // The counter persists across challenges. In this class it is reset only when balls are
        // spawned from a displayed spout, so an offer left untaken is shown again on every later
        // challenge.
        ++m_sessionChallengesPlayed;
        Core.Utils.SaveDataManager.SetInt("session_challenges_played", m_sessionChallengesPlayed);

        if (m_sessionChallengesPlayed >= m_gameSettings.challengesBetweenSpouts)
        {
            Display();
        }
    }

    public void Display()
    {
        // Guards against a second display while already shown.
        if (m_isDisplaying)
        {
            return;
        }

        // Even a free offer needs ad permission and a connection before it is shown.
        if (Core.Utils.MonoSingleton<Core.Ads.AdsManager>.Instance.CanShowUserRequestedAd("ChallengeSpout"))
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                Core.Analytics.Dispatcher.SendEvent("challenge_extra_balls_displayed");
                m_videoButton.SetActive(true);
                m_isDisplaying = true;
                m_wasDisplaying = true;

                if (GameSettingsUtils.ShouldGiveFreeChallengeSpout())
                {
                    // For a free offer the video icon is hidden, so the button does not suggest an
                    // ad.
                    m_videoImage.enabled = false;
                }

                m_numBallsText.text = m_gameSettings.numBallsInChallengeSpout.ToString();
            }
        }
    }

    public bool GetBallsTaken()
    {
        return m_ballsTaken;
    }

    private void SendSpoutPressedAnalytics(int starCount)
    {
        Core.Analytics.Dispatcher.Param[] parameters = new Core.Analytics.Dispatcher.Param[]
        {
            new Core.Analytics.Dispatcher.Param() { name = "balls_offered", value = m_gameSettings.numBallsInChallengeSpout },
            new Core.Analytics.Dispatcher.Param() { name = "stars", value = starCount },
        };
        Core.Analytics.Dispatcher.SendEvent("challenge_extra_balls_accepted", parameters);
    }

    public void OnSpoutPressed(int starCount)
    {
        // When offline, the button stays visible and only the no-connection message is raised.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameplayEvents.SendShowNoConnection(true);
        }
        else
        {
            SendSpoutPressedAnalytics(starCount);

            m_videoButton.gameObject.SetActive(false);
            Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(SELECTED_AUDIO, 2);
            if (GameSettingsUtils.ShouldGiveFreeChallengeSpout())
            {
                BallSpawn(m_gameSettings.numBallsInChallengeSpout);
                m_ballsTaken = true;
            }
            else
            {
                Core.Utils.MonoSingleton<Core.Ads.AdsManager>.Instance.ShowUserRequestedAd((Core.Ads.AdsManager.VideoResult result) =>
                    {
                        // Balls are given only for a fully watched ad, and not while balls are
                        // already being spawned.
                        if (result == Core.Ads.AdsManager.VideoResult.Finished && !IsSpawningBalls())
                        {
                            BallSpawn(m_gameSettings.numBallsInChallengeSpout);
                            m_ballsTaken = true;
                        }
                    }, 
                    "ExtraBalls");
            }

        }
    }

    /// <summary>
    /// This path spawns balls without any ad or connection check; it is blocked only while spawning
    /// is in progress.
    /// </summary>
    public void OnExtraBallsPopUpPressed()
    {
        Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(SELECTED_AUDIO, 2);
        m_videoButton.gameObject.SetActive(false);

        if (!IsSpawningBalls())
        {
            BallSpawn(m_gameSettings.numBallsInChallengeSpout);
            m_ballsTaken = true;
        }
    }

    public void BallSpawn(int numOfBalls)
    {
        m_ballSpawn.SpawnBalls(numOfBalls, true);
        // Runs straight after the spawn request, so the counter reset and Die happen at once.
        OnFinishedSpawningBalls();
    }

    private void OnFinishedSpawningBalls()
    {
        // The saved challenge counter is reset only when the spout was on show, which restarts the
        // count toward the next offer.
        if (m_isDisplaying)
        {

            Core.Utils.SaveDataManager.SetInt("session_challenges_played", 0);
            Die();
        }
    }
}
