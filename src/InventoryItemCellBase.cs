/*
 * Shows one inventory item as a cell in one of four visual states and lets the player equip it.
 * Config looks up the item's display asset, derives the state from inventory ownership and the
 * saved theme, and sets up a notification widget. Pressing an unlocked cell equips the item, first
 * through a reward video when the cell was configured for one and ads apply. Equipping saves
 * through InventoryItemThemeManager and broadcasts UIEvents.ItemEquipped, so listeners can call
 * Refresh to recompute each cell's state.
 */
using Core.Utils;
using Core.Localisation;
using Evrario.Market;
using EvrarioObjects;
using Core.Notifications;
using Core.Platform;
using Core.Ads;
using Core.Popups;
using UnityEngine;
using Application = UnityEngine.Application;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InventoryItemCellBase : BaseBehaviour
{
    const string INVENTORY = "inventory";
    const string CUSTOMISE_SCREEN_EQUIP_REWARD_AD = "customise_screen_equip_reward_ad";

    public enum CellState
    {
        LOCKED,
        UNLOCKED,
        EQUIPPED,
        REWARD,
        NUM
    }

    [SerializeField] GameObject m_unlockedOverlay;
    [SerializeField] GameObject m_equippedOverlay;
    [SerializeField] protected GameObject m_titleLockedImage;
    [SerializeField] GameObject m_equipButtonVideoIcon;
    [SerializeField] protected GameObject m_equipButton;
    [SerializeField] protected Text m_title;
    [SerializeField] protected Image m_image;

    /// <summary>
    /// Starts as LOCKED, the enum's first value. It stays there if the item has no display asset,
    /// because SetState() then changes nothing.
    /// </summary>
    protected CellState m_state;

    InventoryItem m_item;
    InventoryItemAccessor m_itemInfo;

    bool m_watchVideoToEquip = false;

    public virtual void Config(InventoryItem item, bool watchVideoToEquip = false)
    {
        m_item = item;
  
        m_watchVideoToEquip = watchVideoToEquip;
               
        if (item != null)
        {
            // A null result leaves the title and image untouched and makes the state step below do
            // nothing.
            m_itemInfo = InventoryItemThemeManager.Instance.GetItemInformation(item);
       
            if (m_itemInfo != null)
            {
                m_title.text = TextManager.Get(m_itemInfo.localisationKey);
                m_image.sprite = m_itemInfo.displayImage;
            }
        }

        SetState();
        SetNotificationWidget();
    }

    protected override void Start()
    {
        base.Start();
    }

    void SetNotificationWidget()
    {
        NotificationWidget widget = GetComponentInChildren<NotificationWidget>();
        if (widget != null)
        {
            widget.Configure(new Notification[]{new Notification(m_item.clientID, INVENTORY)}, false);
        }
    }

    bool IsItemUnlocked(InventoryItem item)
    {
        int totalInInventory = InventoryItemManager.Instance.GetPlayerInventoryQuantityOfInventoryItem(item);
        // Owning at least one copy counts as unlocked; a quantity of zero or less counts as
        // locked.
        return (totalInInventory >= 1);
    }

    public void OnCellPressed()
    {
        // Only UNLOCKED cells react; presses in any other state do nothing.
        switch (m_state)
        {
            case CellState.LOCKED:
                break;
            case CellState.UNLOCKED:
                CheckRewardVideoToEquip();
                break;
            case CellState.EQUIPPED:
                break;
        }
    }

    protected virtual void SetLocked()
    {
        SetState(CellState.LOCKED);
        m_unlockedOverlay.SetActive(true);
        m_equippedOverlay.SetActive(false);
        m_titleLockedImage.SetActive(true);
        m_title.gameObject.SetActive(false);
        if (m_equipButton != null)
        {
            m_equipButton.SetActive(false);
        }

        // Keeps the image's own tint and drops only alpha to 0.3 to dim a locked item; the
        // unlocked and equipped states restore alpha 1.
        m_image.color = new Color(m_image.color.r, m_image.color.g, m_image.color.b, 0.3f);
    } 

    protected virtual void SetUnlocked()
    {
        SetState(CellState.UNLOCKED);
        m_unlockedOverlay.SetActive(false);
        m_equippedOverlay.SetActive(false);
        m_titleLockedImage.SetActive(false);
        m_title.gameObject.SetActive(true);
        if (m_equipButton != null)
        {
            m_equipButton.SetActive(true);
        }

        m_image.color = new Color(m_image.color.r, m_image.color.g, m_image.color.b, 1f);

        bool noAdsOwned = false;

        noAdsOwned = ProductManager.Instance.HasPurchasedNoAds();
        // The video icon shows only when the cell asks for a video to equip and no-ads has not
        // been bought, matching the first checks in CheckRewardVideoToEquip.
        if (m_watchVideoToEquip && !noAdsOwned)
        {
            if (m_equipButtonVideoIcon != null)
            {
                m_equipButtonVideoIcon.SetActive(true);
            }
        }
        else
        {
            if (m_equipButtonVideoIcon != null)
            {
                m_equipButtonVideoIcon.SetActive(false);
            }
        }
    }

    protected virtual void SetEquipped()
    {
        SetState(CellState.EQUIPPED);
        m_unlockedOverlay.SetActive(false);
        m_equippedOverlay.SetActive(true);
        m_titleLockedImage.SetActive(false);
        m_title.gameObject.SetActive(true);
        if (m_equipButton != null)
        {
            m_equipButton.SetActive(false);
        }

        m_image.color = new Color(m_image.color.r, m_image.color.g, m_image.color.b, 1f);
    }

    protected virtual void SetRewardScreen()
    {
        // Unlike the other state setters, this one leaves the image alpha and the video icon as
        // they were.
        SetState(CellState.REWARD);
        m_unlockedOverlay.SetActive(false);
        m_equippedOverlay.SetActive(false);
        m_titleLockedImage.SetActive(false);
        m_title.gameObject.SetActive(true);
        if (m_equipButton != null)
        {
            m_equipButton.SetActive(false);
        }
    }



    public CellState GetState()
    {
        return m_state;
    }

    /// <summary>
    /// Only records the state; the overlays and buttons are set by SetLocked, SetUnlocked,
    /// SetEquipped and SetRewardScreen.
    /// </summary>
    public void SetState(CellState state)
    {
        m_state = state;
    }

    void CheckRewardVideoToEquip()
    {
        // The item is equipped at once, with no video, when the cell wasn't configured for one,
        // no-ads is owned, there is no network, or the ads manager says it can't show an ad now.
        bool noAdsOwned = ProductManager.Instance.HasPurchasedNoAds();
        bool hasConnection = Application.internetReachability != NetworkReachability.NotReachable;

        if (m_watchVideoToEquip && !noAdsOwned && hasConnection)
        {
            bool canShowVideoAd = AdsManager.Instance.CanShowUserRequestedAd(CUSTOMISE_SCREEN_EQUIP_REWARD_AD);

            if (canShowVideoAd)
            {
                AdsManager.Instance.ShowUserRequestedAd(OnVideoToEquipAdFinished, CUSTOMISE_SCREEN_EQUIP_REWARD_AD);
            }
            else
            {
                EquipItem();
            }
        }
        else
        {
            EquipItem();
        }
    }

    /// <summary>
    /// Only a skipped video withholds the item; Finished and every other result, including
    /// failures, equip it.
    /// </summary>
    void OnVideoToEquipAdFinished(AdsManager.VideoResult result)
    {
        switch (result)
        {
            case AdsManager.VideoResult.Finished:
                EquipItem();
                break;
            case AdsManager.VideoResult.Skipped:
                break;
            default:
                EquipItem();
                break;
        }
    }

    void EquipItem()
    {
		// Saves first, then marks this cell equipped, then raises the event so listening screens
		// refresh all cells, this one included.
		InventoryItemThemeManager.Instance.EquipItem(m_item);
        SetState(CellState.EQUIPPED);
        UIEvents.SendItemEquipped();
    }

    public void Refresh()
    {
        SetState();
    }

    /// <summary>
    /// For a normal item: not owned gives LOCKED, owned and equipped gives EQUIPPED, owned but not
    /// equipped gives UNLOCKED. A default item needs no ownership: it is EQUIPPED when saved as
    /// equipped or when the saved theme has no entry for its category, otherwise UNLOCKED.
    /// </summary>
    void SetState()
    {     
      if (m_itemInfo != null)
      {

            bool isDefault = m_itemInfo.isDefault;
            if (!isDefault)
            {
                bool isUnlocked = false;
                isUnlocked = IsItemUnlocked(m_item);


                if (isUnlocked)
                {
                    bool itemEquipped = InventoryItemThemeManager.Instance.IsItemEquipped(m_item);
                    if (itemEquipped)
                    {
                        SetEquipped();
                    }
                    else
                    {
                        SetUnlocked();
                    }
                }
                else
                {
                    SetLocked();
                }
            }
            else
                {
                bool itemEquipped = InventoryItemThemeManager.Instance.IsItemEquipped(m_item);
                if (itemEquipped)
                {
                    SetEquipped();
                }
                else
                {
                    // No saved entry for this category means nothing was ever chosen there, so the
                    // default item shows as the one in use. This matches the default fallback in
                    // GetCurrentlyEquippeditemFromCatagory.
                    bool isDataForCategory = InventoryItemThemeManager.Instance.IsDataForCategory(m_item);
                    if(!isDataForCategory)
                    {
                        SetEquipped();
                    }else
                    {
                        SetUnlocked();
                    }
                } 
            } 
        }
    }
}
