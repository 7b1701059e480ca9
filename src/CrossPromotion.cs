/*
 * Plays cross-promotion ads for one location, either as a downloaded image shown for a timed span
 * or as a streamed video drawn into a RawImage, and cycles through the location's ads. Initialize
 * fetches the location settings, PlayAd checks availability and connectivity, and PlayAdInternal
 * then picks an empty, static or video ad. After each ad, WaitTime or PlayVideo invokes the played
 * callback and then CheckWhatPlayNext, which starts PlayAdInternal again while continued play is
 * on. m_currentLoopCounter and the location's index decide whether the same ad repeats or the next
 * is taken. Ad events mute and unmute the video audio, and disabling the object stops every
 * coroutine, which ends the cycle.
 */
using System.Collections.Generic;
using System.Collections;
using Core.Analytics;
using Core.Events;
using Core.Utils;
using EvrarioObjects;
using UI;
using UnityEngine;
using Application = UnityEngine.Application;
using UnityEngine.UI;
using UnityEngine.Video;

#pragma warning disable 649

/// <summary>
/// Player for cross promotion videos.
/// </summary>
public class CrossPromotion : RequestBaseBehaviour
{
	// [Docs] strings related to Audio
	private const string AUDIO_SFX_CONFIRM = "AUDIO_SFX_CONFIRM";

	/// <summary>
	/// Fade length in seconds; Fade multiplies it by the video frame rate, so at 30 fps the alpha
	/// ramps over 15 frames.
	/// </summary>
	private const float FADE_TIME = 0.5f;

	[SerializeField]
	private RawImage m_image;

	[SerializeField]
	private GameObject m_visualContainer;

	[SerializeField]
	private LoadingSpinnerWidget m_loadingSpinner;

	// Reference to the Unity's video player.
	private VideoPlayer m_videoPlayer;

	// Reference to the Unity's video source.
	private VideoSource m_videoSource;

	// Current number of loops.
	private int m_currentLoopCounter;

	// Currently assigned audio source.
	private AudioSource m_audioSource;

	// Current location.
	private Evrario.CrossPromotionLocation m_adLocation;

	// Whether to continue playing.
	private bool m_continuedPlay;

	// Callback to the game.
	private System.Action m_videoPlayedCallback;

	private System.Action m_videoErrorCallback;

	// Texture to apply
	private Texture2D m_texture;

	// Whether image is currently loading from server
	private bool m_imageLoading;

	/// <summary>
	/// Objects switched along with the ad: Show activates each one whose show flag is true and Hide
	/// sets the opposite state, so an entry with show false is visible only while the ad is hidden.
	/// </summary>
	private List<VisualDependency> m_visualDependencies;

	[System.Serializable]
	public struct VisualDependency
	{
		public bool show;
		public GameObject gameObject;

		public VisualDependency(bool s, GameObject g)
		{
			show = s;
			gameObject = g;
		}
	}

    protected override void Awake()
	{
		base.Awake();

		AdEvents.AdStartedShow += HandleAdStartedShow;
		AdEvents.AdShown += HandleAdShown;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		AdEvents.AdStartedShow -= HandleAdStartedShow;
		AdEvents.AdShown -= HandleAdShown;
	}

	// Initializes the cross promotion to start playing videos.
	public void Initialize(string location, List<VisualDependency> visualDependencies = null)
	{
		m_visualDependencies = visualDependencies;

		m_adLocation = MonoSingleton<Evrario.CrossPromotionManager>.Instance.GetLocationSettings(location);
		Application.runInBackground = true;
	}

	public string GetCurrentAdAnalyticName()
	{
		// Requires Initialize to have run, since m_adLocation is used here without a null check.
		return m_adLocation.GetAd().name;
	}

	public bool HasVideosToShow()
	{
		// Before Initialize this is null, so PlayAd takes its fallback branch.
		if (m_adLocation == null)
		{
			return false;
		}
		return m_adLocation.CanShow();
	}

