/*
 * Loads the product list from the server, adds price and availability data from the platform app
 * store, and carries out purchases. Products that need a store receipt are bought through
 * AppStore. When its purchase completes, the receipt goes to PurchaseServer, and PurchaseSuccess
 * then finishes the flow. Other products are paid for at once through BankManager and
 * MutationHistoryManager. m_purchaseInProgress and m_finishedCallback are shared by both paths and
 * allow one purchase at a time. Receipts that arrive without an authenticated player are kept in
 * PlayerPrefs under "products_restore" and sent again once a player exists, until the server
 * confirms them.
 */
namespace Evrario.Market
{
    using Core.Analytics;
    using Core.Events;
    using Core.Market;
    using Core.Utils;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Purchasing;

    public class ProductManager : MonoSingleton<ProductManager>, AppStore.IDelegate, FenvaDex.ProductServer.IDelegate, FenvaDex.PurchaseServer.IDelegate
    {
        /// <summary>
        /// Not read by any method here; GetServerProducts is always called with 0.
        /// </summary>
        private const int PRODUCTS_REQUEST_CACHE_TIME = 0x83d60;
        private const string RESTORE_PREFS_KEY = "products_restore";
        /// <summary>
        /// Products the store reported as available. Only these can be bought through BuyProduct's
        /// receipt path.
        /// </summary>
        private List<EvrarioObjects.Product> m_storeVerifiedProducts = new List<EvrarioObjects.Product>();
        private List<EvrarioObjects.Product> m_evrarioProducts = new List<EvrarioObjects.Product>();
        private Products m_products;
        private Core.Market.AppStore m_appStore;
        private Action<EvrarioObjects.Product, PurchaseResult> m_finishedCallback;
        private FenvaDex.ProductServer m_productServer;
        private FenvaDex.PurchaseServer m_purchaseServer;
        private bool m_evrarioProductsReady;
        /// <summary>
        /// Non-null means a purchase is running. OnAppStorePurchasedComplete also uses it to tell a
        /// user purchase from a store-initiated restore.
        /// </summary>
        private EvrarioObjects.Product m_purchaseInProgress;
        private RestoreProductsData m_productsToRestore;

        public ProductManager()
        {
        }

        /// <summary>
        /// Saved restores are read before the servers exist, and the purchase server is created
        /// before TryToRestoreSavedRestores runs, because that method sends through it.
        /// </summary>
        protected override void Init()
        {
            if (PlayerPrefs.HasKey("products_restore"))
            {
                string json = PlayerPrefs.GetString("products_restore", string.Empty);
                this.m_productsToRestore = JsonUtility.FromJson<RestoreProductsData>(json);
            }
            this.m_productServer = new FenvaDex.ProductServer(this);
            this.m_purchaseServer = new FenvaDex.PurchaseServer(this);
            this.m_products = new Products();
            this.m_appStore = new Core.Market.AppStore();
            this.m_appStore.Initialise(this);
            this.GetServerProducts(0);
            Evrario.Utils.EvrarioEvents.NewPlayer += new Evrario.Utils.EvrarioEvents.PlayerEvent(this.HandleNewPlayer);
            Evrario.Utils.EvrarioEvents.PlayerSwappedAccount += new Evrario.Utils.EvrarioEvents.PlayerEvent(this.HandleSwappedAccount);
            if (MonoSingleton<PlayerHandler>.Instance.HasAuthPlayer())
            {
                this.TryToRestoreSavedRestores();
            }
        }

        /// <summary>
        /// The saved flag makes OnFetchedAppStoreProducts restore again on each later product
        /// fetch, until a completed store purchase clears the flag.
        /// </summary>
        public void RestorePurchasesOnInitialised()
        {
            this.RestorePurchases(null);
            SaveDataManager.SetBool("upgrade_restore_required", true);
        }

