/*
 * Provides app-wide static events plus one raise method per event that passes its arguments on to
 * every subscriber. Each raise method first checks that the event has at least one handler, and
 * only then logs through Debugger.Log and invokes the handlers. Raising an event with no
 * subscribers therefore does nothing, not even logging. Because the events are static, subscribers
 * stay referenced until they unsubscribe.
 */
using Core.Debugging;

namespace Core.Notifications
{
    /// <summary>
    /// Instances hold no state, because every event and raise method is static and shared across
    /// the app.
    /// </summary>
    public class NotificationEvents
    {
        public delegate void UnseenMessagesDelegate(string location, int num);
        public delegate void GotNotificationsDelegate();
        public delegate void RefreshingNotificationsDelegate();
        public delegate void AddLocalNotificationDelegate(string item, string location);
        public delegate void ClearNotificationsLocationDelegate(string location);

        #region Event Handlers
        //Subscribe For Recieving Notifications Events
        public static event UnseenMessagesDelegate SendUnseenMessages;
        public static event GotNotificationsDelegate GotNotifications;
        public static event RefreshingNotificationsDelegate RefreshingNotifications;
        public static event AddLocalNotificationDelegate AddLocalNotification;
        public static event ClearNotificationsLocationDelegate ClearNotificationsLocation;

        public static void SendUnseenMessagesEvent(string location, int num)
        {
            // Handlers run synchronously in subscription order, so an exception thrown by one
            // skips the remaining handlers and reaches the caller.
            if (SendUnseenMessages != null)
            {
                // For location "shop" and num 3, this logs "Event Unseen Messages Sent shop, 3".
                Debugger.Log("Event Unseen Messages Sent " + location + ", " + num, Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.NOTIFICATIONS);
                SendUnseenMessages(location, num);
            }
        }

        public static void SendGotNotificationsEvent()
        {
            if (GotNotifications != null)
            {
                Debugger.Log("Got notifications", Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.NOTIFICATIONS);
                GotNotifications();
            }
        }

        public static void RefreshingNotificationsEvent()
        {
            if (RefreshingNotifications != null)
            {
                Debugger.Log("Refreshing notifications", Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.NOTIFICATIONS);
                RefreshingNotifications();
            }
        }

        public static void SendAddLocalNotificationEvent(string item, string location)
        {
            if (AddLocalNotification != null)
            {
                // Unlike the unseen-messages log, this message leaves out the item and location.
                Debugger.Log("AddLocalNotification", Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.NOTIFICATIONS);
                AddLocalNotification(item, location);
            }
        }

        public static void SendClearNotificationsLocationDelegateEvent(string location)
        {
            if (ClearNotificationsLocation != null)
            {
                Debugger.Log("SendClearNotificationsLocationDelegateEvent", Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.NOTIFICATIONS);
                ClearNotificationsLocation(location);
            }
        }


        #endregion
    }
}
