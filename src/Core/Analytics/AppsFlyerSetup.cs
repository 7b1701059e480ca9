/*
 * The install-attribution service's side of the game: it reports purchases with their price.
 * Each report is written to the log on the APPS_FLYER channel.
 */
using Core.Debugging;
using Core.Utils;

namespace Core.Analytics
{
    public class AppsFlyerSetup : MonoSingleton<AppsFlyerSetup>
    {
        public void ProductPurchased(decimal price, string currency, string name)
        {
            Debugger.Log("Purchase of " + name + ": " + price + " " + currency, Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.APPS_FLYER);
        }
    }
}
