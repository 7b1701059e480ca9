/*
 * Stand-in for the install-attribution SDK: there is no attribution service here, so every install
 * is organic; the conversion data goes, as the SDK sends it, by name to the game object that
 * receives it. Purchases reported are printed.
 */
using UnityEngine;

namespace AppsFlyerSDK
{
    public static class AppsFlyer
    {
        public static void getConversionData(string objectName)
        {
            GameObject receiver = GameObject.Find(objectName);
            if (receiver != null)
                receiver.SendMessage("didReceiveConversionData", "{\"af_status\":\"Organic\"}");
        }

        public static void trackPurchase(string name, decimal price, string currency)
        {
            Debug.Log("AppsFlyer: purchase of " + name + ": " + price + " " + currency);
        }
    }
}
