/*
 * Creates, fetches and updates the player for one listener. Every answer that brings the player
 * hands it to SetPlayer, except creation, which hands it to PlayerCreated; any failure calls Error.
 */
using System.Collections;
using Core.Utils;
using Evrario;
using EvrarioObjects;
using EvrarioRequests;

namespace FenvaDex
{
	/// <summary>
	/// Wraps the player requests so that each answer reaches a single listener.
	/// </summary>
	public class PlayerServer : BaseServer
	{
		public interface IDelegateCreate
		{
			void SetPlayer(Player player);
			void PlayerCreated(Player player);
			void Error();
		}

		private IDelegateCreate m_delegate;

		/// <summary>
		/// The listener is handed to the base as a RequestBaseBehaviour; the as cast gives null
		/// when it is not one.
		/// </summary>
		public PlayerServer(IDelegateCreate myDelegate) : base(myDelegate as RequestBaseBehaviour)
		{
			m_delegate = myDelegate;
		}

		public void CreatePlayer()
		{
			// Creation takes the first hit of the answer as the new player and reports it through
			// PlayerCreated, not SetPlayer.
			Players.CreatePlayer(Options(), Fail, response => m_delegate.PlayerCreated(response.GetHitFromIndex<Player>(0)));
		}

		public void GetPlayer()
		{
			Players.GetPlayer(Options(), Fail, Got);
		}

		public void UpdatePlayer(string countryCode)
		{
			Hashtable fields = new Hashtable();
			// Only the country is sent, and the answer is routed through Got.
			fields["country"] = countryCode;
			Players.UpdatePlayer(Options(), fields, Fail, Got);
		}

		public void UpdatePlayerNotificationToken(string token)
		{
			Hashtable fields = new Hashtable();
			fields["push_notification_token"] = token;
			Players.UpdatePlayer(Options(), fields, Fail, Got);
		}

		public void UpdateAcquisition(string playerObjectID, Player.Acquisition acquisition)
		{
			Hashtable fields = new Hashtable();
			fields["object_id"] = playerObjectID;
			// The player's object id goes with the acquisition, which is serialized through
			// GenerateHashTable(true).
			fields["acquisition"] = acquisition.GenerateHashTable(true);
			Players.UpdatePlayer(Options(), fields, Fail, Got);
		}

		/// <summary>
		/// Fresh options for each call, holding only the current request group; cacheTimeOut keeps
		/// its default of 0.
		/// </summary>
		private BaseOptions Options()
		{
			return new BaseOptions { requestGroupId = GetRequestGroup() };
		}

		/// <summary>
		/// The first hit of the answer is taken as the player.
		/// </summary>
		private void Got(ResponseObjectHandler response)
		{
			m_delegate.SetPlayer(response.GetHitFromIndex<Player>(0));
		}

		/// <summary>
		/// The error table is dropped; the listener only learns that the call failed.
		/// </summary>
		private void Fail(Hashtable error)
		{
			m_delegate.Error();
		}
	}
}
