/*
 * Sends the game's analytics events: a name and named values. Each event is written to the log on
 * the ANALYTICS channel, unless the player's events are not to be recorded (Handler).
 */
using System.Linq;
using Core.Debugging;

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
            string values = string.Join(", ", parameters.Select(p => p.name + "=" + p.value));
            Debugger.Log("Event " + name + (values.Length > 0 ? " {" + values + "}" : string.Empty), Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.ANALYTICS);
        }
    }
}
