/*
 * The install-attribution service's side of the game: at start it asks the SDK for the install's
 * conversion data, which the SDK sends by name to the AppsFlyerTrackerCallbacks object, and it
 * reports purchases with their price.
 */
using AppsFlyerSDK;
using Core.Utils;

namespace Core.Analytics
{
    public class AppsFlyerSetup : MonoSingleton<AppsFlyerSetup>
    {
        protected override void Init()
        {
            AppsFlyer.getConversionData(AppsFlyerTrackerCallbacks.Instance.name);
        }

        public void ProductPurchased(decimal price, string currency, string name)
        {
            AppsFlyer.trackPurchase(name, price, currency);
        }
    }
}
