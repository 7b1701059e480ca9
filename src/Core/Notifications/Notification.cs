/*
 * Something new for the player to see: an item at a location of the menus (an inventory item in
 * the customise screen, for one).
 */
namespace Core.Notifications
{
    public class Notification
    {
        public string itemId;
        public string location;

        public Notification(string itemId, string location)
        {
            this.itemId = itemId;
            this.location = location;
        }
    }
}
