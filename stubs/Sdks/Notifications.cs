/*
 * Stand-in for the device's notifications plugin: there are no local notifications to cancel here;
 * when used it registers the device for remote notifications, whose token the app delegate hands,
 * by name, to the game object that relays it.
 */
using System;
using UnityEngine;

namespace NativeNotifications
{
    public static class NotificationCenter
    {
        private static string s_token;

        public static void CancelAll()
        {
            Debug.Log("Notifications: local notifications cancelled");
            RegisterForRemote();
        }

        private static void RegisterForRemote()
        {
            if (s_token == null)
                s_token = Guid.NewGuid().ToString("N");
            GameObject appDelegate = GameObject.Find("AppDelegateLoudspeaker");
            if (appDelegate != null)
                appDelegate.SendMessage("OnRegisteredForRemoteNotifications", s_token);
        }
    }
}
