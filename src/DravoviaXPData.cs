/*
 * Grants experience for a level only for balls beyond the highest count already rewarded for that
 * cup and level. Records are a list of cup/level entries serialised to JSON under one save key.
 * Init builds an empty record and loads it, and every XPToGive call rewrites the stored JSON.
 */
using System.Collections.Generic;
using UnityEngine;
using Evrario.Utils;
using Core.Utils;

public class DravoviaXPData : MonoSingleton<DravoviaXPData>
{
    /// <summary>
    /// Because SaveData has no initialiser, m_data is null until loading fills it or XPToGive
    /// creates it.
    /// </summary>
    SaveData m_saveData;

    [System.Serializable]
    public class SaveData
    {
        public List<XPData> m_data;
    }
    [System.Serializable]
    public class XPData
    {
        public string cupID;
        public int levelNumber;
        public int xpGiven;
    }
    protected override void Init()
    {
        m_saveData = new SaveData();
        Load();
    }

    void Save()
    {
        string saveString = JsonUtility.ToJson(m_saveData);
        SaveDataManager.SetString("xp_data", saveString);
    }

    void Load()
    {
        string saveString = SaveDataManager.GetString("xp_data", string.Empty);
        if (!string.IsNullOrEmpty(saveString))
        {
            // Fills the existing object in place. With no saved string, the record stays as
            // constructed.
            JsonUtility.FromJsonOverwrite(saveString, m_saveData);
        }
    }
   
    public int XPToGive(string cupID, int levelNumber,int ballCount)
    {
        int xp = 0;

        if (m_saveData.m_data != null)
        {
            bool findData = false;
            for (int i = 0; i < m_saveData.m_data.Count; i++)
            {
                if (m_saveData.m_data[i].cupID == cupID && m_saveData.m_data[i].levelNumber == levelNumber)
                {
                    findData = true;
                    // For example, a stored xpGiven of 3 with ballCount 5 gives 2 XP and raises
                    // the stored value to 5, while ballCount 2 gives 0 and keeps 3.
                    int  possibleXP = ballCount - m_saveData.m_data[i].xpGiven;
                    if (possibleXP < 0)
                    {
                        possibleXP = 0;
                    }

                    if (ballCount > m_saveData.m_data[i].xpGiven)
                    {
                        m_saveData.m_data[i].xpGiven = ballCount;
                    }
                    xp = possibleXP;
                }
            }
           
            // The first completion of a cup/level pair grants the full ball count and records it
            // as already rewarded.
            if (!findData)
            {
                m_saveData.m_data.Add(CreateDataEntry(cupID, levelNumber, ballCount));
                xp = ballCount;

            }
        }
        else
        {
            m_saveData.m_data = new List<XPData>();
            m_saveData.m_data.Add(CreateDataEntry(cupID, levelNumber, ballCount));
            xp = ballCount;
        }
        // The record is saved even when no XP is granted.
        Save();
        return xp;
    }

    XPData CreateDataEntry(string cupID,int levelNumber,int ballCount)
    {
        XPData entry = new XPData();
        entry.cupID = cupID;
        entry.levelNumber = levelNumber;
        entry.xpGiven = ballCount;
        return entry;
    }
}
