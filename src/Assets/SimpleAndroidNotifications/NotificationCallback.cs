/*
 * Holds the id and the custom data string of a tapped notification in two public fields.
 */
namespace Assets.SimpleAndroidNotifications
{
    public class NotificationCallback
    {
        /// <summary>
        /// The notification id.
        /// </summary>
        public int Id;

        /// <summary>
        /// The custom data.
        /// </summary>
        public string Data;
    }
}
