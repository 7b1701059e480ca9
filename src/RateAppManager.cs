/*
 * Persists whether the player has reviewed the game and how many sessions have passed since a "not
 * now" answer, as a small JSON file in the app's persistent data folder. Init loads this state,
 * counts the new session, saves it and reports the session count to the MenuObserver. Once game
 * settings arrive, RetrieveSettings registers threshold interests with the observer. Each Notify
 * marks the matching TriggerGroup, and when every group is marked the show-rate event is sent and
 * the flags are cleared. OpenReview and the other store methods open a review page chosen by
 * platform.
 */
using System.Collections;
using System.IO;
using Core.Utils;
using UnityEngine;
using Application = UnityEngine.Application;
using Evrario;
using Evrario.Utils;
using EvrarioObjects;

public class RateAppManager : MonoSingleton<RateAppManager>, MenuObserver.IDelegate {
	private const string SAVE_FILE							            = "rate_app_settings.txt";
	private const string APP_REVIEWED										= "APP_REVIEWED";	
	private const string APP_RATED_POSITIVE								= "APP_RATED_POSITIVE";	
	private const string SESSIONS_SINCE_RATING_NOT_NOW_KEY				= "SESSIONS_SINCE_RATING_NOT_NOW";	
	private const string MIN_IOS_VERSION_FOR_NATIVE_RATING              = "10.3";

	private const int NUM_INTERESTS                                     = 4;
	
	private bool m_appReviewed												= false;	
	private bool m_appRatedPositiveNotNow									= false;
	private System.Action m_leftFeedbackCallback                            = null;
	private System.Action m_nativeReviewShownCallback                       = null;

	/// <summary>
	/// Holds NUM_INTERESTS - 1, or three, groups, and RetrieveSettings passes index 2 to both the
	/// high-score interest and the challenge interest.
	/// </summary>
	private TriggerGroup[] m_triggers										= new TriggerGroup[NUM_INTERESTS - 1];
	/// <summary>
	/// This default applies when nothing is saved, and Init increments it, so a fresh install
	/// reports 1001.
	/// </summary>
	private int m_sessionsSinceRatingNotNow									= 1000;
	private ScreenID m_popupScreen                                          = ScreenID.CHALLENGES_SCREEN;
	private const string RATE_US_POPUP                                      = "Prefabs/PopUps/RateUsPopUpDravovia";

	protected override void Init() {
		//Load Settings
		string filePath = Path.Combine(Application.persistentDataPath, SAVE_FILE);
		
		if(File.Exists(filePath)) {
			string contents = File.ReadAllText(filePath);
			Hashtable data = JSON.JsonDecode(contents) as Hashtable;
			
			if(data != null) {
				// The nullable casts keep the current default when a key is missing from the saved
				// data.
				m_appReviewed = (bool?)data[APP_REVIEWED] ?? m_appReviewed;
					m_appRatedPositiveNotNow = (bool?)data[APP_RATED_POSITIVE] ?? m_appRatedPositiveNotNow;
				m_sessionsSinceRatingNotNow = (int?)data[SESSIONS_SINCE_RATING_NOT_NOW_KEY] ?? m_sessionsSinceRatingNotNow;
			}

			// On a new version the count returns to 1000 and the reviewed flag is cleared, so
			// RetrieveSettings registers interests again.
			if (MonoSingleton<DravoviaServer>.Instance.IsNewVersion) {
				m_sessionsSinceRatingNotNow = 1000;
				m_appReviewed = false;
			}
		}

		// The count for this launch is saved before it is reported, so the file and the observer
		// agree.
		m_sessionsSinceRatingNotNow++;
		
		WriteOutSettings();
		
		MonoSingleton<MenuObserver>.Instance.FireTrigger(MenuObserver.Triggers.SESSIONS_SINCE_RATING_NOT_NOW, m_sessionsSinceRatingNotNow);
	}

	public void SetPopupScreen(ScreenID screen) {
		m_popupScreen = screen;
	}
	
	private void WriteOutSettings() {
		string filePath = Path.Combine(Application.persistentDataPath, SAVE_FILE);
		
		Hashtable data = new Hashtable();
		data.Add(APP_REVIEWED, m_appReviewed);		
		data.Add(APP_RATED_POSITIVE, m_appRatedPositiveNotNow);	
		data.Add(SESSIONS_SINCE_RATING_NOT_NOW_KEY, m_sessionsSinceRatingNotNow);	
		
		string serializedData = JSON.JsonEncode(data);
		
		// Deleting first means AppendText starts from an empty file, so the file holds only the
		// new JSON.
		if(File.Exists(filePath)) {
			File.Delete(filePath);
   		}
		
		StreamWriter outStream = File.AppendText(filePath);
		outStream.Write(serializedData);
		outStream.Close();
	}
	
	protected override void Awake() {
		base.Awake();
		
		EvrarioEvents.GameSettingsUpdated += HandleRecievedGameSettings;
	}
	
	void HandleRecievedGameSettings() {
		// Unsubscribing at once means interests are registered only on the first settings update.
		EvrarioEvents.GameSettingsUpdated -= HandleRecievedGameSettings;
		
		RetrieveSettings();
	}

