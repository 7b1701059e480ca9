using Evrario;

namespace EvrarioObjects
{
    /// <summary>
    /// A thing the player can own (a cup, a theme, no-ads), in a category, a group and a rarity.
    /// </summary>
    public class InventoryItem : ServerObjectDocument
    {
        public string code;
        public string clientID;
        public string categoryID;
        public string groupId;
        public string itemRarityID;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("code", () => code);
            AddMapping("client_id", () => clientID);
            AddMapping("category_id", () => categoryID);
            AddMapping("group_id", () => groupId);
            AddMapping("item_rarity_id", () => itemRarityID);
        }
    }
}
