/*
 * Fill bar for a timed power-up that shows either a cup-lid icon or a low-gravity icon. StartTimer
 * sets the duration and an optional expiry callback. Update then lowers the remaining time each
 * frame and sets the fill to the fraction left. While not counting down, it keeps the fill full.
 */
using System;
using Core.Audio;
using UnityEngine;
using UnityEngine.UI;

public class PowerupTimer : MonoBehaviour
{
    [SerializeField]
    private Image m_fillImage;

    [SerializeField]
    private GameObject m_cupLidIcon;

    [SerializeField]
    private GameObject m_lowGravityIcon;

    private float m_initialTime;
    private float m_timeRemaining;
    private Action m_timeExpiredCallback;
    private bool m_countingDown = false;

    private void Start()
    {
        
    }

    public void ShowCupLidIcon()
    {
        m_cupLidIcon.SetActive(true);
        m_lowGravityIcon.SetActive(false);
    }

    public void ShowLowGravityIcon()
    {
        m_cupLidIcon.SetActive(false);
        m_lowGravityIcon.SetActive(true);
    }

    public void ShowPowerUpPanel(bool show)
    {
        gameObject.SetActive(show);
    }

    private void Update()
    {
        if (m_countingDown)
        {
            m_timeRemaining -= Time.deltaTime;
            // Once time passes zero, the countdown stops, the remaining time is clamped to 0 and
            // the callback fires once. For example, a 5-second timer with 1.2 seconds left shows a
            // fill of 0.24, and on the frame it runs out the fill shows 0.
            if (m_timeRemaining < 0)
            {
                m_countingDown = false;
                m_timeRemaining = 0.0f;
                DisplayTimeRemaining(0.0f);

                if (m_timeExpiredCallback != null)
                {
                    m_timeExpiredCallback.Invoke();
                }
            }
            DisplayTimeRemaining(m_timeRemaining/m_initialTime);
        }
        else
        {
            DisplayTimeRemaining(1.0f);
        }
    }

    public void InitTimer()
    {
        // This only stops the count; the next Update sets the fill back to full.
        m_countingDown = false;
    }

    public void StartTimer(float time, System.Action timeExpiredCallback = null)
    {
        m_countingDown = true;
        m_initialTime = time;
        m_timeRemaining = time;
        m_timeExpiredCallback = timeExpiredCallback;

        DisplayTimeRemaining(1.0f);
    }
    


    private void DisplayTimeRemaining(float fullness)
    {
        if (m_fillImage != null)
        {
            m_fillImage.fillAmount = fullness;
        }
    }
}
