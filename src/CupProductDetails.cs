/*
 * Asset data for a cup product: a flag, a name key and sprites.
 */
using UnityEngine;

[CreateAssetMenu()]
public class CupProductDetails : ScriptableObject
{
    public bool isProduct = false;

    public string productNameKey;

    public Sprite productSprite;

    public Sprite iconSprite;
}
