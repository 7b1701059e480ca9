/*
 * Exercises the start screen against the test server: the special offer across three boots, the
 * no-ads button offline, and a no-ads purchase answered unpaid. The helper waits until the no-ads
 * product and the player's inventory are both known. Quit followed by MainScene.Load stands for a
 * new boot while the server keeps the player's state.
 */
using Core.Ads;
using Evrario.Market;
using UnityEngine;
using Xunit;

namespace Game.Tests.UI
{
    public class StartScreenTests : ServerTest
    {
        /// <summary>The shop and the player's inventory have answered.</summary>
        private static void RunUntilTheShopIsKnown()
        {
            RunUntil(() => ProductManager.Instance.GetNoAdsProduct() != null && InventoryItemManager.Instance.GetInventoryItems() != null);
        }

        [Fact]
        public void TheSpecialOfferShowsAsTheSecondBootStartsAndItsFirstPressBuysItWhenAffordable()
        {
            // On the first boot, GDPR is agreed and closed, and the start screen shows no offer.
            MainScene.Load(false);
            RunUntilTheShopIsKnown();
            Program.Run("tap", "PopUpGDPR.OnAgreePressed", "true");
            Program.Run("tap", "PopUpGDPR.ClosePopup");
            DravoviaScreenManager.ReplaceScreen(ScreenID.START_SCREEN);
            Assert.Null(Object.FindObjectOfType<SpecialOfferPopup>());

            // The second boot: the offer shows as the game starts, and the player's 100 coins buy it.
            Engine.Quit();
            MainScene.Load(false);
            RunUntilTheShopIsKnown();
            // One frame after the shop is known, the offer popup is there.
            Engine.Frame();
            Assert.NotNull(Object.FindObjectOfType<SpecialOfferPopup>());
            Program.Run("tap", "SpecialOfferPopup.OnBuyPressed");
            // The buy takes the 100 coins down to 20, so the offer cost 80, and the cup is owned.
            Assert.Equal(20, BankManager.Instance.GetBalance("coins"));
            Assert.True(InventoryItemManager.Instance.HasPurchasedProduct(ProductManager.Instance.GetProduct("cup_star")));
            // With 20 coins left it is refused.
            ProductManager.PurchaseResult refused = ProductManager.PurchaseResult.SUCCESS;
            ProductManager.Instance.BuyProduct("cup_star", (product, result) => refused = result);
            Assert.Equal(ProductManager.PurchaseResult.CANNOT_AFFORD, refused);
            // The refused buy leaves the balance untouched.
            Assert.Equal(20, BankManager.Instance.GetBalance("coins"));
            // Bought and taken by the server, it shows no more, however early the start screen asks.
            RunUntil(() => MutationHistoryManager.Instance.GetInventoryMutation("cup_star") == 0);
            Engine.Quit();
            MainScene.Load(false);
            RunUntilTheShopIsKnown();
            // One frame is the earliest the offer showed before; it still stays away.
            Engine.Frame();
            Assert.Null(Object.FindObjectOfType<SpecialOfferPopup>());
        }

        [Fact]
        public void OfflineTheNoAdsButtonShowsTheNoConnectionPopup()
        {
            MainScene.Load(false);
            RunUntilTheShopIsKnown();
            // The variable is process-wide, so the finally block clears it even if an assertion
            // fails, or later tests would start offline.
            System.Environment.SetEnvironmentVariable("UNITY_INTERNET_REACHABILITY", "NotReachable");
            try
            {
                Program.Run("tap", "StartScreen.OnNoAdsPressed");
                Assert.NotNull(Object.FindObjectOfType<PopupNoConnection>());
                Assert.Null(Object.FindObjectOfType<NoAdsPopup>());
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("UNITY_INTERNET_REACHABILITY", null);
            }
        }

        [Fact]
        public void TheNoAdsPurchaseAnsweredUnpaidLeavesTheAds()
        {
            MainScene.Load(false);
            RunUntilTheShopIsKnown();
            // The server answers this purchase unpaid; thirty frames let the answer arrive.
            Program.Run("tap", "StartScreen.OnNoAdsPressed");
            Engine.Frames(30);
            // Ads stay on, and no no-ads popup is left open.
            Assert.False(ProductManager.Instance.HasPurchasedNoAds());
            Assert.Null(Object.FindObjectOfType<NoAdsPopup>());
            // The first chance after the start is skipped, the next shows.
            Assert.False(AdsManager.Instance.ShowInterstitial("level_end"));
            Assert.True(AdsManager.Instance.ShowInterstitial("level_end"));
        }
    }
}
