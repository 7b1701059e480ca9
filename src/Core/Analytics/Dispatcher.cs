/*
 * Sends the game's analytics events, a name and named values, to the analytics SDK, unless the
 * player's events are not to be recorded (Handler).
 */
using System.Linq;
using GameAnalyticsSDK;

namespace Core.Analytics
{
    public static class Dispatcher
    {
        public class Param
        {
            public string name;
            public object value;

            public Param()
            {
            }

            public Param(string name, object value)
            {
                this.name = name;
                this.value = value;
            }
        }

        public static void SendEvent(string name)
        {
            SendEvent(name, new Param[0]);
        }

        public static void SendEvent(string name, string paramName, object paramValue)
        {
            SendEvent(name, new Param(paramName, paramValue));
        }

        public static void SendEvent(string name, params Param[] parameters)
        {
            if (!Handler.RecordAnalytics)
                return;
            GameAnalytics.NewDesignEvent(name, parameters.ToDictionary(p => p.name, p => p.value));
        }
    }
}
