/*
 * Holds two pieces of state: a first-play-complete flag persisted in PlayerPrefs as the value 1,
 * and an FtueLevel reference kept only in memory for the running instance.
 */
using Core.Utils;
using UnityEngine;

public class FtueSystem : MonoSingleton<FtueSystem>
{
    private const string KEY_FTUE_FIRST_PLAY_COMPLETE = "ftue_first_play_complete";

    private FtueLevel m_ftueLevel;

    protected override void Init()
    {

    }

    public void SetFtueFirstPlayComplete()
    {
        PlayerPrefs.SetInt(KEY_FTUE_FIRST_PLAY_COMPLETE, 1);
    }

    public bool GetFtueFirstPlayComplete()
    {
        // A missing key falls back to 0, and only exactly 1 counts as complete.
        return PlayerPrefs.GetInt(KEY_FTUE_FIRST_PLAY_COMPLETE, 0) == 1;
    }

    public void SetFtueLevel(FtueLevel level)
    {
        m_ftueLevel = level;
    }

    public FtueLevel GetFtueLevel()
    {
        return m_ftueLevel;
    }
}
