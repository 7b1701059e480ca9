/*
 * Three static events whose subscriber lists are the only state; each Send method invokes its
 * event synchronously, so every handler runs before Send returns.
 */
using System;

namespace Core.Events
{
	public class XPSystemEvents
	{
		/// <summary>
		/// Parameterless, so LevelUp subscribers receive no level data from the event.
		/// </summary>
		public delegate void LevelUpEventDelegate();

		public static event Action<int> XPUpdated;

		public static void SendXPEarnedEvent(int xp)
		{
			if (XPSystemEvents.XPUpdated != null)
			{
				XPSystemEvents.XPUpdated(xp);
			}
		}

		public static event XPSystemEvents.LevelUpEventDelegate LevelUp;

		public static void SendLevelUpEvent()
		{
			if (XPSystemEvents.LevelUp != null)
			{
				XPSystemEvents.LevelUp();
			}
		}

		public static event Action<bool> DoubleXPLevelUp;

		public static void SendDoubleXPLevelUp(bool flash)
		{
			if (XPSystemEvents.DoubleXPLevelUp != null)
			{
				XPSystemEvents.DoubleXPLevelUp(flash);
			}
		}
	}
}