        /// <summary>
        /// A new player gets the product list again and also gets any receipts saved while no one
        /// was signed in; a swapped account only refetches.
        /// </summary>
        private void HandleNewPlayer(EvrarioObjects.Player player)
        {
            this.GetServerProducts(0);
            this.TryToRestoreSavedRestores();
        }

        private void HandleSwappedAccount(EvrarioObjects.Player player)
        {
            this.GetServerProducts(0);
        }

        private void GetServerProducts(int time)
        {
            this.m_productServer.GetProducts(time);
        }

        /// <summary>
        /// Receipt-based products are split into consumable and non-consumable codes for the store.
        /// Currency-priced products skip the store and are kept only in m_evrarioProducts. Special
        /// offers come from the helper objects of the same response.
        /// </summary>
        private void TryFetchProducts(ResponseObjectHandler objHandler)
        {
            this.m_evrarioProducts.Clear();
            List<EvrarioObjects.ProductSpecialOffer> helperObjects = objHandler.GetHelperObjects<EvrarioObjects.ProductSpecialOffer>();
            MonoSingleton<SpecialOfferManager>.Instance.SetSpecialOffers(helperObjects);
            List<string> productCodes = new List<string>();
            List<string> consumableProductCodes = new List<string>();
            int numHits = objHandler.GetNumHits();
            for (int i = 0; i < numHits; i++)
            {
                EvrarioObjects.Product hitFromIndex = objHandler.GetHitFromIndex<EvrarioObjects.Product>(i);
                if (hitFromIndex != null)
                {
                    hitFromIndex.Print("Evrario product: " + hitFromIndex.code + " ", LogChannel.Products);
                    if (hitFromIndex.requiresStoreReceipt)
                    {
                        if (hitFromIndex.consumable)
                        {
                            consumableProductCodes.Add(hitFromIndex.code);
                        }
                        else
                        {
                            productCodes.Add(hitFromIndex.code);
                        }
                    }
                    this.m_evrarioProducts.Add(hitFromIndex);
                }
            }
            this.m_appStore.FetchProducts(productCodes, consumableProductCodes);
        }

        public void RegisterProducts(Products products)
        {
            this.m_products = products;
        }

        /// <summary>
        /// Ownership is decided by InventoryItemManager from the product's inventory item codes.
        /// The result is false when no no-ads client ID is registered or no server product matches
        /// it.
        /// </summary>
        public bool HasPurchasedNoAds()
        {
            bool flag = false;
            string noAdsProduct = this.m_products.GetNoAdsProduct();
            if (!string.IsNullOrEmpty(noAdsProduct))
            {
                EvrarioObjects.Product productWithClientID = this.GetProductWithClientID(noAdsProduct);
                if (productWithClientID != null)
                {
                    flag = MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(productWithClientID);
                }
            }
            return flag;
        }

        public EvrarioObjects.Product GetNoAdsProduct()
        {
            EvrarioObjects.Product productWithClientID = null;
            string noAdsProduct = this.m_products.GetNoAdsProduct();
            if (!string.IsNullOrEmpty(noAdsProduct))
            {
                productWithClientID = this.GetProductWithClientID(noAdsProduct);
            }
            return productWithClientID;
        }

        /// <summary>
        /// When no no-ads product exists, the callback runs at once with a null product and ERROR.
        /// </summary>
        public void BuyNoAds(Action<EvrarioObjects.Product, PurchaseResult> finishedCallback)
        {
            EvrarioObjects.Product noAdsProduct = this.GetNoAdsProduct();
            if (noAdsProduct != null)
            {
                this.BuyProduct(noAdsProduct, finishedCallback);
            }
            else
            {
                finishedCallback(noAdsProduct, PurchaseResult.ERROR);
            }
        }

        /// <summary>
        /// Keeps the order of m_evrarioProducts, where store-verified products were moved to the
        /// end.
        /// </summary>
        public List<EvrarioObjects.Product> GetAllShopProducts()
        {
            List<EvrarioObjects.Product> list = new List<EvrarioObjects.Product>();
            foreach (EvrarioObjects.Product product in this.m_evrarioProducts)
            {
                if (product.showInShop)
                {
                    list.Add(product);
                }
            }
            return list;
        }

