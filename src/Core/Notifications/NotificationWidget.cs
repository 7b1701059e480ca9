/*
 * The badge on a cell or button: it shows while one of its notifications is new, that is, added
 * through NotificationEvents and not yet cleared at its location.
 */
using UnityEngine;

namespace Core.Notifications
{
    public class NotificationWidget : MonoBehaviour
    {
        [SerializeField] private GameObject m_badge;

        /// <summary>
        /// This starts empty so the handlers do nothing if an event arrives before Configure is
        /// called.
        /// </summary>
        private Notification[] m_notifications = new Notification[0];

        /// <summary>
        /// The caller decides the badge's first state, and the array replaces any earlier
        /// notifications.
        /// </summary>
        public void Configure(Notification[] notifications, bool show)
        {
            m_notifications = notifications;
            m_badge.SetActive(show);
        }

        /// <summary>
        /// The widget listens only while it is enabled, so events sent while it is inactive are
        /// missed and the badge keeps the state it was given last.
        /// </summary>
        private void OnEnable()
        {
            NotificationEvents.AddLocalNotification += HandleAddLocalNotification;
            NotificationEvents.ClearNotificationsLocation += HandleClearNotificationsLocation;
        }

        private void OnDisable()
        {
            NotificationEvents.AddLocalNotification -= HandleAddLocalNotification;
            NotificationEvents.ClearNotificationsLocation -= HandleClearNotificationsLocation;
        }

        private void HandleAddLocalNotification(string item, string location)
        {
            foreach (Notification notification in m_notifications)
            {
                // Both the item and the location must match, and a single matching notification is
                // enough to turn the badge on.
                if (notification.itemId == item && notification.location == location)
                    m_badge.SetActive(true);
            }
        }

        private void HandleClearNotificationsLocation(string location)
        {
            foreach (Notification notification in m_notifications)
            {
                // One notification at the cleared location hides the badge, even if others at
                // other locations are still new.
                if (notification.location == location)
                    m_badge.SetActive(false);
            }
        }
    }
}
