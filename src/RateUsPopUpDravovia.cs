/*
 * Rating popup that animates as many stars as the pressed number and compares that number with the
 * threshold in the game settings. A rating above the threshold is locked in at once, and Confirm
 * then opens the store rating page. A rating at or below it is locked in after a delay, and
 * Confirm then opens a feedback email. Not Now and Confirm both report the outcome to
 * RateAppManager, destroy every rating popup that has no hide flags, and close this one.
 */
using System.Collections;
using DravoviaServerObjects;
using UnityEngine;
using Application = UnityEngine.Application;
using UnityEngine.UI;
using Core.Utils;
using Core.Analytics;
using Core.Localisation;
using Core.Audio;

public class RateUsPopUpDravovia : PopupBase
{
    #region CONSTS

    /// <summary>
    /// Seconds the low-rating path waits before it retitles the popup, locks the rating and sends
    /// the analytics event.
    /// </summary>
    private const float SHOW_BUTTON_DELAY = 1.5f;

    #endregion

    #region MEMBERS

    [SerializeField]
    private Animator[] m_stars;
    [SerializeField]
    private Text m_title;
    [SerializeField]
    private Text m_confirmText;
    [SerializeField]
    private Text m_actionLaterText;
    [SerializeField]
    private Text m_pleaseRateUs;
    [SerializeField]
    private Text m_lowFeedback;
    [SerializeField]
    private Text m_highFeedback;
    [SerializeField]
    private Animator m_anim;

    /// <summary>
    /// The pending delayed step of the low-rating path, kept so that a newer star press can cancel
    /// it.
    /// </summary>
    private Coroutine m_showButtonsCoroutine;
    /// <summary>
    /// Number of the star last pressed; it stays 0 until a star is pressed.
    /// </summary>
    private int m_rating;
    /// <summary>
    /// Once this is set, further star presses are ignored.
    /// </summary>
    private bool m_rated;

    #endregion

    #region ANIMATIONS

    private const string STAR_ANIM = "ThanksforalltheStars";
    private const string FEEDBACK_ANIM = "GiveusFeedback";

    #endregion

    #region SFX

    private const string SFX_POPUP_APPEARS = "dialogPopup";
    private const string SFX_PRESSED_STAR = "select";
    private const string SFX_NOT_NOW = "back";
    private const string SFX_LEAVE_FEEDBACK = "buttonClick";
    private const string SFX_CONFIRM = "buttonClick";

    #endregion

    #region INIT

