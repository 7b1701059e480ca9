/*
 * Stand-in for the analytics SDK: each event the game sends is recorded with its fields and
 * printed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> s_events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static void NewDesignEvent(string eventName, IDictionary<string, object> fields)
        {
            s_events.Add(new KeyValuePair<string, IDictionary<string, object>>(eventName, fields));
            Debug.Log("Analytics: " + eventName + " {" + string.Join(", ", fields.Select(f => f.Key + "=" + f.Value)) + "}");
        }
    }
}
