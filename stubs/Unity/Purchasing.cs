/*
 * Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service. It initialises, lists the
 * products it is given, each at the one price of this stand-in, and answers every purchase as
 * declined and every restore with nothing to restore: it never grants. Only code among the tests
 * may switch it to paid (s_paid, visible to the test assembly alone).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game.Tests")]

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable = 0,
        NonConsumable = 1,
        Subscription = 2
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable = 0,
        NoProductsAvailable = 1,
        AppNotKnown = 2
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable = 0,
        ExistingPurchasePending = 1,
        ProductUnavailable = 2,
        SignatureInvalid = 3,
        UserCancelled = 4,
        PaymentDeclined = 5,
        DuplicateTransaction = 6,
        Unknown = 7
    }

    public enum PurchaseProcessingResult
    {
        Complete = 0,
        Pending = 1
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }

        public string storeSpecificId
        {
            get { return id; }
        }

        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// Every product reports this one fixed price, price string and currency, whereas Unity IAP
        /// fills them from the store's own product data.
        /// </summary>
        public decimal localizedPrice
        {
            get { return 0.99m; }
        }

        public string localizedPriceString
        {
            get { return "$0.99"; }
        }

        public string isoCurrencyCode
        {
            get { return "USD"; }
        }

        public string localizedTitle { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata { localizedTitle = definition.id };
        }

        public ProductDefinition definition { get; }

        public ProductMetadata metadata { get; }

        /// <summary>
        /// Always true here, while in Unity it depends on what the store reports for the product.
        /// </summary>
        public bool availableToPurchase
        {
            get { return true; }
        }

        public string receipt { get; internal set; }

        public bool hasReceipt
        {
            get { return receipt != null; }
        }

        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public interface IPurchasingModule
    {
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);

        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Set by test code alone: purchases are then paid.</summary>
        internal static bool s_paid;

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener m_listener;
            private int m_transactions;

            public Store(IStoreListener listener, ConfigurationBuilder builder)
            {
                m_listener = listener;
                products = new ProductCollection(builder.m_products.Select(d => new Product(d)).ToArray());
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null)
                {
                    m_listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                }
                else if (s_paid)
                {
                    product.transactionID = "stand-in-" + ++m_transactions;
                    product.receipt = "{\"Store\":\"stand-in\",\"TransactionID\":\"" + product.transactionID + "\"}";
                    // The PurchaseProcessingResult is ignored, so Pending and Complete act the
                    // same; in Unity, Pending keeps the transaction open until
                    // ConfirmPendingPurchase.
                    m_listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }

            /// <summary>
            /// Does nothing, whereas Unity IAP finishes the pending transaction with the store
            /// here.
            /// </summary>
            public void ConfirmPendingPurchase(Product product)
            {
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                callback(true);
            }
        }

        /// <summary>
        /// The listener's OnInitialized runs before Initialize returns, while Unity IAP initialises
        /// asynchronously and calls back later.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener, builder);
            listener.OnInitialized(store, store);
        }
    }
}
