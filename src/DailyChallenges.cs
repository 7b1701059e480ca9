/*
 * Runs the daily challenge. It picks one level per day from a day-of-year seed, launches it in
 * gameplay, keeps the day's best time and ball count under the date string, and turns them into a
 * rank against a player count derived from the clock. Init stores the date and registers a
 * MenuObserver interest, which is registered again whenever game settings update. Notify then
 * shows the daily popup at most once per date. Update refreshes the hour and minute that
 * GetTotalPlayers reads.
 */
using System;
using Core.Ads;
using Core.Utils;
using Evrario;
using Evrario.Data;
using Evrario.Utils;
using DravoviaServerObjects;
using UI;
using UnityEngine;
using Application = UnityEngine.Application;

public class DailyChallenges : MonoSingleton<DailyChallenges>, MenuObserver.IDelegate
{
    public const float MAX_TIME = 120f;

    private int m_todaysChallenge;
    /// <summary>
    /// Long date string used as the sub-key for every per-day save value; it is set in Init and
    /// refreshed on each launch.
    /// </summary>
    private string m_today;
    private int m_hour;
    private int m_minute;

    protected override void Init()
    {
        m_today = System.DateTime.Now.ToLongDateString();

        EvrarioEvents.GameSettingsUpdated += ConfigurePopUpConditions;

        ConfigurePopUpConditions();
    }

    void ConfigurePopUpConditions()
    {
        MenuObserver.Interest[] interests = new MenuObserver.Interest[1];
        DravoviaGameSettings lDravoviaGameSettings = DravoviaGameSettingsManager.Instance.GetGameSettings();

        // The interest fires when the COMPLETED_CHALLENGE count on the challenges map screen is
        // greater than challengesBeforePopup from the current settings.
        interests[0] = MenuObserver.GenerateInterest(ScreenID.CHALLENGES_MAP_SCREEN, MenuObserver.Triggers.COMPLETED_CHALLENGE, Operator.GREATER, lDravoviaGameSettings.dailyChallengeSettings.challengesBeforePopup);

        MenuObserver.Observer observer = new MenuObserver.Observer();
        observer.name = name;
        observer.interests = interests;
        observer.observerInterface = this;

        MenuObserver.Instance.RegisterInterests(observer);
    }

    public void PlayTodaysChallenge()
    {
        bool hasConnection = Application.internetReachability != NetworkReachability.NotReachable;
        if (!hasConnection)
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
            return;
        }

