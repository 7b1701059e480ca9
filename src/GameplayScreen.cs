/*
 * The screen that runs a level LevelManager built. A challenge level waits behind its star targets
 * until the player starts it; the stars held show while the balls ride in the cup. The level ends
 * when the cup reaches the finish, when a timed level's time runs out, or when no ball is left:
 * the stars are kept and uploaded, the difficulty follows the result, XP is given for the balls
 * saved beyond the level's best (doubled for a rewarded video), and an interstitial and the result
 * panel show. Pause holds the level; retry builds it again; quit goes back to the menu. An action
 * that finds no connection shows the no-connection popup.
 * An endless game starts with the bonus spinner when online, scores the depth the cup has reached,
 * shows the next leaderboard score to beat, and at its end keeps a beaten high score and posts the
 * score to the leaderboard. The first play is the tutorial level: reaching its finish is kept,
 * losing its balls starts it again at its second attempt. The tilt hint shows at the start of the
 * first few levels of each mode. A daily challenge ends on its own panel with the time it took and
 * the balls saved. When the share check sees many balls lost at once, the screen is captured, and
 * the result panel (at an endless game's end, its own popup) offers to share the moment.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Ads;
using Core.Analytics;
using Core.Utils;
using Core.XP;
using EvrarioObjects;
using FenvaDex;
using UnityEngine;
using UnityEngine.UI;

public class GameplayScreen : UI.Screen, LeaderboardServer.IDelegate
{
	private const string TIMES_HIGHSCORE_BEATEN = "times_highscore_beaten";
	private const string INTERSTITIAL_LOCATION = "level_end";
	/// <summary>The levels of each mode that start with the tilt hint.</summary>
	private const int TILT_HINT_LEVELS = 3;

	[SerializeField] private StarRequirementPopup m_starRequirementPopup;
	[SerializeField] private StarRequirementWidget m_starRequirementWidget;
	[SerializeField] private ChallengeComplete m_challengeComplete;
	[SerializeField] private PausePopUp m_pausePopUp;
	[SerializeField] private GameObject m_timer;
	[SerializeField] private Text m_timerText;
	[SerializeField] private GameObject m_cancelWarning;
	[SerializeField] private PowerupTimer m_powerupTimer;
	[SerializeField] private BonusSpinner m_bonusSpinner;
	[SerializeField] private Text m_scoreText;
	[SerializeField] private MilestoneWidget m_milestoneWidget;
	[SerializeField] private Transform m_messageBoxContainer;
	[SerializeField] private FTUEPhoneTilt m_tiltHint;
	[SerializeField] private DailyChallengeEnd m_dailyChallengeEnd;
	[SerializeField] private UI.DoubleXPButton m_doubleXPButton;
	[SerializeField] private GameObject m_shareMomentPopup;

	private Arena m_arena;
	private bool m_isAR;
	private bool m_isEndless;
	private bool m_isRetry;
	private bool m_playing;
	private bool m_timerRunning;
	private float m_timeLeft;
	private float m_playTime;
	private ShareMomentCheck m_shareMomentCheck = new ShareMomentCheck();
	private bool m_shareMoment;
	private Texture2D m_shareTexture;
	private LeaderboardServer m_leaderboardServer;
	/// <summary>The leaderboard's scores, high to low: the milestones of an endless game.</summary>
	private List<HighScoreObject> m_milestones = new List<HighScoreObject>();

	public Arena GetArena()
	{
		return m_arena;
	}

	public void Configure(Arena arena, bool isAR = false, bool isEndless = false, bool isRetry = false, bool isTutorial = false)
	{
		m_arena = arena;
		m_isAR = isAR;
		m_isEndless = isEndless;
		m_isRetry = isRetry;
		m_playing = false;
		m_timerRunning = false;
		m_challengeComplete.gameObject.SetActive(false);
		m_dailyChallengeEnd.gameObject.SetActive(false);
		m_pausePopUp.gameObject.SetActive(false);
		m_timer.SetActive(false);
		m_powerupTimer.InitTimer();
		PowerUps.Instance.Configure(arena, this, m_powerupTimer);
		m_scoreText.gameObject.SetActive(isEndless);
		m_milestoneWidget.gameObject.SetActive(false);

		GameplayEvents.LevelFinished -= HandleLevelFinished;
		GameplayEvents.LevelFinished += HandleLevelFinished;
		GameplayEvents.ShowNoConnection -= HandleShowNoConnection;
		GameplayEvents.ShowNoConnection += HandleShowNoConnection;

		if (isEndless)
		{
			m_leaderboardServer = new LeaderboardServer(this);
			m_leaderboardServer.GetLeaderboard();
			// The endless spout waits, hidden, for the spinner's "more balls" prize.
			arena.GetCentralSpout().Configure(DravoviaGameSettingsManager.Instance.GetGameSettings(), arena.spawner);
			if (UnityEngine.Application.internetReachability != NetworkReachability.NotReachable)
				m_bonusSpinner.gameObject.SetActive(true);
		}

		bool hasStars = !isEndless && !isTutorial && arena.level != null;
		m_starRequirementWidget.gameObject.SetActive(hasStars);
		if (!hasStars)
		{
			StartPlay();
			return;
		}

		LevelManager levels = LevelManager.Instance;
		m_timeLeft = levels.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED ? levels.GetLevelRequiredTimeInSeconds(isAR, levels.GetCurrentLevelIndex()) : 0f;
		m_starRequirementWidget.Configure(arena);
		m_starRequirementPopup.gameObject.SetActive(true);
		m_starRequirementPopup.Configure(arena.level, m_timeLeft, arena.level.IsBossLevel());
		m_starRequirementPopup.SetCallBack(StartPlay);
		GameplayEvents.SendGamePausedEvent(true);
	}

	/// <summary>The tutorial level, its messages shown in this screen.</summary>
	public void ConfigureTutorial()
	{
		Configure(LevelManager.Instance.LoadTutorialLevel(m_messageBoxContainer), false, false, false, true);
	}

	/// <summary>The level's extra-balls spout decides whether to offer its balls.</summary>
	public void TryShowExtraBalls()
	{
		ChallengeSpout spout = m_arena.GetCentralSpout() as ChallengeSpout;
		if (spout != null)
		{
			spout.Configure(DravoviaGameSettingsManager.Instance.GetGameSettings(), m_arena.level.GetCupContainer(), m_arena.spawner, m_isRetry);
		}
	}

	private void StartPlay()
	{
		m_playing = true;
		m_playTime = 0f;
		m_shareMomentCheck.Init();
		m_shareMoment = false;
		GameplayEvents.SendShapeInteractionEvent(true);
		if (!m_isEndless)
			Dispatcher.SendEvent(Events.DRAVOVIA_CHALLENGE_STARTED, "level", LevelManager.Instance.GetCurrentLevelIndex());
		ShowTiltHint();
		if (m_timeLeft > 0f)
		{
			m_timer.SetActive(true);
			StartTimer();
		}
	}

	private void ShowTiltHint()
	{
		DravoviaSaveManager save = DravoviaSaveManager.Instance;
		if (LevelManager.Instance.CurrentLevelIsFTUE() || !(m_isEndless ? save.HasViewedFtueTiltForEndless(TILT_HINT_LEVELS) : save.HasViewedFtueTiltForChallenge(TILT_HINT_LEVELS)))
			return;
		if (m_isEndless)
			save.FTUETiltViewedForEndless();
		else
			save.FTUETiltViewedForChallenge();
		m_tiltHint.gameObject.SetActive(true);
		m_tiltHint.OnShow();
	}

	/// <summary>The timer's animation has shown it: the time starts running.</summary>
	public void StartTimer()
	{
		m_timerRunning = true;
	}

	public void SetCanCancelWarning(bool canCancel)
	{
		m_cancelWarning.SetActive(canCancel);
	}

	public void RevealPowerupTimer()
	{
		m_powerupTimer.ShowPowerUpPanel(true);
	}

	public void FlashPowerupTimer()
	{
		m_powerupTimer.ShowPowerUpPanel(true);
	}

	public void HidePowerupTimer()
	{
		m_powerupTimer.ShowPowerUpPanel(false);
	}

	protected override void Update()
	{
		base.Update();
		if (!m_playing || m_arena == null)
			return;

		m_playTime += Time.deltaTime;
		int ballsInPlay = m_arena.GetComponentsInChildren<Ball>().Length;
		m_shareMomentCheck.Update(ballsInPlay);
		if (!m_shareMoment && m_shareMomentCheck.ShouldCaptureScreen())
		{
			m_shareMoment = true;
			UI.SnapShot.TakeCanvasSnapshot((RectTransform)transform, texture =>
			{
				m_shareTexture = texture;
				PopupShareMoment.SetScreenShot(texture);
			});
		}
		if (m_isEndless)
			UpdateScore();

		if (m_timerRunning)
		{
			m_timeLeft = Mathf.Max(0f, m_timeLeft - Time.deltaTime);
			m_timerText.text = ((int)System.Math.Ceiling(m_timeLeft)).ToString();
			if (m_timeLeft <= 0f)
				EndGame();
		}

		// Every ball has fallen out of the level: nothing can reach the finish any more.
		if (m_playing && m_arena.spawner != null && m_arena.spawner.HasSpawnedBalls() && ballsInPlay == 0 && m_arena.cup.GetNumBallsInCup() == 0)
		{
			if (LevelManager.Instance.CurrentLevelIsFTUE())
				RetryTutorial();
			else
				EndLevel(0);
		}
	}

	/// <summary>The depth the endless cup has reached; past the milestone shown, the next one to beat shows.</summary>
	private void UpdateScore()
	{
		int score = ((EndlessArena)m_arena).GetScore();
		m_scoreText.text = score.ToString();
		if (!m_milestoneWidget.gameObject.activeSelf || score >= m_milestoneWidget.GetDistance())
			ShowNextMilestone(score);
	}

	private void ShowNextMilestone(int score)
	{
		int next = m_milestones.FindLastIndex(s => s.score > score);
		m_milestoneWidget.gameObject.SetActive(next >= 0);
		if (next >= 0)
			m_milestoneWidget.Configure(m_milestones[next], next == 0);
	}

	public void LeaderboardSuccess(List<HighScoreObject> scores)
	{
		m_milestones = scores;
		if (m_playing && m_isEndless)
			ShowNextMilestone(((EndlessArena)m_arena).GetScore());
	}

	public void LeaderboardFail(Hashtable error)
	{
	}

	private void HandleShowNoConnection(bool show)
	{
		if (show)
			PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
	}

	private void HandleLevelFinished()
	{
		if (m_playing && LevelManager.Instance.CurrentLevelIsFTUE())
		{
			// The tutorial is done: the next play is the level itself.
			FtueSystem.Instance.SetFtueFirstPlayComplete();
			OnQuitPressed();
		}
		else if (m_playing)
			EndLevel(m_arena.level != null ? m_arena.level.GetStarReward(m_arena.cup.GetNumBallsInCup()) : 0);
	}

	private void RetryTutorial()
	{
		FtueLevel.SetFailedFirstAttempt(true);
		ClearLevel();
		ConfigureTutorial();
	}

	/// <summary>The time is up: the level ends without stars.</summary>
	public void EndGame()
	{
		if (m_playing)
			EndLevel(0);
	}

	private void EndLevel(int stars)
	{
		m_playing = false;
		m_timerRunning = false;
		GameplayEvents.SendShapeInteractionEvent(false);
		GameplayEvents.SendPlayableGameplayFinishedEvent();

		LevelManager levels = LevelManager.Instance;
		if (levels.IsDailyChallenge())
		{
			m_dailyChallengeEnd.gameObject.SetActive(true);
			m_dailyChallengeEnd.Configure(m_playTime, m_arena.cup.GetNumBallsInCup(), this);
			return;
		}
		if (m_arena.level != null && !levels.IsCurrentLevelEndless() && !levels.CurrentLevelIsFTUE())
		{
			string cup = levels.GetCurrentCup().Identifier;
			int level = levels.GetCurrentLevelIndex();
			int balls = m_arena.cup.GetNumBallsInCup();
			ChallengesDataManager.Instance.SetLevelStars(cup, level, balls, stars);
			if (stars > 0)
			{
				levels.RecordWonLevel();
				int xp = DravoviaXPData.Instance.XPToGive(cup, level, balls);
				XPManager.Instance.GiveXP(xp);
				m_doubleXPButton.Config(xp);
				MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.COMPLETED_CHALLENGE, ChallengesDataManager.Instance.GetCompletedLevelCount(cup));
			}
			else
			{
				levels.RecordFailedLevel();
				Dispatcher.SendEvent(Events.DRAVOVIA_CHALLENGE_FAILED, "level", level);
			}
			levels.SetJustPlayedLevel(level);
		}
		else if (m_isEndless)
		{
			EndEndless();
		}

		AdsManager.Instance.ShowInterstitial(INTERSTITIAL_LOCATION);
		m_challengeComplete.gameObject.SetActive(true);
		m_challengeComplete.SetShareMomentCallback(m_shareMoment && !m_isEndless ? () => PopupShareMoment.ShowPopup(m_arena.cup.GetNumBallsInCup(), DravoviaGameSettingsManager.Instance.GetGameSettings().links.shareLink) : (System.Action)null);
		m_challengeComplete.Initialise(stars, m_isAR, stars == m_arena.level?.GetStarReward(int.MaxValue));
	}

	/// <summary>A beaten high score is kept for the cup and counted; the score goes to the leaderboard.</summary>
	private void EndEndless()
	{
		string cup = LevelManager.Instance.GetCurrentCup().Identifier;
		int score = ((EndlessArena)m_arena).GetScore();
		Dispatcher.SendEvent(Events.DRAVOVIA_ENDLESS_STATS, "score", score);
		if (score > DravoviaSaveManager.Instance.GetEndlessScore(cup))
		{
			DravoviaSaveManager.Instance.SetEndlessScore(score, cup);
			int beaten = SaveDataManager.GetInt(TIMES_HIGHSCORE_BEATEN, 0) + 1;
			SaveDataManager.SetInt(TIMES_HIGHSCORE_BEATEN, beaten);
			MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, beaten);
		}
		m_leaderboardServer.PostLeaderboardData(score);
		if (m_shareMoment)
			PopupShareMomentDravovia.ShowPopup(m_shareTexture, score, transform, m_shareMomentPopup);
	}

	public void OnPausePressed()
	{
		m_pausePopUp.gameObject.SetActive(true);
		GameplayEvents.SendGamePausedEvent(true);
	}

	public void OnResumePressed()
	{
		m_pausePopUp.gameObject.SetActive(false);
		Time.timeScale = 1f;
		GameplayEvents.SendGamePausedEvent(false);
	}

	public void OnRetryPressed()
	{
		Dispatcher.SendEvent(Events.ADVENTURE_RETRY);
		Time.timeScale = 1f;
		ClearLevel();
		if (m_isEndless)
		{
			Configure(LevelManager.Instance.LoadEndlessLevel(), false, true, true);
			return;
		}
		bool daily = LevelManager.Instance.IsDailyChallenge();
		Arena arena = LevelManager.Instance.ReloadLevel();
		if (daily)
			LevelManager.Instance.SetGameMode(LevelManager.GameMode.DAILY_CHALLENGE);
		Configure(arena, m_isAR, false, true);
		TryShowExtraBalls();
	}

	/// <summary>Back to the level list, from the pause menu or the result panel.</summary>
	public void OnQuitPressed()
	{
		Dispatcher.SendEvent(Events.ADVENTURE_HOME);
		Time.timeScale = 1f;
		ClearLevel();
		LevelManager.Instance.RemoveBackground();
		DravoviaScreenManager.ReplaceScreen(m_isEndless ? ScreenID.ENDLESS_CUP_SELECTION_SCREEN : ScreenID.CHALLENGES_MAP_SCREEN);
	}

	private void ClearLevel()
	{
		GameplayEvents.LevelFinished -= HandleLevelFinished;
		if (m_playing)
			GameplayEvents.SendPlayableGameplayFinishedEvent();
		m_playing = false;
		if (m_arena != null)
			Destroy(m_arena.gameObject);
		m_arena = null;
	}

	/// <summary>However the screen goes (quit, home from a daily challenge's end), its arena goes with it.</summary>
	protected override void OnDestroy()
	{
		ClearLevel();
		GameplayEvents.ShowNoConnection -= HandleShowNoConnection;
		base.OnDestroy();
	}
}
