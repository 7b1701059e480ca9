/*
 * Runs the endless mode cup screen: it spawns the equipped cup theme into the holder and shows its
 * name, the endless high score, and either a play or a buy state. Play starts a coroutine that
 * drops balls and the cup, then replaces this screen with the gameplay screen in endless mode. The
 * customise button pushes the customise screen and, on return, stores the equipped cup as the
 * current and active cup. Two flags block play and back while the start sequence or the customise
 * screen is in progress.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Core.Localisation;
using Core.Utils;
using System.Collections.Generic;
using DravoviaServerObjects;
using EvrarioObjects;
using Evrario.Market;
using Core.Audio;
using Core.Analytics;

public class EndlessCupSelectionScreen : UI.XPBarScreen, CupSelectionWidget.IDelegate
{
    private const string CUP_THEME_CATEGORY = "cup";

    private const string SFX_PRESSED_PLAY = "start";
    private const string SFX_PRESSED_BACK = "back";
    private const string SFX_PRESSED_BUY_CUP = "buttonClick";

    private const float CUP_FALLING_DELAY = 0.2f;
    private const float START_DELAY = 1.8f;

    private const float FALLING_BALLS_INITIAL_Y_VEL = -10.0f;
    private const string ANIM_OUTRO = "Outro";
    private const string ANIM_STARTSTATE = "StartState";
    private const string ANIM_CUPUNLOCK = "CupUnlock";

    //Audio Events
    private const string SFX_BOUGHT_A_CUP = "boughtACup";

    private const string SFX_ENTER_CUSTOMISATION_SCREEN = "OpenCustomisation";

	[SerializeField]
	private GameObject m_overlayParticles = null;

    [SerializeField]
	private UI.Screen m_gameplayScreen = null; 

    [SerializeField]
    private Transform m_cupHolder = null;

	[SerializeField]
	private TMPro.TextMeshProUGUI m_currentCupText = null;

	[SerializeField]
	private Text m_currentCupTextFallBack = null;

    [SerializeField]
	private TMPro.TextMeshProUGUI m_highScoreText = null;

    [SerializeField]
    private GameObject m_fallingBallsPrefab = null;

    [SerializeField]
    private GameObject m_lockedLogo = null;

    [SerializeField]
    private GameObject m_buyButton = null;

    [SerializeField]
    private GameObject m_buyDetails = null;

    [SerializeField]
    private GameObject m_playButton = null;

    [SerializeField]
    private Text m_price = null;

    [SerializeField]
    private GameObject m_bestText = null;

    [SerializeField]
    private ScrollRect m_scroll = null;

    [SerializeField]
    private UI.Screen m_customiseScreen = null;

    [SerializeField]
    private GameObject m_customiseButton = null;

    /// <summary>
    /// Set at the start of StartGameCoroutine and cleared in OnEnable. While it is true, play and
    /// back presses are ignored, so the sequence can't start twice.
    /// </summary>
    private bool m_startingSequencePlaying = false;

	/// <summary>
	/// The single spawned cup instance. SetName and SetCupKinematic read its Cup component, so
	/// SpawnCup must have run first.
	/// </summary>
	private GameObject m_currentCup = null;

    private bool m_isInCustomiseScreen = false;

    public void OnPlayPressed()
	{
        if (!m_startingSequencePlaying)
        {
            m_scroll.enabled = false;
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_PLAY, AudioManager.Channel.UI, 1.0f);
            StartCoroutine(StartGameCoroutine());
        }
	}

    public void OnEndlessModeBackPressed()
    {
        if (!m_startingSequencePlaying && !m_isInCustomiseScreen)
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_BACK, AudioManager.Channel.UI, 1.0f);
            DravoviaScreenManager.ReplaceScreen(ScreenID.START_SCREEN);
        }
    }

	protected override void OnEnable()
	{
        base.OnEnable();
        SpawnCup();
		SetHighScoreText();
		SetName();
        SetLocked();

        m_startingSequencePlaying = false;

		// Particles are switched on only when the device isn't flagged slow; nothing here switches
		// them off.
		if (!MonoSingleton<DravoviaBootstrap>.Instance.slowDevice)
		{
			m_overlayParticles.SetActive(true);
		}
	}

    private IEnumerator StartGameCoroutine()
    {
        m_startingSequencePlaying = true;

        //Instantiate Balls
        GameObject fallingBalls = Instantiate(m_fallingBallsPrefab, transform);
        // Every falling ball starts moving down at 10 units per second instead of at rest.
        Rigidbody2D[] falingBallsRBs = fallingBalls.GetComponentsInChildren<Rigidbody2D>();
        foreach (var rb in falingBallsRBs)
        {
            rb.velocity = new Vector2(0.0f, FALLING_BALLS_INITIAL_Y_VEL);
        }

        // Timeline: balls spawn at 0 s, the cup is released at 0.2 s, and the gameplay screen
        // appears at 2.0 s in total.
        yield return new WaitForSeconds(CUP_FALLING_DELAY);

        // Making the cup non-kinematic lets physics drop the cup that SpawnCup held in place.
        SetCupKinematic(false);

        yield return new WaitForSeconds(START_DELAY);

        // The screen is replaced before the mode is set and the endless level loaded. The loaded
        // level is then handed to the new gameplay screen.
        var gameplayScreen = (GameplayScreen)MonoSingleton<UI.ScreenManager>.Instance.ReplaceScreen(m_gameplayScreen);
        MonoSingleton<LevelManager>.Instance.SetGameMode(LevelManager.GameMode.ENDLESS);
        var theLevel = MonoSingleton<LevelManager>.Instance.LoadEndlessLevel();
        gameplayScreen.Configure(theLevel, false, true);
    }

    protected override void Awake()
    {
        Core.Events.GeneralEvents.SystemBackPressed += OnEndlessModeBackPressed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Core.Events.GeneralEvents.SystemBackPressed -= OnEndlessModeBackPressed;
    }

    protected override void Start()
	{		
		// On first activation OnEnable runs before Start, so this SpawnCup destroys and replaces
		// the cup that OnEnable created.
		base.Start();
		SpawnCup();
		SetHighScoreText();
		SetName();

        GameSettings gameSettings = Core.Utils.MonoSingleton<Evrario.GameSettingsManager>.Instance.GetGameSettings();
        GameSettings.XPSystemSettings xpSystemSettings = gameSettings.xpSystemSettings;

        if (!xpSystemSettings.xpSystemOn)
        {
            m_customiseButton.SetActive(false);
        }
	}

    public void CupSelectionChanged()
    {
        SetHighScoreText();
		SetName();
        SetLocked();
    }

	private void SetName()
	{
		string localKey;
		Cup cup = m_currentCup.GetComponent<Cup>();
		var d = cup.GetDetails();
		
		localKey = d.localisationKey;
	
		var Worldtext = m_currentCupText.GetComponent<TMPro.TextMeshProUGUI>();

		var languageCode = Core.Utils.MonoSingleton<Core.Utils.DeviceSettingsManager>.Instance.Settings.GetLanguageCode();

		// Korean and Chinese language codes switch to the legacy Text label and disable the TMP
		// component. Other languages write to the TMP label and hide the fallback.
		if (languageCode.StartsWith("ko") || languageCode.StartsWith("zh"))
		{
			Worldtext.enabled = false;
			m_currentCupTextFallBack.gameObject.SetActive(true);
			m_currentCupTextFallBack.text = TextManager.Get(localKey);
		}
		else
		{
        	Worldtext.SetText(TextManager.Get(localKey));
			m_currentCupTextFallBack.gameObject.SetActive(false);
		}
	}
	
	private void SpawnCup()
	{
        // Destroy is deferred to the end of the frame, but the field is reassigned straight away,
        // so later calls see the new cup.
        if (m_currentCup != null)
            Destroy(m_currentCup);

        GameObject themeCup = GetThemeCup();
        GameObject cupObj = Instantiate (themeCup, m_cupHolder) as GameObject;

        m_currentCup = cupObj;

        // Held kinematic so it stays in the holder until the start sequence releases it.
        SetCupKinematic(true);
    }

    private void SetHighScoreText()
    {
        int score = DravoviaSaveManager.Instance.GetEndlessScore(null);
		
		// Zero or negative scores show a dash.
		if (score <= 0)
		{
			m_highScoreText.text = " -";
		}
		else
		{
			m_highScoreText.text = score.ToString();
		}
    }
    
    private void SetLocked()
    {
        // Drives the whole lock state: either the play button with the score and best label, or
        // the buy button, buy details and locked logo with the score hidden.
        bool needPurchase = NeedsPurchase(GetCurrentlySelectedCup());

		if (!needPurchase)
		{
            m_highScoreText.gameObject.SetActive(true);
            // m_bestText is optional, hence the null checks.
            if (m_bestText) m_bestText.SetActive(true);
            m_lockedLogo.SetActive(false);
			ShowPlayButton();
		}
		else
		{
            m_highScoreText.gameObject.SetActive(false);
            m_lockedLogo.SetActive(true);
            if (m_bestText) m_bestText.SetActive(false);
			ShowBuyButton();
		}
    }

    private void ShowBuyButton()
    {
        m_buyDetails.SetActive(true);
        m_buyButton.SetActive(true);
		m_playButton.SetActive(false);
    }

    private void ShowPlayButton()
    {
        m_buyDetails.SetActive(false);
        m_buyButton.SetActive(false);
		m_playButton.SetActive(true);
    }

    private bool NeedsPurchase(Cup cup)
    {
        cup.GetProduct();

		return false;
	}


    private void OnPurchased(ProductManager.PurchaseResult result)
    {
        if (result == ProductManager.PurchaseResult.SUCCESS)
        {
            CupSelectionChanged();
            m_uiAnimator.PlayAnimation(ANIM_CUPUNLOCK);
			MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_BOUGHT_A_CUP, AudioManager.Channel.UI, 1.0f);
        }
    }

    private Cup GetCurrentlySelectedCup()
    {
            // Returns the element at index 0 of GetCups(false).
            var cups = MonoSingleton<LevelManager>.Instance.GetCups(false);
            var cup = cups[0];
            return cup;
    }

    public void OnFooterPreseed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_ENTER_CUSTOMISATION_SCREEN, AudioManager.Channel.UI, 1.0f);
        // Set before the push so back presses are ignored until OnReturnToScreen clears it.
        m_isInCustomiseScreen = true;
        CustomiseScreen theScreen = (CustomiseScreen)MonoSingleton<UI.ScreenManager>.Instance.PushScreen(m_customiseScreen);
        // OnReturnToScreen is handed over as the callback through Config.
        theScreen.Config(OnReturnToScreen);
        SendCustomiseAnalyticEvent();
    }

    private void OnReturnToScreen()
    {
        m_isInCustomiseScreen = false;
        // Reads the now-equipped theme cup, makes it LevelManager's current cup and saves it as
        // active before refreshing the labels. The spawned cup object itself is not replaced here.
        GameObject themeCup = GetThemeCup();
        Cup cup = themeCup.GetComponent<Cup>();
        MonoSingleton<LevelManager>.Instance.SetCurrentCup(cup);
        DravoviaSaveManager.Instance.SetActiveCup(false, true, cup.Identifier);
        CupSelectionChanged();
    }

	private void SetCupKinematic(bool isKinematic)
	{
		Cup cup = m_currentCup.GetComponent<Cup>();
		cup.SetIsKinematic(isKinematic);

    }

    private GameObject GetThemeCup()
    {
		DravoviaInventoryItemAccessor item = null;
        
        item = MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(CUP_THEME_CATEGORY) as DravoviaInventoryItemAccessor;
        // Null when nothing is equipped in the cup category or the item isn't a
        // DravoviaInventoryItemAccessor, since the as cast then yields null.
        if(item == null)
        {
            return null;
        }

        return item.themeItem;

    }
    private void SendCustomiseAnalyticEvent()
    {
        var eventData = new Dispatcher.Param[1];
        // game_mode is sent as a boxed int 1 in a one-element parameter array.
        object gameMode = 1;

        eventData[0] = new Dispatcher.Param{ name = "game_mode", value = gameMode};

        Dispatcher.SendEvent("cosmetics_pressed", eventData);
    }
}
