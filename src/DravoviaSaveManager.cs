/*
 * Extends the shared save manager with this game's keyed values: active cup ids per mode, a login
 * flag, per-cup endless high scores and last-seen unlock levels, and counts of how often the tilt
 * tutorial was shown. Per-cup values build their key from a shared prefix with the cup id appended
 * directly, so each cup gets its own entry. The game's four buckets are added after the base
 * buckets. During migration, it also turns purchase flags stored in PlayerPrefs under hashed keys
 * into inventory grants once the advertising identifier arrives.
 */
using Evrario;
using Evrario.Market;
using Evrario.Monetisation;
using Evrario.Platform;
using Evrario.Utils;
using Evrario.Competitions;
using EvrarioObjects;
using System;
using System.Security.Cryptography;
using System.Text;
using Evrario.Audio;
using Evrario.Purchasing;
using System.Linq;
using Evrario.Rendering;
using UnityEngine;
using Application = UnityEngine.Application;
using UnityEngine.Networking;

using Core.Platform.Parsing;
using Core.Utils;
using Evrario.ChatSystem;
using Core.Audio;
using Evrario.Saving;

using Facebook.Unity;

/// <summary>
/// Manages save data including that related to our game AND Evrario generic save file
/// </summary>
public class DravoviaSaveManager : EvrarioSaveDataManager {

    // ============================ STATICS ============================

    public const string INTERSTITIAL_COUNTER = "interstitial_counter";
    public const string INTERSTITITAL_FIRST = "interstitial_first";
    public const string INTERSTITIAL_BOOT_COUNTER = "interstitial_boot_counter";
    public const string INTERSTITITAL_BOOT_FIRST = "interstitial_boot_first";
    public const string FB_LAST_INFO_UPDATE_STAMP = "fb_last_info_update_stamp";
    public const string FACEBOOK_LOGIN = "facebook_login";
    public const string TIMES_BEATEN = "TIMES_BEATEN";
    public const string SESSION_CHALLENGES_PLAYED = "session_challenges_played";
    public const string ACTIVE_CUP_ENDLESS = "active_cup_endless";
    public const string ACTIVE_CUP_AR = "active_cup_ar";
    public const string ACTIVE_CUP_CHALLENGE = "active_cup_challenge";

    public const string LAST_UNLOCK_SEEN = "last_unlock_seen";
    public const string LAST_GATE_UNLOCK_SEEN = "last_gate_unlock_seen";
    public const string ENDLESS_HIGHSCORE = "endless_high_score";
    const string FTUE_SEEN_CHALLENGE = "ftue_seen_challenge";
    const string FTUE_SEEN_ENDLESS = "ftue_seen_endless";

    // =================================================================
    // PROPERTIES
    // =================================================================

    public static new DravoviaSaveManager Instance
    {
        // Resolves the shared singleton registered under SaveDataManager and returns it typed as
        // this subclass, hiding the base Instance.
        get { return MonoSingleton<SaveDataManager>.GetTypedInstance<DravoviaSaveManager>(); }
    }

    // =================================================================
    // INITIALISATION
    // =================================================================

    protected override void CreateBuckets()
    {
        // The base buckets are created first, then the game's four buckets are added with false as
        // the second argument.
        base.CreateBuckets();

        // OUR CUSTOM BUCKET CODE
        AddBucket(new BucketGameplay(), false);
        AddBucket(new BucketXpData(), false);
        AddBucket(new BucketDailyChallenges(), false);
        AddBucket(new BucketStats(), false);
    }

    // ============================ ACTIVE CUP ============================

    /// <summary>
    /// Gets the ID of the active cup for Challenge or Endless mode
    /// </summary>
    public string GetActiveCup(bool isAR, bool endless)
    {
        // AR mode maps to a single key whatever endless is, and the default depends only on AR: an
        // unset AR slot yields "ar_regular", and both non-AR slots yield "regular".
        string key = GetCupKey(isAR, endless);
        return GetString(key, (isAR) ? "ar_regular" : "regular");
    }

    public void SetActiveCup(bool isAR, bool endless, string cupId)
    {
        string key = GetCupKey(isAR, endless);

        SetString(key, cupId);
    }

    public string GetCupKey(bool isAR, bool endless)
    {
        // For example, isAR true with endless false returns the AR key, isAR false with endless
        // true returns the endless key, and both false return the challenge key.
        if (isAR)
            return ACTIVE_CUP_AR;

        return (endless) ? ACTIVE_CUP_ENDLESS : ACTIVE_CUP_CHALLENGE;
    }

