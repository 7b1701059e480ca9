/*
 * The game's ads over the ad network: the banner, interstitials at the locations the game lets
 * them show, and rewarded videos the player asks for, which answer how the video ended. An
 * interstitial right after the game comes back from the background is skipped (LockScreen). The
 * no-ads product, once bought or once the inventory shows it owned, ends banners and interstitials; rewarded videos stay. AdEvents tell the game
 * when a full-screen ad covers it and when it has gone. Once a session, when its location's rules
 * allow, the studio's own promotion takes an interstitial's place.
 */
using System;
using AdNetwork;
using Core.Analytics;
using Core.Events;
using Core.Utils;
using Evrario.Market;
using UnityEngine;
using Application = UnityEngine.Application;

namespace Core.Ads
{
	public class AdsManager : MonoSingleton<AdsManager>
	{
		public enum BannerPosition
		{
			TOP,
			BOTTOM
		}

		public enum VideoResult
		{
			Finished,
			Skipped,
			Failed,
			FailedNoInternet
		}

		private AdProvider m_provider;
		private BannerPosition m_bannerPosition = BannerPosition.BOTTOM;
		private bool m_screenLocked;
		private Func<string, bool> m_canShowInterstitial = location => false;
		private Action<VideoResult> m_videoCallback;
		private bool m_crossPromotionInterstitialActive;

		private const string CROSS_PROMOTION_INTERSTITIAL = "Interstitial";
		private const string CROSS_PROMOTION_INTERSTITIAL_PREFAB = "Prefabs/PopUps/CrossPromotionInterstitial";

		protected override void Init()
		{
			m_provider = new AdProvider();
			m_provider.onAdShowing += HandleAdShowing;
			m_provider.onAdClosed += HandleAdClosed;
			MarketEvents.ProductsFetched += HandleMarketKnown;
			InventoryEvents.InventoryFetched += HandleMarketKnown;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			MarketEvents.ProductsFetched -= HandleMarketKnown;
			InventoryEvents.InventoryFetched -= HandleMarketKnown;
		}

		/// <summary>The banner shows before the shop and the inventory are known: once they show no-ads owned, it goes.</summary>
		private void HandleMarketKnown()
		{
			if (HasNoAds())
				m_provider.destroyBanner();
		}

		public AdProvider GetAdProvider()
		{
			return m_provider;
		}

		private bool HasNoAds()
		{
			return ProductManager.Instance.HasPurchasedNoAds();
		}

		public void SetBannerPosition(BannerPosition position)
		{
			m_bannerPosition = position;
		}

		public void EnableBannerAds(bool enable)
		{
			if (enable && !HasNoAds())
				m_provider.loadBanner();
			else
				m_provider.destroyBanner();
		}

		public void LoadInterstitial()
		{
			if (!HasNoAds())
				m_provider.loadInterstitial();
		}

		/// <summary>The rule that says whether an interstitial may show at a location.</summary>
		public void SetCanShowInterstitial(Func<string, bool> canShow)
		{
			m_canShowInterstitial = canShow;
		}

		/// <summary>Whether the studio's own promotion is on screen as an interstitial.</summary>
		public bool IsCrossPromotionInterstitialActive()
		{
			return m_crossPromotionInterstitialActive;
		}

		private bool ShowCrossPromotionInterstitial()
		{
			Evrario.CrossPromotionLocation page = Evrario.CrossPromotionManager.Instance.GetLocationSettings(CROSS_PROMOTION_INTERSTITIAL);
			if (page == null || !page.CanShow() || !page.CanShow_BootsBetween() || !page.CanShow_TimeBefore() || SaveDataManager.GetBool(BucketCrossPromotion.INTERSTITITAL_SHOWN_THIS_SESSION, false))
				return false;
			SaveDataManager.SetBool(BucketCrossPromotion.INTERSTITITAL_SHOWN_THIS_SESSION, true);
			SaveDataManager.SetLong(BucketCrossPromotion.INTERSTITITAL_SHOWN_TIMESTAMP, Date.GetEpochTimeMills());

			GameObject popup = Instantiate(Resources.Load<GameObject>(CROSS_PROMOTION_INTERSTITIAL_PREFAB), UI.ScreenManager.Instance.GetCanvas().transform);
			CrossPromotion promotion = popup.GetComponent<CrossPromotion>();
			m_crossPromotionInterstitialActive = true;
			Action closed = () =>
			{
				m_crossPromotionInterstitialActive = false;
				Destroy(popup);
			};
			promotion.Initialize(CROSS_PROMOTION_INTERSTITIAL);
			promotion.PlayAd(closed, closed, false);
			return true;
		}

		/// <summary>Shows an interstitial at the location when its rule, the no-ads purchase and the lock allow.</summary>
		public bool ShowInterstitial(string location)
		{
			if (HasNoAds() || !m_canShowInterstitial(location))
				return false;
			if (m_screenLocked)
			{
				m_screenLocked = false;
				return false;
			}
			if (!m_provider.isInterstitialReady())
			{
				Dispatcher.SendEvent(Core.Analytics.Events.AD_INTERSTITIAL_NOT_LOADED, "location", location);
				LoadInterstitial();
				return false;
			}
			if (ShowCrossPromotionInterstitial())
				return true;
			Dispatcher.SendEvent(Core.Analytics.Events.AD_INTERSTITIAL_DISPLAYED, "location", location);
			m_provider.showInterstitial(location);
			return true;
		}

		public void LockScreen()
		{
			m_screenLocked = true;
		}

		public bool CanShowUserRequestedAd(string placement)
		{
			return Application.internetReachability != NetworkReachability.NotReachable && m_provider.isRewardedVideoReady();
		}

		public void ShowUserRequestedAd(Action<VideoResult> callback, string placement)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				callback(VideoResult.FailedNoInternet);
				return;
			}
			if (!m_provider.isRewardedVideoReady())
			{
				callback(VideoResult.Failed);
				return;
			}
			m_videoCallback = callback;
			m_provider.showRewardedVideo(placement);
		}

		/// <summary>The no-ads product is bought: the banner goes at once.</summary>
		public void OnPurchasedNoAds()
		{
			EnableBannerAds(false);
		}

		private void HandleAdShowing(string placement)
		{
			AdEvents.SendAdStartedShowEvent();
		}

		private void HandleAdClosed(string placement, bool watched)
		{
			AdEvents.SendAdShownEvent();
			Action<VideoResult> callback = m_videoCallback;
			m_videoCallback = null;
			if (callback != null)
				callback(watched ? VideoResult.Finished : VideoResult.Skipped);
			else
				LoadInterstitial();
		}
	}
}
