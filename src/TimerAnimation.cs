/*
 * Relays animation events to the GameplayScreen: starting the timer, ending the game, and
 * switching the cancel-warning flag on and off.
 */
using UnityEngine;

public class TimerAnimation : MonoBehaviour
{
    [SerializeField]
    private GameplayScreen m_gameplayScreen;

    public void StartTimer()
    {
        m_gameplayScreen.StartTimer();
    }

    public void ShowGameOver()
    {
        m_gameplayScreen.EndGame();
    }

    public void StartCanCancelWarning()
    {
        m_gameplayScreen.SetCanCancelWarning(true);
    }

    public void EndCanCancelWarning()
    {
        m_gameplayScreen.SetCanCancelWarning(false);
    }
}
