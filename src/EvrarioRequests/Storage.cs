/*
 * Cloud save calls: fetch every part of the player's save, and store one part under its key.
 */
using System;
using System.Collections;
using Evrario;
using EvrarioObjects;

namespace EvrarioRequests
{
    public static class Storage
    {
        /// <summary>
        /// Not cached to disk, with no cache callback and a timeout of 0.
        /// </summary>
        public static void GetStorage(BaseOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
        {
            Request request = new Request { method = "GET", endpoint = "/storage" };
            options.UpdateArgs(request.requestData.args);
            Server.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, null, 0L);
        }

        /// <summary>
        /// The part's storageKey becomes the request action, and its fields, built by
        /// GenerateHashTable(false), become the arguments; the options then add theirs to that same
        /// table.
        /// </summary>
        public static void SaveStorage(BaseOptions options, GameStorage storage, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
        {
            Request request = new Request { method = "PUT", endpoint = "/storage", action = storage.storageKey, retryRequestFromDisk = true };
            request.requestData.args = storage.GenerateHashTable(false);
            options.UpdateArgs(request.requestData.args);
            Server.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, null, 0L);
        }
    }
}
