/*
 * The game's start: the framework's steps, then what the game itself needs started. The game's
 * products are registered with the shop, and once the inventory is asked for, the levels, worlds
 * and the challenge progress load and the daily challenge starts; a frame later the start screen shows,
 * then the consent popup over it. Interstitials show only at the locations the game settings allow;
 * each start counts towards the cross-promotion's boot rules.
 */
using System.Collections;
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

	/// <summary>The start screen shows once the managers started before it have run a frame (its daily
	/// challenge widget reads the daily challenges' clock); the consent popup then opens over it.</summary>
	protected override void InitGDPR()
	{
		StartCoroutine(ShowStartScreen());
	}

	private IEnumerator ShowStartScreen()
	{
		yield return null;
		DravoviaScreenManager.ReplaceAllScreens(ScreenID.START_SCREEN);
		base.InitGDPR();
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
