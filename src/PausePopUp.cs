/*
 * When its animation ends, pauses ball-channel audio and sets time scale to zero.
 */
using Core.Audio;
using Core.Utils;
using UnityEngine;

public class PausePopUp : MonoBehaviour
{
    public void OnAnimationFinished()
    {
        AudioManager.Instance.PauseChannel( (int)GameplayAudioChannels.BallChannel,0.0f );
        Time.timeScale = 0.0f;
    }
}
