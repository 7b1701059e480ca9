/*
 * Keeps the player's experience points and level, saved under the "experience" and "level" keys,
 * and picks which inventory item a level-up should unlock. Init caches the XP section of the game
 * settings, which is refreshed whenever settings update, then loads the saved values and writes
 * them straight back. GiveXP adds points without levelling; callers then run CheckLevelUp, which
 * moves up one level and zeroes XP once the next level's threshold is met. To pick an unlock, it
 * first tries the current level's override item; otherwise it draws a category weighted by its
 * configured percentage, then an unowned item weighted by its rarity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EvrarioObjects;
using Core.Utils;

namespace Core.XP
{
    public class XPManager : MonoSingleton<XPManager>
    {
        /// <summary>
        /// XP earned within the current level only; CheckLevelUp zeroes it on every level-up.
        /// </summary>
        private int m_xp;
        /// <summary>
        /// Running total for the current session; it is never saved, so it restarts at zero with
        /// each new instance.
        /// </summary>
        private int m_xpAwardedThisSession;
        /// <summary>
        /// Loaded with a default of 1 when no saved value exists.
        /// </summary>
        private int m_level;
        /// <summary>
        /// Cached copy of the XP settings; every level lookup reads it, so it must be set before
        /// any of them run.
        /// </summary>
        private EvrarioObjects.GameSettings.XPSystemSettings m_XPSettings;

        protected override void Start()
        {
            base.Start();
            Evrario.Utils.EvrarioEvents.GameSettingsUpdated += HandleRecievedGameSettings;
        }

        /// <summary>
        /// Unsubscribing keeps the static event from calling into this instance after it is
        /// destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Evrario.Utils.EvrarioEvents.GameSettingsUpdated -= HandleRecievedGameSettings;
        }

        void HandleRecievedGameSettings()
        {
            EvrarioObjects.GameSettings gameSettings = Evrario.GameSettingsManager.Instance.GetGameSettings();
            m_XPSettings = gameSettings.xpSystemSettings;
        }

        protected override void Init()
        {
            // Calling Save right after Load writes the defaults (0 XP, level 1) back on a first
            // run, so both keys exist from then on.
            HandleRecievedGameSettings();
            Load();
            Save();
        }

        public int GetXP()
        {
            return m_xp;
        }

        public int GetLevel()
        {
            return m_level;
        }

        public int GetXPAwardedThisSession()
        {
            return m_xpAwardedThisSession;
        }

        public int GiveXPThisSession(int xpToGive)
        {
            // There is no cap or sign check, so negative amounts lower the total.
            m_xpAwardedThisSession += xpToGive;

            return m_xpAwardedThisSession;
        }

        public void ClearXPThisSession()
        {
            m_xpAwardedThisSession = 0;
        }

        public void GiveXP(int xpToGive)
        {
            // Once every non-giveaway item is unlocked, XP stops accruing entirely and no event is
            // sent. Levelling is left to a separate CheckLevelUp call.
            if (!HasUnlockedAllItems())
            {
                m_xp += xpToGive;

                Core.Events.XPSystemEvents.SendXPEarnedEvent(m_xp);
                Save();
            }
        }

        public bool WillLevelUp(int xpToGive)
        {
            // GetSettingsForLevel falls back to the last configured entry, so past the final level
            // this compares against that entry's threshold. With levels 1 to 5 and m_level 5,
            // level 6 is not found and level 5's xpToComplete is used.
            var nextLevel = GetSettingsForLevel(m_level + 1);
            if (nextLevel != null && m_xp + xpToGive >= nextLevel.xpToComplete)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike GiveXP, this adds XP whatever the unlock state and sends no event, so it can
        /// carry surplus XP over after CheckLevelUp has zeroed m_xp.
        /// </summary>
        public void LeftOverXP(int xpToGive)
        {
            m_xp += xpToGive;
            Save();
        }

        private void Save()
        {
            SaveDataManager.SetInt("experience", m_xp);
            SaveDataManager.SetInt("level", m_level);
        }

        private void Load()
        {
            m_xp = SaveDataManager.GetInt("experience", 0);
            m_level = SaveDataManager.GetInt("level", 1);
        }

        private bool LevelCheck(int xpValue)
        {
            // Looks only one level ahead of the stored level, however large xpValue is.
            int level = m_level;

            var nextLevel = GetSettingsForLevel(level + 1);

            if (nextLevel != null)
            {
                if (xpValue >= nextLevel.xpToComplete)
                {
                    return true;
                }
            }
            else
            {
                nextLevel = GetSettingsForLastLevel();

                if (xpValue >= nextLevel.xpToComplete)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Scans the whole array without breaking, so if two entries share a levelNumber the later
        /// one wins. When none matches, the last array entry is returned instead.
        /// </summary>
        private EvrarioObjects.GameSettings.XPLevelSettings GetSettingsForLevel(int level)
        {
            EvrarioObjects.GameSettings.XPLevelSettings rtnValue = null;
            if (m_XPSettings.xpLevelSettings != null)
            {
                for (int i = 0; i < m_XPSettings.xpLevelSettings.Length; i++)
                {
                    if (m_XPSettings.xpLevelSettings[i].levelNumber == level)
                    {
                        rtnValue = m_XPSettings.xpLevelSettings[i];
                    }
                }
            }

            if (rtnValue == null)
            {
                rtnValue = GetSettingsForLastLevel();
            }
            return rtnValue;
        }


        /// <summary>
        /// Last by array position, not by highest levelNumber, so the order of the settings array
        /// decides which level counts as the final one.
        /// </summary>
        private EvrarioObjects.GameSettings.XPLevelSettings GetSettingsForLastLevel()
        {
            if (m_XPSettings.xpLevelSettings != null)
            {
                return m_XPSettings.xpLevelSettings[m_XPSettings.xpLevelSettings.Length - 1];
            }

            return null;
        }

        public int GetNextLevelXPForLevel()
        {
            var nextLevel = GetSettingsForLevel(m_level + 1);
            if (nextLevel == null)
            {
                nextLevel = GetSettingsForLastLevel();
            }

            return nextLevel.xpToComplete;
        }

        /// <summary>
        /// Tests xpValue, which need not be m_xp. On success any XP above the threshold is dropped
        /// and only one level is gained: at level 2 with a threshold of 100, passing 130 gives
        /// level 3 with m_xp 0.
        /// </summary>
        public bool CheckLevelUp(int xpValue)
        {
            bool levelUp = LevelCheck(xpValue);
            if (levelUp)
            {
                m_xp = 0;
                m_level++;
                Save();

                Core.Events.XPSystemEvents.SendLevelUpEvent();
            }

            return levelUp;
        }

        /// <summary>
        /// Returns null when no category of the current level still has an unowned, eligible item.
        /// On a reroll the fixed override item is skipped and only the random draw is used.
        /// </summary>
        public InventoryItem CalculateItemToUnlock(string clientIDToNotAward = "", bool wasReroll = false)
        {
            var gameSettings = Evrario.GameSettingsManager.Instance.GetGameSettings();
            var xpSettings = gameSettings.xpSystemSettings;

            // The null check reads freshly fetched settings, while GetSettingsForLevel reads the
            // cached m_XPSettings.
            if (!wasReroll && xpSettings.xpLevelSettings != null)
            {
                var currentLevel = XPManager.Instance.GetLevel();
                var xpSetting = GetSettingsForLevel(currentLevel);
                var clientOverrideID = xpSetting.unlockClientIDOverride;
                if (!string.IsNullOrEmpty(clientOverrideID))
                {
                    var itemManager = Evrario.Market.InventoryItemManager.Instance;
                    var invItem = itemManager.GetInventoryItemWithClientID(clientOverrideID);
                    // The override is returned only while the player lacks it; otherwise selection
                    // falls through to the weighted category draw.
                    if (HasUnlockedThisItem(invItem) == false)
                    {
                        return invItem;
                    }
                }
            }

            string category = GetCategoryForUnlock(clientIDToNotAward);
            // GetCategoryForUnlock returns null when nothing is left and can return an empty
            // string when all percentages are zero; both cases end here with null.
            if (!string.IsNullOrEmpty(category))
            {
                var items = GetAllNonGiveAwayItems(category);
                
                // Iterating backwards lets items be removed without skipping the element that
                // shifts into the freed index. Default items and the excluded client ID are
                // dropped, though default items already count as unlocked.
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var invItemAccessor = InventoryItemThemeManager.Instance.GetItemInformation(items[i]);
                    if (items[i].clientID == clientIDToNotAward || (invItemAccessor != null && invItemAccessor.isDefault))
                    {
                        items.Remove(items[i]);
                    }
                }

                var selectedItem = GetItemToUnlockFromList(items);

                return selectedItem;
            }

            return null;
        }

        /// <summary>
        /// Builds a cumulative-weight roulette over unowned items that have a rarity; items without
        /// one are never picked. With weights 1 and 3 the total is 4, and a draw of 2.5 passes the
        /// first running sum of 1 and stops at 4, selecting the second item. Returns null for an
        /// empty candidate list.
        /// </summary>
        private InventoryItem GetItemToUnlockFromList(List<InventoryItem> items)
        {
            List<InventoryItem> possibleItems = new List<InventoryItem>();
            float overallWeight = 0f;

            //get overall weight and get list of items that user hasnt unlocked
            for (int i = 0; i < items.Count; i++)
            {
                if (!HasUnlockedThisItem(items[i]))
                {
                    //get rarity
                    var rarity = Evrario.Market.InventoryItemManager.Instance.GetInventoryItemRarietyWithClientID(items[i].clientID);
                    if (rarity != null)
                    {
                        overallWeight += rarity.weight;
                        possibleItems.Add(items[i]);
                    }
                    else
                    {
                        continue;
                    }
                }  
            }

            EvrarioObjects.InventoryItem selectedItem = null;
            // The float overload of Random.Range includes both ends, so a draw equal to the total
            // still matches the last item.
            float chance = UnityEngine.Random.Range(0f, overallWeight);
            float percentSoFar = 0f;
            if (possibleItems.Count > 0)
            {
                for (int i = 0; i < possibleItems.Count; i++)
                {
                    var rarity = Evrario.Market.InventoryItemManager.Instance.GetInventoryItemRarietyWithClientID(possibleItems[i].clientID);

                    percentSoFar += rarity.weight;
                    if (chance <= percentSoFar)
                    {
                        // The result is fetched again by client ID rather than returning the list
                        // element itself.
                        selectedItem = Evrario.Market.InventoryItemManager.Instance.GetInventoryItemWithClientID(possibleItems[i].clientID);
                        break;
                    }
                }
            }

            return selectedItem;
        }

        /// <summary>
        /// Checks the categories of every configured level, not just the current one. Reports true
        /// when the XP settings or the level list are missing, which also stops GiveXP from adding
        /// XP.
        /// </summary>
        public bool HasUnlockedAllItems()
        {
            var gameSettings = Evrario.GameSettingsManager.Instance.GetGameSettings();
            var xpSettings = gameSettings.xpSystemSettings;

            if (xpSettings != null && xpSettings.xpLevelSettings != null)
            {
                for (int xpSettingI = 0; xpSettingI < xpSettings.xpLevelSettings.Length; xpSettingI++)
                {
                    if (xpSettings.xpLevelSettings[xpSettingI] != null && xpSettings.xpLevelSettings[xpSettingI].categoryChance != null)
                    {
                        for (int categoryChanceI = 0; categoryChanceI < xpSettings.xpLevelSettings[xpSettingI].categoryChance.Length; categoryChanceI++)
                        {
                            var category = xpSettings.xpLevelSettings[xpSettingI].categoryChance[categoryChanceI].category;
                            var items = GetAllNonGiveAwayItems(category);

                            for (int itemI = 0; itemI < items.Count; itemI++)
                            {
                                if (!HasUnlockedThisItem(items[itemI]))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Counts across the current level's categories only, so an item listed in two of them is
        /// counted twice. The flag is true when the owned quantity is zero or less, and items
        /// without theme information count as remaining.
        /// </summary>
        public int NumberOfItemsLeftToUnlock()
        {
            int numberLeft = 0;
            var currentLevel = XPManager.Instance.GetLevel();
            var xpSetting = GetSettingsForLevel(currentLevel);
            for (int categoryChanceI = 0; categoryChanceI < xpSetting.categoryChance.Length; categoryChanceI++)
            {
                var category = xpSetting.categoryChance[categoryChanceI].category;
                var items = GetAllNonGiveAwayItems(category);

                for (int itemI = 0; itemI < items.Count; itemI++)
                {
                    bool hasBeenUnlockedByUser = Evrario.Market.InventoryItemManager.Instance.GetPlayerInventoryQuantityOfInventoryItem(items[itemI]) <= 0;
                    var itemInfo = InventoryItemThemeManager.Instance.GetItemInformation(items[itemI].clientID);
                    if (hasBeenUnlockedByUser && (itemInfo == null || !itemInfo.isDefault))
                    {
                        numberLeft++;
                    }
                }
            }
            return numberLeft;
        }

        /// <summary>
        /// First gathers the distinct categories of the current level that still hold an unowned
        /// item other than the excluded client ID, then picks one weighted by its percentage.
        /// </summary>
        string GetCategoryForUnlock(string clientIDNotToUnlock = "")
        {
            List<string> possiblities = new List<string>();
            var currentLevel = XPManager.Instance.GetLevel();
            var xpSetting = GetSettingsForLevel(currentLevel);
            if (xpSetting != null)
            {
                for (int categoryChanceI = 0; categoryChanceI < xpSetting.categoryChance.Length; categoryChanceI++)
                {
                    var category = xpSetting.categoryChance[categoryChanceI].category;
                    var items = GetAllNonGiveAwayItems(category);

                    for (int itemI = 0; itemI < items.Count; itemI++)
                    {
                        if (!HasUnlockedThisItem(items[itemI]) && items[itemI].clientID != clientIDNotToUnlock)
                        {
                            if (!possiblities.Contains(xpSetting.categoryChance[categoryChanceI].category))
                            {
                                possiblities.Add(xpSetting.categoryChance[categoryChanceI].category);
                            }
                        }
                    }
                }

                //add percentages together
                if (possiblities.Count > 0)
                {
                    int totalPercent = 0;
                    for (int i = 0; i < possiblities.Count; i++)
                    {
                        totalPercent += GetPercentForCategory(possiblities[i]);
                    }

                    // The int overload excludes the upper bound, so index runs from 0 to total-1
                    // and the increment shifts it to 1 through total. With A at 30 and B at 70,
                    // index 30 picks A and 31 picks B. If every percentage is zero the index is 1,
                    // nothing matches, and the empty string is returned.
                    int index = UnityEngine.Random.Range(0, totalPercent);
                    index++;

                    //for the weight 
                    int percentSoFar = 0;
                    string retValue = string.Empty;
                    if (possiblities.Count > 0)
                    {
                        for (int i = 0; i < possiblities.Count; i++)
                        {
                            percentSoFar += GetPercentForCategory(possiblities[i]);
                            if (index <= (float)percentSoFar)
                            {
                                retValue = possiblities[i];
                                break;
                            }
                        }
                    }

                    return retValue;
                }
            }

            return null;
        }

        /// <summary>
        /// Default items always count as unlocked and items without theme information never do; any
        /// other item needs an owned quantity of at least one.
        /// </summary>
        public bool HasUnlockedThisItem(InventoryItem item)
        {
            var itemInfo = InventoryItemThemeManager.Instance.GetItemInformation(item);
            if (itemInfo != null)
            {
                if (itemInfo.isDefault)
                {
                    return true;
                }
                else
                {
                    return Evrario.Market.InventoryItemManager.Instance.GetPlayerInventoryQuantityOfInventoryItem(item) >= 1;
                }
            }

            return false;
        }

        public bool HasUnlockedThisItem(string clientID)
        {
            // A null or empty client ID is reported as not unlocked without any lookup.
            if (!string.IsNullOrEmpty(clientID))
            {
                var invItem = Evrario.Market.InventoryItemManager.Instance.GetInventoryItemWithClientID(clientID);
                var itemInfo = InventoryItemThemeManager.Instance.GetItemInformation(invItem);
                if (itemInfo != null)
                {
                    if (itemInfo.isDefault)
                    {
                        return true;
                    }
                    else
                    {
                        return Evrario.Market.InventoryItemManager.Instance.GetPlayerInventoryQuantityOfInventoryItem(invItem) >= 1;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first matching entry's percentage, or 0 when the category is not listed for
        /// the current level.
        /// </summary>
        int GetPercentForCategory(string cat)
        {
            var currentLevel = XPManager.Instance.GetLevel();
            var xpSetting = GetSettingsForLevel(currentLevel);
            if (xpSetting != null)
            {
                for (int i = 0; i < xpSetting.categoryChance.Length; i++)
                {
                    if (xpSetting.categoryChance[i].category == cat)
                    {
                        return xpSetting.categoryChance[i].percentage;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Stores level 0, whereas Load defaults a missing level to 1.
        /// </summary>
        void ResetXPAndLevelData()
        {
            m_xp = 0;
            m_level = 0;
            Save();
        }

        public void CheckLevelUpSinceReturning()
        {
            if (!HasUnlockedAllItems())
            {
                // Compares the stored XP against the next level's threshold and can raise at most
                // one level per call.
                CheckLevelUp(m_xp);
            }
        }

        /// <summary>
        /// Sets XP to the current level's xpToComplete, whereas WillLevelUp and CheckLevelUp
        /// compare against the next level's threshold.
        /// </summary>
        public void SetXPToLevelCap()
        {
            var currentLevel = XPManager.Instance.GetLevel();
            var xpSetting = GetSettingsForLevel(currentLevel);
            m_xp = xpSetting.xpToComplete;
            Save();
        }

        /// <summary>
        /// The cap here means all items are unlocked, not that a maximum level number has been
        /// reached.
        /// </summary>
        public bool HasUserHitLevelCap()
        {
            return HasUnlockedAllItems();
        }

        /// <summary>
        /// Items whose group cannot be found are kept as non-giveaway; only items whose group
        /// objectID equals the configured giveaway ID are dropped. The giveaway ID is read from
        /// game settings again for each item.
        /// </summary>
        public List<InventoryItem> GetAllNonGiveAwayItems(string category)
        {
            //get all items with this category
            var items = Evrario.Market.InventoryItemManager.Instance.GetInventoryItemsByCategory(category);
            List<InventoryItem> itemsNonGiveAway = new List<InventoryItem>();

            //remove give away items from total
            foreach (var item in items)
            {
                var group = Evrario.Market.InventoryItemManager.Instance.GetInventoryItemGroupWithGroupID(item.groupId);
                if (group != null)
                {
                    var objectID = group.objectID;
                    if (objectID != GetGiveAwayID())
                    {
                        itemsNonGiveAway.Add(item);
                    }
                }
                else
                {
                    itemsNonGiveAway.Add(item);
                }
            }

            return itemsNonGiveAway;
        }

        string GetGiveAwayID()
        {
            var gameSettings = Evrario.GameSettingsManager.Instance.GetGameSettings();
            var xpSettings = gameSettings.xpSystemSettings;
            return xpSettings.xpGiveAways.giveAwayID;
        }

        string GetRateUsGiveAwayItem()
        {
            var gameSettings = Evrario.GameSettingsManager.Instance.GetGameSettings();
            var xpSettings = gameSettings.xpSystemSettings;
            return xpSettings.xpGiveAways.rateUs;
        }

        /// <summary>
        /// Ungrouped items are left out here but included by GetAllNonGiveAwayItems, so the two
        /// lists split a category with no overlap.
        /// </summary>
        public List<InventoryItem> GetGiveAwayItems(string category)
        {
            //get all items with this category
            var items = Evrario.Market.InventoryItemManager.Instance.GetInventoryItemsByCategory(category);
            List<InventoryItem> itemsGiveAway = new List<InventoryItem>();

            //keep only give away items
            foreach (var item in items)
            {
                var group = Evrario.Market.InventoryItemManager.Instance.GetInventoryItemGroupWithGroupID(item.groupId);
                if (group != null)
                {
                    var objectID = group.objectID;
                    {
                        if (objectID == GetGiveAwayID())
                        {
                            itemsGiveAway.Add(item);
                        }
                    }
                }
            }
            return itemsGiveAway;
        }

        /// <summary>
        /// Same filter as GetGiveAwayItems, further limited to items the player has not unlocked.
        /// </summary>
        public List<InventoryItem> GetUnownedGiveAwayItems(string category)
        {
            //get all items with this category
            var items = Evrario.Market.InventoryItemManager.Instance.GetInventoryItemsByCategory(category);
            List<InventoryItem> itemsGiveAway = new List<InventoryItem>();

            //keep only give away items the user does not own
            foreach (var item in items)
            {
                var group = Evrario.Market.InventoryItemManager.Instance.GetInventoryItemGroupWithGroupID(item.groupId);
                if (group != null)
                {
                    var objectID = group.objectID;
                    {
                        if (objectID == GetGiveAwayID() && !HasUnlockedThisItem(item))
                        {
                            itemsGiveAway.Add(item);
                        }
                    }
                }
            }
            return itemsGiveAway;
        }

        /// <summary>
        /// Starts from the non-giveaway list and appends only the giveaway items already unlocked,
        /// so giveaways appear here only once owned; Contains keeps an item from being added twice.
        /// </summary>
        public List<InventoryItem> GetAvailableAndUnlockedItems(string category)
        {
            var items = GetAllNonGiveAwayItems(category);
            var giveAwayItems = GetGiveAwayItems(category);

            foreach (var item in giveAwayItems)
            {
                if (HasUnlockedThisItem(item) && !items.Contains(item))
                {
                    items.Add(item);
                }
            }

            return items;
        }

        /// <summary>
        /// The rate-us giveaway is identified by the client ID configured in the XP settings.
        /// </summary>
        public bool DoesUserHaveRateUsGiveAway()
        {
            var hasRateUsGiveAway = XPManager.Instance.HasUnlockedThisItem(GetRateUsGiveAwayItem());
            return hasRateUsGiveAway;
        }

        public InventoryItem GetRateUsGiveAway()
        {
            var invItem = Evrario.Market.InventoryItemManager.Instance.GetInventoryItemWithClientID(GetRateUsGiveAwayItem());
            return invItem;
        }

        /// <summary>
        /// Counts unowned items over each rarity name, leaving out the rate-us item; a rarity name
        /// repeated in the array counts its items again.
        /// </summary>
        public int GetNumOfItemsInRarityLeftToUnlock(string[] rarity)
        {
            int numOfItems = 0;
            for (int i = 0; i < rarity.Length; i++)
            {
                var items = Evrario.Market.InventoryItemManager.Instance.GetInventoryItemsByRarity(rarity[i]);
                foreach (var item in items)
                {
                    var hasItem = HasUnlockedThisItem(item);
                    bool isRateUs = item.clientID == GetRateUsGiveAwayItem();
                    if (!hasItem && !isRateUs)
                    {
                        numOfItems++;
                    }
                }
            }

            return numOfItems;
        }

        /// <summary>
        /// Collects unowned, non-rate-us items of the given rarities and draws one by rarity
        /// weight; returns null when none remain.
        /// </summary>
        public InventoryItem GetItemBasedOnRarity(string[] rarity)
        {
            List<InventoryItem> possibleItems = new List<InventoryItem>();

            for (int i = 0; i < rarity.Length; i++)
            {
                var items = Evrario.Market.InventoryItemManager.Instance.GetInventoryItemsByRarity(rarity[i]);
                foreach (var item in items)
                {
                    var hasItem = HasUnlockedThisItem(item);
                    bool isRateUs = item.clientID == GetRateUsGiveAwayItem();
                    if (!hasItem && !isRateUs)
                    {
                        possibleItems.Add(item);
                    }
                }
            }

            var selectedItem = GetItemToUnlockFromList(possibleItems);

            return selectedItem;
        }
    }
}
