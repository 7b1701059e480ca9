/*
 * Player calls: create the player (the answer brings the credentials later calls are signed with),
 * fetch the signed-in player, and change some of its fields.
 */
using System;
using System.Collections;
using Evrario;

namespace EvrarioRequests
{
    public static class Players
    {
        /// <summary>
        /// The request carries only what the options add; there is no cache callback and the
        /// timeout is 0.
        /// </summary>
        public static void CreatePlayer(BaseOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
        {
            Request request = new Request { method = "POST", endpoint = "/players" };
            options.UpdateArgs(request.requestData.args);
            Server.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, null, 0L);
        }

        public static void GetPlayer(BaseOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
        {
            // Targets the "me" action and is cached to disk, but passes no cache callback, so only
            // the error and success callbacks are given; the options' cache timeout still goes
            // with it.
            Request request = new Request { method = "GET", endpoint = "/players", action = "me", cacheToDisk = true };
            options.UpdateArgs(request.requestData.args);
            Server.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, null, options.cacheTimeOut);
        }

        public static void UpdatePlayer(BaseOptions options, Hashtable fields, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
        {
            // A PUT on "me" that is retried from disk; only the fields in the table are sent.
            Request request = new Request { method = "PUT", endpoint = "/players", action = "me", retryRequestFromDisk = true };
            // The caller's table becomes the request arguments, so any option arguments added next
            // are written into that same table.
            request.requestData.args = fields;
            options.UpdateArgs(request.requestData.args);
            Server.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, null, 0L);
        }
    }
}
