/*
 * Shows the player's XP progress for the current level and animates the fill toward each new XP
 * total. An XP update sets a target, and each Update steps an unclamped accumulator toward it,
 * clamps the displayed value to the level's requirement, scrubs the fill animation to that
 * fraction and asks the XP manager to check for a level-up. A LevelUp event pauses the fill and
 * then pushes a reward screen after a delay. Carry-over XP is handed to the next level, and
 * dismissing that screen calls ReturnToScreen, which resumes the fill and pops the screen.
 * InterruptBar skips the animation and jumps straight to the target.
 */
using System;
using System.Collections;
using Core;
using Core.Audio;
using Core.Events;
using Core.Localisation;
using Core.Utils;
using Core.XP;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Mathf = UnityEngine.Mathf;

public class XPBar : UI.Screen
{
    /// <summary>
    /// Seconds to wait after a level-up before pushing the reward screen.
    /// </summary>
    private const float REWARD_SCREEN_DELAY = 0.5f;

    [SerializeField]
    protected UI.UIAnimator m_toolTipAnim; 

    /// <summary>
    /// Fill clip that is scrubbed by normalized time, with 0 meaning an empty bar and 1 a full one,
    /// rather than played.
    /// </summary>
    private const string ANIM_XPBAR0TO100PERCENT = "XPBar0to100Percent";
    private const string ANIM_DEFAULTSTATE = "DefaultState";

    private const string ANIM_XPBARNOTGLOW = "XPBarNotGlow";
    private const string ANIM_XPBARGLOW = "XPBarGlow";

    private const string ANIM_DEFAULT = "Default";
    private const string ANIM_XPTOOLTIPHIDE = "XPToolTipHide";
    private const string ANIM_XPTOOLTIPREVEAL = "XPToolTipReveal";

    [SerializeField]
    protected Text m_XPText;
    [SerializeField]
    protected Text m_xpBarText;
    [SerializeField]
    private Text m_levelText;
    [SerializeField]
    protected Animator m_barAnim;
    [SerializeField]
    protected Animator m_flashingBarAnim;
    [SerializeField]
    private UI.Screen m_rewardScreen;
    [SerializeField]
    private ParticleSystem m_rewardBalls;
    [SerializeField]
    private AudioSource m_audioSource;
    /// <summary>
    /// XP needed to complete the current level, taken from GetNextLevelXPForLevel.
    /// </summary>
    private int m_barMax;
    /// <summary>
    /// Displayed XP, always clamped to 0..m_barMax in Update.
    /// </summary>
    private float m_barValue;
    /// <summary>
    /// Unclamped accumulator advanced by m_numPerFrame, copied into m_barValue each step.
    /// </summary>
    private float m_floatTempBarValue;
    private float m_numPerFrame;
    /// <summary>
    /// XP total the bar is moving toward; can exceed m_barMax when an update crosses a level.
    /// </summary>
    private float m_target;
    private bool m_popBackAfterDismiss;
    /// <summary>
    /// Set on level-up, which halts the fill in Update, and cleared in ReturnToScreen.
    /// </summary>
    private bool m_hasLeveledUp;
    /// <summary>
    /// Callback deferred by InterruptBar until the reward screen is dismissed; while set, further
    /// interrupts are ignored.
    /// </summary>
    private Action m_barInterruptCallback;
    private bool m_isAllowedToLerp = true;
    private float m_maxTime = 3;
    private float m_xpBarSFXVolume = 1;