        public EvrarioObjects.Product GetProductWithClientID(string clientID)
        {
            foreach (EvrarioObjects.Product product in this.m_evrarioProducts)
            {
                if (product.clientID == clientID)
                {
                    return product;
                }
            }
            return null;
        }

        private EvrarioObjects.Product GetEvrarioProduct(string productCode)
        {
            EvrarioObjects.Product product = null;
            if (this.m_evrarioProducts != null)
            {
                product = this.m_evrarioProducts.Find(item => item.code == productCode);
            }
            return product;
        }

        public EvrarioObjects.Product GetProductFromProductCode(string productCode) => 
            this.GetEvrarioProduct(productCode);

        private EvrarioObjects.Product GetStoreVerifiedProduct(string productCode)
        {
            EvrarioObjects.Product product = null;
            if (this.m_storeVerifiedProducts != null)
            {
                product = this.m_storeVerifiedProducts.Find(item => item.code == productCode);
            }
            return product;
        }

        /// <summary>
        /// A null product does nothing and never calls back. The callback is stored before the
        /// in-progress check, so a call during a running purchase replaces the callback that
        /// purchase will finish with, yet starts nothing. A receipt product the store has not
        /// verified also returns without a callback. The currency path completes synchronously: for
        /// example, a cost of 100 grants the side effects, records a bank transaction of -100 in
        /// the cost currency, and reports SUCCESS.
        /// </summary>
        public void BuyProduct(EvrarioObjects.Product product, Action<EvrarioObjects.Product, PurchaseResult> finishedCallback)
        {
            if (product != null)
            {
                this.m_finishedCallback = finishedCallback;
                if (this.m_purchaseInProgress == null)
                {
                    if (product.requiresStoreReceipt)
                    {
                        if (this.GetStoreVerifiedProduct(product.code) != null)
                        {
                            this.m_purchaseInProgress = product;
                            this.m_appStore.BuyProductID(product.code);
                        }
                    }
                    else if (MonoSingleton<BankManager>.Instance.CanAffordProduct(product))
                    {
                        this.m_purchaseInProgress = product;
                        MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(this.m_purchaseInProgress);
                        MonoSingleton<MutationHistoryManager>.Instance.DoBankTransaction(product.GetCostCurrency(), -product.GetCost(), "none");
                        this.Finish(PurchaseResult.SUCCESS);
                    }
                    else
                    {
                        this.Finish(PurchaseResult.CANNOT_AFFORD);
                    }
                }
            }
        }

        public void BuyProduct(string productID, Action<EvrarioObjects.Product, PurchaseResult> finishedCallback)
        {
            EvrarioObjects.Product product = this.GetEvrarioProduct(productID);
            this.BuyProduct(product, finishedCallback);
        }

        public EvrarioObjects.Product GetProduct(string productID) => 
            this.GetEvrarioProduct(productID);

        /// <summary>
        /// Ignored while a purchase is running. Restored items reach OnAppStorePurchasedComplete
        /// with m_purchaseInProgress null, so they are flagged as restores.
        /// </summary>
        public void RestorePurchases(Action<EvrarioObjects.Product, PurchaseResult> finishedCallback)
        {
            if (this.m_purchaseInProgress == null)
            {
                this.m_finishedCallback = finishedCallback;
                this.m_appStore.RestorePurchases();
            }
        }

        /// <summary>
        /// The callback is not cleared, so it stays in place for later completions such as
        /// restores, which pass a null product.
        /// </summary>
        private void Finish(PurchaseResult result)
        {
            if (this.m_finishedCallback != null)
            {
                this.m_finishedCallback(this.m_purchaseInProgress, result);
            }
            this.m_purchaseInProgress = null;
        }

