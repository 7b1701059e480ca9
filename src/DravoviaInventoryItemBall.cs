/*
 * Inventory item asset holding an array of theme GameObjects, created from the editor menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Inventory/Dravovia Item Ball")]
public class DravoviaInventoryItemBall : InventoryItemAccessor
{
	public GameObject[] themeItemList;
}
