/*
 * Runs a bonus slot-machine spinner that picks one powerup by weighted chance, scrolls a carousel
 * of powerup objects until it lands on it, then grants it. Start matches the game settings'
 * powerup entries to the PowerupID names by string and pre-creates the carousel objects. OnEnable
 * arms the start button and pauses gameplay. StartButtonPressed picks the result and sets a
 * distance, and Update moves the carousel on unscaled time with constant deceleration.
 * FinishedSpinning shows the result, waits, restores the time scale, grants the powerup and hides
 * the spinner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Application = UnityEngine.Application;
using UnityEngine.UI;
using Core.Audio;
using Core.Localisation;
using Core.Utils;

/// <summary>
/// Array positions in the probability, quantity and description arrays follow PowerupID's
/// declaration order, because m_powerupNames comes from Enum.GetNames.
/// </summary>
public class BonusSpinner : MonoBehaviour
{
    /// <summary>
    /// FinishedSpinning casts the chosen index back to this enum, so the order of members must
    /// match every per-powerup array.
    /// </summary>
    private enum PowerupID
    {
        MoreBalls1,
        MoreBalls2,
        MoreBalls3,
        FurtherDown1,
        FurtherDown2,
        FurtherDown3,
        CupLid,
        LowGravity
    }

    // properties from DravoviaGameSettings
    private float[] m_powerupProbabilities;
    private string[] m_powerupDescriptions;
    private int[] m_powerupQuantities;
    /// <summary>
    /// Setting entries are matched against these names by exact, case-sensitive string comparison.
    /// </summary>
    private string[] m_powerupNames = System.Enum.GetNames(typeof(PowerupID));

    [SerializeField] private GameObject m_startButton;
    [SerializeField] private Text m_powerupText;
    [SerializeField] private Transform m_carousel;
    [SerializeField] private Transform[] m_carouselContainers;
    [SerializeField] private Sprite[] m_powerupSprites;
    [SerializeField] private GameObject[] m_powerupPrefabs;
    [SerializeField] private Transform m_unusedCarouselItems;
    [SerializeField] private Animator m_animator;
    [SerializeField] private GameObject m_tapToSpinText;
    [SerializeField] private GameObject m_spinMarquee;

    private GameObject[] m_powerupObjects;

    /// <summary>
    /// Number of carousel steps the spin always covers at minimum, before the extra offset that
    /// lands on the chosen item.
    /// </summary>
    private const int MINIMUM_SPIN_DISTANCE = 30;
    private const float SPIN_DURATION = 2.5f;
    const float SPIN_SPEED_CLOSE_ENOUGH_TO_ZERO = 0.1f; // If the speed drops below this, 
                                                        // snap to zero
    private const float HOLD_ON_CHOSEN_ITEM_DURATION = 2.0f;
    private const string SFX_BONUS_SPIN_STARTS = "pressBonusSpin";
    private const string SFX_POWER_UP_SELECTED = "powerupSelected";
    private const string ANIM_POWER_UP_SELECTED = "SpecialBonusWon";

    private bool    m_wasShown;

    private float   m_carouselXPos;
    /// <summary>
    /// Carousel position, in item steps, where the spin must stop.
    /// </summary>
    private float   m_distanceToTravel;
    /// <summary>
    /// Local x distance between two neighbouring containers, used to turn a fractional item step
    /// into a pixel offset.
    /// </summary>
    private float   m_localContainerPitch;
    private float   m_carouselSpeed;
    private float   m_carouselSpeedDeceleration;
    private float   m_timeLeft;
    private int     m_chosenPowerup;
    private bool    m_spinning;

    void Start()
    {
        var gameSettings = DravoviaGameSettingsManager.Instance.GetGameSettings();
        int numPowerups = m_powerupNames.Length;
        int numInPowerupInfos = gameSettings.powerUpInfos.Length;

        m_powerupProbabilities  = new float[numPowerups];
        m_powerupDescriptions   = new string[numPowerups];
        m_powerupQuantities     = new int[numPowerups];

        for (int i = 0; i < numPowerups; i++)
        {
            // A powerup with no matching settings entry keeps probability 0, quantity 0 and a null
            // description, so it can only be picked by the fallback in ChoosePowerupAtRandom.
            for (int j = 0; j < numInPowerupInfos; j++)
            {
                var powerupInfo = gameSettings.powerUpInfos[j];
                if (string.Compare(powerupInfo.name, m_powerupNames[i]) == 0)
                {
                    m_powerupProbabilities[i]   = powerupInfo.probability;
                    m_powerupQuantities[i]      = powerupInfo.quantity;
                    m_powerupDescriptions[i]    = powerupInfo.description;
                    break;
                }
            }
        }

        // Configure powerup objects
        m_powerupObjects = new GameObject[m_powerupPrefabs.Length];
        for (int i = 0; i < m_powerupPrefabs.Length; i++)
        {
            // Every object is parked inactive under the unused root until SetCarouselItems moves
            // it into a container.
            m_powerupObjects[i] = GameObject.Instantiate(m_powerupPrefabs[i], m_unusedCarouselItems);
            m_powerupObjects[i].SetActive(false);
        }
    }

    void Update()
    {
        if (m_spinning == true)
        {
            // Unscaled time keeps the spin moving while Time.timeScale is 0.
            m_carouselXPos += m_carouselSpeed * Time.unscaledDeltaTime;
            PositionCarousel();
            SetCarouselItems();
            m_carouselSpeed -= m_carouselSpeedDeceleration * Time.unscaledDeltaTime;
            if (m_carouselSpeed < SPIN_SPEED_CLOSE_ENOUGH_TO_ZERO)
            {
                m_carouselSpeed     = 0f;
                m_spinning          = false;
                // The result sequence runs once, because m_spinning is cleared before it starts.
                StartCoroutine(FinishedSpinning());
            }
            else
            {
                m_timeLeft -= Time.unscaledDeltaTime;
                // Speed is recomputed from the remaining distance and time every frame, so
                // frame-time drift does not make the carousel overshoot or fall short of the
                // target.
                CalcSpinSpeed();
            }
        }
    }

    /// <summary>
    /// With constant deceleration from speed v to zero over time t, distance covered is v·t/2, so v
    /// = 2·d/t and deceleration = v/t. Example: d = 33 steps, t = 2.5 s gives 26.4 steps/s slowing
    /// by 10.56 steps/s².
    /// </summary>
    void CalcSpinSpeed()
    {
        float   distanceLeft    = m_distanceToTravel - m_carouselXPos;
        m_carouselSpeed             = distanceLeft * 2.0f / m_timeLeft;
        m_carouselSpeedDeceleration = m_carouselSpeed / m_timeLeft;
    }

    private void OnEnable() 
    {
        var networkReachability = Application.internetReachability;

        if (networkReachability != NetworkReachability.NotReachable)
        {
            m_startButton.SetActive(true);
            GameplayEvents.SendGamePausedEvent(true);

            // Needs at least two containers; the pitch is measured in this order so positive slide
            // moves the carousel left.
            m_localContainerPitch   = m_carouselContainers[1].localPosition.x - m_carouselContainers[0].localPosition.x;
            m_wasShown              = false;
        }
    }

    public bool WasShown()
    {
        return m_wasShown;
    }

    public string GetPowerUpID()
    {
        if (m_chosenPowerup != -1)
        {
            return m_powerupNames[m_chosenPowerup];
        }

        return "none";
    }

    public void OnAnimationFinished() 
    {
        // Freezes scaled time for gameplay; the spinner itself keeps running because it only uses
        // unscaled time.
        Time.timeScale = 0;
    }

    //Handling events from the frontend
    public void StartButtonPressed()
    {
        m_startButton.SetActive(false);
        m_animator.enabled = false;
        m_carousel.gameObject.SetActive(true);
        m_tapToSpinText.SetActive(false);
        m_spinMarquee.SetActive(true);

        // Resetting both values here lets the spinner be used again after it is re-enabled.
        m_timeLeft      = SPIN_DURATION;
        m_carouselXPos  = 0;

        ChoosePowerupAtRandom();
        SpinToChosenPowerup();

        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_BONUS_SPIN_STARTS);
    }

    private void PositionCarousel()
    {
        // Fraction of the current step after rounding, in [-0.5, 0.5). Example: x = 3.3 gives 0.3,
        // x = 3.7 rounds to 4 and gives -0.3, so the strip shifts back by one item exactly when
        // SetCarouselItems advances its first item.
        float containersSlide   = (m_carouselXPos - (int)(m_carouselXPos + 0.5f));
        Vector3 curPosition     = m_carousel.localPosition;
        curPosition.x           = -m_localContainerPitch * containersSlide;
        m_carousel.localPosition = curPosition;
    }

    private void SetCarouselItems()
    {
        int numSprites  = m_powerupObjects.Length;
        int numConts    = m_carouselContainers.Length;
        // Uses the same rounding as PositionCarousel, so the first container's item and the slide
        // offset change together.
        int nextIndex   = (int)(m_carouselXPos+0.5f) % numSprites;
        int spriteIndex = nextIndex;
        for (int cont = 0; cont < numConts; cont++)
        {
            m_powerupObjects[spriteIndex].transform.SetParent(m_carouselContainers[cont]);
            m_powerupObjects[spriteIndex].transform.localPosition = Vector3.zero;
            m_powerupObjects[spriteIndex].SetActive(true);

            spriteIndex = (spriteIndex + 1) % numSprites;
        }

        // Continues around the ring from where filling stopped and parks every object not shown;
        // when there are as many containers as objects, this loop does nothing.
        while (spriteIndex != nextIndex)
        {
            m_powerupObjects[spriteIndex].transform.SetParent(m_unusedCarouselItems);
            m_powerupObjects[spriteIndex].SetActive(false);

            spriteIndex = (spriteIndex + 1) % numSprites;
        }
    }

    private void ChoosePowerupAtRandom()
    {
        // Cumulative-weight pick: with weights 0.5, 0.3, 0.2 and rand 0.6, the running total
        // reaches 0.5 and then 0.8, so index 1 is chosen.
        float rand              = Random.value;
        float accumulator       = 0;
        m_chosenPowerup         = -1;
        for (int i = 0; i < m_powerupProbabilities.Length; i++)
        {
            accumulator += m_powerupProbabilities[i];
            if (rand <= accumulator)
            {
                m_chosenPowerup = i;
                break;
            }
        }

        // in case floating point rounding errors occur, use last powerup
        if (m_chosenPowerup < 0)
        {
            m_chosenPowerup = m_powerupProbabilities.Length - 1;
        }
    }

    private void SpinToChosenPowerup()
    {
        int numSprites              = m_powerupSprites.Length;
        // The modulo binds before the subtraction. With 8 sprites and chosen index 2: 30 % 8 = 6,
        // 2 - 6 = -4, wrapped to 4.
        int distanceToElementZero   = m_chosenPowerup - MINIMUM_SPIN_DISTANCE % numSprites;
        if (distanceToElementZero < 0)
        {
            distanceToElementZero += numSprites;
        }

        // Example continued: 29 + 4 = 33, and 33 % 8 = 1, so the first container shows item 1 and
        // the second container shows the chosen item 2. This holds when the sprite array and
        // prefab array have the same length.
        m_distanceToTravel  = (MINIMUM_SPIN_DISTANCE - 1) + distanceToElementZero;

        CalcSpinSpeed();
        m_spinning          = true;
    }

    private IEnumerator WaitForRealSeconds(float time)
    {
        while (time > 0)
        {
            // Clamping each frame's step to 0.2 s stops one long frame hitch from cutting the hold
            // short.
            time -= Mathf.Clamp(Time.unscaledDeltaTime, 0.0f, 0.2f);
            yield return null;
        }
    }

    IEnumerator FinishedSpinning()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_POWER_UP_SELECTED);

        m_animator.enabled = true;
        // Restarts the win animation from time zero on the base layer, even if it was already
        // playing.
        m_animator.PlayInFixedTime(ANIM_POWER_UP_SELECTED, -1, 0);

        string textPath     = m_powerupDescriptions[m_chosenPowerup];
        int quantity        = m_powerupQuantities[m_chosenPowerup];
        // The localised description is used as a format string with the quantity as its {0}
        // argument.
        string text         = string.Format(TextManager.Get(textPath), quantity);

        m_powerupText.text  = text;

        yield return WaitForRealSeconds(HOLD_ON_CHOSEN_ITEM_DURATION);

        // Time scale is restored before the bonus is granted and before the unpause event is sent.
        Time.timeScale = 1.0f;

        // Grant bonus
        switch ((PowerupID)m_chosenPowerup)
        {
            case PowerupID.MoreBalls1:
            case PowerupID.MoreBalls2:
            case PowerupID.MoreBalls3:
                PowerUps.Instance.PowerupAddSomeBalls(m_powerupQuantities[m_chosenPowerup]);
                break;
            case PowerupID.FurtherDown1:
            case PowerupID.FurtherDown2:
            case PowerupID.FurtherDown3:
                PowerUps.Instance.PowerupStartSomeMetresDown(m_powerupQuantities[m_chosenPowerup]);
                break;
            case PowerupID.CupLid:
                PowerUps.Instance.PowerupLid(m_powerupQuantities[m_chosenPowerup]);
                break;
            case PowerupID.LowGravity:
                PowerUps.Instance.PowerupLowGravity(m_powerupQuantities[m_chosenPowerup]);
                break;
        }

        // WasShown only turns true once a spin has completed and paid out.
        m_wasShown = true;
        gameObject.SetActive(false);
        GameplayEvents.SendGamePausedEvent(false);
    }
}
