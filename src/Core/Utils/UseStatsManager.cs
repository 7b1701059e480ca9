/*
 * How much the game has been used: boots (starts of the app), sessions (a boot, or a return from
 * the background), when it was first run and when this session began. Kept in the save data.
 */
namespace Core.Utils
{
    public class UseStatsManager : MonoSingleton<UseStatsManager>
    {
        private const string BOOTS = "use_stats_boots";
        private const string SESSIONS = "use_stats_sessions";
        private const string INSTALL_TIME = "use_stats_install_time";

        private long m_sessionStart;

        protected override void Init()
        {
            base.Init();
            SaveDataManager.SetInt(BOOTS, GetNumberOfBoots() + 1);
            if (SaveDataManager.GetLong(INSTALL_TIME) == 0)
                SaveDataManager.SetLong(INSTALL_TIME, Date.GetEpochTimeMills());
            StartSession();
        }

        private void OnApplicationPause(bool pause)
        {
            if (!pause)
                StartSession();
        }

        private void StartSession()
        {
            SaveDataManager.SetInt(SESSIONS, GetNumberOfSessions() + 1);
            m_sessionStart = Date.GetEpochTimeMills();
        }

        public int GetNumberOfBoots()
        {
            return SaveDataManager.GetInt(BOOTS);
        }

        public int GetNumberOfSessions()
        {
            return SaveDataManager.GetInt(SESSIONS);
        }

        public long GetTimeSinceInstallTime()
        {
            return Date.GetEpochTimeMills() - SaveDataManager.GetLong(INSTALL_TIME);
        }

        public long GetTimeSinceSessionStartTime()
        {
            return Date.GetEpochTimeMills() - m_sessionStart;
        }
    }
}
