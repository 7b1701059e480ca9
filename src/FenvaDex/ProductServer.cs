/*
 * Fetches the shop's products (with their special offers as helpers) for one listener.
 */
using Core.Utils;
using Evrario;
using EvrarioRequests;

namespace FenvaDex
{
	public class ProductServer : BaseServer
	{
		public interface IDelegate
		{
			void GetProductsSuccess(ResponseObjectHandler objHandler);
			void GetProductsCacheSuccess(ResponseObjectHandler objHandler);
			void GetProductsFail();
		}

		private IDelegate m_delegate;

		public ProductServer(IDelegate myDelegate) : base(myDelegate as RequestBaseBehaviour)
		{
			m_delegate = myDelegate;
		}

		/// <summary>
		/// cacheTime becomes the options' cacheTimeOut for this request.
		/// </summary>
		public void GetProducts(int cacheTime)
		{
			BaseOptions options = new BaseOptions { requestGroupId = GetRequestGroup(), cacheTimeOut = cacheTime };
			// The error details are dropped, while the server answer and the cached answer go
			// unchanged to the listener's two methods.
			Economy.GetProducts(options, error => m_delegate.GetProductsFail(), m_delegate.GetProductsSuccess, m_delegate.GetProductsCacheSuccess);
		}
	}
}
