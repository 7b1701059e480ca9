/*
 * Static events of the studio's backend framework; each Send method invokes its event
 * synchronously when it has subscribers.
 */
using System;

namespace Evrario.Utils
{
	public class EvrarioEvents
	{
		/// <summary>
		/// New game settings arrived; readers fetch them again from the settings manager.
		/// </summary>
		public static event Action GameSettingsUpdated;

		/// <summary>
		/// The server learnt the player's country.
		/// </summary>
		public static event Action ServerRecievedCountryCode;

		public static void SendServerRecievedCountryCodeEvent()
		{
			if (EvrarioEvents.ServerRecievedCountryCode != null)
			{
				EvrarioEvents.ServerRecievedCountryCode();
			}
		}

		/// <summary>
		/// The inventory catalogue (items, groups, categories, rarities) arrived.
		/// </summary>
		public static event Action InventoryItemsFetched;

		public static void SendInventoryItemsFetchedEvent()
		{
			if (EvrarioEvents.InventoryItemsFetched != null)
			{
				EvrarioEvents.InventoryItemsFetched();
			}
		}
	}
}
