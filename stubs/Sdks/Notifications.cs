/*
 * Stand-in for the device's notifications plugin: there are no local notifications to cancel here.
 * Once used, the device is registered for remote notifications, and each time the app becomes
 * active again the app delegate hands the device's token, by name, to the game object that relays
 * it, as the device's push service does.
 */
using System;
using UnityEngine;

namespace NativeNotifications
{
    public class NotificationCenter : MonoBehaviour
    {
        private static string s_token;

        public static void CancelAll()
        {
            Debug.Log("Notifications: local notifications cancelled");
            if (FindObjectOfType<NotificationCenter>() == null)
                DontDestroyOnLoad(new GameObject("NotificationCenter").AddComponent<NotificationCenter>().gameObject);
            SendToken();
        }

        private void OnApplicationPause(bool paused)
        {
            if (!paused)
                SendToken();
        }

        private static void SendToken()
        {
            if (s_token == null)
                s_token = Guid.NewGuid().ToString("N");
            GameObject appDelegate = GameObject.Find("AppDelegateLoudspeaker");
            if (appDelegate != null)
                appDelegate.SendMessage("OnRegisteredForRemoteNotifications", s_token);
        }
    }
}
