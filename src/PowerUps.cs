/*
 * Applies power-ups to the arena passed to Configure, which must run first and also drops any
 * first-press handlers left pending. Lid and low gravity take effect at once and reveal the timer,
 * but their countdown waits for the next shape press: a one-shot handler unsubscribes both, starts
 * the timer and schedules a flash two seconds before the end. On expiry the timer is hidden, and
 * low gravity is also cancelled on the cup. Depth and extra-ball power-ups apply only when the
 * arena is an EndlessArena.
 */
using System.Collections;
using Core.Utils;
using UnityEngine;

public class PowerUps : MonoSingleton<PowerUps>
{
    private const float DESCENDING_SPEED             = 20;
    private const float POWERUP_TIMER_FLASH_DURATION = 2.0f;

    private Arena        m_arena;
    private PowerupTimer m_powerUpTimer;
    /// <summary>
    /// Shared by activation and the first-press handler; activating again before a press overwrites
    /// it.
    /// </summary>
    private int          m_powerupDuration;
    private GameplayScreen m_gamePlayScreen;

    protected override void Init()
    {
    }

    public void Configure(Arena arena, GameplayScreen gamePlayScreen, PowerupTimer powerupTimer)
    {
        m_arena        = arena;
        m_powerUpTimer = powerupTimer;
        m_gamePlayScreen = gamePlayScreen;
        ClearShapePressedEvents();
    }

    private void ClearShapePressedEvents()
    {
        // Removing a handler that is not subscribed does nothing, so this can run whether or not
        // either power-up is pending.
        GameplayEvents.ShapePressed -= CupLidFirstBlockPopped;
        GameplayEvents.ShapePressed -= LowGravityFirstBlockPopped;
    }

    public void PowerupLid(int duration)
    {
        m_powerUpTimer.InitTimer();
        m_powerUpTimer.ShowCupLidIcon();

        m_powerupDuration = duration;
        Cup cup = m_arena.cup.gameObject.GetComponent<Cup>();
        cup.ActivateLid();
        GameplayEvents.ShapePressed += CupLidFirstBlockPopped;

        m_gamePlayScreen.RevealPowerupTimer();
    }

    void CupLidFirstBlockPopped(Shape shapePressed)
    {
        // Unsubscribing first makes this run once per activation, on the first press only.
        ClearShapePressedEvents();
        m_powerUpTimer.gameObject.SetActive(true);
        m_powerUpTimer.StartTimer(m_powerupDuration, CupLidTimerExpired);
        Cup cup = m_arena.cup.gameObject.GetComponent<Cup>();
        cup.StartLidTimer(m_powerupDuration);
        // A 10 second power-up starts flashing after 8 seconds.
        StartCoroutine(StartFlashingAfterADelay(m_powerupDuration - POWERUP_TIMER_FLASH_DURATION));
    }

    IEnumerator StartFlashingAfterADelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        m_gamePlayScreen.FlashPowerupTimer();
    }

    void CupLidTimerExpired()
    {
        m_gamePlayScreen.HidePowerupTimer();
    }

    public void PowerupLowGravity(int duration)
    {
        m_powerUpTimer.InitTimer();
        m_powerUpTimer.ShowLowGravityIcon();

        m_powerupDuration = duration;
        Cup cup = m_arena.cup.gameObject.GetComponent<Cup>();
        cup.ActivateLowGravity();
        GameplayEvents.ShapePressed += LowGravityFirstBlockPopped;
        m_gamePlayScreen.RevealPowerupTimer();
    }

    void LowGravityFirstBlockPopped(Shape shapePressed)
    {
        ClearShapePressedEvents();
        m_powerUpTimer.gameObject.SetActive(true);
        m_powerUpTimer.StartTimer(m_powerupDuration, LowGravityTimerExpired);
        StartCoroutine(StartFlashingAfterADelay(m_powerupDuration - POWERUP_TIMER_FLASH_DURATION));
    }

    void LowGravityTimerExpired()
    {
        // might have finished level already
        Cup cup = m_arena.cup.gameObject.GetComponent<Cup>();
        if (cup)
        {
            cup.CancelLowGravity();
        }

        m_gamePlayScreen.HidePowerupTimer();
    }

    public void PowerupStartSomeMetresDown(int metres)
    {
        // The as-cast yields null for other arena types, so this power-up has no effect there.
        EndlessArena endlessArena = m_arena as EndlessArena;
        if (endlessArena != null)
        {
            endlessArena.KillTheShapesDownToADepth(metres, DESCENDING_SPEED);
        }
    }

    public void PowerupAddSomeBalls(int numBalls)
    {
        EndlessArena endlessArena = m_arena as EndlessArena;
        if (endlessArena != null)
        {
            endlessArena.DeployEndlessSpout(numBalls);
        }
    }
}
