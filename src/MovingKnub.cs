/*
 * On start, plays the MovingKnub animator state; PlaySFX plays the pause sound on the ball
 * channel, attenuated by this object's distance from the camera tracker.
 */
using Core.Audio;
using Core.Utils;
using UnityEngine;

public class MovingKnub : Knub
{
    const string ANIM_NAME = "MovingKnub";

    const string SFX_PAUSE_OPEN = "pause";

    protected override void Start()
    {
        base.Start();
        Animator anim = GetComponent<Animator>();
        anim.Play(ANIM_NAME);
    }

    public void PlaySFX()
    {
        CameraTracker cameraTracker = LevelManager.Instance.GetCameraTracker();
        float distance = cameraTracker.AudioDistanceAttenuation(this.gameObject.transform.position);
        AudioManager.Instance.PlayOneShot(SFX_PAUSE_OPEN, (int)GameplayAudioChannels.BallChannel, distance);
    }
}