        /// <summary>
        /// Each confirmed purchase code is removed from the saved restore list. Attribution and
        /// analytics events are sent only for a user purchase in the live environment. Finish runs
        /// before the products event and the cache write.
        /// </summary>
        public void PurchaseSuccess(ResponseObjectHandler objHandler)
        {
            int numHits = objHandler.GetNumHits();
            for (int i = 0; i < numHits; i++)
            {
                EvrarioObjects.Purchase hitFromIndex = objHandler.GetHitFromIndex<EvrarioObjects.Purchase>(i);
                if (hitFromIndex != null)
                {
                    this.RemoveProductDataFromRestore(hitFromIndex.productCode);
                }
            }
            if ((this.m_purchaseInProgress != null) && MonoSingleton<Server>.Instance.IsCurrentEnvironmentLive())
            {
                MonoSingleton<AppsFlyerSetup>.Instance.ProductPurchased(this.m_purchaseInProgress.price, this.m_purchaseInProgress.currencyCode, this.m_purchaseInProgress.name);
                List<Dispatcher.Param> parameters = new List<Dispatcher.Param>();
                parameters.Add(new Dispatcher.Param("cost_value", this.m_purchaseInProgress.price));
                parameters.Add(new Dispatcher.Param("cost_code", this.m_purchaseInProgress.currencyCode));
                parameters.Add(new Dispatcher.Param("name", this.m_purchaseInProgress.name));
                Dispatcher.SendEvent("appsflyer_product_purchased", parameters.ToArray());
            }
            this.Finish(PurchaseResult.SUCCESS);
            MarketEvents.SendProductsFetchedEvent();
            MonoSingleton<Server>.Instance.WriteOutCache();
        }

        public void PurchaseFail()
        {
            this.Finish(PurchaseResult.ERROR);
        }

        public void GetProductsSuccess(ResponseObjectHandler objHandler)
        {
            this.TryFetchProducts(objHandler);
        }

        public void GetProductsCacheSuccess(ResponseObjectHandler objHandler)
        {
            this.TryFetchProducts(objHandler);
        }

        public void GetProductsFail()
        {
        }

        /// <summary>
        /// Only store products that are available to purchase and also known to the server get
        /// their price metadata copied. Each one is moved to the end of m_evrarioProducts; for
        /// example, [A, B, C] with only B verified becomes [A, C, B]. The verified list is rebuilt
        /// on each call.
        /// </summary>
        public void OnFetchedAppStoreProducts(ProductCollection appStoreProducts)
        {
            if (SaveDataManager.GetBool("upgrade_restore_required", false))
            {
                this.RestorePurchases(null);
            }
            this.m_storeVerifiedProducts.Clear();
            for (int i = 0; i < appStoreProducts.all.Length; i++)
            {
                Product product = appStoreProducts.all[i];
                if (product.availableToPurchase)
                {
                    EvrarioObjects.Product product2 = this.m_evrarioProducts.Find(item => item.code == product.definition.id);
                    if (product2 != null)
                    {
                        product2.localizedPrice = product.metadata.localizedPriceString;
                        product2.currencyCode = product.metadata.isoCurrencyCode;
                        product2.price = product.metadata.localizedPrice;
                        this.m_storeVerifiedProducts.Add(product2);
                        this.m_evrarioProducts.Remove(product2);
                        this.m_evrarioProducts.Add(product2);
                    }
                }
            }
            MarketEvents.SendProductsFetchedEvent();
        }

        /// <summary>
        /// Sends every saved receipt again. Entries stay saved until PurchaseSuccess removes them
        /// by product code, so an unconfirmed entry is sent again on the next call.
        /// </summary>
        private void TryToRestoreSavedRestores()
        {
            if (((this.m_productsToRestore != null) && (this.m_productsToRestore.products != null)) && (this.m_productsToRestore.products.Count > 0))
            {
                for (int i = 0; i < this.m_productsToRestore.products.Count; i++)
                {
                    ProductData data = this.m_productsToRestore.products[i];
                    this.m_purchaseServer.PurchaseAppStoreProduct(data.productDefID, data.receipt, data.restore, data.localisedPrice, data.currencyCode);
                }
            }
        }

