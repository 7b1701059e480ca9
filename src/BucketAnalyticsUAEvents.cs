/*
 * Registers the analytics UA-event timestamp key and six rolling-window counter keys in the shared
 * key-to-bucket map, so lookups of those keys resolve to this bucket, which is kept out of cloud
 * save.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Utils;

public class BucketAnalyticsUAEvents : BucketBase
{
    private const string BUCKET_KEY = "ANALYTICS_UA_EVENTS_PROMOTION";

    public const string ANALYTICS_UA_EVENTS_TIMESTAMPS = "analytics_UA_events_timeStamps";

    #region BucketBase methods

    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }

    public override bool GetAllowsCloudSave()
    {
        return false;
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);

        // Dictionary.Add throws on a duplicate key, so no other bucket may register any of these
        // strings in the same map.
        keyBucketDict.Add(ANALYTICS_UA_EVENTS_TIMESTAMPS, this);

        keyBucketDict.Add("_Y_SessionsIn_X_Milliseconds", this);
        keyBucketDict.Add("_Y_TimeSpentIn_X_Milliseconds", this);
        keyBucketDict.Add("_Y_AdsWatchedIn_X_Milliseconds", this);
        keyBucketDict.Add("_Y_InterAdsWatchedIn_X_Milliseconds", this);
        keyBucketDict.Add("_Y_RewardAdsWatchedIn_X_Milliseconds", this);
        keyBucketDict.Add("_Y_AdsClickedIn_X_Milliseconds", this);
    }

    #endregion
}
