/*
 * Empty class, held and returned by InventoryItemManager's control methods.
 */
namespace Evrario.Market
{
    public class InventoryItems
    {
        public InventoryItems()
        {
        }
    }
}
