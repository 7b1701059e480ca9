/*
 * Leaderboard calls: fetch the scores of the given leaderboards (all the player's boards when no
 * code is given) and post a score to them. Both answer with the player's own score as the hit and
 * the others' scores as helper documents.
 */
using System;
using System.Collections;
using Evrario;

namespace EvrarioRequests
{
    public static class Leaderboard
    {
        /// <summary>
        /// Options for reading scores, optionally limited to some leaderboard codes.
        /// </summary>
        public class GetLeaderboard : BaseOptions
        {
            public string[] codes;

            /// <summary>
            /// Leaves codes null, so UpdateArgs adds no codes argument.
            /// </summary>
            public GetLeaderboard()
            {
            }

            public GetLeaderboard(string[] codes)
            {
                this.codes = codes;
            }

            public override void UpdateArgs(Hashtable args)
            {
                base.UpdateArgs(args);
                // A null array and an empty one both leave the "codes" key out of the request.
                if (codes != null && codes.Length > 0)
                    args["codes"] = new ArrayList(codes);
            }
        }

        /// <summary>
        /// Options for posting one score to the given leaderboards.
        /// </summary>
        public class PostLeaderboard : BaseOptions
        {
            public int score;
            public string[] codes;

            public PostLeaderboard(int score, string[] codes)
            {
                this.score = score;
                this.codes = codes;
            }

            public override void UpdateArgs(Hashtable args)
            {
                base.UpdateArgs(args);
                args["score"] = score;
                // The score is always sent; null codes are sent as an empty list rather than left
                // out, unlike GetLeaderboard.
                args["codes"] = new ArrayList(codes ?? new string[0]);
            }
        }

        /// <summary>
        /// A GET that does not set cacheToDisk, yet still passes the cache callback and the
        /// options' cache timeout to the queue.
        /// </summary>
        public static void RequestLeaderboardScore(GetLeaderboard options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
        {
            Request request = new Request { method = "GET", endpoint = "/leaderboards" };
            options.UpdateArgs(request.requestData.args);
            Server.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut);
        }

        /// <summary>
        /// The POST also passes a cache callback and the options' cache timeout, the same as the
        /// GET.
        /// </summary>
        public static void PostLeaderboardScore(PostLeaderboard options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
        {
            Request request = new Request { method = "POST", endpoint = "/leaderboards" };
            options.UpdateArgs(request.requestData.args);
            Server.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut);
        }
    }
}