	// Plays cross promotion video.
	public void PlayAd(System.Action videoPlayedCallback = null, System.Action videoErrorCallback = null, bool continuedPlay = true)
	{
		bool connectivity = Application.internetReachability != NetworkReachability.NotReachable;

		// The continued-play flag and both callbacks are replaced only on this path; the fallback
		// leaves the stored ones untouched.
		if (HasVideosToShow() && connectivity)
		{
			m_continuedPlay = continuedPlay;

			m_videoPlayedCallback = videoPlayedCallback;
			m_videoErrorCallback = videoErrorCallback;

			PlayAdInternal();
		}
		else
		{
			// In the fallback, both given callbacks run one after the other, so a caller waiting
			// on either is released although nothing played; without a visual container the whole
			// GameObject is destroyed instead of hidden.
			if (m_visualContainer != null)
			{
				Hide();
			}
			else
			{
				Destroy(gameObject);
			}

			if (videoPlayedCallback != null)
			{
				videoPlayedCallback();
			}

			if (videoErrorCallback != null)
			{
				videoErrorCallback();
			}
		}
	}

	private void HandleAdStartedShow()
	{
		Mute(true);
	}

	private void HandleAdShown()
	{
		Mute(false);
	}

	private void Mute(bool mute)
	{
		if (m_audioSource != null)
		{
			m_audioSource.mute = mute;
		}
	}

	private void CheckWhatPlayNext()
	{
		if (m_continuedPlay)
		{
			// The player and audio source are destroyed so PlayVideo builds fresh ones, rechecking
			// the mute and audio settings for the next ad.
			if (m_videoPlayer != null)
			{
				Destroy(m_videoPlayer);
				m_videoPlayer = null;
				if (m_audioSource != null)
				{
					Destroy(m_audioSource);
					m_audioSource = null;
				}
			}
			// A nonzero counter means AfterPlayActions kept the same ad, so the image is not
			// reloaded and the next video is not cached again.
			bool replay = m_currentLoopCounter != 0;
			PlayAdInternal(replay);
		}
	}

	private void TryCacheNextVideo()
	{
		m_adLocation.CacheNext();
	}

	private void PlayAdInternal(bool replay = false)
	{
		// UpdateAd runs first so every getter below reads the ad selected for this round.
		m_adLocation.UpdateAd();

		// An empty ad hides the UI and waits for the location's timer; WaitTime then reports it as
		// played and moves on like a real ad.
		if (m_adLocation.IsEmptyAd())
        {
			Hide();

			long timer = m_adLocation.GetTimer();
			StartCoroutine(WaitTime(timer));
			TryCacheNextVideo();
        }
		else
		{

			// only if the replay doesn't happen
			if (!replay)
			{
				Hide();
				LoadImage();
				TryCacheNextVideo();
			}
			
			// A null video URL means a static image ad, shown by StartStaticAd; otherwise
			// PlayVideo streams the URL.
			string video = m_adLocation.GetVideo();

			if (video == null)
			{
				StartCoroutine(StartStaticAd());
			}
			else
			{
				StartCoroutine(PlayVideo());
			}
		}
		// Runs right after the coroutines are started, before the ad ends, so the counter and
		// index are already updated when CheckWhatPlayNext reads them.
		AfterPlayActions();
	}

	private void AfterPlayActions()
	{
		// check if loop counter rolled over
		int loopCount = m_adLocation.GetLoopCount();
		// A negative loop count repeats the ad forever. With a loop count of 2 the counter goes 0
		// to 1, then 1 to 2, and on the third play 2 is not below 2, so the index bumps and the
		// counter resets: the ad is shown three times.
		bool willNotEnd = loopCount < 0;
		if (m_currentLoopCounter < loopCount || willNotEnd)
		{
			m_currentLoopCounter++;
		}
		else
		{
			m_adLocation.BumpIndex();
			m_currentLoopCounter = 0;
		}
	}

