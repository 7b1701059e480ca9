/*
 * Builds the cosmetics customisation screen. On start it reads the customise settings, spawns one
 * Category cell per configured category into a grid, sizes the grid to fit and scrolls to the top.
 * Any equip raises UIEvents.ItemEquipped, which marks the session as changed and refreshes every
 * spawned category. Leaving through the system back event or the public back handler plays the
 * exit animation, then pops the screen and runs the callback given to Config.
 */
using Core.Audio;
using Core.Notifications;
using Core.Utils;
using Core.Localisation;
using Core.Analytics;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using EvrarioObjects;
using Core.Events;
using Core.Ads;
using Core.XP;

public class CustomiseScreen : UI.XPBarScreen
{
    const string ANIM_CUSTOMISESCREENENTRY = "CustomiseScreenEntry";
    const string ANIM_CUSTOMISESCREENEXIT = "CustomiseScreenExit";

    const string AUDIO_BACK = "AUDIO_XP_AUDIO_BACK";
    const string AUDIO_ITEM_EQUIPPED = "AUDIO_XP_CUSTOMIZE_ITEM_EQUIPPED";

    [SerializeField] GameObject m_catagoryGO;
    [SerializeField] GridLayoutGroup m_horzontalScrollTransform;

    [SerializeField] ScrollRect m_scrollview;
    [SerializeField] float m_scrollviewOffset;

    List<Category> m_catagoryCells;

    Action m_closeCallback;

    /// <summary>
    /// Set by any equip while this screen exists; it decides whether leaving sends the
    /// cosmetics-changed analytics event.
    /// </summary>
    bool m_hasUserChangedItems = false;

    protected override void Start()
    {
        base.Start();
        HideXPBar(true);
        // These subscriptions are removed in OnDestroy; otherwise the static events would keep
        // calling into a destroyed screen.
        UIEvents.ItemEquipped += ItemEquipped;
        GeneralEvents.SystemBackPressed += OnBackButtonPressed;

        m_catagoryCells = new List<Category>();

        GameSettings gameSettings = Evrario.GameSettingsManager.Instance.GetGameSettings();
        GameSettings.XPSystemSettings xpSettings = gameSettings.xpSystemSettings;

        float heightOfGridLayout = 0;
        if (xpSettings.customiseSettings != null)
        {
            for (int i = 0; i < xpSettings.customiseSettings.Length; i++)
            {

                List<InventoryItem> itemsInCatagory = XPManager.Instance.GetAllNonGiveAwayItems(xpSettings.customiseSettings[i].customiseCategories);
                string title = TextManager.Get(xpSettings.customiseSettings[i].customiseCategoriesLocalisationName);
                
                SpawnCatagory(itemsInCatagory, title);
                // Each category adds one cell height plus one spacing, and the last spacing is
                // removed after the loop. With 3 categories, cell height 200 and spacing 20: 3 ×
                // 220 = 660, minus 20 gives 640.
                heightOfGridLayout += m_horzontalScrollTransform.cellSize.y + m_horzontalScrollTransform.spacing.y;
            }
            heightOfGridLayout -= m_horzontalScrollTransform.spacing.y;
        }

        // Only the height matters here; the width is 0, and m_scrollviewOffset is added to the
        // height inside ResizeRectTransform.
        ResizeRectTransform(0,heightOfGridLayout);
        ResetScrollView();


		SaveDataManager.SetBool ("has_seen_ftue", true);
    }

    void ItemEquipped()
    {
        m_hasUserChangedItems = true;
        // Every category is refreshed, not just the one touched, because equipping an item
        // replaces the previously equipped item of the same category.
        RefreshCategoryList();
        AudioManager.Instance.PlayOneShot(AUDIO_ITEM_EQUIPPED);
    }

    public void Config(Action closeCalback)
    {
        m_closeCallback = closeCalback;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UIEvents.ItemEquipped -= ItemEquipped;
        GeneralEvents.SystemBackPressed -= OnBackButtonPressed;
    }

    void SpawnCatagory(List<InventoryItem> items, string title)
    {
        GameObject g = Instantiate(m_catagoryGO, m_horzontalScrollTransform.transform);
        Category category = g.GetComponent<Category>();
        category.Config(items, title, m_scrollview);
        m_catagoryCells.Add(category);
    }

    void ResizeRectTransform(float x, float y)
    {
        RectTransform rect = m_horzontalScrollTransform.GetComponent<RectTransform>();
        float yOffesetted = y + m_scrollviewOffset;
        rect.sizeDelta = new Vector2(x, yOffesetted);
    }

    void RefreshCategoryList()
    {
        for (int i = 0; i < m_catagoryCells.Count; i++)
        {
            m_catagoryCells[i].Refresh();
        }
    }

    void ResetScrollView()
    {
        // A normalized position of 1 is the top of a vertical ScrollRect.
        m_scrollview.verticalNormalizedPosition = 1;
    }

    public void OnBackButtonPressed()
    {
        AudioManager.Instance.PlayOneShot(AUDIO_BACK);

        if (m_hasUserChangedItems)
        {
            Dispatcher.SendEvent("costmetics_changed",
                                      "location", "menu");
        }
        // The screen is popped only once the exit animation completes, in OnExitAnimFinished.
        m_uiAnimator.PlayAnimation(ANIM_CUSTOMISESCREENEXIT, OnExitAnimFinished);
    }

    void OnExitAnimFinished()
    {
        UI.ScreenManager.Instance.PopScreen();

        if (m_closeCallback != null)
        {
            m_closeCallback();
        }
    }
}
