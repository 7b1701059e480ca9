/*
 * Fetches the player's inventory and the inventory item definitions through Economy, and reports
 * the results to the IDelegate given to the constructor. Both requests carry the base class's
 * request group. GetInventory reports cached and server results through separate delegate methods.
 * GetInventoryItems also asks for the related groups, categories and rarities. Its one success
 * handler collects the item hits plus each related type's helper objects and passes all four lists
 * in a single SetInventoryItems call. Failures are logged under the market system and reported
 * without the error table.
 */
using System.Collections;
using System.Collections.Generic;

using Core.Debugging;
using Core.Utils;

using EvrarioObjects;
using EvrarioRequests;
using FenvaDex;

using Evrario;

namespace FenvaDex
{
	public class InventoryServer : BaseServer
    {
        public interface IDelegate
        {
            void InventorySuccess(ResponseObjectHandler responseObjectHandler);

            void InventoryCacheSuccess(ResponseObjectHandler responseObjectHandler);

            void FailedInventory();

            void SetInventoryItems(List<InventoryItem> inventoryitems, List<InventoryGroup> inventoryGroups, List<InventoryCategory> inventoryCategories, List<ItemRarity> itemRarities);

			void FailedInventoryItems();
		}
		
		private IDelegate m_delegate;
		/// <summary>
		/// The as cast gives the base null when the delegate is not a RequestBaseBehaviour.
		/// </summary>
		public InventoryServer (IDelegate myDelegate) : base(myDelegate as RequestBaseBehaviour)
		{
            m_delegate = myDelegate;
        }
		
		public void GetInventory(int cacheTime = 0)
		{
			var baseOptions = new BaseOptions ();
			baseOptions.requestGroupId = GetRequestGroup ();
            baseOptions.cacheTimeOut = cacheTime;

			// Callbacks are given in fail, success, cache-success order.
			Economy.GetInventory (baseOptions, InventoryFailCallback,  InventorySuccessCallback, InventoryCacheSuccessCallback);
		}

		public void GetInventoryItems (int cacheTime = 0)
        {
			CacheSearchCriteria inventoryItemsCacheSC = new CacheSearchCriteria();
			inventoryItemsCacheSC.type = typeof(InventoryItem);
			// InventoryItem is the main type; its hits are read by index in the success callback.
			inventoryItemsCacheSC.includeInServerResponse = false;

			// One criterion for each related type; the success callback reads these back by type
			// as helper objects.
			CacheSearchCriteria[] inventoryItemsRelationCacheSc = new CacheSearchCriteria[3];

			inventoryItemsRelationCacheSc[0] = new CacheSearchCriteria();
			inventoryItemsRelationCacheSc[0].type = typeof(InventoryGroup);

			inventoryItemsRelationCacheSc[1] = new CacheSearchCriteria();
			inventoryItemsRelationCacheSc[1].type = typeof(InventoryCategory);

			inventoryItemsRelationCacheSc[2] = new CacheSearchCriteria();
			inventoryItemsRelationCacheSc[2].type = typeof(ItemRarity);

			var baseOptions = new BaseOptions ();
			baseOptions.cacheTimeOut = 0;
			baseOptions.requestGroupId = GetRequestGroup ();
            // This assignment replaces the 0 set above, so cacheTime is the timeout that takes
            // effect.
            baseOptions.cacheTimeOut = cacheTime;

			// The same handler serves both the server and the cache result.
			Economy.GetInventoryItems (baseOptions, inventoryItemsCacheSC, inventoryItemsRelationCacheSc, InventoryItemsFailCallback, InventoryItemsSuccessCallback, InventoryItemsSuccessCallback);
		}

		private void InventoryCacheSuccessCallback(ResponseObjectHandler objHandler)
		{
            m_delegate.InventoryCacheSuccess (objHandler);
		}

		private void InventorySuccessCallback(ResponseObjectHandler objHandler)
		{
            m_delegate.InventorySuccess (objHandler);
		}		

		private void InventoryFailCallback(Hashtable errorTable)
		{
            Debugger.Log("InventoryFailCallback", Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.MARKET);
            m_delegate.FailedInventory();
		}

        private void InventoryItemsSuccessCallback(ResponseObjectHandler objHandler)
        {
            List<InventoryItem> inventoryItems = new List<InventoryItem>();

            // Parse Main responses
            for (int i = 0; i < objHandler.GetNumHits(); i++)
            {
                InventoryItem currentInventoryItem = objHandler.GetHitFromIndex<InventoryItem>(i);
                inventoryItems.Add(currentInventoryItem);
            }

            // Get Responses for relations inside the response objects themselves
            List<InventoryGroup> inventoryGroups = objHandler.GetHelperObjects<InventoryGroup>();
            // Each related type is read from the same response as a separate list;
            // SetInventoryItems receives them unlinked, in the order items, groups, categories,
            // rarities.
            List<InventoryCategory> inventoryCategories = objHandler.GetHelperObjects<InventoryCategory>();
            List<ItemRarity> itemRarities = objHandler.GetHelperObjects<ItemRarity>();

            // Asign all ids to main objects
            m_delegate.SetInventoryItems(inventoryItems, inventoryGroups, inventoryCategories, itemRarities);
        }

		private void InventoryItemsFailCallback(Hashtable errorTable)
		{
			Debugger.Log("InventoryItemsFailCallback", Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.MARKET);
            m_delegate.FailedInventoryItems();
		}
	}
}
