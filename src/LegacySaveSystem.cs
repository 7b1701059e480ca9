/*
 * Migrates an older JSON save into the current systems once. Init checks a migrated flag; if it is
 * unset and a stored save string exists, the string is parsed into SaveData and merged, then
 * ChallengesDataManager pushes every cup's progress to the server. The flag is set and a save
 * forced even when no old data exists, so the work runs at most once while that flag persists.
 * Merging keeps the better of old and current values for endless high scores and level stars,
 * restores the active cups, and carries over the login flag.
 */
using Core.Utils;
using System;
using UnityEngine;

public class LegacySaveSystem : MonoSingleton<LegacySaveSystem>
{
    private const string KEY_SAVE = "save_data";
    private const string KEY_SAVE_MIGRATED = "save_data_migrated";

    /// <summary>
    /// The old save stored levels as flat arrays of fixed-size blocks, 133 per regular cup and 20
    /// per ar cup.
    /// </summary>
    private const int OLD_LEVEL_NUMBER = 133;
    private const int OLD_AR_LEVEL_NUMBER = 20;

    [Serializable]
    private class SaveData
    {
        [Serializable]
        public class LevelData
        {
            public int stars;
            public bool viewedUnlocked;
        }

        [Serializable]
        public class EndlessCup
        {
            public int highscore;
        }

        public LevelData[] levelData;
        public LevelData[] arLevelData;
        public EndlessCup[] endlessCupData;

        public int challengesCup;
        public int arCup;
        public int endlessCup;

        public bool facebookLoggedIn;
    }

    private SaveData m_saveData;

    private string[] m_arMigration = { "ar_regular" };

    /// <summary>
    /// Array position matches the old data: endlessCupData[i] and block i of levelData belong to
    /// s_migration[i], and saved cup indices are looked up here.
    /// </summary>
    private static string[] s_migration = {
                "regular",
                "beginner",
                "decagon",
                "slim_jim",
                "star",
                "circular",
                "duo_decagon",
                "hexagon"
            };

    protected override void Init()
    {
        bool migrated = SaveDataManager.GetBool(KEY_SAVE_MIGRATED, false);
        if (!migrated)
        {
            string saveData = SaveDataManager.GetString(KEY_SAVE, string.Empty);
            if (!string.IsNullOrEmpty(saveData))
            {
                m_saveData = JsonUtility.FromJson<SaveData>(saveData);
                MigrateData();
                ChallengesDataManager.Instance.SaveAllProgress();
            }
            SaveDataManager.SetBool(KEY_SAVE_MIGRATED, true);
            DravoviaSaveManager.Instance.Save(true);
        }
    }

    private void Save()
    {
        string saveData = JsonUtility.ToJson(m_saveData);
        SaveDataManager.SetString(KEY_SAVE, saveData);
    }

    private void MigrateData()
    {
        for (int i = 0; i < s_migration.Length; ++i)
        {
            string cupId = s_migration[i];
            int oldData = m_saveData.endlessCupData[i].highscore;
            int newData = DravoviaSaveManager.Instance.GetEndlessScore(cupId);
            // The larger score wins: an old 1200 against a current 900 keeps 1200.
            int highscore = (oldData <= newData ? newData : oldData);
            DravoviaSaveManager.Instance.SetEndlessScore(highscore, cupId);
        }

        // Old saves stored the active cup as an index into these arrays, so a challengesCup of 2
        // selects the third id.
        DravoviaSaveManager.Instance.SetActiveCup(true, false, m_arMigration[m_saveData.arCup]);
        DravoviaSaveManager.Instance.SetActiveCup(false, true, s_migration[m_saveData.endlessCup]);
        DravoviaSaveManager.Instance.SetActiveCup(false, false, s_migration[m_saveData.challengesCup]);

        for (int chCup = 0; chCup < s_migration.Length; ++chCup)
        {
            string cupId = s_migration[chCup];
            for (int i = 0; i < OLD_LEVEL_NUMBER; ++i)
            {
                // Flat index into the old array: cup 1, level 5 reads entry 1 * 133 + 5 = 138.
                SaveData.LevelData levelData = m_saveData.levelData[chCup * OLD_LEVEL_NUMBER + i];
                int oldData = levelData.stars;
                int newData = ChallengesDataManager.Instance.GetLevelStars(cupId, i);
                // Stars are only ever raised. Old zeros are never above the current count, so the
                // failure branch in SetLevelStars is not reached, and a score of 0 leaves the
                // stored high score untouched.
                if (oldData > newData)
                {
                    ChallengesDataManager.Instance.SetLevelStars(cupId, i, 0, oldData);
                }
            }
        }

        for (int arCup = 0; arCup < m_arMigration.Length; ++arCup)
        {
            string cupId = m_arMigration[arCup];
            for (int i = 0; i < OLD_AR_LEVEL_NUMBER; ++i)
            {
                SaveData.LevelData levelData = m_saveData.arLevelData[arCup * OLD_AR_LEVEL_NUMBER + i];
                int oldData = levelData.stars;
                int newData = ChallengesDataManager.Instance.GetLevelStars(cupId, i);
                if (oldData > newData)
                {
                    ChallengesDataManager.Instance.SetLevelStars(cupId, i, 0, oldData);
                }
            }
        }

        // The login state is only set here, never cleared.
        if (m_saveData.facebookLoggedIn)
        {
            DravoviaSaveManager.Instance.SetFacebookLoggedIn();
        }
    }
}
