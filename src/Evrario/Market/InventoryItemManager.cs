/*
 * Keeps the item catalogue and the player's inventory for the market, and answers ownership and
 * quantity questions from both. A FenvaDex InventoryServer is created in Init and asked for the
 * catalogue and the inventory; it calls back into SetInventoryItems and
 * InventorySuccess/InventoryCacheSuccess. Those callbacks fill the lookup fields and the stored
 * response handler that every query reads from. Player changes trigger a fresh fetch of both.
 * Quantities and ownership add what MutationHistoryManager reports for an item code to the
 * server's cached balance, so local changes count before the server reflects them.
 */
namespace Evrario.Market
{
    using Core.Events;
    using Core.Utils;
    using EvrarioObjects;
    using FenvaDex;
    using Evrario.Utils;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class InventoryItemManager : MonoSingleton<InventoryItemManager>, FenvaDex.InventoryServer.IDelegate
    {
        /// <summary>
        /// Not read by any method here; every fetch passes 0 instead.
        /// </summary>
        private const int INVENTORY_REQUEST_CACHE_TIME = 540000;
        private FenvaDex.InventoryServer m_inventoryServer;
        private List<EvrarioObjects.InventoryItem> m_inventoryItems;
        private Dictionary<string, EvrarioObjects.InventoryItem> m_inventoryItemsByCode;
        private Dictionary<string, EvrarioObjects.InventoryGroup> m_inventoryGroups;
        private Dictionary<string, EvrarioObjects.InventoryCategory> m_inventoryCategories;
        private List<EvrarioObjects.ItemRarity> m_itemRarities;
        /// <summary>
        /// Stays null until SetInventoryItemControlOverride gives it a value, because Init never
        /// assigns it.
        /// </summary>
        private InventoryItems m_inventoryItemControl;
        private ResponseObjectHandler m_responseObjectHandler;

        public InventoryItemManager()
        {
        }

        /// <summary>
        /// Both fetches are asynchronous, so the lookup fields stay null until the server calls
        /// back. Until then, queries that guard on null return empty results, and those that do not
        /// guard must not be called.
        /// </summary>
        protected override void Init()
        {
            this.m_inventoryServer = new InventoryServer(this);
            this.m_inventoryServer.GetInventoryItems(0);
            this.m_inventoryServer.GetInventory(0);
            EvrarioEvents.NewPlayer += new EvrarioEvents.PlayerEvent(this.HandleNewPlayer);
            EvrarioEvents.PlayerSwappedAccount += new EvrarioEvents.PlayerEvent(this.HandleSwappedAccount);
        }

        /// <summary>
        /// A null argument is ignored, so the current control is kept rather than cleared.
        /// </summary>
        public void SetInventoryItemControlOverride(InventoryItems items)
        {
            if (items != null)
            {
                this.m_inventoryItemControl = items;
            }
        }

        public InventoryItems GetInventoryItemControl() => 
            this.m_inventoryItemControl;

        /// <summary>
        /// Refetches the catalogue and the inventory because the stored response belongs to the
        /// previous player.
        /// </summary>
        private void HandleNewPlayer(EvrarioObjects.Player player)
        {
            this.m_inventoryServer.GetInventoryItems(0);
            this.m_inventoryServer.GetInventory(0);
        }

        private void HandleSwappedAccount(EvrarioObjects.Player player)
        {
            this.m_inventoryServer.GetInventoryItems(0);
            this.m_inventoryServer.GetInventory(0);
        }

        /// <summary>
        /// Reads the first hit of the last inventory response and falls back to its helper object
        /// when there is no hit. Returns null before any inventory response has arrived.
        /// </summary>
        private EvrarioObjects.Inventory GetInventoryObjectFromCache()
        {
            EvrarioObjects.Inventory hitFromIndex = null;
            if (this.m_responseObjectHandler != null)
            {
                hitFromIndex = this.m_responseObjectHandler.GetHitFromIndex<EvrarioObjects.Inventory>(0);
                if (hitFromIndex == null)
                {
                    hitFromIndex = this.m_responseObjectHandler.GetHelperObject<EvrarioObjects.Inventory>();
                }
            }
            return hitFromIndex;
        }

        /// <summary>
        /// Returns true as soon as any of the product's item codes has a positive balance in either
        /// the cached inventory or MutationHistoryManager. With no cached inventory, or with an
        /// empty or null code list, the answer is false, even if local mutations exist.
        /// </summary>
        public bool HasPurchasedProduct(EvrarioObjects.Product product)
        {
            List<string> inventoryItemCodes = product.GetInventoryItemCodes();
            EvrarioObjects.Inventory inventoryObjectFromCache = this.GetInventoryObjectFromCache();
            if ((inventoryObjectFromCache != null) && ((inventoryItemCodes != null) && (inventoryItemCodes.Count > 0)))
            {
                using (List<string>.Enumerator enumerator = inventoryItemCodes.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        string itemCode = enumerator.Current;
                        if ((inventoryObjectFromCache.GetInventoryItemBalance(itemCode) > 0) || (MonoSingleton<MutationHistoryManager>.Instance.GetInventoryItemBalance(itemCode) > 0))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The category code must be a key of m_inventoryCategories, because the indexer throws
        /// KeyNotFoundException for an unknown code. Items match on the category's objectID, not
        /// its code.
        /// </summary>
        public List<EvrarioObjects.InventoryItem> GetInventoryItemsByCategory(string categoryCode)
        {
            List<EvrarioObjects.InventoryItem> items = new List<EvrarioObjects.InventoryItem>();
            if (this.m_inventoryItems != null)
            {
                EvrarioObjects.InventoryCategory category = this.m_inventoryCategories[categoryCode];
                foreach (EvrarioObjects.InventoryItem item in this.m_inventoryItems)
                {
                    if (item.categoryID == category.objectID)
                    {
                        items.Add(item);
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// The rarity code is expected to exist in m_itemRarities. If codes repeat, the loop keeps
        /// the last match, and every item with that rarity's objectID is returned.
        /// </summary>
        public List<EvrarioObjects.InventoryItem> GetInventoryItemsByRarity(string rarity)
        {
            List<EvrarioObjects.InventoryItem> items = new List<EvrarioObjects.InventoryItem>();
            if (this.m_inventoryItems != null)
            {
                EvrarioObjects.ItemRarity itemRarity = null;
                foreach (EvrarioObjects.ItemRarity candidate in this.m_itemRarities)
                {
                    if (candidate.code == rarity)
                    {
                        itemRarity = candidate;
                    }
                }
                foreach (EvrarioObjects.InventoryItem item in this.m_inventoryItems)
                {
                    if (item.itemRarityID == itemRarity.objectID)
                    {
                        items.Add(item);
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Reverse lookup from objectID to code by a full scan. The last match wins, and an empty
        /// string means no match. It needs SetInventoryItems to have run.
        /// </summary>
        public string GetCategoryCode(string categoryID)
        {
            string categoryCode = string.Empty;
            using (Dictionary<string, EvrarioObjects.InventoryCategory>.Enumerator enumerator = this.m_inventoryCategories.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    EvrarioObjects.InventoryCategory category = enumerator.Current.Value;
                    if (category.objectID == categoryID)
                    {
                        categoryCode = category.code;
                    }
                }
            }
            return categoryCode;
        }

        /// <summary>
        /// Linear scan that returns the first item whose clientID matches, or null when nothing
        /// matches or the catalogue is not loaded.
        /// </summary>
        public EvrarioObjects.InventoryItem GetInventoryItemWithClientID(string clientID)
        {
            if (this.m_inventoryItems != null)
            {
                foreach (EvrarioObjects.InventoryItem item in this.m_inventoryItems)
                {
                    if (item.clientID == clientID)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Server balance plus local mutation. For example, a cached balance of 3 and a mutation of
        /// 2 give 5. With no cached inventory or no balance entry, the result is the mutation
        /// alone.
        /// </summary>
        public int GetPlayerInventoryQuantityOfInventoryItem(EvrarioObjects.InventoryItem invItem)
        {
            int num = 0;
            EvrarioObjects.Inventory inventoryObjectFromCache = this.GetInventoryObjectFromCache();
            if ((inventoryObjectFromCache != null) && inventoryObjectFromCache.balances.ContainsKey(invItem.code))
            {
                num = inventoryObjectFromCache.balances[invItem.code];
            }
            return (num + MonoSingleton<MutationHistoryManager>.Instance.GetInventoryMutation(invItem.code));
        }

        /// <summary>
        /// Constant-time lookup through the index that SetInventoryItems builds, keyed by item
        /// code.
        /// </summary>
        public EvrarioObjects.InventoryItem GetInventoryItem(string code)
        {
            if ((this.m_inventoryItemsByCode != null) && this.m_inventoryItemsByCode.ContainsKey(code))
            {
                return this.m_inventoryItemsByCode[code];
            }
            return null;
        }

        /// <summary>
        /// If the first item with this clientID has no matching rarity, scanning continues with
        /// later items that share the clientID. Null means no item with a resolvable rarity was
        /// found.
        /// </summary>
        public EvrarioObjects.ItemRarity GetInventoryItemRarietyWithClientID(string clientID)
        {
            if (this.m_inventoryItems != null)
            {
                foreach (EvrarioObjects.InventoryItem item in this.m_inventoryItems)
                {
                    if (item.clientID == clientID)
                    {
                        foreach (EvrarioObjects.ItemRarity rarity in this.m_itemRarities)
                        {
                            if (item.itemRarityID == rarity.objectID)
                            {
                                return rarity;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// m_inventoryGroups is keyed by objectID, so this scan finds the same entry a direct
        /// lookup would. It needs SetInventoryItems to have run.
        /// </summary>
        public EvrarioObjects.InventoryGroup GetInventoryItemGroupWithGroupID(string groupID)
        {
            foreach (KeyValuePair<string, EvrarioObjects.InventoryGroup> pair in this.m_inventoryGroups)
            {
                if (groupID == pair.Key)
                {
                    return pair.Value;
                }
            }
            return null;
        }

        public List<EvrarioObjects.InventoryItem> GetInventoryItems() => 
            this.m_inventoryItems;

        /// <summary>
        /// Each non-null side effect becomes one MutationHistoryManager transaction for its related
        /// code and quantity. The analytic event is sent inside the loop, so it goes out once per
        /// such side effect. A product without side effects grants nothing and sends nothing.
        /// </summary>
        public void PurchaseInventoryItemsFromProduct(EvrarioObjects.Product product)
        {
            if (product.sideEffects != null)
            {
                for (int i = 0; i < product.sideEffects.Length; i++)
                {
                    EvrarioObjects.Product.SideEffect effect = product.sideEffects[i];
                    if (effect != null)
                    {
                        MonoSingleton<MutationHistoryManager>.Instance.DoInventoryTransaction(effect.relatedCode, effect.quantity);
                        this.SendPurchaseAnalyticEvent(product);
                    }
                }
            }
        }

        /// <summary>
        /// Sends one event per cost. All events from one call share a fresh GUID as purchase_id, so
        /// they can be grouped. is_cash_spend and cost_value_usd are fixed at false and 0 on this
        /// path.
        /// </summary>
        private void SendPurchaseAnalyticEvent(EvrarioObjects.Product product)
        {
            if ((product != null) && (product.costs != null))
            {
                string purchaseId = Guid.NewGuid().ToString();
                foreach (EvrarioObjects.Product.Cost cost in product.costs)
                {
                    Core.Analytics.Dispatcher.Param[] eventData = new Core.Analytics.Dispatcher.Param[7];
                    Core.Analytics.Dispatcher.Param param = new Core.Analytics.Dispatcher.Param {
                        name = "product_code",
                        value = product.code
                    };
                    eventData[0] = param;
                    param = new Core.Analytics.Dispatcher.Param {
                        name = "purchase_id",
                        value = purchaseId
                    };
                    eventData[1] = param;
                    param = new Core.Analytics.Dispatcher.Param {
                        name = "is_cash_spend",
                        value = false
                    };
                    eventData[2] = param;
                    param = new Core.Analytics.Dispatcher.Param {
                        name = "cost_code",
                        value = cost.relatedCode
                    };
                    eventData[3] = param;
                    param = new Core.Analytics.Dispatcher.Param {
                        name = "cost_type",
                        value = cost.relatedObjectType
                    };
                    eventData[4] = param;
                    param = new Core.Analytics.Dispatcher.Param {
                        name = "cost_value",
                        value = cost.value
                    };
                    eventData[5] = param;
                    param = new Core.Analytics.Dispatcher.Param {
                        name = "cost_value_usd",
                        value = 0
                    };
                    eventData[6] = param;
                    Core.Analytics.Dispatcher.SendEvent("evrario_purchase_spend", eventData);
                }
            }
        }

        /// <summary>
        /// Replacing the handler switches all later balance queries to this response before
        /// listeners are told.
        /// </summary>
        public void InventorySuccess(ResponseObjectHandler responseObjectHandler)
        {
            this.m_responseObjectHandler = responseObjectHandler;
            InventoryEvents.SendInventoryFetchedEvent();
        }

        public void InventoryCacheSuccess(ResponseObjectHandler responseObjectHandler)
        {
            this.m_responseObjectHandler = responseObjectHandler;
            InventoryEvents.SendInventoryFetchedEvent();
        }

        /// <summary>
        /// Leaves the last stored response in place, so queries keep answering from it.
        /// </summary>
        public void FailedInventory()
        {
        }

        /// <summary>
        /// Rebuilds every index from scratch and skips null entries. Dictionary.Add throws
        /// ArgumentException on a duplicate item code, group objectID or category code. The rarity
        /// list is stored by reference. The event is raised only after all indexes exist, so
        /// listeners see consistent data.
        /// </summary>
        public void SetInventoryItems(List<EvrarioObjects.InventoryItem> inventoryitems, List<EvrarioObjects.InventoryGroup> inventoryGroups, List<EvrarioObjects.InventoryCategory> inventoryCategories, List<EvrarioObjects.ItemRarity> itemRarities)
        {
            this.m_inventoryItems = new List<EvrarioObjects.InventoryItem>();
            this.m_inventoryItemsByCode = new Dictionary<string, EvrarioObjects.InventoryItem>();
            for (int i = 0; i < inventoryitems.Count; i++)
            {
                EvrarioObjects.InventoryItem item = inventoryitems[i];
                if (item != null)
                {
                    this.m_inventoryItems.Add(item);
                    this.m_inventoryItemsByCode.Add(item.code, item);
                }
            }
            this.m_inventoryGroups = new Dictionary<string, EvrarioObjects.InventoryGroup>();
            for (int j = 0; j < inventoryGroups.Count; j++)
            {
                EvrarioObjects.InventoryGroup group = inventoryGroups[j];
                if (group != null)
                {
                    this.m_inventoryGroups.Add(group.objectID, group);
                }
            }
            this.m_inventoryCategories = new Dictionary<string, EvrarioObjects.InventoryCategory>();
            for (int k = 0; k < inventoryCategories.Count; k++)
            {
                EvrarioObjects.InventoryCategory category = inventoryCategories[k];
                if (category != null)
                {
                    this.m_inventoryCategories.Add(category.code, category);
                }
            }
            this.m_itemRarities = itemRarities;
            EvrarioEvents.SendInventoryItemsFetchedEvent();
        }

        /// <summary>
        /// Leaves the previously loaded catalogue and indexes untouched.
        /// </summary>
        public void FailedInventoryItems()
        {
        }
    }
}
