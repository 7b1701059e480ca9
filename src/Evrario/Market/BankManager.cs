/*
 * The player's currencies: the balances the server keeps, plus the changes made on the device that
 * it has not taken yet.
 */
using System.Collections.Generic;
using Core.Utils;
using EvrarioObjects;
using Evrario.Utils;
using FenvaDex;

namespace Evrario.Market
{
    /// <summary>
    /// BankServer answers through the Success and Fail methods below, which it reaches through the
    /// delegate interface.
    /// </summary>
    public class BankManager : MonoSingleton<BankManager>, BankServer.IDelegate
    {
        private BankServer m_bankServer;
        private Bank m_bank;
        private List<Currency> m_currencies = new List<Currency>();

        protected override void Init()
        {
            base.Init();
            m_bankServer = new BankServer(this);
            m_bankServer.GetCurrencies();
            m_bankServer.GetBank();
            // A new player has a different bank on the server, so the bank is asked for again.
            EvrarioEvents.NewPlayer += HandleNewPlayer;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EvrarioEvents.NewPlayer -= HandleNewPlayer;
        }

        private void HandleNewPlayer(Player player)
        {
            m_bankServer.GetBank();
        }

        public int GetBalance(string currency)
        {
            int balance = 0;
            if (m_bank != null && m_bank.balances != null)
                m_bank.balances.TryGetValue(currency, out balance);
            // The server's balance plus the changes made on the device that the server has not
            // taken yet. For example, a server balance of 100 and a pending spend of -30 give 70.
            // With no bank yet, or no entry for the currency, the server part counts as 0.
            return balance + MonoSingleton<MutationHistoryManager>.Instance.GetBankMutation(currency);
        }

        public bool CanAffordProduct(Product product)
        {
            string currency = product.GetCostCurrency();
            // A product with no cost currency is never affordable.
            return currency != null && GetBalance(currency) >= product.GetCost();
        }

        public List<Currency> GetCurrencies()
        {
            return m_currencies;
        }

        public void GetBankSuccess(Evrario.ResponseObjectHandler objHandler)
        {
            // The bank is taken from the first hit, or else from the first Bank helper. When
            // neither is there, the bank held before is kept.
            Bank bank = objHandler.GetHitFromIndex<Bank>(0) ?? objHandler.GetHelperObject<Bank>();
            if (bank != null)
                m_bank = bank;
        }

        public void GetBankCacheSuccess(Evrario.ResponseObjectHandler objHandler)
        {
            // A cached answer is handled the same way as the server's answer.
            GetBankSuccess(objHandler);
        }

        public void GetBankFail()
        {
        }

        public void GetCurrenciesSuccess(List<Currency> currencies)
        {
            m_currencies = currencies;
        }

        public void GetCurrenciesFail()
        {
        }
    }
}
