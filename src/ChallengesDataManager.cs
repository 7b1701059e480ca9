/*
 * Keeps per-cup level progress in memory, keyed by cup identifier, and relays it to
 * AdventureProgressServer, which answers through GotAdventureProgress. On Init every cup from
 * LevelManager, for both flag values, gets an empty placeholder record before its server data is
 * requested. The server cache is then written out and LegacySaveSystem is touched; its Init can
 * read and write stars through this manager, so m_progress must already be filled by then. Writers
 * such as SetLevelStars change the in-memory record and then push it with SaveProgress.
 * Cross-promotion location labels are declared alongside.
 */
using DravoviaServerObjects;
using System;
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

public static class CrossPromotionLocations
{
    public static string AMBIENT = "Ambient";
    public static string INTERSTITIAL = "Interstitial";
    public static string BANNER = "Banner";
    public static string BOOT_INTERS = "Boot";
    public static string FEATURED = "Feature";
    public static string SETTINGS = "Settings Popup";
}

public class ChallengesDataManager : MonoSingleton<ChallengesDataManager>, 
	AdventureProgressServer.IDelegate
{
	/// <summary>
	/// Filled with placeholders by CheckConsistency and replaced record by record in
	/// GotAdventureProgress.
	/// </summary>
	private Dictionary<string, AdventureProgress> m_progress;
	private AdventureProgressServer m_server;

    protected override void Init()
    {
		m_progress =  new Dictionary<string, AdventureProgress>();
		// Passing this as the delegate routes server replies into GotAdventureProgress.
		m_server = new AdventureProgressServer(this);
        GetAllProgress();
        LegacySaveSystem.Instance.Touch();
    }

    private void GetAllProgress()
    {
        GetAllProgress(LevelManager.Instance.GetCups(false));
        GetAllProgress(LevelManager.Instance.GetCups(true));
		DravoviaServer.Instance.WriteOutCache();
    }

    private void GetAllProgress(Cup[] cups)
    {
        for (int i = 0; i < cups.Length; ++i)
        {
            String cupId = cups[i].Identifier;
            // The placeholder goes in before the request, so indexer lookups on this cup work even
            // before the server answers.
            CheckConsistency(cupId);
			m_server.GetAdventureData(cupId);
		}
	}

	public void SaveProgress(string cupId)
	{
		// The indexer throws KeyNotFoundException for a cup id never registered by
		// CheckConsistency or GotAdventureProgress.
		AdventureProgress progress = m_progress[cupId];
		if (progress != null)
        {
			m_server.UpdateAdventureData(progress, cupId);
		}
    }

    public void SaveAllProgress()
    {
        Cup[] player_cups = LevelManager.Instance.GetCups(false);
        Cup[] ar_cups = LevelManager.Instance.GetCups(true);
        for (int i = 0; i < player_cups.Length; ++i)
        {
            SaveProgress(player_cups[i].Identifier);
        }
        for (int i = 0; i < ar_cups.Length; ++i)
        {
            SaveProgress(ar_cups[i].Identifier);
        }
    }

	public AdventureProgress.Progress[] GetLevelsInfo(string cupId)
    {
		return m_progress[cupId].progress;
    }

	public int GetCompletedLevelCount(string cupId)
    {
		// A null array counts as zero. Otherwise this is the array length, which includes levels
		// padded in by SetLevelStars: stars on level 4 alone give 5.
		return (m_progress[cupId].progress == null) ? 0 : m_progress[cupId].progress.Length;
    }

    private void CheckConsistency(string cupId)
    {
        if (!m_progress.ContainsKey (cupId)) {
			AdventureProgress progress = DravoviaServer.Instance.CreateServerObject<AdventureProgress> ();
			progress.cupType = cupId;
			progress.progress = new AdventureProgress.Progress[0];
			m_progress.Add (cupId, progress);
		}
    }

    public void DeleteCupProgress(string cupId)
    {
        AdventureProgress.Progress[] progress = new AdventureProgress.Progress[0];
        m_progress[cupId].progress = progress;
        SaveProgress(cupId);
    }

	public void SetLevelStars(string cupId, int level, int score, int stars, bool skippedLevel = false)
	{
		// if failed level
		AdventureProgress.Progress[] progress = m_progress [cupId].progress;
		// Unless the level was skipped, a negative level or a star count of zero or less records
		// nothing. For a level not yet reached, a per-level fail counter is raised instead: level
		// 7 with 5 entries moves the counter stored under "7" from 0 to 1.
		if (skippedLevel == false && ( level < 0 || stars <= 0))
        {
            if (level >= progress.Length)
            {
                int fails = SaveDataManager.GetInt("level_fails_", level.ToString(), 0) + 1;
                SaveDataManager.SetInt("level_fails_", level.ToString(), fails);
			}
            return;
		}
		// Grows the array to level + 1 entries, and new slots get one star and their index as id.
		// With 3 entries and level 5, slots 3, 4 and 5 are created, so the skipped levels 3 and 4
		// each count one star. The fail counter for the newly reached level is then reset.
		if (level >= progress.Length) {
			int length = progress.Length;
			int newlength = level + 1;
			AdventureProgress.Progress[] newprogress = new AdventureProgress.Progress[newlength];
			Array.Copy(progress, newprogress, length);
			for (int i = length; i < newlength; ++i) {
				newprogress[i] = new AdventureProgress.Progress ();
				newprogress[i].maxStars = 1;
				newprogress [i].levelId = i;
			}
			progress = newprogress;
			m_progress [cupId].progress = newprogress;

            SaveDataManager.SetInt("level_fails_", level.ToString(), 0);
        }
		AdventureProgress.Progress p = progress [level];
		// Keeps the higher of the stored and new values, so the high score and stars never go
		// down.
		p.highScore = score <= p.highScore ? p.highScore : score;
        p.maxStars = stars <= p.maxStars ? p.maxStars : stars;
		p.levelId = level;

        SaveProgress(cupId);
	}

	public int GetLevelStars(string cupId, int level)
	{
		// Out-of-range levels, whether negative or beyond the array, report zero instead of
		// throwing.
		if (level < 0) {
			return 0;
		}
		AdventureProgress.Progress[] progress = m_progress [cupId].progress;
		if (level >= progress.Length) {
			return 0;
		}
		return progress[level].maxStars;
	}
    
    public int GetTotalStarsInRange(string cupId, int fromLevel, int toLevel)
    {
        AdventureProgress.Progress[] progress = m_progress[cupId].progress;

        // A start index past the end gives 0, and the end index is clamped to the last entry. With
        // 4 entries, a range of 2 to 10 sums indices 2 and 3.
        if (fromLevel >= progress.Length)
        {
            return 0;
        }

        if (toLevel >= progress.Length)
            toLevel = progress.Length - 1;

        int c = 0;

        for (int i = fromLevel; i <= toLevel; i++)
        {
            c += progress[i].maxStars;
        }

        return c;
    }

    public int GetTotalStars(string cupId)
    {
        AdventureProgress.Progress[] progress = m_progress[cupId].progress;
        int c = 0;
        for (int i = 0; i < progress.Length; ++i)
        {
            c += progress[i].maxStars;
        }
        return c;
    }

    /// <summary>
    /// Swaps in a fresh record that holds only the cup id; GotAdventureProgress gives it an empty
    /// array before it is sent. DeleteCupProgress, by contrast, keeps the existing record object
    /// and only clears its array.
    /// </summary>
    public void DeleteDataForCup(string cupId)
    {
        AdventureProgress newprogress = new AdventureProgress();
        newprogress.cupType = cupId;
        GotAdventureProgress(newprogress);
        m_server.UpdateAdventureData(newprogress, cupId);
    }

    /// <summary>
    /// Server callback. A null record is ignored, and a null progress array is replaced by an empty
    /// one so Length reads stay valid; any placeholder for the cup is overwritten.
    /// </summary>
    public void GotAdventureProgress(AdventureProgress playerProgress)
    {
        if (playerProgress != null)
        {
            if (playerProgress.progress == null)
            {
                playerProgress.progress = new AdventureProgress.Progress[0];
            }

            String cup = playerProgress.cupType;

            if (m_progress.ContainsKey(cup))
            {
                m_progress[cup] = playerProgress;
            }
            else
            {
                m_progress.Add(cup, playerProgress);
            }
        }
    }

    /// <summary>
    /// Friends' progress is accepted and discarded.
    /// </summary>
    public void GotAdventureFriendsProgress(AdventureProgress playerProgress)
    {

    }
}
