/*
 * Static events about the player's inventory; each Send method invokes its event synchronously
 * when it has subscribers.
 */
using System;

namespace Core.Events
{
	public class InventoryEvents
	{
		/// <summary>
		/// The player's inventory (balances) arrived from the server.
		/// </summary>
		public static event Action InventoryFetched;

		public static void SendInventoryFetchedEvent()
		{
			if (InventoryEvents.InventoryFetched != null)
			{
				InventoryEvents.InventoryFetched();
			}
		}
	}
}
