/// <summary>
/// The game's own products that the shop code looks for by client id; a game subclasses it.
/// </summary>
public class Products
{
    /// <summary>The client id of the product that removes the ads, or null when there is none.</summary>
    public virtual string GetNoAdsProduct()
    {
        return null;
    }
}