	private IEnumerator StartStaticAd()
	{
		// Make sure Texture has finished loading
		while (m_imageLoading)
		{
			// LoadImage's success and failure callbacks both clear this flag, ending the wait.
			yield return null;
		}

		// A missing or failed image ends the cycle through LoadImageError, which does not call
		// CheckWhatPlayNext.
		if (m_texture == null)
		{
			LoadImageError();
		}
		else
		{
			Show();
			m_image.texture = m_texture;
			m_image.color = Color.white;

			// wait for the duration of the static video
			// possibly changed from EvrarioObjects.GameSettings.CrossPromotionSettings.ambientImageBackupDisplayTime if in the cpl
			StartWaitCoroutine();
		}
	}

	private void StartWaitCoroutine()
	{
		long timer = m_adLocation.GetTimer();
		// A timer of zero or less falls back to the game settings' ambient image backup display
		// time.
		if (timer > 0)
		{
			StartCoroutine(WaitTime(timer));
		}
		else
		{
			EvrarioObjects.GameSettings gameSettings = MonoSingleton<Evrario.GameSettingsManager>.Instance.GetGameSettings();
			EvrarioObjects.GameSettings.CrossPromotionSettings settings = gameSettings.crossPromotionSettings;

			StartCoroutine(WaitTime(settings.ambientImageBackupDisplayTime));
		}
	}

	private void LoadImage()
	{
		string imageUrl = m_adLocation.GetImage();
		// The texture is cleared and the flag set before the null check, so an ad with no image
		// URL leaves m_texture null and its static display goes to LoadImageError.
		m_texture = null;

		m_imageLoading = true;

		if (imageUrl == null)
		{
			m_imageLoading = false;
			return;
		}

		if (m_loadingSpinner != null)
		{
			m_loadingSpinner.RequestSent();
		}

		// Both callbacks clear m_imageLoading and release the spinner; the request is given this
		// instance's ID as a string and the manager's MaxWaitTime.
		ImageRequest(imageUrl, (downloadedImage) => {
			m_texture = downloadedImage.texture;
			m_imageLoading = false;

			if (m_loadingSpinner != null)
			{
				m_loadingSpinner.RequestReceived();
			}
		}, (reason) => {
			m_imageLoading = false;
			m_texture = null;

			if (m_loadingSpinner != null)
			{
				m_loadingSpinner.RequestReceived();
			}
		}, null, GetInstanceID().ToString(), Evrario.CrossPromotionManager.MaxWaitTime);
	}

	private void LoadImageError()
	{
		Hide();

		if (m_videoErrorCallback != null)
		{
			m_videoErrorCallback();
		}
	}


	IEnumerator WaitTime(long ms)
	{
		// Milliseconds to seconds, e.g. 2500 becomes 2.5.
		float sec = ms / 1000f;

		yield return new WaitForSeconds(sec);

		// The played callback fires before CheckWhatPlayNext, once per finished ad, for empty and
		// static ads as well as videos.
		if (m_videoPlayedCallback != null)
		{
			m_videoPlayedCallback();
		}

		CheckWhatPlayNext();
	}

