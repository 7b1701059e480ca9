/*
 * The framework's log: each message goes to the Unity console with the name of the system it
 * comes from. Init takes the enum whose values number the systems (the channels).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Debugging
{
    public static class Debugger
    {
        public enum Severity
        {
            MESSAGE,
            WARNING,
            ERROR
        }

        private static readonly Dictionary<int, string> s_channels = new Dictionary<int, string>();

        public static void Init(Type systems)
        {
            foreach (object value in Enum.GetValues(systems))
                s_channels[Convert.ToInt32(value)] = value.ToString();
        }

        public static void Log(string message, Severity severity)
        {
            Log(message, severity, 0);
        }

        public static void Log(string message, Severity severity, int channel)
        {
            string text = "[" + (s_channels.TryGetValue(channel, out string name) ? name : channel.ToString()) + "] " + message;
            if (severity == Severity.ERROR)
                Debug.LogError(text);
            else if (severity == Severity.WARNING)
                Debug.LogWarning(text);
            else
                Debug.Log(text);
        }
    }
}
