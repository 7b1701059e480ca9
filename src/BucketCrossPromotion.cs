/*
 * Declares the storage keys for cross-promotion interstitial and banner pacing and for the saved
 * promotion, and maps each one to this bucket in the shared key-to-bucket map; the bucket is
 * excluded from cloud save, so these values are not cloud-saved.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Utils;

public class BucketCrossPromotion : BucketBase
{
    private const string BUCKET_KEY = "BUCKET_CROSS_PROMOTION";

    //used to determine if interstitial was recently shown
    public const string CROSSPROMO_BOOT_COUNTER = "interstitial_boot_counter";
    public const string CROSSPROMO_BOOT_FIRST = "interstitial_boot_first";
    /// <summary>
    /// The constant names are spelled differently from the strings they hold; the strings are the
    /// keys actually stored, so callers should always go through the constants.
    /// </summary>
    public const string INTERSTITITAL_SHOWN_TIMESTAMP = "interstitial_shown_timestamp";
    public const string INTERSTITITAL_SHOWN_THIS_SESSION = "interstitial_shown_this_session";

    //used to determine if banner was recently shown
    public const string CROSSPROMO_ADD_COUNTER = "banner_counter";
    public const string CROSSPROMO_ADD_FIRST = "banner_first";

    //used to save current promotion
    public const string PROMOTION_HASH = "CrossPromotionLocHash";
    public const string PROMOTION_INDEX = "CrossPromotionLocIndex";
    public const string PROMOTION_DAY = "CrossPromotionLocDay";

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

        // Each of the nine keys is added with Dictionary.Add, which throws if another bucket
        // already registered the same string.
        keyBucketDict.Add(CROSSPROMO_BOOT_COUNTER, this);
        keyBucketDict.Add(CROSSPROMO_BOOT_FIRST, this);
        keyBucketDict.Add(INTERSTITITAL_SHOWN_TIMESTAMP, this);
        keyBucketDict.Add(INTERSTITITAL_SHOWN_THIS_SESSION, this);

        keyBucketDict.Add(CROSSPROMO_ADD_FIRST, this);
        keyBucketDict.Add(CROSSPROMO_ADD_COUNTER, this);

        keyBucketDict.Add(PROMOTION_HASH, this);
        keyBucketDict.Add(PROMOTION_INDEX, this);
        keyBucketDict.Add(PROMOTION_DAY, this);
    }

    #endregion
}
