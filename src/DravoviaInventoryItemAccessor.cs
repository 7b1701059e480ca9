/*
 * Inventory item asset holding one theme GameObject, created from the editor menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Inventory/Dravovia Item")]
public class DravoviaInventoryItemAccessor : InventoryItemAccessor
{
    public GameObject themeItem;
}
