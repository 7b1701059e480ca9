/*
 * Builds requests for the dravovia/adventure-progress endpoint, passing the cup as the action, and
 * queues them on DravoviaServer under the options' request group. An upload is a PUT whose
 * arguments come from the progress object and can be retried from disk. A download is a GET that
 * is cached to disk and matched against cached hits with the caller's search criteria.
 */
using EvrarioRequests;
using Evrario;
using System;
using System.Collections;
using UnityEngine;
using DravoviaServerObjects;

namespace DravoviaRequests
{
	/**
	 * Data about the player's adventure modle
	 */
	public static class AdventureProgress
	{
		public static void UploadProgress(BaseOptions options,
		                                  string cup,
		                                  DravoviaServerObjects.AdventureProgress progress,
		                                  Action<Hashtable> errorCallback,
		                                  Action<ResponseObjectHandler> successCallback,
		                                  Action<ResponseObjectHandler> cacheCallback)
		{
			Request request = new Request
			{
				method = "PUT",
				endpoint = "dravovia/adventure-progress",
				action = cup,
				retryRequestFromDisk = true
			};
			
			// The progress arguments must be assigned first. Then UpdateArgs adds the option
			// arguments to that same table. In the other order, this assignment would replace
			// whatever UpdateArgs had added.
			request.requestData.args = progress.GenerateHashTable(true);
			options.UpdateArgs(request.requestData.args);
			string groupRequestId = options.requestGroupId;
			DravoviaServer.Instance.QueueRequest(request, groupRequestId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut, progress);
		}
		
		public static void DownloadProgress(BaseOptions options,
		                                    string cup,
		                                    CacheSearchCriteria cacheSearch,
		                                    Action<Hashtable> errorCallback,
		                                    Action<ResponseObjectHandler> successCallback,
		                                    Action<ResponseObjectHandler> cacheCallback)
		{
			Request request = new Request
			{
				method = "GET",
				endpoint = "dravovia/adventure-progress",
				action = cup,
				cacheToDisk = true,
				hitCacheSearch = cacheSearch
			};

			// A download sends no body of its own, so the option arguments are the only request
			// arguments.
			options.UpdateArgs(request.requestData.args);
			string groupRequestId = options.requestGroupId;
			DravoviaServer.Instance.QueueRequest(request, groupRequestId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut);
		}
	}
}
