/*
 * The main menu: the challenge map (the tutorial level, the first time), endless mode's cup
 * selection, the rankings and the no-ads offer (panels of this screen), beside the sound toggle and
 * the daily challenge widget, which work on their own. The no-ads button hides once the product is
 * owned; offline it opens the no-connection popup. A special offer may show as the screen does or as
 * the shop and the inventory arrive while it shows, and the studio's other games are promoted
 * on it.
 */
using Core.Analytics;
using Core.Events;
using Evrario.Market;
using UnityEngine;

namespace UI.Menus
{
    public class StartScreen : Screen
    {
        private const string SPECIAL_OFFER_LOCATION = "start_screen";
        private const string CROSS_PROMOTION_LOCATION = "Ambient";

        [SerializeField] private RankingWidget m_rankingWidget;
        [SerializeField] private NoAdsPopup m_noAdsPopup;
        [SerializeField] private GameObject m_noAdsButton;
        [SerializeField] private CrossPromotionAmbient m_crossPromotion;

        protected override void Awake()
        {
            base.Awake();
            m_crossPromotion.Init(CROSS_PROMOTION_LOCATION, SPECIAL_OFFER_LOCATION);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_noAdsButton.SetActive(!ProductManager.Instance.HasPurchasedNoAds());
            SpecialOfferManager.Instance.TryShowSpecialOfferAtLocation(SPECIAL_OFFER_LOCATION);
            MarketEvents.ProductsFetched += HandleMarketFetched;
            InventoryEvents.InventoryFetched += HandleMarketFetched;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            MarketEvents.ProductsFetched -= HandleMarketFetched;
            InventoryEvents.InventoryFetched -= HandleMarketFetched;
        }

        /// <summary>The offers and the inventory may arrive after the screen shows: the offer is asked for again.</summary>
        private void HandleMarketFetched()
        {
            SpecialOfferManager.Instance.TryShowSpecialOfferAtLocation(SPECIAL_OFFER_LOCATION);
        }

        public void OnChallengesPressed()
        {
            Dispatcher.SendEvent(Events.CHALLENGE_PRESSED);
            if (!FtueSystem.Instance.GetFtueFirstPlayComplete())
            {
                ((GameplayScreen)DravoviaScreenManager.ReplaceScreen(ScreenID.GAMEPLAY_SCREEN)).ConfigureTutorial();
                return;
            }
            DravoviaScreenManager.ReplaceScreen(ScreenID.CHALLENGES_MAP_SCREEN);
        }

        public void OnPlayPressed()
        {
            Dispatcher.SendEvent(Events.PLAY_PRESSED);
            DravoviaScreenManager.ReplaceScreen(ScreenID.ENDLESS_CUP_SELECTION_SCREEN);
        }

        public void OnRankingPressed()
        {
            Dispatcher.SendEvent(Events.RANKING_PRESSED);
            m_rankingWidget.gameObject.SetActive(true);
        }

        public void OnNoAdsPressed()
        {
            if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
            {
                Core.Utils.PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
                return;
            }
            Dispatcher.SendEvent(Events.NO_ADS_PRESSED);
            m_noAdsPopup.gameObject.SetActive(true);
        }
    }
}