        // A second play on the same date needs a rewarded ad; any result other than Skipped
        // launches the level.
        if (HasPlayedTodaysChallenge())
        {
            AdsManager.Instance.ShowUserRequestedAd(result =>
            {
                if (result != AdsManager.VideoResult.Skipped)
                {
                    LaunchTodaysChallenge();
                }
            }, "RewardDailyRetry");
        }
        else
        {
            LaunchTodaysChallenge();
        }
    }

    private void LaunchTodaysChallenge()
    {
        System.DateTime now = System.DateTime.Now;
        // Seeding with the day of year makes every launch on the same day pick the same level.
        // Next returns an index from 100 up to Length minus one.
        System.Random random = new System.Random(now.DayOfYear);
        DravoviaLevel[] challengeLevels = LevelManager.Instance.GetLevelSettings(false);
        m_todaysChallenge = random.Next(100, challengeLevels.Length);
        m_today = now.ToLongDateString();

        GameplayScreen lGameplayScreen = (GameplayScreen)DravoviaScreenManager.ReplaceScreen(ScreenID.GAMEPLAY_SCREEN);

        var currentCupIndex = LevelManager.Instance.GetCurrentCupIndex();
        Arena lArena = LevelManager.Instance.LoadLevel(m_todaysChallenge, currentCupIndex, false);

        LevelManager.Instance.SetGameMode(LevelManager.GameMode.DAILY_CHALLENGE);

        lGameplayScreen.Configure(lArena);

        // Marking the popup as shown here keeps Notify from offering the challenge later the same
        // day.
        SaveDataManager.SetBool(BucketDailyChallenges.CHALLENGE_POPUP_SHOWN, m_today, true);
    }

    public int GetCurrentRank()
    {
        int numBalls = SaveDataManager.GetInt(BucketDailyChallenges.CHALLENGE_BALLS, m_today, 0);
        // Missing values default to 0 balls and MAX_TIME, so a date with nothing stored ranks as
        // the worst score.
        float time = SaveDataManager.GetFloat(BucketDailyChallenges.CHALLENGE_TIME, m_today, MAX_TIME);

        return GetRank(time, numBalls, false);
    }

    protected override void Update()
    {
        base.Update();

        m_hour = System.DateTime.Now.Hour;
        m_minute = System.DateTime.Now.Minute;
    }

    /// <summary>
    /// Example at 10:30 with 40 balls in 60 s: totalPlayers = 10*687 + 30*7 = 7080,
    /// percentagePlayers = 70.8, rankByBalls = 60, timeLeft = 70.8 * 0.5 = 35.4, and rank = 60*70.8
    /// - 35.4 = 4212.6, returned as 4212. Before the first Update the hour and minute are 0, so
    /// rank is 0 and the result is clamped to 1.
    /// </summary>
    public int GetRank(float time, int numBalls, bool record = true)
    {
        // time must be bewtween 0 and MAX_TIME
        // for now we are just assuming 100 balls 120s

        float totalPlayers = GetTotalPlayers(); // fake player count that changes every hour/minute
        float percentagePlayers = totalPlayers / 100.0f; // percentage of how many players
        float rankByBalls = 100 - numBalls; // for ball scoring we assume you wont get 100 balls
        float timeLeft = percentagePlayers * (1.0f - (time / MAX_TIME)); // players by time left is always under a percentage

        float rank = rankByBalls * percentagePlayers - timeLeft; // calculate the final rank based on ball and time score

        // only a played challenge counts towards the best rank and the statistics, not a rank shown again
        if (!record)
        {
            return Math.Max((int)rank, 1);
        }

        // save data for best rank
        int bestRank = SaveDataManager.GetInt(BucketDailyChallenges.BEST_RANK, (int)totalPlayers);
        if (rank < bestRank)
        {
            SaveDataManager.SetInt(BucketDailyChallenges.BEST_RANK, (int)rank);
        }

        // save data for leaderboard ranks for our statics
        if(rank <= 5)
        {
            int top5 = SaveDataManager.GetInt(BucketDailyChallenges.TOP_5, 0);
            top5++;
            SaveDataManager.SetInt(BucketDailyChallenges.TOP_5, top5);
        }
        // The thresholds overlap rather than exclude each other: a rank of 3 increments all four
        // counters, while a rank of 50 increments only TOP_100 and TOP_1000.
        if (rank <= 10)
        {
            int top10 = SaveDataManager.GetInt(BucketDailyChallenges.TOP_10, 0);
            top10++;
            SaveDataManager.SetInt(BucketDailyChallenges.TOP_10, top10);
        }
        if (rank <= 100)
        {
            int top100 = SaveDataManager.GetInt(BucketDailyChallenges.TOP_100, 0);
            top100++;
            SaveDataManager.SetInt(BucketDailyChallenges.TOP_100, top100);
        }
        if (rank <= 1000)
        {
            int top1000 = SaveDataManager.GetInt(BucketDailyChallenges.TOP_1000, 0);
            top1000++;
            SaveDataManager.SetInt(BucketDailyChallenges.TOP_1000, top1000);
        }

        return Math.Max((int)rank, 1);
    }

    public bool HasPlayedTodaysChallenge()
    {
        // Played means a ball count is stored for the current date, with -1 marking its absence.
        // SetDailyChallengeBalls stores only counts above the previous best, which defaults to 0.
        int numBalls = SaveDataManager.GetInt(BucketDailyChallenges.CHALLENGE_BALLS, m_today, -1);
        return numBalls != -1;
    }

    
    public int GetTotalPlayers()
    {
        return (m_hour * 687 + m_minute * 7);
    }

    public void SetDailyChallengeTime(float time)
    {
        // Clamping and then keeping the lowest: 150 s becomes 120, which against the default of
        // MAX_TIME is not stored; 45 s is stored if no faster time exists for the date.
        time = Mathf.Min(time, MAX_TIME);

        float bestTime = SaveDataManager.GetFloat(BucketDailyChallenges.CHALLENGE_TIME, m_today, MAX_TIME);
        if (time < bestTime)
        {
            SaveDataManager.SetFloat(BucketDailyChallenges.CHALLENGE_TIME, m_today, time);
        }
    }

    public void SetDailyChallengeBalls(int balls)
    {
        int bestBalls = SaveDataManager.GetInt(BucketDailyChallenges.CHALLENGE_BALLS, m_today, 0);
        if (balls > bestBalls)
        {
            SaveDataManager.SetInt(BucketDailyChallenges.CHALLENGE_BALLS, m_today, balls);
        }
    }

    #region MenuObserver.IDelegate implementation
    /// <summary>
    /// Called by MenuObserver once the interest is met. The popup appears only while daily
    /// challenges are active in settings. The flag is saved before the popup opens, so a later
    /// notification on the same date does nothing.
    /// </summary>
    public void Notify(object data)
    {
        DravoviaGameSettings lDravoviaGameSettings = DravoviaGameSettingsManager.Instance.GetGameSettings();

        bool dailyChallengePopupShown = SaveDataManager.GetBool(BucketDailyChallenges.CHALLENGE_POPUP_SHOWN, m_today, false);
        if (lDravoviaGameSettings.dailyChallengeSettings.active && !dailyChallengePopupShown)
        {
            SaveDataManager.SetBool(BucketDailyChallenges.CHALLENGE_POPUP_SHOWN, m_today, true);
            PopupBase.ShowPopup<PopUpDailyChallenge>("Prefabs/Popups/PopUpDailyChallenge");
        }
    }

    #endregion
}
