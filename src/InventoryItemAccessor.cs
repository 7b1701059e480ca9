using UnityEngine;
using Core.Localisation;

/// <summary>
/// Asset holding one cosmetic item's display data, looked up by clientID; isDefault marks its
/// category's fallback item.
/// </summary>
public abstract class InventoryItemAccessor : ScriptableObject
{
	public string clientID;
    public string category;
	public string localisationKey;
    public string categoryLocalisationKey;
    public string description;
    public Sprite displayImage;
    public bool isDefault;
}
