/*
 * Builds GET requests for levels, worlds and level order and queues them on DravoviaServer. The
 * level and world requests take their group id, cache timeout and extra arguments from the
 * options, and are cached to disk with a caller-supplied hit search. The level-order request is
 * answered only from the cache for one object ID. LevelBaseOptions extends the base options by
 * adding a category argument when it is built for augmented reality.
 */
using EvrarioRequests;
using Evrario;
using Stores;
using System;
using System.Collections;
using UnityEngine;

namespace DravoviaRequests
{
    /**
     * calls for the level api
     */
    public static class DravoviaLevel
    {
        /**
         * Get all the level settings this is typically done as part of the splash screen
         * but is also done by editor when playing a level from the editor
         */
        public static void RequestLevelSettings(LevelBaseOptions options,
                                                CacheSearchCriteria cacheSearch,
                                                Action<Hashtable> errorCallback,
                                                Action<ResponseObjectHandler> successCallback,
                                                Action<ResponseObjectHandler> cacheCallback)
        {
            Request request = new Request
            {
                method = "GET",
                endpoint = "/dravovia/levels",
                cacheToDisk = true,
                hitCacheSearch = cacheSearch
            };

            // When options is a LevelBaseOptions built with isAR true, this call also adds
            // category_id.
            options.UpdateArgs(request.requestData.args);

            string groupRequestId = options.requestGroupId;

            DravoviaServer.Instance.QueueRequest(request, groupRequestId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut);
        }

        public static void RequestWorldSettings(BaseOptions options,
                                                CacheSearchCriteria cacheSearch,
                                                Action<Hashtable> errorCallback,
                                                Action<ResponseObjectHandler> successCallback,
                                                Action<ResponseObjectHandler> cacheCallback)
        {
            Request request = new Request
            {
                method = "GET",
                endpoint = "/dravovia/worlds",
                cacheToDisk = true,
                hitCacheSearch = cacheSearch
            };

            options.UpdateArgs(request.requestData.args);

            string groupRequestId = options.requestGroupId;

            DravoviaServer.Instance.QueueRequest(request, groupRequestId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut);
        }

        // Request level order
        public static void RequestLevelOrder(string objectID, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
        {
            // With onlyUseCache set and a single entry in cacheObjectIDs, the result comes from
            // the cached object with that ID and not from a fresh download.
            Request request = new Request
            {
                method = "GET",
                endpoint = "/dravovia/level-order",
                cacheToDisk = true,
                onlyUseCache = true,
                cacheObjectIDs = new string[] { objectID }
            };

            // There is no request group, so String.Empty is used, and the cache timeout is 0. The
            // same successCallback is passed for both the server and cache slots, so the caller
            // gets one handler whichever path answers.
            DravoviaServer.Instance.QueueRequest(request, String.Empty, errorCallback, successCallback, successCallback, 0L);
        }

        public class LevelBaseOptions : BaseOptions
        {
            bool m_isAR;

            public LevelBaseOptions(bool isAR = false)
            {
                m_isAR = isAR;
            }

            /// <summary>
            /// For example, new LevelBaseOptions(true) produces the base arguments plus category_id
            /// = augmented_reality. Hashtable.Add throws an ArgumentException if category_id is
            /// already in the table.
            /// </summary>
            public override void UpdateArgs(Hashtable args)
            {
                // The base arguments are added first, so the AR category is added on top of them.
                base.UpdateArgs(args);

                if (m_isAR)
                {
                    args.Add("category_id", "augmented_reality");
                }
            }
        }
    }
}
