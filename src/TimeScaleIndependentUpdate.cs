using UnityEngine;

/// <summary>
/// A behaviour whose Update runs on real time: deltaTime is the frame's length whatever the game's
/// time scale, so it goes on while the game is paused.
/// </summary>
public class TimeScaleIndependentUpdate : MonoBehaviour
{
    protected float deltaTime;

    protected virtual void Update()
    {
        deltaTime = Time.unscaledDeltaTime;
    }
}
