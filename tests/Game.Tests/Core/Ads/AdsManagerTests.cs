/*
 * Checks AdsManager's interstitial rules: each time the game becomes active the first level_end
 * chance is skipped and the next one shows, the boot placement does not show, and after the no-ads
 * product is bought the next launch shows no interstitial and no banner.
 */
using Core.Ads;
using Evrario.Market;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests.Core.Ads
{
    public class AdsManagerTests : ServerTest
    {
        [Fact]
        public void AnInterstitialShowsOnlyWhereItsRulesAllow()
        {
            MainScene.Load(false);
            RunUntil(() => ProductManager.Instance.GetNoAdsProduct() != null && InventoryItemManager.Instance.GetInventoryItems() != null);
            // As the game becomes active, at its start as back from the background, the first chance is skipped.
            Assert.False(AdsManager.Instance.ShowInterstitial("level_end"));
            Assert.True(AdsManager.Instance.ShowInterstitial("level_end"));
            Assert.False(AdsManager.Instance.ShowInterstitial("boot"));

            // A pause and resume counts as becoming active again, so the skip happens once more.
            Engine.Pause(true);
            Engine.Pause(false);
            Assert.False(AdsManager.Instance.ShowInterstitial("level_end"));
            Assert.True(AdsManager.Instance.ShowInterstitial("level_end"));

            // s_paid lets the purchase end in SUCCESS; the finally clears the static flag so later
            // tests buy nothing.
            UnityPurchasing.s_paid = true;
            try
            {
                // Starts as ERROR so the wait ends only on a SUCCESS callback.
                ProductManager.PurchaseResult bought = ProductManager.PurchaseResult.ERROR;
                ProductManager.Instance.BuyNoAds((product, result) => bought = result);
                RunUntil(() => bought == ProductManager.PurchaseResult.SUCCESS);
            }
            finally
            {
                UnityPurchasing.s_paid = false;
            }

            // From the next start, the no-ads product keeps interstitials and, once the inventory shows it, the banner away.
            Engine.Quit();
            MainScene.Load(false);
            RunUntil(() => ProductManager.Instance.HasPurchasedNoAds());
            Assert.False(AdsManager.Instance.ShowInterstitial("level_end"));
            // m_bannerShown is private, so it is read by reflection on the provider instance.
            Assert.False((bool)typeof(AdNetwork.AdProvider).GetField("m_bannerShown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(AdsManager.Instance.GetAdProvider()));
        }
    }
}