    protected override void Awake()
    {
        base.Awake();
        SetValues();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public void SetValues()
    {
        // Speed 0 freezes the animator, so Play with a normalized time simply holds that frame of
        // the fill.
        m_barAnim.speed = 0;
        var existingXP = XPManager.Instance.GetXP();
        m_barAnim.gameObject.SetActive(existingXP != 0);
        SetText(existingXP);
        SetInitBar();
        m_barMax = XPManager.Instance.GetNextLevelXPForLevel();

        // XP already at or past the level requirement starts the bar empty, because a level-up is
        // pending.
        if (existingXP >= m_barMax)
        {
            m_barValue = 0;
        }
        else
        {
            m_barValue = XPManager.Instance.GetXP();
        }

        m_floatTempBarValue = m_barValue;

        if (m_audioSource != null)
        {
            // Captured so UpdateLoopingSFXVolume can restore this volume after muting it to 0.
            m_xpBarSFXVolume = m_audioSource.volume;
        }

        if (m_rewardBalls != null)
            m_rewardBalls.Stop();
    }

    protected override void Start()
    {
        base.Start();
        XPSystemEvents.XPUpdated += HandleXPUpdated;
        XPSystemEvents.LevelUp += LevelUpEvent;
        XPSystemEvents.DoubleXPLevelUp += SetBarFlash;
        UIEvents.XPRewardClosed += XPRewardScreenClosed;

        // Runs after the subscriptions above, so any XP or level-up events it raises reach this
        // bar.
        XPManager.Instance.CheckLevelUpSinceReturning();
    }

    /// <summary>
    /// Reward closed: the bar is reset to empty for the new level and the fill is allowed again.
    /// </summary>
    private void XPRewardScreenClosed()
    {
        SetBarFlash(false);
        m_barValue = 0;
        SetText(m_barValue);
        m_isAllowedToLerp = true;
        SetInitBar();
    }

    protected virtual void SetText(float textValue)
    {
        var nextLevelXPForLevel = XPManager.Instance.GetNextLevelXPForLevel();
        // Fractions are truncated, so 40.7 against a requirement of 100 shows "40/100".
        m_XPText.text = (int)textValue + "/" + nextLevelXPForLevel;
    }

    public void SetInitBar()
    {
        if (m_levelText != null)
        {
            var level = XPManager.Instance.GetLevel();
            m_levelText.text = level.ToString();
        }
        
        var nextLevelXPForLevel = XPManager.Instance.GetNextLevelXPForLevel();
        // The float cast avoids integer division; 25 XP of 100 gives 0.25, a quarter of the way
        // through the fill clip.
        var playX = ((float)XPManager.Instance.GetXP()) / nextLevelXPForLevel;
        m_barAnim.Play(ANIM_XPBAR0TO100PERCENT, 0, playX);
    }

    public void SetBarFlash(bool flash)
    {
        if (m_flashingBarAnim != null)
        {
            if (!flash)
            {
                m_flashingBarAnim.Play(ANIM_XPBARNOTGLOW);
            }
            else
            {
                m_flashingBarAnim.Play(ANIM_XPBARGLOW);
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The events are static, so without unsubscribing they would keep calling this destroyed
        // bar.
        XPSystemEvents.XPUpdated -= HandleXPUpdated;
        XPSystemEvents.LevelUp -= LevelUpEvent;
        XPSystemEvents.DoubleXPLevelUp -= SetBarFlash;
        UIEvents.XPRewardClosed -= XPRewardScreenClosed;
    }

    protected virtual void HandleXPUpdated(int xp)
    {
        var gameSettings = Core.Utils.MonoSingleton<Evrario.GameSettingsManager>.Instance.GetGameSettings();
        var settings = gameSettings.xpSystemSettings;
        m_barAnim.gameObject.SetActive(true);
        m_target = xp;

        // Calculate perframe speed if required.
        // Clamp time taken in any case to max of 3 seconds from m_settings.
        var distance = m_target - m_barValue;
        m_numPerFrame = settings.xpBarValueToGivePerFrame;
        // Estimated duration is steps times fixedDeltaTime; for a distance of 300, a step of 2 and
        // 0.02 s, that is 150 steps, or 3 s. With a max of 2 s the step is scaled by 1.5 to 3,
        // giving 100 steps, or 2 s.
        var totalTime = distance / m_numPerFrame * Time.fixedDeltaTime;
        m_maxTime = settings.xpBarMaxWaitTime;
        if (totalTime > m_maxTime)
        {
            // Moderate speed until it takes less than maxTime seconds.
            m_numPerFrame *= totalTime / m_maxTime;
        }

        m_floatTempBarValue = m_barValue;

        // The balls and the looping sound start only when they are not already playing, so
        // repeated updates during a fill don't restart them.
        if (m_rewardBalls != null && !m_rewardBalls.isPlaying)
        {
            var mainRewardBalls = m_rewardBalls.main;
            mainRewardBalls.duration = totalTime;
            m_rewardBalls.Play();
            m_rewardBalls.gameObject.SetActive(true);
            PlayLoopingXPSound();
        }
    }

    private void PlayLoopingXPSound()
    {
        if (m_audioSource != null)
            m_audioSource.Play();
    }

    private void StopLoopingXPSound()
    {
        if (m_audioSource != null)
            m_audioSource.Stop();
    }

    private IEnumerator ShowRewardScreenAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay); // Let balls come up to the bar before revealing some crazy rewards

        var instance = MonoSingleton<UI.ScreenManager>.Instance.PushScreen(m_rewardScreen,false);
        var rewardScreen = instance.gameObject.GetComponent<XPRewardScreen>();
        // ReturnToScreen is passed as the dismissal callback, which resumes the bar when the
        // reward closes.
        rewardScreen.Config(ReturnToScreen, null, false, true);

        m_isAllowedToLerp = false;
        m_floatTempBarValue = 0f;
        // Carries the overflow into the next level: a target of 130 against a max of 100 passes 30
        // to LeftOverXP, while a target of 80 gives -50, which is clamped to 0.
        m_target = m_target - m_barMax;

        if (m_target < 0)
        {
            m_target = 0;
        }
        else
        {
            // calculates any XP left over to be given to the next level
            XPManager.Instance.LeftOverXP((int)m_target);
        }

        // Reread after the level change, so the bar measures against the new level's requirement.
        m_barMax = XPManager.Instance.GetNextLevelXPForLevel();
        SetText(m_barValue);
        SetInitBar();
        // The bar restarts empty, and Update fills toward the carried-over target once lerping is
        // allowed again.
        m_barValue = 0;
    }

    public bool GetHasLeveledUp()
    {
        return m_hasLeveledUp;
    }

    protected virtual void LevelUpEvent()
    {
        // We need to ONLY do this if the OBJECT is on the screen.
        if (gameObject.activeInHierarchy)
        {
            m_hasLeveledUp = true;

            // The level means a screen will come up!
            StartCoroutine(ShowRewardScreenAfterDelay(REWARD_SCREEN_DELAY));
        }
    }

    public void InterruptBar(Action callBack, bool popBackAfterDismiss = true)
    {
        // If we are interrupting a presently in motion  - or - has levelled up - don't do anything
        if (m_barInterruptCallback != null || m_hasLeveledUp)
            return;

        SetBarFlash(false);
        m_isAllowedToLerp = false;
        m_popBackAfterDismiss = popBackAfterDismiss;

        // When the target causes a level-up, the callback waits for ReturnToScreen; otherwise it
        // runs immediately.
        if (!XPManager.Instance.CheckLevelUp((int)m_target)) // This will interrupt and show a reward screen
        {
            // If we have a callback, go ahead!
            if (callBack != null)
            {
                callBack();
            }
        }
        else
        {
            m_barInterruptCallback = callBack;
        }

        // Jumps the accumulator to the target, kept within the level, so a target of 130 with a
        // max of 100 becomes 100.
        m_floatTempBarValue = Mathf.Clamp(m_target, 0, m_barMax);
        HandleXPBarAnimInterrupt();
        m_isAllowedToLerp = true;
    }

    public void ReturnToScreen()
    {
        m_hasLeveledUp = false;

        // If they have maxed out the user levels, then set XP to maximum for that level.
        if (XPManager.Instance.HasUserHitLevelCap())
        {
            XPManager.Instance.SetXPToLevelCap();
            SetText(XPManager.Instance.GetXP());
            SetInitBar();
        }

        // A target still ahead, such as carry-over XP, resumes filling with sound; otherwise the
        // particle balls are stopped and hidden.
        if (m_target > m_barValue)
        {
            m_isAllowedToLerp = true;
            PlayLoopingXPSound();
        }
        else if (m_rewardBalls != null)
        {
            m_rewardBalls.Stop();
            m_rewardBalls.gameObject.SetActive(false);
        }

        // The reward screen is popped unless a deferred callback asked not to pop back.
        if (m_popBackAfterDismiss || m_barInterruptCallback == null)
        {
            MonoSingleton<UI.ScreenManager>.Instance.PopScreen();
        }

        if (m_barInterruptCallback != null )
        {
            m_barInterruptCallback();
            // Cleared after running, so InterruptBar accepts new interrupts again.
            m_barInterruptCallback = null;
        }
    }

    protected override void Update()
    {
        base.Update();
        // Filling proceeds only while the target is ahead, lerping is allowed and no level-up is
        // being shown.
        if (m_target > m_barValue)
        {
            if (m_isAllowedToLerp)
            {
                if (!m_hasLeveledUp)
                {
                    m_floatTempBarValue += m_numPerFrame;
                    m_barValue = m_floatTempBarValue;
                    m_barValue = Mathf.Clamp(m_barValue, 0, m_barMax);
                    HandleUpdateXP();
                    // Checked every step; a resulting LevelUp event sets m_hasLeveledUp and stops
                    // further steps.
                    XPManager.Instance.CheckLevelUp((int)m_barValue);
                }
            }
        }
        else
        {
            // The loop sound stops once the bar has caught up with its target.
            StopLoopingXPSound();
        }

        UpdateLoopingSFXVolume();
    }

    private void UpdateLoopingSFXVolume()
    {
        if (m_audioSource != null)
        {
            // Due to 'smart' background muting features, Sound doesn't work on XP Loop - Force it here!
            if (!MonoSingleton<AudioManager>.Instance.AudioEnabled ||
                !MonoSingleton<AudioManager>.Instance.SFXEnabled ||
                Time.timeScale == 0f)
            {
                m_audioSource.volume = 0;
            }
            else
            {
                m_audioSource.volume = m_xpBarSFXVolume;
            }
        }
    }

    private void HandleXPBarAnimInterrupt()
    {
        // Uses the target rather than the displayed value, because an interrupt shows the end
        // state at once.
        float playX = m_target / m_barMax;
        m_barAnim.Play(ANIM_XPBAR0TO100PERCENT, 0, playX);
        SetText(m_target);
    }

    private void HandleUpdateXP()
    {
        float playX = m_barValue / m_barMax;
        m_barAnim.Play(ANIM_XPBAR0TO100PERCENT, 0, playX);
        SetText(m_barValue);
    }

    private void UpdateToolTip()
    {
        int remaining = 0;
        // XP left to finish the level; a max of 100 and a value of 62.8 give 38.
        remaining = m_barMax - (int)m_barValue;
        m_xpBarText.text = string.Format(TextManager.Get("XPBar.ToolTipText"), remaining.ToString());
    }

    public void ShowToolTip( float duration )
    {
        UpdateToolTip();
        m_toolTipAnim.PlayAnimation( ANIM_XPTOOLTIPREVEAL, null, 0f, false );
        // Hides the tooltip again after the given number of seconds.
        StartCoroutine( HideToolTip( duration ) );
    }

    public void ShowToolTip()
    {
        UpdateToolTip();
        m_toolTipAnim.PlayAnimation( ANIM_XPTOOLTIPREVEAL, null, 0f, false );
    }

    private IEnumerator HideToolTip( float duration )
    {
        yield return new WaitForSeconds( duration );
        m_toolTipAnim.PlayAnimation( ANIM_XPTOOLTIPHIDE, null, 0f, false );
    }

    /// <summary>
    /// XP still to be animated; it is negative or zero when the bar has reached or passed its
    /// target.
    /// </summary>
    public float GetRemaining()
    {
        return m_target - m_barValue;
    }
}
