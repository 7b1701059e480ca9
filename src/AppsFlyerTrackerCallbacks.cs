/*
 * Receives attribution callbacks as string arguments and acts only on conversion data: the JSON
 * payload is decoded into a Hashtable, the status read, and for non-organic installs the media
 * source and campaign are also pulled out. The resulting acquisition record goes to PlayerHandler.
 * The error, receipt validation, app-open attribution and billing callbacks have empty bodies, so
 * those events are accepted and dropped.
 */
using System.Collections;
using Core.Utils;

public class AppsFlyerTrackerCallbacks : MonoSingleton<AppsFlyerTrackerCallbacks>
{
    private static string CONVERSION_KEY_STATUS = "af_status";
	private static string CONVERSION_KEY_CAMPAIGN = "campaign";
	private static string CONVERSION_KEY_SOURCE = "media_source";
	public static string CONVERSION_STATUS_ORGANIC = "Organic";
	public static string CONVERSION_STATUS_NONORGANIC = "Non-organic";

    protected override void Init(){}

    protected override void Update(){}

    public void didReceiveConversionData(string conversionData) {
        // A null or empty payload is ignored entirely, so PlayerHandler is not called.
        if (!string.IsNullOrEmpty(conversionData)) {
            Hashtable conversion = JSON.JsonDecode(conversionData) as Hashtable;
            string org = null;
            string camp = null;
            string status = (conversion[CONVERSION_KEY_STATUS] as string);
            if(!string.IsNullOrEmpty(status))
            {
                // Organic installs leave source and campaign null, so only the status travels on.
                if(status == CONVERSION_STATUS_ORGANIC)
                {

                }
                else if(status == CONVERSION_STATUS_NONORGANIC)
                {
                    org = (conversion[CONVERSION_KEY_SOURCE] as string);
                    camp = (conversion[CONVERSION_KEY_CAMPAIGN] as string);
                }

            }

            // For a missing or unrecognised status, source and campaign stay null and the status
            // is passed exactly as read, possibly null.
            EvrarioObjects.Player.Acquisition acq = new EvrarioObjects.Player.Acquisition(){status=status, campaign=camp, source=org};
            PlayerHandler.Instance.HandleConversionData(acq);
        }
    }

    public void didReceiveConversionDataWithError(string error) {
    }

    public void didFinishValidateReceipt(string validateResult) {
    }

    public void didFinishValidateReceiptWithError(string error) {
    }

    public void onAppOpenAttribution(string validateResult) {
    }

    public void onAppOpenAttributionFailure(string error) {
    }

    public void onInAppBillingSuccess() {
    }

    public void onInAppBillingFailure(string error) {
    }
}
