/*
 * Shows the challenge level-select grid for the current cup, for either the regular or the AR
 * level set. Start builds one LevelCell per level, sizes the scroll content to the grid and
 * scrolls toward the next unfinished level. Later enables reconfigure those same cells instead of
 * rebuilding them. The cup selection widget reports changes through CupSelectionChanged, and
 * pressing a cell pushes the gameplay screen with that level loaded. Star totals and completed
 * counts come from ChallengesDataManager, keyed by cup identifier.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DravoviaServerObjects;

public class ChallengeScreen : UI.Screen, CupSelectionWidget.IDelegate
{	
	private const string ANIM_CHALLENGECUPUNLOCK = "ChallengeCupUnlock";

	private const string SFX_BUTTON_PRESSED = "buttonClick";

	[SerializeField]
	private UI.Screen m_gameplayScreen = null;
	
	[SerializeField]
	private LevelCell m_buttonLevelPrefab = null;

	[SerializeField]
	private Text m_totalStarsGainedText = null;
	
	[SerializeField]
	private Transform m_levelGridContainer = null;

	[SerializeField]
	private ScrollRect m_levelScrollView = null;

	[SerializeField]
	private RectTransform m_scrollTransform = null;
	
	[SerializeField]
	private CupSelectionWidget m_cupSelectionWidget = null;

	[SerializeField]
	private Text m_titleText = default;

	[SerializeField]
	private GameObject m_ratePopUpPrefab = null;

	[SerializeField]
	private float m_centreOffsetValue = 0;

	[SerializeField]
	private GameObject m_noAdsObject = default;

    [SerializeField]
    private ContentSizeFitter m_contentSizeFitter = default;

	/// <summary>
	/// Set through SetARChallenges before Start, which reads it to choose the level set and the
	/// cell count.
	/// </summary>
	private bool m_isARChallenges = false;

	/// <summary>
	/// Set by OnDisable. It is false on the first OnEnable, which Unity calls before Start, so no
	/// refresh is tried before the cells exist.
	/// </summary>
	private bool m_wantsRefresh = false;

	/// <summary>
	/// Filled in order by CreateLevelGrid, so index i is level i; RefreshConfigureLevels and
	/// SnapToUnlockLevel index it directly.
	/// </summary>
	private List<LevelCell> m_levelCells = new List<LevelCell>();

	public void SetARChallenges(bool arChallenges)
	{
		m_isARChallenges = arChallenges;
	}

	protected override void Start()
	{
		base.Start();
		
		CreateLevelGrid();
		m_cupSelectionWidget.Initialise(m_isARChallenges,false,this);

		SetStartCount();

		if (!m_isARChallenges)
		{
			SnapToUnlockLevel();
		}
		else
		{
			SetStartCount();
			m_cupSelectionWidget.Initialise(m_isARChallenges, false, this);
			BuyPopBuy();
			m_titleText.text = Core.Localisation.TextManager.Get("ChallengeLevelSelectScreen.ARTitle");
		}

		//Definitely want to be at the top even if we snap to bottom
		m_levelScrollView.verticalNormalizedPosition = 1.0f;
	}

    protected override void Awake()
    {
        Core.Events.GeneralEvents.SystemBackPressed += OnBackPressed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Core.Events.GeneralEvents.SystemBackPressed -= OnBackPressed;
    }

	private void HandleShowRateApp()
	{
		GameObject dialog = Instantiate(m_ratePopUpPrefab);

		dialog.transform.SetParent(gameObject.transform, false);
	}

	private void SetStartCount()
	{
		string cup = Core.Utils.MonoSingleton<LevelManager>.Instance.GetCurrentCup().Identifier;
		int totalStars = Core.Utils.MonoSingleton<ChallengesDataManager>.Instance.GetTotalStars(cup);
		m_totalStarsGainedText.text = totalStars.ToString();
	}

	private void ClearAllLevelCells()
	{		
		foreach (var v in m_levelCells)
		{
			Destroy(v.gameObject);
		}
		
		m_levelCells.Clear();
	}

	private void CreateLevelGrid()
	{
		
		DravoviaLevel[] settings = Core.Utils.MonoSingleton<LevelManager>.Instance.GetLevelSettings(m_isARChallenges);
		DravoviaWorld[] worldSettings = Core.Utils.MonoSingleton<LevelManager>.Instance.GetWorldSettings();
		// AR uses all AR levels. Otherwise the last world's levelUpperBound sets the count, e.g.
		// 60, or settings.Length when there are no worlds. settings is indexed by i, so it must be
		// at least that long.
		int totalLevels = m_isARChallenges ? settings.Length : (worldSettings == null || worldSettings.Length <= 0 ? settings.Length : worldSettings[worldSettings.Length - 1].levelUpperBound);
		string cup = Core.Utils.MonoSingleton<LevelManager>.Instance.GetCurrentCup().Identifier;
		int totalStars = Core.Utils.MonoSingleton<ChallengesDataManager>.Instance.GetTotalStars(cup);

		ClearAllLevelCells();
		
		LevelCell.ResetUnlockedCount();

		int completedLevelCount = Core.Utils.MonoSingleton<ChallengesDataManager>.Instance.GetCompletedLevelCount(cup);

		for(int i = 0; i < totalLevels; i++)
		{
			LevelCell cell = Instantiate(m_buttonLevelPrefab);

			cell.transform.SetParent(m_levelGridContainer, false);

			var levelCell = cell.GetComponent<LevelCell>();
			levelCell.Configure(settings[i], cup, totalStars, i, completedLevelCount, m_isARChallenges, OnLevelPressed);
			// HasPurchasedCurrentCup is true only in AR mode, so outside AR every cell is passed
			// to SetLocked after Configure.
			if (!HasPurchasedCurrentCup())
			{
				levelCell.SetLocked(true, cup);
			}
			m_levelCells.Add(levelCell);
		}

		// Lays out the grid now so the container's height includes the new cells before it is
		// copied to the scroll content's height.
		LayoutRebuilder.ForceRebuildLayoutImmediate(m_levelGridContainer as RectTransform);

		var asRect = m_levelGridContainer.transform as RectTransform;
        var newDimensions = m_levelScrollView.content.sizeDelta;
        newDimensions.y = asRect.sizeDelta.y;
        m_levelScrollView.content.sizeDelta = newDimensions;

        // Waits one frame so a layout pass runs with the fitter before it is removed.
        StartCoroutine(DestroyContentSizeFitterNextFrame());
    }

    private IEnumerator DestroyContentSizeFitterNextFrame()
    {
        yield return null;

        Destroy(m_contentSizeFitter);
    }

    public override void OnBackPressed()
	{
		// Quality level 0 is applied, including expensive changes, before the base back handling.
		QualitySettings.SetQualityLevel(0, true);
		base.OnBackPressed();
	}

	protected override void OnEnable()
	{
        base.OnEnable();

		string cup = Core.Utils.MonoSingleton<LevelManager>.Instance.GetCurrentCup().Identifier;

		int totalStars = Core.Utils.MonoSingleton<ChallengesDataManager>.Instance.GetTotalStars(cup);
		m_totalStarsGainedText.text = totalStars.ToString();

		// Reconfigures the existing cells so progress made while this screen was hidden shows up.
		if( m_wantsRefresh == true )
		{
			RefreshConfigureLevels();
			SnapToUnlockLevel();
		}

		Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.Play("frontEndMusic");
		Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PauseChannel(Core.Audio.AudioManager.Channel.GAMEPLAY);

		m_levelScrollView.verticalNormalizedPosition = 1.0f;
	}

	private void RefreshConfigureLevels()
	{
		DravoviaLevel[] settings = Core.Utils.MonoSingleton<LevelManager>.Instance.GetLevelSettings(m_isARChallenges);
		DravoviaWorld[] worldSettings = Core.Utils.MonoSingleton<LevelManager>.Instance.GetWorldSettings();
		int totalLevels = m_isARChallenges ? settings.Length : (worldSettings == null || worldSettings.Length <= 0 ? settings.Length : worldSettings[worldSettings.Length - 1].levelUpperBound);
		// The cup comes from the selection widget here, while SetStartCount reads LevelManager's
		// current cup for the star label.
		string cup = m_cupSelectionWidget.GetActiveCup(m_isARChallenges).Identifier;
		int totalStars = Core.Utils.MonoSingleton<ChallengesDataManager>.Instance.GetTotalStars(cup);
		SetStartCount();

		LevelCell.ResetUnlockedCount();

		int completedLevelCount = Core.Utils.MonoSingleton<ChallengesDataManager>.Instance.GetCompletedLevelCount(cup);
		
		for(int i = 0; i < totalLevels; i ++)
		{
			// Reuses cells by index, so totalLevels must not exceed the count CreateLevelGrid
			// built.
			LevelCell cell = m_levelCells[i];
			cell.Configure(settings[i], cup, totalStars, i, completedLevelCount, m_isARChallenges, OnLevelPressed);
			if (!HasPurchasedCurrentCup())
			{
				cell.SetLocked(true, cup);
			}
		}
	}

	protected override void OnDisable()
	{
        base.OnDisable();

		m_wantsRefresh = true;
	}
	
	public void OnLevelPressed(int level) 
	{
		// The mode is set to CHALLENGE before the level is loaded for the current cup index. The
		// loaded level then configures the pushed gameplay screen.
		GameplayScreen gameplayScreen = (GameplayScreen)Core.Utils.MonoSingleton<UI.ScreenManager>.Instance.PushScreen(m_gameplayScreen);

		int cupIndex = Core.Utils.MonoSingleton<LevelManager>.Instance.GetCurrentCupIndex();

		Core.Utils.MonoSingleton<LevelManager>.Instance.SetGameMode(LevelManager.GameMode.CHALLENGE);

		Arena theLevel = Core.Utils.MonoSingleton<LevelManager>.Instance.LoadChallengeLevel(level, cupIndex, m_isARChallenges);

		gameplayScreen.Configure(theLevel, m_isARChallenges);
        gameplayScreen.TryShowExtraBalls();
    }

	public void CupSelectionChanged()
	{
		BuyPopBuy();
	}

	private bool HasPurchasedCurrentCup()
	{
		if (m_isARChallenges)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Runs from Start in AR mode and on every cup change. When HasPurchasedCurrentCup is true, the
	/// cells are reconfigured for the active cup and the list snaps to the next level; otherwise
	/// the list only returns to the top.
	/// </summary>
	private void BuyPopBuy()
	{
		if (HasPurchasedCurrentCup())
		{
			RefreshConfigureLevels();
			SnapToUnlockLevel();
		}
		else
		{
			m_levelScrollView.verticalNormalizedPosition = 1.0f;
		}
	}
	
	private void OnPurchase(Cup cup)
	{
		m_cupSelectionWidget.CupPurchased();
		m_uiAnimator.PlayAnimation(ANIM_CHALLENGECUPUNLOCK);
		SnapToUnlockLevel();
		DravoviaSaveManager.Instance.SetActiveCup(m_isARChallenges, false, cup.Identifier);
	}

	private void SnapToUnlockLevel()
	{
		string currentCup = Core.Utils.MonoSingleton<LevelManager>.Instance.GetCurrentCup().Identifier;
		int completedLevelCount = Core.Utils.MonoSingleton<ChallengesDataManager>.Instance.GetCompletedLevelCount(currentCup);
		// With N completed levels, cell N is the next to play; the clamp keeps it on the last cell
		// once all are done.
		completedLevelCount = Mathf.Clamp(completedLevelCount, 0, m_levelCells.Count - 1);
		
		LevelCell nextLevel = m_levelCells[completedLevelCount];
		if (nextLevel != null)
		{
			// Counts 0 to 2 keep the list at the top instead of computing an offset.
			if (completedLevelCount <= 2)
			{
				m_levelScrollView.verticalNormalizedPosition = 1.0f;
			}
			else
			{
				// E.g. sibling index 10, offset 0.9 and 40 children give 0.225, so the position is
				// 0.775. Abs turns any result below zero positive.
				float verticalPosition = (nextLevel.GetRectTransform().transform.GetSiblingIndex() * m_centreOffsetValue) / m_levelGridContainer.transform.childCount;
				m_levelScrollView.verticalNormalizedPosition = Mathf.Abs(1.0f - verticalPosition);
			}			
		}
	}

	public void OnNoAdsPressed()
	{
		Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(SFX_BUTTON_PRESSED, Core.Audio.AudioManager.Channel.UI, 1.0f);
		// The click sound always plays. Only with connectivity is the analytics event sent and the
		// no-ads panel shown; otherwise the no-connection popup opens.
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			Core.Analytics.Dispatcher.SendEvent("no_ads_pressed");
			m_noAdsObject.SetActive(true);
		}
		else
		{
			Core.Utils.PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
		}
	}
}