        /// <summary>
        /// Removes only the first entry with this code. The key is deleted when the list becomes
        /// empty and rewritten otherwise. When nothing matched, PlayerPrefs is left alone.
        /// </summary>
        private void RemoveProductDataFromRestore(string code)
        {
            bool isChanged = false;
            if (((this.m_productsToRestore != null) && (this.m_productsToRestore.products != null)) && (this.m_productsToRestore.products.Count > 0))
            {
                for (int i = 0; i < this.m_productsToRestore.products.Count; i++)
                {
                    ProductData data = this.m_productsToRestore.products[i];
                    if (data.productDefID == code)
                    {
                        isChanged = true;
                        this.m_productsToRestore.products.Remove(data);
                        break;
                    }
                }
            }
            if (((isChanged && (this.m_productsToRestore != null)) && (this.m_productsToRestore.products != null)) && (this.m_productsToRestore.products.Count == 0))
            {
                PlayerPrefs.DeleteKey("products_restore");
            }
            else if ((isChanged && (this.m_productsToRestore != null)) && (this.m_productsToRestore.products != null))
            {
                string json = JsonUtility.ToJson(this.m_productsToRestore);
                PlayerPrefs.SetString("products_restore", json);
            }
        }

        /// <summary>
        /// The restore flag is true when the store delivered a product without a running BuyProduct
        /// call. Without an authenticated player, the receipt is stored rather than sent, and the
        /// callback is not run until a later PurchaseSuccess.
        /// </summary>
        public void OnAppStorePurchasedComplete(Product product)
        {
            if (SaveDataManager.GetBool("upgrade_restore_required", false))
            {
                SaveDataManager.SetBool("upgrade_restore_required", false);
            }
            if (MonoSingleton<PlayerHandler>.Instance.HasAuthPlayer())
            {
                this.m_purchaseServer.PurchaseAppStoreProduct(product.definition.id, product.receipt, this.m_purchaseInProgress == null, product.metadata.localizedPrice.ToString(), product.metadata.isoCurrencyCode);
            }
            else
            {
                if (this.m_productsToRestore == null)
                {
                    this.m_productsToRestore = new RestoreProductsData();
                }
                ProductData item = new ProductData {
                    productDefID = product.definition.id,
                    receipt = product.receipt,
                    restore = this.m_purchaseInProgress == null,
                    localisedPrice = product.metadata.localizedPrice.ToString(),
                    currencyCode = product.metadata.isoCurrencyCode
                };
                this.m_productsToRestore.products.Add(item);
                string json = JsonUtility.ToJson(this.m_productsToRestore);
                PlayerPrefs.SetString("products_restore", json);
            }
        }

        public void OnAppStorePurchasedFailed()
        {
            this.Finish(PurchaseResult.ERROR);
        }

        /// <summary>
        /// Outcome passed to the purchase callback together with the product involved.
        /// </summary>
        public enum PurchaseResult
        {
            SUCCESS,
            CANNOT_AFFORD,
            ERROR
        }

        /// <summary>
        /// One store receipt waiting to be sent to the purchase server. The fields are public so
        /// that JsonUtility serializes them into PlayerPrefs.
        /// </summary>
        [Serializable]
        public class ProductData
        {
            public string productDefID;
            public string receipt;
            public bool restore;
            public string localisedPrice;
            public string currencyCode;

            public ProductData()
            {
            }
        }

        /// <summary>
        /// Wrapper needed because JsonUtility serializes an object, not a bare list. The list is
        /// initialised so that entries can be added to a freshly created instance.
        /// </summary>
        [Serializable]
        public class RestoreProductsData
        {
            public List<ProductManager.ProductData> products = new List<ProductManager.ProductData>();

            public RestoreProductsData()
            {
            }
        }
    }
}
