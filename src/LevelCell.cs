/*
 * Shows one level button with its number, lock state, saved stars and star requirement, and passes
 * its index to a callback when pressed while unlocked. Unlock animations play once per level per
 * cup, staggered through a counter shared by all cells.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Core.Utils;
using Core.Audio;

public class LevelCell : DravoviaBaseBehaviour {
    const string ANIM_LEVELUNLOCK = "LevelUnlock";
    const string ANIM_LOCKED = "Locked";
    const string ANIM_UNLOCKED = "Unlocked";
    const float DELAY_BEFORE_UNLOCKED_ANIM = 0.5f;

    const string SFX_LEVEL_UNLOCKED = "levelUnlocked";
    const string SFX_LEVEL_SELECTED = "levelSelected";

    [SerializeField]
    Text m_number;
    [SerializeField]
    Text m_unlockRequiredStarsText;

    [SerializeField]
    GameObject m_StarGroupEmpty;
    [SerializeField]
    RectTransform m_transform;

    [SerializeField]
    Image m_starOne;
    [SerializeField]
    Image m_starTwo;
    [SerializeField]
    Image m_starThree;

    System.Action<int> m_pressedCallback;

    int m_levelIndex;
    bool m_locked;

    /// <summary>
    /// Shared by every cell so that newly unlocked cells animate one after another.
    /// ResetUnlockedCount restarts the sequence.
    /// </summary>
    static int s_unlockedCount = 0;

    /// <summary>
    /// Called when unlocked animations should be played again (so we run the anims in order)
    /// </summary>
    public static void ResetUnlockedCount()
    {
        s_unlockedCount = 0;
    }

    public void Configure(DravoviaServerObjects.DravoviaLevel levelSettings, string cupId, int totalStars, int levelIndex, int highestLevel, bool isAR, System.Action<int> pressCallback)
    {
        m_levelIndex = levelIndex;
        m_number.text = (m_levelIndex + 1).ToString();

        // Levels above the highest one reached are locked, but the first level never is. With
        // highestLevel at -1, index 0 still opens.
        bool locked = levelIndex > highestLevel;
        if (m_levelIndex + 1 == 1)
        {
            locked = false;
        }

        SetLocked(locked, cupId);

        m_pressedCallback = pressCallback;

        if (m_unlockRequiredStarsText)
        {
            m_unlockRequiredStarsText.text = levelSettings.starPlayRequirement.ToString();
        }

        // Each star image shows once the saved count reaches it, so two stars enable the first two
        // images.
        int numStars = ChallengesDataManager.Instance.GetLevelStars(cupId, m_levelIndex);
    
        m_StarGroupEmpty.SetActive(!locked);
        m_starOne.enabled = numStars > 0;
        m_starTwo.enabled = numStars > 1;
        m_starThree.enabled = numStars > 2;
    }

    public void SetLocked(bool locked, string cupId)
    {
        m_locked = locked;

		// An unlocked level at or below the last viewed unlock gets the static state. A newer one
		// plays the unlock animation and records itself, so it animates only the first time.
		if (locked) 
		{
			m_uiAnimator.PlayAnimation (ANIM_LOCKED);
		} 
		else if (m_levelIndex <= DravoviaSaveManager.Instance.GetLastViewedLevelUnlock(cupId)) 
		{
            m_uiAnimator.PlayAnimation(ANIM_UNLOCKED);
		} 
		else 
		{
			StartCoroutine (PlayLevelUnlockAnimAfterADelay ());
			DravoviaSaveManager.Instance.SetLastViewedLevelUnlock (cupId, m_levelIndex);
		}
    }

    public bool GetLocked()
    {
        return m_locked;
    }

    public RectTransform GetRectTransform()
    {
        return m_transform;
    }

	IEnumerator PlayLevelUnlockAnimAfterADelay()
	{
		++s_unlockedCount;
		// The delay grows with each pending unlock, so the third cell in a run waits 1.5 s.
		yield return new WaitForSeconds(DELAY_BEFORE_UNLOCKED_ANIM * s_unlockedCount);

        AudioManager.Instance.PlayOneShot(SFX_LEVEL_UNLOCKED, (int)AudioManager.StandardChannels.VoiceOver, 1.0f);

		m_uiAnimator.PlayAnimation (ANIM_LEVELUNLOCK);
	}

    public void OnPress()
    {
        if (!m_locked)
        {
            AudioManager.Instance.PlayOneShot(SFX_LEVEL_SELECTED, (int)AudioManager.StandardChannels.VoiceOver, 1.0f);
            m_pressedCallback(m_levelIndex);
        }
    }
}