	public void RetrieveSettings() {
		// A player who has already reviewed gets no interests and so never reaches Notify.
		if(m_appReviewed) {
			return;
		}

		GameSettings settings = Evrario.GameSettingsManager.Instance.GetGameSettings();
		
		MenuObserver.Interest[] interests = new MenuObserver.Interest[NUM_INTERESTS];
		
		// Groups are created once and then reused, so their triggered flags carry over between
		// calls.
		for (int i = 0; i < m_triggers.Length; i++) {
			if(m_triggers[i] == null) {
				m_triggers[i] = new TriggerGroup();
			}
		}
		
		// Each threshold is the setting minus one. For example, a setting of 5 compares against 4,
		// and an integer count that must be GREATER than 4 passes from 5 upward.
		interests[0] = MenuObserver.GenerateInterest(ScreenID.START_SCREEN, MenuObserver.Triggers.SESSIONS_SINCE_UPDATE, Operator.GREATER, (int)settings.ratingsSettings.ratingSessionsSinceUpdate - 1, m_triggers[0]);
		interests[1] = MenuObserver.GenerateInterest(ScreenID.START_SCREEN, MenuObserver.Triggers.SESSIONS_SINCE_RATING_NOT_NOW, Operator.GREATER, (int)settings.ratingsSettings.ratingsessionsSinceNotNow - 1, m_triggers[1]);
		interests[2] = MenuObserver.GenerateInterest(ScreenID.START_SCREEN, MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, Operator.GREATER, (int)settings.ratingsSettings.ratingTimesHighScoreBeaten - 1, m_triggers[2]);
		interests[3] = MenuObserver.GenerateInterest(m_popupScreen, MenuObserver.Triggers.COMPLETED_CHALLENGE, Operator.GREATER, (int)settings.ratingsSettings.ratingChallenges - 1, m_triggers[2]);
		
		MenuObserver.Observer observer = new MenuObserver.Observer();
		
		observer.name = name;
		observer.interests = interests;
		observer.observerInterface = this;
		
		MonoSingleton<MenuObserver>.Instance.RegisterInterests(observer);
	}

	//GETTERS AND SETTERS
	public bool IsAppReviewed() {
		return m_appReviewed;
	}
	
	public bool IsRatedPositive() {
		return m_appRatedPositiveNotNow;
	}
	
	/// <summary>
	/// Zeroing the count restarts the session measure after a "not now" answer, and the state is
	/// saved at once.
	/// </summary>
	public void SetAppRatedPositiveNotNow() {
		m_appRatedPositiveNotNow = true;
		m_sessionsSinceRatingNotNow = 0;
		
		WriteOutSettings();
	}
	
	public void SetAppReviewed() {
		m_appReviewed = true;
		
		WriteOutSettings();
	}

	public void OpenReview(System.Action leftFeedbackCallback, System.Action nativeReviewShown) {
		m_leftFeedbackCallback = leftFeedbackCallback;
		m_nativeReviewShownCallback = nativeReviewShown;
		// The reviewed flag is saved before the store opens, so it stays saved if the app loses
		// focus.
		SetAppReviewed();
		OpenReviewPage();
	}
	
	private void OpenReviewPage() {
		Application.OpenURL(AppStoreURL());
		m_leftFeedbackCallback();
	}

	private void NativeReviewShown() {
		m_nativeReviewShownCallback();
	}

	/// <summary>
	/// When the native review cannot show, this falls back to the store page.
	/// </summary>
	private void NativeReviewCouldNotShow() {
		Debug.Log("Review could not open");
		Application.OpenURL(AppStoreURL());
	}
	
	public void GoToRateUsPage() {
		Application.OpenURL(AppStoreURL());
	}
	
	private string AppStoreURL() {
		string url;
		GameSettings settings = GameSettingsManager.Instance.GetGameSettings();
		// Android and iPhone players get their own store links, and every other platform uses the
		// generic link.
		if (Application.platform == RuntimePlatform.Android) {
			url = settings.links.appstoreAndroidURL;
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			url = settings.links.appstoreIOSURL;
		} else {
			url = settings.links.appstoreURL;
		}
		
		return url;
	}

	/// <summary>
	/// Saves the current state whatever button was pressed, because buttonIndex is not read.
	/// </summary>
	public void PopupClosed(int buttonIndex) {
		WriteOutSettings();
	}
	
	public void Notify(object data) {
		bool fireEvent = false;
		
		// Null data marks no group but still runs the check that every group is marked.
		if (data != null) {
			TriggerGroup triggerGroup = (TriggerGroup)data;
			triggerGroup.triggered = true;
		}

		bool allTriggered = true;
		for (int i = 0; i < m_triggers.Length; i++) {
			if (m_triggers[i].triggered == false) {
				allTriggered = false;
			}
		}

		if (allTriggered) {
			fireEvent = true;
		}
		
		if(fireEvent) {
			SendShowRateAppEvent();

			// Clears every flag, so each group must fire again before the next prompt.
			for (int i = 0; i < m_triggers.Length; i++) {
				for (int j = 0; j < m_triggers.Length; j++) {
					m_triggers[i].triggered = false;
				}
			}
		}
	}
	
	public void SendShowRateAppEvent() {
		PopupBase.ShowPopup<RateUsPopUpDravovia>(RATE_US_POPUP);
	}
	
	private class TriggerGroup {
		public bool triggered;
	}
}
