/*
 * Flips the global audio setting from a UI control and keeps the control's animation in step with
 * it. Awake shows the resting animation that matches the current setting. When audio is turned
 * off, sound effects are switched back on just long enough for the off click to play, and a
 * coroutine silences them again. Turning audio back on stops that pending coroutine so it cannot
 * mute effects that have just been restored.
 */
using Core.Analytics;
using Core.Audio;
using Core.Utils;
using Evrario;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AudioToggle : DravoviaBaseBehaviour
{
    const string AUDIO_KEY = "audio";

    const string ANIM_AUDIOON = "AudioOn";
    const string ANIM_AUDIOOFF = "AudioOff";
    const string ANIM_AUDIOON2OFF = "AudioOn2Off";
    const string ANIM_AUDIOOFF2ON = "AudioOff2On";

    const string SFX_AUDIO_OFF = "toggleOff";
    const string SFX_AUDIO_ON = "toggleOn";

    /// <summary>
    /// Measured in unscaled time by WaitForSecondsRealtime, so the off click still finishes when
    /// Time.timeScale is zero.
    /// </summary>
    const float DELAY_FOR_TOGGLE_OFF_SFX = 0.5f;

    /// <summary>
    /// Kept so a later turn-on can stop the pending mute. It is never reset to null, so it may
    /// refer to a coroutine that has already finished.
    /// </summary>
    IEnumerator m_turnOffSFXAfterADelayCoroutine;

    protected override void Awake()
    {
        base.Awake();

        SetInitialState();
    }

    void SetInitialState()
    {
        bool isOn = AudioManager.Instance.AudioEnabled;

        if (isOn)
            m_uiAnimator.PlayAnimation(ANIM_AUDIOON);
        else
            m_uiAnimator.PlayAnimation(ANIM_AUDIOOFF);
    }

    protected override void OnDisable()
    {
    }


    IEnumerator TurnOffSFXAfterADelay()
    {
        AudioManager.Instance.SetSFXEnable(true);
        yield return new WaitForSecondsRealtime(DELAY_FOR_TOGGLE_OFF_SFX);
        AudioManager.Instance.SetSFXEnable(false);
    }

    public void OnToggleSFX()
    {
        bool isOn = AudioManager.Instance.AudioEnabled;

        // isOn holds the state from before this flip, so the branches below treat true as turning
        // audio off.
        AudioManager.Instance.SetAudioEnable(!isOn);

        Dispatcher.SendEvent("pause_menu_sound", "enabled", !isOn);

        if (isOn)
        {
            AudioManager.Instance.PlayOneShot(SFX_AUDIO_OFF);
            m_turnOffSFXAfterADelayCoroutine = TurnOffSFXAfterADelay();
            StartCoroutine(m_turnOffSFXAfterADelayCoroutine);
            m_uiAnimator.PlayAnimation(ANIM_AUDIOON2OFF);
        }
        else
        {
            // Without this stop, the coroutine could mute effects up to half a second after audio
            // came back on.
            if(m_turnOffSFXAfterADelayCoroutine != null)
            {
                StopCoroutine(m_turnOffSFXAfterADelayCoroutine);
            }

            AudioManager.Instance.SetSFXEnable(true);
            AudioManager.Instance.PlayOneShot(SFX_AUDIO_ON);
            m_uiAnimator.PlayAnimation(ANIM_AUDIOOFF2ON);
        }
    }
}
