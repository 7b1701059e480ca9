/*
 * Holds the special offers handed to SetSpecialOffers, downloads each offer's image into a texture
 * table keyed by the offer's objectID, and opens a popup for the first offer that may be shown at
 * a named location. FindValidSpecialOfferAtLocation is the single filter behind both the query and
 * the show call. An offer passes only if the network is reachable, its product is not already
 * bought, the location matches, any image download has finished, its repeat count and cooldowns
 * allow it, and every trigger holds. Repeat and cooldown state is read from SaveDataManager per
 * offer. Until SetSpecialOffers is called the offer list is empty, so nothing can be shown.
 */
using UnityEngine;
using Application = UnityEngine.Application;
using System.Collections.Generic;
using EvrarioObjects;
using Core;
using Core.Utils;
using Evrario.Utils;

using Core.Analytics;
using Evrario.Market;

namespace Evrario.Market
{
    public class SpecialOfferManager : MonoSingleton<SpecialOfferManager>
    {
        /// <summary>
        /// Trigger conditionType strings matched by the switch in FindValidSpecialOfferAtLocation;
        /// any other value matches no case.
        /// </summary>
        private const string TRIGGER_TYPE_SESSION_COUNT = "session_count";
        private const string TRIGGER_TYPE_BOOT_COUNT = "boot_count";
        private const string TRIGGER_TYPE_TIME_SINCE_INSTALL = "time_since_install";
        private const string TRIGGER_TYPE_TIME_SINCE_SESSION_START = "time_since_session_start";
        private const string TRIGGER_TYPE_TIME_SINCE_LAST_OFFER = "time_since_last_offer";

        private const string PREFAB_PATH = "Prefabs/Popups/SpecialOfferPopup";

        /// <summary>
        /// Values stored in DB
        /// </summary>
        //This is the current amount of times a specific banner has been shown
        private const string SAVE_KEY_REPEAT_SHOWN_COUNT = "repeat_shown_count";
        //Stores the last time the offer was shown
        private const string SAVE_KEY_REPEAT_LAST_SHOWN_TIME = "repeat_cooldown_last_shown_time";
        /// <summary>
        /// Boot count stored for an offer when it was last shown; it is subtracted from the current
        /// boot count to get boots since then.
        /// </summary>
        private const string SAVE_KEY_COOLDOWN_BOOTS_AT_LAST_SHOWN = "repeat_cooldown_boots_at_last_shown";
        private const string SAVE_KEY_COOLDOWN_SESSIONS_AT_LAST_SHOWN = "repeat_cooldown_sessions_at_last_shown";
        /// <summary>
        /// Read without an offer ID, so unlike the keys above it is one value shared by all offers.
        /// </summary>
        private const string SAVE_KEY_LAST_OFFER_TIME = "last_offer_time";


        /// <summary>
        /// List order matters, because FindValidSpecialOfferAtLocation returns the first offer that
        /// passes.
        /// </summary>
        private List<ProductSpecialOffer> m_specialOffers = new List<ProductSpecialOffer>();
        /// <summary>
        /// An entry appears only once a download has finished. A failed download stores null so the
        /// offer is not held back forever; a missing key means the image is still loading and the
        /// offer is skipped.
        /// </summary>
        private Dictionary<string, Texture2D> m_specialOfferTextures = new Dictionary<string, Texture2D>();

        /// <summary>
        /// Keeps the caller's list reference rather than a copy and starts downloads. Textures from
        /// earlier lists stay in the table, so an offer with a reused objectID gets its image
        /// replaced.
        /// </summary>
        public void SetSpecialOffers(List<ProductSpecialOffer> specials)
        {
            m_specialOffers = specials;

            LoadImages();
        }

        private void LoadImages()
        {
            //Load special offer images
            foreach (var so in m_specialOffers)
            {
                // Offers without an image URL need no download and pass the image check in
                // FindValidSpecialOfferAtLocation.
                if(string.IsNullOrEmpty(so.imageURL))
                    continue;

                LoadImage(so);
            }
        }
        
        /// <summary>
        /// Overwrites rather than calling Add for an existing key, because Dictionary.Add throws on
        /// a duplicate, as happens when the same offer is loaded a second time.
        /// </summary>
        private void AddImageForID(string id, Texture2D texture)
        {
            if (m_specialOfferTextures.ContainsKey(id))
            {
                m_specialOfferTextures[id] = texture;
            }
            else
            {
                m_specialOfferTextures.Add(id, texture);
            }
        }

