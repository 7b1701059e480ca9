/*
 * Inventory item asset holding an array of block GameObjects, created from the editor menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Inventory/Dravovia Item Block")]
public class DravoviaInventoryItemBlocks : InventoryItemAccessor
{
	public GameObject[] blockList;
}
