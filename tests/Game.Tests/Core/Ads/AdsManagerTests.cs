using Core.Ads;
using Core.XP;
using Evrario.Market;
using UI;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests.Core.Ads
{
    public class AdsManagerTests : ServerTest
    {
        [Fact]
        public void ARewardedVideoCallsItsRewardBack()
        {
            MainScene.Load(false);
            RunUntil(() => InventoryItemManager.Instance.GetInventoryItems() != null);
            int xp = XPManager.Instance.GetXP();
            bool rewarded = false;
            DoubleXPButton button = Placeholder.Prefab("DoubleXPButton", typeof(DoubleXPButton)).GetComponent<DoubleXPButton>();
            button.Config(5, () => rewarded = true);

            button.OnDoubleXPPressed();
            Assert.True(rewarded);
            Assert.Equal(xp + 5, XPManager.Instance.GetXP());
        }

        [Fact]
        public void AnInterstitialShowsOnlyWhereItsRulesAllow()
        {
            MainScene.Load(false);
            RunUntil(() => ProductManager.Instance.GetNoAdsProduct() != null && InventoryItemManager.Instance.GetInventoryItems() != null);
            Assert.True(AdsManager.Instance.ShowInterstitial("level_end"));
            Assert.False(AdsManager.Instance.ShowInterstitial("boot"));

            // Back from the background, the first chance is skipped.
            Engine.Pause(true);
            Engine.Pause(false);
            Assert.False(AdsManager.Instance.ShowInterstitial("level_end"));
            Assert.True(AdsManager.Instance.ShowInterstitial("level_end"));

            UnityPurchasing.s_paid = true;
            try
            {
                ProductManager.PurchaseResult bought = ProductManager.PurchaseResult.ERROR;
                ProductManager.Instance.BuyNoAds((product, result) => bought = result);
                RunUntil(() => bought == ProductManager.PurchaseResult.SUCCESS);
            }
            finally
            {
                UnityPurchasing.s_paid = false;
            }

            // From the next start, the no-ads product keeps interstitials away.
            Engine.Quit();
            MainScene.Load(false);
            RunUntil(() => ProductManager.Instance.HasPurchasedNoAds());
            Assert.False(AdsManager.Instance.ShowInterstitial("level_end"));
        }
    }
}
