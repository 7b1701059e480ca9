/*
 * The game's start: the framework's steps, then what the game itself needs started. The game's
 * products are registered with the shop, and once the inventory is asked for, the levels, worlds
 * and the challenge progress load and the daily challenge starts; the start screen shows before the
 * consent popup can open over it. Interstitials show only at the locations the game settings allow;
 * each start counts towards the cross-promotion's boot rules.
 */
using System.Linq;
using Core;
using Core.Ads;
using Core.Utils;
using DravoviaServerObjects;
using Evrario.Market;
using UnityEngine;

public class DravoviaBootstrap : Bootstrap
{
	/// <summary>The device is too slow for the extras that cost frames.</summary>
	public bool slowDevice;

	protected override void AmmendInitList()
	{
		m_initList.Insert(m_initList.IndexOf(InitProductManager) + 1, RegisterProducts);
		m_initList.Insert(m_initList.IndexOf(InitInventoryItemManager) + 1, InitLevelData);
		m_initList.Insert(m_initList.IndexOf(InitGDPR), ShowStartScreen);
	}

	/// <summary>The game's products, and the bank that pays for them, known before a purchase.</summary>
	private void RegisterProducts()
	{
		ProductManager.Instance.RegisterProducts(new DravoviaProducts());
		BankManager.Instance.Touch();
	}

	private void InitLevelData()
	{
		LevelManager.Instance.RequestAllLevels();
		ChallengesDataManager.Instance.Touch();
		DailyChallenges.Instance.Touch();
	}

	private void ShowStartScreen()
	{
		DravoviaScreenManager.ReplaceAllScreens(ScreenID.START_SCREEN);
	}

	/// <summary>The rate-us prompt waits for the game's challenge list, the map.</summary>
	protected override void InitRateAppManager()
	{
		base.InitRateAppManager();
		RateAppManager.Instance.SetPopupScreen(ScreenID.CHALLENGES_MAP_SCREEN);
	}

	protected override void InitAdsManager()
	{
		slowDevice = SlowDeviceCheck.IsSlowDevice();
		base.InitAdsManager();
	}

	protected override void InitCrossPromotionInterstitialsAndBanners()
	{
		SaveDataManager.SetInt(BucketCrossPromotion.CROSSPROMO_BOOT_COUNTER, SaveDataManager.GetInt(BucketCrossPromotion.CROSSPROMO_BOOT_COUNTER, 0) + 1);
		SaveDataManager.SetBool(BucketCrossPromotion.INTERSTITITAL_SHOWN_THIS_SESSION, false);
	}

	protected override void InitAdsCanShowInterstitial()
	{
		AdsManager.Instance.SetCanShowInterstitial(location =>
		{
			InterstitialLocation[] locations = DravoviaGameSettingsManager.Instance.GetGameSettings().interstitialLocations;
			return locations != null && locations.Any(l => l.location == location && l.canShow);
		});
	}
}