        private void LoadImage(ProductSpecialOffer specialOffer)
        {
            // The stored imageURL is a path relative to the image domain, joined with a single
            // slash.
            string imageUrl = Evrario.CloudDomains.Img + "/" + specialOffer.imageURL;

            // 3 * 24 * 60 = 4320 minutes, three days.
            int cacheMinutes = 3 * 24 * 60;
            // Each callback captures this call's specialOffer, so a result is filed under the
            // right objectID even when several downloads finish out of order.
            WebImage.Request(imageUrl, (WebImage.ServerImage downloadedImage) =>
            {
                AddImageForID(specialOffer.objectID, downloadedImage.texture);
            },
            (reason) =>
            {
                //failed to get image
                //fail silently and just show no image
                AddImageForID(specialOffer.objectID, null);
            },
            null,
            GetInstanceID().ToString(),
            cacheMinutes);
        }

        protected override void Init(){ }

        /// <summary>
        /// Runs the same search as TryShowSpecialOfferAtLocation without opening anything, and
        /// returns false whenever any popup is already open.
        /// </summary>
        public bool CanShowSpecialOfferAtLocation(string location)
        {
            if (!PopupBase.IsTherePopupActive())
            {
                ProductSpecialOffer so = FindValidSpecialOfferAtLocation(location);
                return (so != null);
            }

            return false;
        }

        /// <summary>
        /// allowOverOtherPopup skips the open-popup check. Returns true only when a popup was
        /// actually opened.
        /// </summary>
        public bool TryShowSpecialOfferAtLocation(string location, bool allowOverOtherPopup = false)
        {
            if (!PopupBase.IsTherePopupActive() || allowOverOtherPopup)
            {
                ProductSpecialOffer so = FindValidSpecialOfferAtLocation(location);
                if (so != null)
                {
                    Texture2D texture = null;
                    // Takes a texture only when the offer has an image URL and a table entry;
                    // after a failed download that entry is null, so the popup is initialised
                    // without an image.
                    if (!(string.IsNullOrEmpty(so.imageURL) || !m_specialOfferTextures.ContainsKey(so.objectID)))
                    {
                        texture = m_specialOfferTextures[so.objectID];
                    }

                    // ShowPopup's result is initialised at once with the chosen offer; PopupClosed
                    // is the close callback and does nothing with the action.
                    PopupBase.ShowPopup<SpecialOfferPopup>(PREFAB_PATH, PopupClosed).Initialise(so, texture);
                    return true;
                }
            }

            return false;
        }

        private void PopupClosed(int action)
        {
        }
        
