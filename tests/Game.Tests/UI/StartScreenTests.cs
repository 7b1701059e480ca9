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
        public void TheSpecialOfferShowsAtTheStartScreenFromItsSecondBoot()
        {
            MainScene.Load(false);
            RunUntilTheShopIsKnown();
            Program.Run("tap", "PopUpGDPR.OnAgreePressed", "true");
            Program.Run("tap", "PopUpGDPR.ClosePopup");
            DravoviaScreenManager.ReplaceScreen(ScreenID.START_SCREEN);
            Assert.Null(Object.FindObjectOfType<SpecialOfferPopup>());

            Engine.Quit();
            MainScene.Load(false);
            RunUntilTheShopIsKnown();
            DravoviaScreenManager.ReplaceScreen(ScreenID.START_SCREEN);
            Assert.NotNull(Object.FindObjectOfType<SpecialOfferPopup>());
        }

        [Fact]
        public void TheNoAdsPurchaseAnsweredUnpaidLeavesTheAds()
        {
            MainScene.Load(false);
            RunUntilTheShopIsKnown();
            Program.Run("tap", "StartScreen.OnNoAdsPressed");
            Engine.Frames(30);
            Assert.False(ProductManager.Instance.HasPurchasedNoAds());
            Assert.Null(Object.FindObjectOfType<NoAdsPopup>());
            // The first chance after the start is skipped, the next shows.
            Assert.False(AdsManager.Instance.ShowInterstitial("level_end"));
            Assert.True(AdsManager.Instance.ShowInterstitial("level_end"));
        }
    }
}