	private IEnumerator PlayVideo()
	{
		// The player is reused on replays; CheckWhatPlayNext destroys it between rounds only in
		// continued play.
		if (m_videoPlayer == null)
		{
			m_videoPlayer = gameObject.AddComponent<VideoPlayer>();
			m_videoPlayer.playOnAwake = false;

			// Audio goes to a new AudioSource only when the location is not muted and audio is
			// enabled; otherwise the track is disabled and m_audioSource stays null, so Mute does
			// nothing.
			if (!m_adLocation.Muted && MonoSingleton<Core.Audio.AudioManager>.Instance.AudioEnabled)  
			{
				m_audioSource = gameObject.AddComponent<AudioSource>();
				m_audioSource.playOnAwake = false;

				m_videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
				m_videoPlayer.EnableAudioTrack(0, true);
				m_videoPlayer.SetTargetAudioSource(0, m_audioSource);

			}
			else
			{
				m_videoPlayer.audioOutputMode = VideoAudioOutputMode.None;
				m_videoPlayer.EnableAudioTrack(0, false);
			}
			
		}

		string url = m_adLocation.GetVideo();

		m_videoPlayer.source = VideoSource.Url;
		m_videoPlayer.url = url;

		m_videoPlayer.Prepare();

		// The spinner is shown only when no image texture is loaded.
		if (m_loadingSpinner != null && m_texture == null)
		{
			m_loadingSpinner.RequestSent();
		}

        float timer = 0f;

		// Frame times are summed in seconds; if preparation outlasts MaxWaitTime, the player is
		// stopped and the ad falls back to its static image.
		while (!m_videoPlayer.isPrepared)
		{
            timer += Time.deltaTime;

            if (timer > Evrario.CrossPromotionManager.MaxWaitTime)
			{
                m_videoPlayer.Stop();
                StartCoroutine(StartStaticAd());

                yield break;
            }
			 
			yield return null;
		}

		Show();

		// In continued play the image starts transparent and Fade brings it up; otherwise it is
		// opaque at once.
		m_image.color = m_continuedPlay ? new Color(1f, 1f, 1f, 0f) : Color.white;
		m_image.texture = m_videoPlayer.texture;

		if (m_loadingSpinner != null)
		{
			m_loadingSpinner.RequestReceived();
		}

		m_videoPlayer.Play();

		// Sound starts only when the ad is unmuted, audio is enabled and no cross-promotion
		// interstitial is active.
		if (m_audioSource != null && !m_adLocation.Muted && MonoSingleton<Core.Audio.AudioManager>.Instance.AudioEnabled && !MonoSingleton<Core.Ads.AdsManager>.Instance.IsCrossPromotionInterstitialActive())
		{
			m_audioSource.Play();
		}

		while (m_videoPlayer.isPlaying)
		{
			if (m_continuedPlay)
            {
				Fade();
			}
			yield return null;
		}

		// The audio source is destroyed here only in continued play; otherwise it stays with the
		// player.
		if (m_audioSource != null && m_continuedPlay)
        {
			Destroy(m_audioSource);
			m_audioSource = null;
		}

		if (m_videoPlayedCallback != null)
		{
			m_videoPlayedCallback();
		}

		CheckWhatPlayNext();
	}

    public void Fade()
    {
        // Counts frames to the nearer end of the clip, so the image fades in at the start and out
        // at the end. At 30 fps the window is 15 frames: at frame 5 of 300 alpha is 5/15, about
        // 0.33, and with 8 frames left it is about 0.53.
        long framesRemaining = (long)m_videoPlayer.frameCount - m_videoPlayer.frame;
        framesRemaining = Mathf.Min((int)m_videoPlayer.frame, (int)framesRemaining);

        float timeToFade = FADE_TIME * m_videoPlayer.frameRate;

        if (framesRemaining < timeToFade)
        {
            float alpha = Mathf.Clamp((float)framesRemaining / timeToFade, 0f, 1f);
            m_image.color = new Color(1f, 1f, 1f, alpha);
        }
        else
        {
            m_image.color = Color.white;
        }
    }


	// Hide the ad and related UI.
	public void Hide()
	{
		if (m_visualContainer != null)
		{
			m_visualContainer.SetActive(false);
		}

		if (m_visualDependencies != null)
		{
			foreach (VisualDependency item in m_visualDependencies)
			{
				item.gameObject.SetActive(!item.show);
			}
		}
	}

	// Show the ad and related UI.
	public void Show()
	{
		if (m_visualContainer != null)
		{
			m_visualContainer.SetActive(true);
		}

		if (m_visualDependencies != null && m_visualDependencies != null)
		{
			foreach (VisualDependency item in m_visualDependencies)
			{
				item.gameObject.SetActive(item.show);
			}
		}
	}

	public void PressedAdd()
	{
		// Plays the confirm sound, then opens the current ad's action URL.
		MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AUDIO_SFX_CONFIRM);

		string url = m_adLocation.GetActionUrl();

		Application.OpenURL(url);
	}

	protected override void OnDisable()
	{
		// Stopping the wait, image and video coroutines halts the ad cycle, so no callbacks fire
		// until play is started again.
		StopAllCoroutines();
	}
}
