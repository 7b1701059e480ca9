/*
 * App-wide static events; each Send method invokes its event synchronously when it has
 * subscribers.
 */
using System;

namespace Core.Events
{
	public class GeneralEvents
	{
		/// <summary>
		/// The device back button (Escape), sent by the bootstrap each frame it is pressed.
		/// </summary>
		public static event Action SystemBackPressed;

		public static void SendSystemBackPressedEvent()
		{
			if (GeneralEvents.SystemBackPressed != null)
			{
				GeneralEvents.SystemBackPressed();
			}
		}
	}
}