        /// <summary>
        /// Returns the first offer, in list order, that passes every check below, or null when
        /// offline or when none pass. Offers that fail a check are skipped and the loop moves on.
        /// An offer whose image URL is set but has no texture entry yet is skipped until its
        /// download finishes.
        /// </summary>
        ProductSpecialOffer FindValidSpecialOfferAtLocation(string location)
        {
            bool networkReachable = Application.internetReachability != NetworkReachability.NotReachable;
            if (networkReachable)
            {
                foreach (ProductSpecialOffer specialOffer in m_specialOffers)
                {
                    ///Has the user bought it already lets continue the loop
                    bool isPurchased = false;
                    // A purchase of the old product counts as bought and skips the check on the
                    // current product code.
                    if (!string.IsNullOrEmpty(specialOffer.oldProductCode))
                    {
                        //This is an old product code but if it was bought we want to stop showing this offer
                        EvrarioObjects.Product oldProduct = ProductManager.Instance.GetProduct(specialOffer.oldProductCode);
                        // A code that ProductManager does not know counts as not bought.
                        if (oldProduct != null)
                        {
                            isPurchased = InventoryItemManager.Instance.HasPurchasedProduct(oldProduct);
                        }
                    }
                    if (!isPurchased && !string.IsNullOrEmpty(specialOffer.productCode))
                    {
                        //Normal product code 
                        EvrarioObjects.Product product = ProductManager.Instance.GetProduct(specialOffer.productCode);
                        if (product != null)
                        {
                            isPurchased = InventoryItemManager.Instance.HasPurchasedProduct(product);
                        }
                    }
                    
                    if (isPurchased)
                        continue;
                    
                    //Are we allowed to Show at this Location, if no locations supplied it can show anywhere
                    bool isLocationValid = (specialOffer.locations != null && specialOffer.locations.Length > 0);
                    if (isLocationValid)
                    {
                        isLocationValid = false;
                        foreach (string l in specialOffer.locations)
                        {
                            if (location == l)
                            {
                                isLocationValid = true;
                                break;
                            }
                        }
                        if (!isLocationValid)
                            continue;
                    }
                    //Does the Images need to be loaded yet
                    if (!(string.IsNullOrEmpty(specialOffer.imageURL) || m_specialOfferTextures.ContainsKey(specialOffer.objectID)))
                        continue;

                    //Check the repeat offer display and the repeat count as well as any cooldown times
                    int shownCount = SaveDataManager.GetInt(SAVE_KEY_REPEAT_SHOWN_COUNT, specialOffer.objectID);
                    // -1 means no limit. Otherwise the offer passes while shownCount is at most
                    // repeatCount; with repeatCount 2 it passes at counts 0, 1 and 2.
                    if (specialOffer.repeatCount == -1 || specialOffer.repeatCount >= shownCount)
                    {
                        // An offer never shown skips all three cooldowns.
                        bool isRepeatValid = (shownCount == 0);
                        if (!isRepeatValid)
                        {
                            // Both sides are epoch milliseconds, so cooldownTimer is in
                            // milliseconds. Example: last shown at 1,000,000 and now 1,600,000
                            // gives 600,000, which passes a cooldownTimer of 300,000.
                            long timeSinceLastShown = Date.GetEpochTimeMills() - SaveDataManager.GetLong(SAVE_KEY_REPEAT_LAST_SHOWN_TIME, specialOffer.objectID);
                            if (timeSinceLastShown >= specialOffer.cooldownTimer)
                            {
                                // The cooldowns are nested, so time, boots and sessions must all
                                // have passed. Example: 12 boots now and 10 stored gives 2, which
                                // fails a cooldownBoots of 3.
                                int numberOfBootsSinceLastShown = UseStatsManager.Instance.GetNumberOfBoots() - SaveDataManager.GetInt(SAVE_KEY_COOLDOWN_BOOTS_AT_LAST_SHOWN, specialOffer.objectID);
                                if (numberOfBootsSinceLastShown >= specialOffer.cooldownBoots)
                                {
                                    int numberOfSessionsSinceLastShown = UseStatsManager.Instance.GetNumberOfSessions() - SaveDataManager.GetInt(SAVE_KEY_COOLDOWN_SESSIONS_AT_LAST_SHOWN, specialOffer.objectID);
                                    if (numberOfSessionsSinceLastShown >= specialOffer.cooldownSessions)
                                    {
                                        isRepeatValid = true;
                                    }
                                }
                            }
                        }

                        if (isRepeatValid)
                        {
                            //TRIGGERS
                            bool triggerValid = false;
                            // triggerValid starts false, so an offer with an empty trigger list
                            // never passes.
                            foreach (var trigger in specialOffer.triggers)
                            {
                                // An empty or unknown conditionType leaves triggerValid as the
                                // previous trigger set it, so as the first trigger it fails the
                                // offer.
                                if (!string.IsNullOrEmpty(trigger.conditionType))
                                {
                                    switch (trigger.conditionType)
                                    {
                                        case TRIGGER_TYPE_BOOT_COUNT:
                                            {
                                                int bootCount = UseStatsManager.Instance.GetNumberOfBoots();
                                                
                                                triggerValid = (bootCount >= trigger.value);
                                                break;
                                            }
                                        case TRIGGER_TYPE_SESSION_COUNT:
                                            {
                                                int sessionCount = UseStatsManager.Instance.GetNumberOfSessions();
                                                
                                                triggerValid = (sessionCount >= trigger.value);
                                                break;
                                            }
                                        case TRIGGER_TYPE_TIME_SINCE_INSTALL:
                                            {
                                                long timeSinceInstallTime = UseStatsManager.Instance.GetTimeSinceInstallTime();

                                                triggerValid = (timeSinceInstallTime >= trigger.value);
                                                break;
                                            }
                                        case TRIGGER_TYPE_TIME_SINCE_LAST_OFFER:
                                            {
                                                // Measures the time since the shared last-offer
                                                // timestamp, in epoch milliseconds, not the time
                                                // since this offer was shown.
                                                long timeSinceCurrentOfferShown = Date.GetEpochTimeMills() - SaveDataManager.GetLong(SAVE_KEY_LAST_OFFER_TIME);

                                                triggerValid = (timeSinceCurrentOfferShown >= trigger.value);
                                                break;
                                            }
                                        case TRIGGER_TYPE_TIME_SINCE_SESSION_START:
                                            {
                                                long timeSinceSessionStart = UseStatsManager.Instance.GetTimeSinceSessionStartTime();
                                                
                                                triggerValid = (timeSinceSessionStart >= trigger.value);
                                                break;
                                            }
                                    }
                                }
                                // All triggers must hold; the first that fails ends the loop and
                                // the offer is passed over.
                                if (!triggerValid)
                                    break;
                            }
                            if (triggerValid)
                                return specialOffer;
                        }
                    }
                }
            }
            return null;
        }
    }
}
