/*
 * Static events about full-screen ads, for the pieces that pause while an ad covers the game.
 */
using System;

namespace Core.Events
{
	public class AdEvents
	{
		public static event Action AdStartedShow;

		public static event Action AdShown;

		public static void SendAdStartedShowEvent()
		{
			if (AdEvents.AdStartedShow != null)
			{
				AdEvents.AdStartedShow();
			}
		}

		public static void SendAdShownEvent()
		{
			if (AdEvents.AdShown != null)
			{
				AdEvents.AdShown();
			}
		}
	}
}