    // ============================ FACEBOOK ============================

    /// <summary>
    /// Has our game logged into Facebook?
    /// </summary>
    public bool HasFacebookLoggedIn()
    {
        return GetBool(FACEBOOK_LOGIN, false);
    }

    public void SetFacebookLoggedIn()
    {
        SetBool(FACEBOOK_LOGIN, true);
    }

    // ============================ GAMEPLAY ============================

    /// <summary>
    /// Retrieves the record for endless mode highscore.
    /// </summary>
    public int GetEndlessScore(string cupId = null)
    {
        // A null cup falls back to the cup LevelManager currently reports. The key is the prefix
        // followed by the cup id, and an unset score reads as 0.
        if (cupId == null)
            cupId = LevelManager.Instance.GetCurrentCup().Identifier;

        string suffix = cupId;
        return GetInt(ENDLESS_HIGHSCORE + suffix, 0);
    }

    /// <summary>
    /// Sets the record for endless mode highscore.
    /// </summary>
    public void SetEndlessScore(int score, string cupId = null)
    {
        // The score passed in is written without comparing it to the stored value, so keeping the
        // best score is up to the caller.
        if (cupId == null)
            cupId = LevelManager.Instance.GetCurrentCup().Identifier;

        string suffix = cupId;
        SetInt(ENDLESS_HIGHSCORE + suffix, score);
    }

    public void SetLastViewedLevelUnlock(string cup, int level)
    {
        string suffix = cup;

        // The stored level only ever rises. With -1 as the unset default, level 0 is recorded on
        // the first call, and calls with 3 and then 2 leave 3.
        int current = GetInt(LAST_UNLOCK_SEEN + suffix, -1);
        if (level > current)
        {
            SetInt(LAST_UNLOCK_SEEN + suffix, level);
        }

    }

    public int GetLastViewedLevelUnlock(string cup)
    {
        string suffix = cup;
        return GetInt(LAST_UNLOCK_SEEN + suffix, -1);
    }

    public void FTUETiltViewedForEndless()
    {
        // Each call adds one to the count stored under the endless key, starting from 0.
        SetInt(FTUE_SEEN_ENDLESS, GetInt(FTUE_SEEN_ENDLESS, 0) + 1);
    }

    public void FTUETiltViewedForChallenge()
    {
        SetInt(FTUE_SEEN_CHALLENGE, GetInt(FTUE_SEEN_CHALLENGE, 0) + 1);
    }

    public bool HasViewedFtueTiltForEndless(int max)
    {
        // Returns true while the stored count is still below max. For example, a count of 2 with
        // max 3 gives true, and a count of 3 gives false.
        return GetInt(FTUE_SEEN_ENDLESS, 0) < max;
    }

    public bool HasViewedFtueTiltForChallenge(int max)
    {
        return GetInt(FTUE_SEEN_CHALLENGE, 0) < max;
    }

    // ================================================== MIGRATION ================================================


    // Copied from KSM because we can't override it since it's the last 
    // call in EvrarioSaveDataManager.Get but can override an inner call
    // to make it happen earlier
    public override void ProcessMigrationDataToMarket()
    {
        // Base migration runs first. The extra step below is asynchronous, so its work happens in
        // the callback after this method has returned.
        base.ProcessMigrationDataToMarket();

        string sAdvertisingId = "default";
        Application.RequestAdvertisingIdentifierAsync(
            (string advertisingId, bool trackingEnabled, string error) =>
            {
                sAdvertisingId = advertisingId;
                // For each of the eight product indices, the item's enum name is hashed with
                // HMAC-SHA256 keyed by the advertising id, and the Base64 digest is used as the
                // PlayerPrefs key.
                for (int i = 0; i < 8; i++)
                {
                    HMACSHA256 hmac = new HMACSHA256(Encoding.ASCII.GetBytes(advertisingId));
                    string itemKey = DravoviaProducts.GetEnumName(i);
                    string saveKey = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(itemKey)));

                    // A stored 1 marks an unmigrated purchase. One unit of the matching inventory
                    // item is granted, then the flag is reset to 0 so a later run does not grant
                    // it again.
                    if (PlayerPrefs.GetInt(saveKey, 0) == 1)
                    {
                        var item = InventoryItemManager.Instance.GetInventoryItemWithClientID(DravoviaProducts.GetProductName(i));
                        MutationHistoryManager.Instance.DoInventoryTransaction(item.code, 1);
                        PlayerPrefs.SetInt(saveKey, 0);
                    }
                }
            });
    }
}
