/*
 * Exercises the shop against the test server: a purchase with coins, a store purchase left unpaid,
 * and a paid store purchase that the server grants. OpenShop creates the player and registers the
 * game's product list. It then waits until the product, the inventory items and a balance of 100
 * coins are loaded, and runs 300 more frames for the inventory's own answer. Finished is the
 * purchase callback and records each result in order, so the tests compare the whole sequence.
 */
using System.Collections.Generic;
using Core.Utils;
using Evrario.Market;
using Product = EvrarioObjects.Product;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests.Evrario.Market
{
    public class ProductManagerTests : ServerTest
    {
        private readonly List<ProductManager.PurchaseResult> m_results = new List<ProductManager.PurchaseResult>();

        private void OpenShop()
        {
            CreatePlayer();
            ProductManager.Instance.RegisterProducts(new DravoviaProducts());
            RunUntil(() => ProductManager.Instance.GetProduct("cup_star") != null
                && InventoryItemManager.Instance.GetInventoryItems() != null
                && BankManager.Instance.GetBalance("coins") == 100);
            // The player's inventory comes in its own answer, which nothing shows until it holds an item.
            RunFor(300);
        }

        private void Finished(Product product, ProductManager.PurchaseResult result)
        {
            m_results.Add(result);
        }

        [Fact]
        public void BuyingWithCoinsGrantsTheItemUntilTheMoneyRunsOut()
        {
            OpenShop();
            Product cup = ProductManager.Instance.GetProduct("cup_star");

            ProductManager.Instance.BuyProduct(cup, Finished);
            Assert.True(InventoryItemManager.Instance.HasPurchasedProduct(cup));
            // The balance drops from 100 to 20, so the cup costs 80; a second purchase of 80 from
            // 20 gives CANNOT_AFFORD.
            Assert.Equal(20, BankManager.Instance.GetBalance("coins"));

            ProductManager.Instance.BuyProduct(cup, Finished);
            Assert.Equal(new[] { ProductManager.PurchaseResult.SUCCESS, ProductManager.PurchaseResult.CANNOT_AFFORD }, m_results);

            // The server takes the change: it counts the cup and the coins spent.
            Store.Player player = m_server.Store.FindPlayer("player-1");
            // The wait ends when the server holds the cup and no coin change is still pending on
            // the device.
            RunUntil(() => player.Items.ContainsKey("cup_star") && MutationHistoryManager.Instance.GetBankMutation("coins") == 0);
            Assert.Equal(20, player.Balances["coins"]);
            Assert.Equal(20, BankManager.Instance.GetBalance("coins"));
            // The failed second purchase added nothing: the inventory holds one cup.
            Assert.Equal(1, InventoryItemManager.Instance.GetPlayerInventoryQuantityOfInventoryItem(InventoryItemManager.Instance.GetInventoryItem("cup_star")));
        }

        [Fact]
        public void TheStoreAnswersUnpaid()
        {
            OpenShop();
            // Unless s_paid is set, the store reports no payment, so the purchase ends in ERROR
            // and no-ads is not owned.
            ProductManager.Instance.BuyNoAds(Finished);
            Assert.Equal(new[] { ProductManager.PurchaseResult.ERROR }, m_results);
            Assert.False(ProductManager.Instance.HasPurchasedNoAds());
        }

        [Fact]
        public void APaidStorePurchaseIsGrantedByTheServer()
        {
            OpenShop();
            // s_paid makes the store report payment; finally clears it so later tests see the
            // unpaid store.
            UnityPurchasing.s_paid = true;
            try
            {
                ProductManager.Instance.BuyNoAds(Finished);
                // The result arrives only after the server has answered, over later frames.
                RunUntil(() => m_results.Count == 1);
            }
            finally
            {
                UnityPurchasing.s_paid = false;
            }
            Assert.Equal(ProductManager.PurchaseResult.SUCCESS, m_results[0]);
            Assert.Equal(1, m_server.Store.FindPlayer("player-1").Items["no_ads"]);
        }
    }
}
