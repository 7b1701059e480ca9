/*
 * Sends store purchases to the server, which checks the receipt and grants the product.
 */
using System.Collections;
using Core.Utils;
using Evrario;
using EvrarioRequests;

namespace FenvaDex
{
	public class PurchaseServer : BaseServer
	{
		public interface IDelegate
		{
			void PurchaseSuccess(ResponseObjectHandler objHandler);
			void PurchaseFail();
		}

		private IDelegate m_delegate;

		public PurchaseServer(IDelegate myDelegate) : base(myDelegate as RequestBaseBehaviour)
		{
			m_delegate = myDelegate;
		}

		/// <summary>
		/// Builds the purchase table sent to the server: product code, store receipt, restore flag,
		/// and the store's localised price and currency code.
		/// </summary>
		public void PurchaseAppStoreProduct(string productDefId, string receipt, bool isRestore, string localisedPrice, string currencyCode)
		{
			Hashtable purchase = new Hashtable();
			purchase["product_code"] = productDefId;
			purchase["receipt"] = receipt;
			purchase["restore"] = isRestore;
			purchase["localised_price"] = localisedPrice;
			purchase["currency_code"] = currencyCode;
			BaseOptions options = new BaseOptions { requestGroupId = GetRequestGroup() };
			// Goes through Economy.PurchaseProduct as a POST retried from disk, with no cache
			// callback; errors reach the listener only as PurchaseFail.
			Economy.PurchaseProduct(options, purchase, error => m_delegate.PurchaseFail(), m_delegate.PurchaseSuccess);
		}
	}
}
