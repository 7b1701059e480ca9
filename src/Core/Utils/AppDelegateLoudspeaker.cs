/*
 * Relays what the native app delegate tells the game (it calls these methods by name on this
 * object): a low-memory warning and the token the device got for remote notifications. Messages
 * that come before the game is ready for them are held until SetReadyForMessages.
 */
using System;
using System.Collections.Generic;

namespace Core.Utils
{
    public class AppDelegateLoudspeaker : MonoSingleton<AppDelegateLoudspeaker>
    {
        public static event Action ReceivedMemoryWarning;

        public static event Action<string> RegisteredForRemoteNotifications;

        private readonly List<Action> m_held = new List<Action>();
        private bool m_ready;

        public void SetReadyForMessages()
        {
            m_ready = true;
            foreach (Action message in m_held)
                message();
            m_held.Clear();
        }

        private void Relay(Action message)
        {
            if (m_ready)
                message();
            else
                m_held.Add(message);
        }

        public void OnReceivedMemoryWarning(string unused)
        {
            Relay(() => ReceivedMemoryWarning?.Invoke());
        }

        public void OnRegisteredForRemoteNotifications(string token)
        {
            Relay(() => RegisteredForRemoteNotifications?.Invoke(token));
        }
    }
}
