/*
 * Popup that buys the no-ads product. Each time it is enabled, it plays a click and starts the
 * purchase at once, and it listens for the system back button only while enabled. On a successful
 * purchase it tells the ads manager, sends a "no_ads_purchased" event tagged with the current
 * screen's id, and hides the purchase button. Whatever the result, the popup then hides itself.
 */
using UI.Menus;
using UnityEngine;
using Application = UnityEngine.Application;
using UnityEngine.UI;
using Core.Analytics;
using Core;
using Core.Transitions;
using Core.Utils;
using Core.IAP;
using DravoviaServerObjects;
using UI.Popups;
using Core.Localisation;
using EvrarioObjects;

using UI;

public class NoAdsPopup : DravoviaBaseBehaviour
{
    [SerializeField]
    private GameObject m_purchaseNoAdsButtonObject;

    [SerializeField]
    private StartScreen m_startScreen;

	private const string SFX_CLOSE_WINDOW = "back";
	private const string SFX_PURCHASE_NO_ADS = "buttonClick";

	public void OnClosePressed()
	{
		Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(SFX_CLOSE_WINDOW);
        gameObject.SetActive(false);
    }

    protected override void Awake()
    {
        base.Awake();
        Product noAdsProduct = Core.Utils.MonoSingleton<Evrario.Market.ProductManager>.Instance.GetNoAdsProduct();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // This is paired with the removal in OnDisable, so each enable adds exactly one handler
        // and a hidden popup ignores back presses.
        Core.Events.GeneralEvents.SystemBackPressed += OnClosePressed;

        PurchaseNoAds();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Core.Events.GeneralEvents.SystemBackPressed -= OnClosePressed;
    }

    public void PurchaseNoAds()
    {
        Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(SFX_PURCHASE_NO_ADS);
        // With no network, the popup just closes without starting a purchase.
        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
            Core.Utils.MonoSingleton<Evrario.Market.ProductManager>.Instance.BuyNoAds(NoAdsFinished);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    private void NoAdsFinished(Product product, Evrario.Market.ProductManager.PurchaseResult result)
    {
        if (result == Evrario.Market.ProductManager.PurchaseResult.SUCCESS)
        {
            Core.Utils.MonoSingleton<Core.Ads.AdsManager>.Instance.OnPurchasedNoAds();

            UI.Screen firstScreen = Core.Utils.MonoSingleton<UI.ScreenManager>.Instance.GetCurrentScreen();

            Dispatcher.SendEvent("no_ads_purchased", "location", firstScreen.GetScreenID ().ToString());
            m_purchaseNoAdsButtonObject.SetActive(false);
        }

        gameObject.SetActive(false);
    }
}
