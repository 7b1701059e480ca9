/*
 * Stand-in for the Facebook SDK (Facebook.Unity): it initialises at once and stays logged out, so a
 * Graph call answers with an error and nothing is fetched.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return false; }
        }

        /// <summary>
        /// The real SDK initialises asynchronously; here onInitComplete runs at once and
        /// onHideUnity is never called.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
            Debug.Log("FB: app activated");
        }

        /// <summary>
        /// No request is sent; the callback gets an error result at once, whatever the query or
        /// method.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            if (callback != null)
                callback(new GraphResult("not logged in"));
        }

        private class GraphResult : IGraphResult
        {
            public GraphResult(string error)
            {
                Error = error;
                ResultDictionary = new Dictionary<string, object>();
            }

            public string Error { get; private set; }

            public bool Cancelled
            {
                get { return false; }
            }

            public IDictionary<string, object> ResultDictionary { get; private set; }
        }
    }
}
