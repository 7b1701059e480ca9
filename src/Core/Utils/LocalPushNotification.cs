/*
 * The game's notifications on the device, through the native notifications plugin: at start the
 * local notifications left from the last run are cancelled.
 */
using NativeNotifications;

namespace Core.Utils
{
	public static class LocalPushNotification
	{
		public static void CancelAllLocalNotifications()
		{
			NotificationCenter.CancelAll();
		}
	}
}
