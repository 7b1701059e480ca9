/*
 * Static events of the studio's backend framework; each Send method invokes its event
 * synchronously when it has subscribers.
 */
using System;
using EvrarioObjects;

namespace Evrario.Utils
{
	public class EvrarioEvents
	{
		public delegate void PlayerEvent(Player player);

		/// <summary>
		/// The server created a player for this device: the first run.
		/// </summary>
		public static event PlayerEvent NewPlayer;

		public static void SendNewPlayerEvent(Player player)
		{
			if (EvrarioEvents.NewPlayer != null)
			{
				EvrarioEvents.NewPlayer(player);
			}
		}

		/// <summary>
		/// The device now plays as another player.
		/// </summary>
		public static event PlayerEvent PlayerSwappedAccount;

		/// <summary>
		/// New game settings arrived; readers fetch them again from the settings manager.
		/// </summary>
		public static event Action GameSettingsUpdated;

		public static void SendGameSettingsUpdatedEvent()
		{
			if (EvrarioEvents.GameSettingsUpdated != null)
			{
				EvrarioEvents.GameSettingsUpdated();
			}
		}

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
