/*
 * Wraps the Economy calls that fetch the bank and the currency list, and reports each result to
 * the IDelegate given to the constructor. GetBank reports cached and server results through
 * separate delegate methods. GetCurrencies sends both to the same handler, which turns the
 * response hits into a list of currencies. Failures are logged and then reported without the error
 * table.
 */
using System.Collections;
using System.Collections.Generic;

using Core.Debugging;
using Core.Utils;

using Evrario;
using EvrarioObjects;
using EvrarioRequests;
using FenvaDex;


namespace FenvaDex
{
    public class BankServer : BaseServer
    {
        public interface IDelegate
        {
            void GetBankSuccess(ResponseObjectHandler objHandler);

            void GetBankCacheSuccess(ResponseObjectHandler objHandler);

            void GetBankFail();

            void GetCurrenciesSuccess(List<Currency> currencies);

            void GetCurrenciesFail();
        }

        private BankServer.IDelegate m_delegate;
        /// <summary>
        /// The delegate is passed to the base with an as cast, which yields null when the object is
        /// not a RequestBaseBehaviour; it is also stored as-is for the callbacks.
        /// </summary>
        public BankServer(BankServer.IDelegate myDelegate) : base(myDelegate as RequestBaseBehaviour)
        {
            m_delegate = myDelegate;
        }
        //Connects to server and gets the bank object
        public void GetBank(int cacheTime = 0)
        {
            var baseOptions = new BaseOptions();
            baseOptions.cacheTimeOut = cacheTime;
            // Callbacks are given in fail, success, cache-success order.
            Economy.GetBank(baseOptions, BankFailCallback, BankSuccessCallback, BankCacheSuccessCallback);
        }

		private void BankCacheSuccessCallback(ResponseObjectHandler objHandler)
		{
			m_delegate.GetBankCacheSuccess(objHandler);
		}

        private void BankSuccessCallback(ResponseObjectHandler objHandler)
        {
			m_delegate.GetBankSuccess(objHandler);
		}

        private void BankFailCallback(Hashtable errorTable)
        {
            Debugger.Log("BankFailCallback", Debugger.Severity.MESSAGE);
            m_delegate.GetBankFail();
		}

        public void GetCurrencies()
        {
            CacheSearchCriteria currenciesCacheSC = new CacheSearchCriteria();
            currenciesCacheSC.type = typeof(Currency);
            // The criteria name Currency as the type to look up in the cache.
            currenciesCacheSC.includeInServerResponse = false;

            var baseOptions = new BaseOptions();
            baseOptions.cacheTimeOut = 0;
            // Cache timeout 0 is used for every call. The same handler serves both the server and
            // the cache result, so the delegate cannot tell them apart.
            Economy.GetCurrencies(baseOptions, currenciesCacheSC, CurrenciesFailCallback, CurrenciesSuccessCallback, CurrenciesSuccessCallback);
        }

        private void CurrenciesSuccessCallback(ResponseObjectHandler objHandler)
        {
            List<Currency> currencies = new List<Currency>();
            // Builds the list by index from the response hits, in response order.
            for (int i = 0; i < objHandler.GetNumHits(); i++)
            {
                Currency p = objHandler.GetHitFromIndex<Currency>(i);
                currencies.Add(p);
            }
            m_delegate.GetCurrenciesSuccess(currencies);
        }

        private void CurrenciesFailCallback(Hashtable errorTable)
        {
            Debugger.Log("CurrenciesFailCallback", Debugger.Severity.MESSAGE);
            m_delegate.GetCurrenciesFail();
        }
    }
}
