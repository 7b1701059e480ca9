/*
 * User-acquisition events for the campaigns that brought the player: once the player has played
 * SESSIONS sessions, or MINUTES minutes, within HOURS hours of the first session, the matching event
 * is sent, once. The session start times, the time played and what was sent are kept in
 * BucketAnalyticsUAEvents, on the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utils;

namespace Core.Analytics
{
	public static class AnalyticUAEvents
	{
		private const int SESSIONS = 3;
		private const int MINUTES = 30;
		private const int HOURS = 24;
		private const long WINDOW_MS = HOURS * 60 * 60 * 1000L;

		private const string SESSIONS_SENT = "_Y_SessionsIn_X_Milliseconds";
		private const string TIME_SPENT = "_Y_TimeSpentIn_X_Milliseconds";

		private static long s_timeSpentStart;

		private static List<long> SessionStarts()
		{
			string saved = SaveDataManager.GetString(BucketAnalyticsUAEvents.ANALYTICS_UA_EVENTS_TIMESTAMPS, string.Empty);
			return saved.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToList();
		}

		private static bool InWindow(long now)
		{
			List<long> starts = SessionStarts();
			return starts.Count > 0 && now - starts[0] <= WINDOW_MS;
		}

		/// <summary>A session starts: sends the sessions event once enough sessions fall in the window.</summary>
		public static void TryToSendEventYSessionsInXHours()
		{
			long now = Date.GetEpochTimeMills();
			List<long> starts = SessionStarts();
			starts.Add(now);
			SaveDataManager.SetString(BucketAnalyticsUAEvents.ANALYTICS_UA_EVENTS_TIMESTAMPS, string.Join(",", starts));

			int inWindow = starts.Count(start => start - starts[0] <= WINDOW_MS);
			if (inWindow >= SESSIONS && SaveDataManager.GetLong(SESSIONS_SENT, 0) == 0)
			{
				SaveDataManager.SetLong(SESSIONS_SENT, now);
				Dispatcher.SendEvent("ua_" + SESSIONS + "_sessions_in_" + HOURS + "_hours");
			}
		}

		public static void BeginYTimeSpentInXHours()
		{
			s_timeSpentStart = Date.GetEpochTimeMills();
		}

		/// <summary>The game goes to the background: the time played counts while in the window.</summary>
		public static void EndYTimeSpentInXHours()
		{
			long now = Date.GetEpochTimeMills();
			if (s_timeSpentStart == 0 || !InWindow(now))
				return;

			long spent = SaveDataManager.GetLong(TIME_SPENT, 0);
			long total = spent + now - s_timeSpentStart;
			s_timeSpentStart = now;
			SaveDataManager.SetLong(TIME_SPENT, total);
			if (spent < MINUTES * 60 * 1000L && total >= MINUTES * 60 * 1000L)
				Dispatcher.SendEvent("ua_" + MINUTES + "_minutes_in_" + HOURS + "_hours");
		}
	}
}
