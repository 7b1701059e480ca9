/*
 * Economy calls: the player's bank and inventory, the game's currencies and inventory catalogue,
 * the shop's products, store purchases, and the bank and inventory changes made on the device.
 * The documents every answer brings are kept in the disk cache, which answers a GET first, so the
 * bank and inventory a change's answer brings are what the next start shows before the server answers.
 */
using System;
using System.Collections;
using Evrario;
using EvrarioObjects;

namespace EvrarioRequests
{
    public static class Economy
    {
        private static void Get(string endpoint, BaseOptions options, CacheSearchCriteria cacheSearch, CacheSearchCriteria[] relations, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
        {
            Request request = new Request { method = "GET", endpoint = endpoint, cacheToDisk = true, hitCacheSearch = cacheSearch, relatedCacheSearches = relations };
            options.UpdateArgs(request.requestData.args);
            Server.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut);
        }

        private static void Post(string endpoint, BaseOptions options, Hashtable args, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
        {
            Request request = new Request { method = "POST", endpoint = endpoint, cacheToDisk = true, retryRequestFromDisk = true };
            request.requestData.args = args;
            options.UpdateArgs(request.requestData.args);
            Server.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, null, 0L);
        }

        public static void GetBank(BaseOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
        {
            Get("/economy/bank", options, new CacheSearchCriteria { type = typeof(Bank) }, null, errorCallback, successCallback, cacheCallback);
        }

        public static void GetCurrencies(BaseOptions options, CacheSearchCriteria cacheSearch, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
        {
            Get("/economy/currencies", options, cacheSearch, null, errorCallback, successCallback, cacheCallback);
        }

        public static void GetInventory(BaseOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
        {
            Get("/economy/inventory", options, new CacheSearchCriteria { type = typeof(Inventory) }, null, errorCallback, successCallback, cacheCallback);
        }

        public static void GetInventoryItems(BaseOptions options, CacheSearchCriteria cacheSearch, CacheSearchCriteria[] relations, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
        {
            Get("/economy/inventory-items", options, cacheSearch, relations, errorCallback, successCallback, cacheCallback);
        }

        public static void GetProducts(BaseOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
        {
            Get("/products", options, new CacheSearchCriteria { type = typeof(Product) }, new[] { new CacheSearchCriteria { type = typeof(ProductSpecialOffer) } }, errorCallback, successCallback, cacheCallback);
        }

        /// <summary>A store purchase, with its receipt, for the server to check and grant.</summary>
        public static void PurchaseProduct(BaseOptions options, Hashtable purchase, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
        {
            Post("/purchases", options, purchase, errorCallback, successCallback);
        }

        /// <summary>Bank and inventory changes made on the device; the answer brings the updated bank and inventory.</summary>
        public static void PostMutations(BaseOptions options, ArrayList mutations, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
        {
            Hashtable args = new Hashtable();
            args["mutations"] = mutations;
            Post("/economy/mutations", options, args, errorCallback, successCallback);
        }
    }
}