    /// <summary>
    /// Initialise the pop up
    /// Should only ever be created once
    /// </summary>
    void Start()
    {
        m_title.text = TextManager.Get("RatingWidget.Title");
        m_confirmText.text = TextManager.Get("RatingWidget.Review");
        m_actionLaterText.text = TextManager.Get("RatingWidget.NotNow");
        m_pleaseRateUs.text = TextManager.Get("RatingWidget.PleaseRate");

        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_POPUP_APPEARS, 2, 1);
    }

    #endregion

    #region STARS

    public void OnStarPressed(int number)
    {
        if (m_rated)
            return;

        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_STAR, 2, 1);

        DravoviaGameSettings gameSettings = DravoviaGameSettingsManager.Instance.GetGameSettings();

        // For example, pressing star 4 with five star animators plays the first four (indices 0 to
        // 3), and the rest are left as they were.
        m_rating = number;

        // Play star stars
        for (int i = 0; i < m_stars.Length; i++)
        {
            if (i < m_rating)
            {
                m_stars[i].Play("RateUsStar");
            }
        }

        // Check for rating
        if (m_rating > gameSettings.ratingsSettings.ratingReviewThreshold)
        {
            m_title.text = TextManager.Get("RatingWidget.Title");
            m_confirmText.text = TextManager.Get("RatingWidget.Review");
            m_actionLaterText.text = TextManager.Get("RatingWidget.NotNow");
            m_highFeedback.text = TextManager.Get("RatingWidget.HighStars");

            // Cancels any pending low-rating step so that its event is not sent on top of this
            // one.
            if (m_showButtonsCoroutine != null)
            {
                StopCoroutine(m_showButtonsCoroutine);
            }

            m_anim.Play(STAR_ANIM);
            m_rated = true;

            Dispatcher.SendEvent("rate_us_pressed", "rating", m_rating.ToString());
        }
        else
        {
            m_confirmText.text = TextManager.Get("RatingWidget.GiveFeedback");
            m_actionLaterText.text = TextManager.Get("RatingWidget.NotNow");
            m_lowFeedback.text = TextManager.Get("RatingWidget.LowStars");

            // Restarting instead of stacking means quick repeated presses send only one event,
            // carrying the last rating. The rating can still change until the delay ends.
            if (m_showButtonsCoroutine != null)
            {
                StopCoroutine(m_showButtonsCoroutine);
            }
            m_showButtonsCoroutine = StartCoroutine(ShowButtonsCoroutine());

            m_anim.Play(FEEDBACK_ANIM);
        }
    }

    private IEnumerator ShowButtonsCoroutine()
    {
        yield return new WaitForSeconds(SHOW_BUTTON_DELAY);

        m_title.text = TextManager.Get("RatingWidget.FeedbackTitle");
        m_rated = true;

        Dispatcher.SendEvent("rate_us_pressed", "rating", m_rating.ToString());
    }

    #endregion

    private void RemovePopUps()
    {
        RateUsPopUpDravovia[] pops = Resources.FindObjectsOfTypeAll(typeof(RateUsPopUpDravovia)) as RateUsPopUpDravovia[];
        foreach (RateUsPopUpDravovia pop in pops)
        {
            // FindObjectsOfTypeAll also returns hidden objects, so only objects with no hide flags
            // are destroyed.
            if (pop.hideFlags == HideFlags.None)
            {
                Destroy(pop.gameObject);
            }
        }
        Close();
    }

    public void OnNotNowPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_NOT_NOW, 2, 1);

        DravoviaGameSettings gameSettings = DravoviaGameSettingsManager.Instance.GetGameSettings();

        // m_rating is 0 if no star was pressed, so that case takes the else branch unless the
        // threshold is negative.
        if (m_rating > gameSettings.ratingsSettings.ratingReviewThreshold)
        {
            RateAppManager.Instance.SetAppRatedPositiveNotNow();
        }
        else
        {
            RateAppManager.Instance.SetAppReviewed();
        }
        RemovePopUps();
    }

    public void OnConfirmPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_CONFIRM, 2, 1);

        DravoviaGameSettings gameSettings = DravoviaGameSettingsManager.Instance.GetGameSettings();

        // Uses the same threshold split as the star press, so the button does what its text said:
        // rate in the store, or send feedback.
        if (m_rating > gameSettings.ratingsSettings.ratingReviewThreshold)
        {
            RateAppManager.Instance.GoToRateUsPage();
        }
        else
        {
            LeaveFeedback();
        }
        RemovePopUps();
    }

    public void LeaveFeedback()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_LEAVE_FEEDBACK, 2, 1);

        string playerID = MonoSingleton<PlayerHandler>.Instance.GetPlayerID();
        string appVersion = DravoviaServer.Instance.AuthDetails.authGameEditionVersion;

        string recipient = TextManager.Get("SettingsScreen.EmailRecipient");
        string subject = EscapeURL(TextManager.Get("SettingsScreen.EmailSubject"));
        // The player ID fills the format placeholder of the localised body before the body is
        // escaped.
        string body = EscapeURL (string.Format (TextManager.Get ("SettingsScreen.EmailBody"), playerID));
        // Only the subject and body are escaped; the recipient goes in as it is.
        string uri = "mailto:" + recipient + "?subject=" + subject + "&body=" + body;
        Application.OpenURL(uri);
    }

    string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+","%20");
    }
}
