/*
 * Cross-promotion calls: the locations where the game promotes the studio's other games.
 */
using System;
using System.Collections;
using Evrario;

namespace EvrarioRequests
{
    /// <summary>
    /// Queues requests for the cross-promotion locations.
    /// </summary>
    public static class CrossPromotions
    {
        /// <summary>
        /// The options add their arguments to the request before it is queued under their request
        /// group; errors, the server's answer and a cached answer each reach their own callback.
        /// </summary>
        public static void GetLocations(BaseOptions options, CacheSearchCriteria cacheSearch, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
        {
            // Cached to disk, with the caller's criteria for finding the cached hit.
            Request request = new Request { method = "GET", endpoint = "/cross-promotion", cacheToDisk = true, hitCacheSearch = cacheSearch };
            options.UpdateArgs(request.requestData.args);
            Server.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut);
        }
    }
}
