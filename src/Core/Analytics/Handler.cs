/*
 * The analytics session: Initialize starts it for the player (or for no player yet), FlushSession
 * ends it when the app goes to the background, and the player's record flag from the server says
 * whether events are recorded at all.
 */
using Core.Debugging;
using Core.Utils;

namespace Core.Analytics
{
    public static class Handler
    {
        private static string s_playerId;
        private static long s_sessionStart;

        /// <summary>False when the server says this player's events are not to be recorded.</summary>
        public static bool RecordAnalytics { get; private set; } = true;

        public static void Initialize(string playerId)
        {
            s_playerId = playerId;
            s_sessionStart = Date.GetEpochTimeMills();
            Debugger.Log("Session started for " + (playerId ?? "a new player"), Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.ANALYTICS);
        }

        public static void FlushSession()
        {
            long seconds = (Date.GetEpochTimeMills() - s_sessionStart) / 1000;
            Debugger.Log("Session of " + (s_playerId ?? "a new player") + " flushed after " + seconds + " s", Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.ANALYTICS);
            s_sessionStart = Date.GetEpochTimeMills();
        }

        public static void SetPlayerRecordEvrarioAnalytics(bool record)
        {
            RecordAnalytics = record;
        }
    }
}
