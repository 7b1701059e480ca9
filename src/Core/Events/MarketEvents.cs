/*
 * Static events about the shop's products; each Send method invokes its event synchronously when
 * it has subscribers.
 */
using System;

namespace Core.Events
{
	public class MarketEvents
	{
		/// <summary>
		/// The products, their prices or their store state arrived.
		/// </summary>
		public static event Action ProductsFetched;

		public static void SendProductsFetchedEvent()
		{
			if (MarketEvents.ProductsFetched != null)
			{
				MarketEvents.ProductsFetched();
			}
		}
	}
}
