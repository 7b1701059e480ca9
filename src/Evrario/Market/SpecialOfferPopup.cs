/*
 * The popup of a special offer: its picture, a buy button and a close button. Showing it records
 * when, and after how many boots and sessions, the offer was last shown, which the offer's
 * cooldowns and repeat count are checked against.
 */
using Core.Utils;
using EvrarioObjects;
using UnityEngine;
using UnityEngine.UI;

namespace Evrario.Market
{
    public class SpecialOfferPopup : PopupBase
    {
        private const string SAVE_KEY_REPEAT_SHOWN_COUNT = "repeat_shown_count";
        private const string SAVE_KEY_REPEAT_LAST_SHOWN_TIME = "repeat_cooldown_last_shown_time";
        private const string SAVE_KEY_COOLDOWN_BOOTS_AT_LAST_SHOWN = "repeat_cooldown_boots_at_last_shown";
        private const string SAVE_KEY_COOLDOWN_SESSIONS_AT_LAST_SHOWN = "repeat_cooldown_sessions_at_last_shown";
        private const string SAVE_KEY_LAST_OFFER_TIME = "last_offer_time";

        [SerializeField]
        private RawImage m_image;

        private ProductSpecialOffer m_offer;

        public void Initialise(ProductSpecialOffer offer, Texture2D texture)
        {
            m_offer = offer;
            if (texture != null)
                m_image.texture = texture;

            long now = Date.GetEpochTimeMills();
            SaveDataManager.SetInt(SAVE_KEY_REPEAT_SHOWN_COUNT, offer.objectID, SaveDataManager.GetInt(SAVE_KEY_REPEAT_SHOWN_COUNT, offer.objectID) + 1);
            SaveDataManager.SetLong(SAVE_KEY_REPEAT_LAST_SHOWN_TIME, offer.objectID, now);
            SaveDataManager.SetInt(SAVE_KEY_COOLDOWN_BOOTS_AT_LAST_SHOWN, offer.objectID, UseStatsManager.Instance.GetNumberOfBoots());
            SaveDataManager.SetInt(SAVE_KEY_COOLDOWN_SESSIONS_AT_LAST_SHOWN, offer.objectID, UseStatsManager.Instance.GetNumberOfSessions());
            SaveDataManager.SetLong(SAVE_KEY_LAST_OFFER_TIME, now);
        }

        public void OnBuyPressed()
        {
            ProductManager.Instance.BuyProduct(m_offer.productCode, (product, result) =>
            {
                if (result == ProductManager.PurchaseResult.SUCCESS)
                    Close();
            });
        }

        public void OnClosePressed()
        {
            Close();
        }
    }
}
