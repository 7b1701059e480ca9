/*
 * Stand-in for UnityEngine.Application. The device it reports comes from settings (environment
 * variables), never from fixed paths:
 *   UNITY_PERSISTENT_DATA_PATH   folder for saved data (default: ./PersistentData)
 *   UNITY_PLATFORM               a RuntimePlatform name (default: Android)
 *   UNITY_INTERNET_REACHABILITY  a NetworkReachability name (default: ReachableViaLocalAreaNetwork)
 * OpenURL prints the address; Quit runs the Engine's quit.
 */
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static event LogCallback logMessageReceived;

        private static T Setting<T>(string name, T fallback) where T : struct
        {
            string value = Environment.GetEnvironmentVariable(name);
            return value != null && Enum.TryParse(value, true, out T parsed) ? parsed : fallback;
        }

        public static string persistentDataPath
        {
            get
            {
                // The folder always exists, as on a device.
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                return Directory.CreateDirectory(Path.GetFullPath(string.IsNullOrEmpty(path) ? "PersistentData" : path)).FullName;
            }
        }

        public static RuntimePlatform platform
        {
            get { return Setting("UNITY_PLATFORM", RuntimePlatform.Android); }
        }

        public static NetworkReachability internetReachability
        {
            get { return Setting("UNITY_INTERNET_REACHABILITY", NetworkReachability.ReachableViaLocalAreaNetwork); }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>An empty device has no advertising identifier: Unity answers false and never calls back.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            return false;
        }

        public static void Quit()
        {
            Engine.Quit();
        }

        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }
}
