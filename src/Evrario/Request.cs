/*
 * One call to the game's server: method, endpoint (and an action that ends the path), the args it
 * sends, and how the disk cache takes part: cacheToDisk keeps the answer's documents,
 * hitCacheSearch and cacheObjectIDs pick cached documents that answer first, onlyUseCache answers
 * from the cache alone, and retryRequestFromDisk keeps the request on disk until the server has it.
 */
using System.Collections;

namespace Evrario
{
    public class Request
    {
        public class RequestData
        {
            public Hashtable args = new Hashtable();
        }

        public string method = "GET";

        public string endpoint;

        public string action;

        public RequestData requestData = new RequestData();

        public bool cacheToDisk;

        public bool onlyUseCache;

        public bool retryRequestFromDisk;

        public CacheSearchCriteria hitCacheSearch;

        /// <summary>Cached documents that come with the cached hits, as their helpers.</summary>
        public CacheSearchCriteria[] relatedCacheSearches;

        public string[] cacheObjectIDs;

        public string GetPath()
        {
            string path = "/" + (endpoint ?? string.Empty).Trim('/');
            return string.IsNullOrEmpty(action) ? path : path + "/" + action;
        }
    }
}
