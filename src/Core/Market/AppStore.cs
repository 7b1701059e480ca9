/*
 * The device's app store (Unity IAP): fetches the products the shop sells for money with their
 * store prices, buys one, and restores earlier purchases. What the store answers goes to the
 * delegate.
 */
using System.Collections.Generic;
using Core.Debugging;
using UnityEngine.Purchasing;

namespace Core.Market
{
    public class AppStore : IStoreListener
    {
        public interface IDelegate
        {
            void OnFetchedAppStoreProducts(ProductCollection appStoreProducts);
            void OnAppStorePurchasedComplete(Product product);
            void OnAppStorePurchasedFailed();
        }

        /// <summary>
        /// Initialise must set this before FetchProducts, because every store callback calls the
        /// delegate without a null check.
        /// </summary>
        private IDelegate m_delegate;
        /// <summary>
        /// Both stay null until OnInitialized runs, which is what BuyProductID and RestorePurchases
        /// check before using them.
        /// </summary>
        private IStoreController m_controller;
        private IExtensionProvider m_extensions;

        public void Initialise(IDelegate storeDelegate)
        {
            m_delegate = storeDelegate;
        }

        public void FetchProducts(List<string> nonConsumableCodes, List<string> consumableCodes)
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (string code in nonConsumableCodes)
                builder.AddProduct(code, ProductType.NonConsumable);
            foreach (string code in consumableCodes)
                builder.AddProduct(code, ProductType.Consumable);
            // Unity IAP starts asynchronously, and its answer comes back later through
            // OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        public void BuyProductID(string code)
        {
            // A buy made before the store has started is reported to the delegate as failed
            // straight away.
            if (m_controller == null)
                m_delegate.OnAppStorePurchasedFailed();
            else
                m_controller.InitiatePurchase(code);
        }

        /// <summary>The store hands back what was bought before, each as a completed purchase.</summary>
        public void RestorePurchases()
        {
            if (m_extensions == null)
                return;
            // Unity IAP delivers each restored purchase through ProcessPurchase, while this
            // callback only logs whether the restore as a whole succeeded.
            m_extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
                Debugger.Log("Restore finished: " + result, Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.MARKET));
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_controller = controller;
            m_extensions = extensions;
            // The collection carries the store's own prices for the codes that were registered in
            // FetchProducts.
            m_delegate.OnFetchedAppStoreProducts(controller.products);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // The delegate is not told about this failure; the controller stays null, so any later
            // buy fails at once.
            Debugger.Log("The store did not start: " + error, Debugger.Severity.WARNING, (int)SharedSystems.Systems.MARKET);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // The delegate grants the product before Complete is returned, and Complete tells the
            // store the transaction is finished, so it is not delivered again.
            m_delegate.OnAppStorePurchasedComplete(e.purchasedProduct);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            // The reason is only logged here; the delegate hears that the purchase failed but not
            // why.
            Debugger.Log("Purchase failed: " + reason, Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.MARKET);
            m_delegate.OnAppStorePurchasedFailed();
        }
    }
}
