/*
 * Static events between UI pieces; each Send method invokes its event synchronously when it has
 * subscribers.
 */
using System;

namespace Core.Utils
{
    public class UIEvents
    {
        /// <summary>An inventory item was equipped from a cell; the customise screen refreshes its lists.</summary>
        public static event Action ItemEquipped;

        public static void SendItemEquipped()
        {
            if (UIEvents.ItemEquipped != null)
            {
                UIEvents.ItemEquipped();
            }
        }

        /// <summary>The XP reward screen was closed; the XP bar goes on filling.</summary>
        public static event Action XPRewardClosed;

        public static void SendXPRewardClosed()
        {
            if (UIEvents.XPRewardClosed != null)
            {
                UIEvents.XPRewardClosed();
            }
        }
    }
}
