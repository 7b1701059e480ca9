/*
 * Stand-in for the inspector's wiring that names alone do not tell (shared/DESIGN.md, "The host"):
 * which of the game's components a prefab carries, which components the object a field points at
 * carries, which of those objects start inactive, the slots an object holds,
 * what a button's click calls and the values the inspector sets. Only the entries a job needs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Wiring
{
    public static void Apply()
    {
        // The consent popup's link texts are buttons.
        Placeholder.s_fieldComponents["PopUpGDPR.m_link"] = new Type[] { typeof(Button) };
        // The level list and the gameplay screen it opens.
        Placeholder.s_prefabs["Prefabs/Screens/ChallengeLevelSelectScreen"] = new Type[] { typeof(ChallengeScreen) };
        Placeholder.s_fieldPrefabs["ChallengeScreen.m_gameplayScreen"] = "Prefabs/Screens/GameplayScreen";
        Placeholder.s_fieldPrefabs["ChallengeScreen.m_buttonLevelPrefab"] = "Prefabs/UI/LevelCell";
        Placeholder.s_prefabs["Prefabs/UI/LevelCell"] = new Type[] { typeof(LevelCell), typeof(UI.UIAnimator) };
        // A challenge arena's spout offers extra balls.
        Placeholder.s_fieldComponents["Arena.m_centralSpout"] = new Type[] { typeof(ChallengeSpout) };
        // A level prefab is a level with its finish line.
        Placeholder.s_prefabs["Levels/"] = new Type[] { typeof(Level), typeof(Finish), typeof(Collider2D) };
        // The gameplay screen's panels show when the level asks.
        Placeholder.s_inactiveFields.Add("GameplayScreen.m_starRequirementPopup");
        Placeholder.s_inactiveFields.Add("GameplayScreen.m_challengeComplete");
        Placeholder.s_inactiveFields.Add("GameplayScreen.m_pausePopUp");
        // The pause popup carries the sound toggle.
        Placeholder.s_fieldComponents["GameplayScreen.m_pausePopUp"] = new Type[] { typeof(PausePopUp), typeof(Animator), typeof(UI.UIAnimator), typeof(AudioToggle) };
        // The map copies its chunk, which holds a slot for each of its level tiles; a tile animates its states.
        Placeholder.s_fieldPrefabs["ChallengeMapScreen.m_chunkPrefab"] = "Prefabs/UI/MapChunk";
        Placeholder.s_fieldChildren["MapChunk.m_levelContainer"] = 3;
        Placeholder.s_fieldPrefabs["MapChunk.m_levelTileModel"] = "Prefabs/UI/LevelTile";
        Placeholder.s_prefabs["Prefabs/UI/LevelTile"] = new Type[] { typeof(LevelTile), typeof(UI.UIAnimator) };
        Placeholder.s_buttonClicks["LevelTile.m_button"] = "OnPressedCell";
        // The start screen's panels open from its buttons.
        Placeholder.s_inactiveFields.Add("StartScreen.m_rankingWidget");
        Placeholder.s_inactiveFields.Add("StartScreen.m_noAdsPopup");
        // The XP bar's reward screen; the customise screen, a row per category.
        Placeholder.s_fieldPrefabs["XPBar.m_rewardScreen"] = "Prefabs/Screens/XPRewardScreen";
        Placeholder.s_fieldPrefabs["EndlessCupSelectionScreen.m_customiseScreen"] = "Prefabs/Screens/CustomiseScreen";
        Placeholder.s_prefabs["Prefabs/Screens/CustomiseScreen"] = new Type[] { typeof(CustomiseScreen), typeof(UI.UIAnimator) };
        Placeholder.s_fieldPrefabs["CustomiseScreen.m_catagoryGO"] = "Prefabs/UI/Category";
        Placeholder.s_fieldPrefabs["Category.m_cellPrefab"] = "Prefabs/UI/InventoryItemCell";
        // A row's items are equipped after a rewarded video.
        Placeholder.s_fieldValues["Category.m_watchVideoToEquip"] = true;
        // Endless mode: the cup selection's gameplay screen; at an endless start the gameplay screen
        // shows its bonus spinner, whose carousel has slots and an item for each power-up.
        Placeholder.s_fieldPrefabs["EndlessCupSelectionScreen.m_gameplayScreen"] = "Prefabs/Screens/GameplayScreen";
        Placeholder.s_inactiveFields.Add("GameplayScreen.m_bonusSpinner");
        Placeholder.s_fieldChildren["BonusSpinner.m_carouselContainers"] = 3;
        Placeholder.s_fieldChildren["BonusSpinner.m_powerupSprites"] = 8;
        Placeholder.s_fieldChildren["BonusSpinner.m_powerupPrefabs"] = 8;
        // The start screen and an interstitial promote the studio's games; the share popup has two cards.
        Placeholder.s_prefabs["Prefabs/PopUps/CrossPromotionInterstitial"] = new Type[] { typeof(CrossPromotion) };
        Placeholder.s_fieldComponents["StartScreen.m_crossPromotion"] = new Type[] { typeof(CrossPromotionAmbient), typeof(CrossPromotion) };
        Placeholder.s_fieldChildren["PopupShareMoment.m_shareCellPrefabs"] = 2;
        Placeholder.s_fieldComponents["PopupShareMoment.m_shareCellPrefabs"] = new Type[] { typeof(ShareCell) };
        Placeholder.s_fieldPrefabs["GameplayScreen.m_shareMomentPopup"] = "Prefabs/PopUps/PopUpShareMomentDravovia";
        // A ball takes one of its colours.
        Placeholder.s_fieldValues["Ball.m_ballColors"] = new Color[] { Color.white };
        // A cup's lid, shown by its power-up, animates away.
        Placeholder.s_fieldComponents["Cup.m_lid"] = new Type[] { typeof(Animator) };
        // The tutorial's hand and message box; its messages show in a holder of the gameplay screen,
        // whose tilt hint shows when a level starts.
        Placeholder.s_fieldPrefabs["Level.m_prefabFtueHand"] = "Prefabs/UI/FtueHand";
        Placeholder.s_prefabs["Prefabs/UI/FtueHand"] = new Type[] { typeof(FtueHand), typeof(UI.UIAnimator) };
        Placeholder.s_fieldPrefabs["FtueLevel.m_prefabFtueMessageBox"] = "Prefabs/UI/FtueMessageBox";
        Placeholder.s_inactiveFields.Add("GameplayScreen.m_tiltHint");
        // The start screen holds the daily challenge's widget; a daily challenge ends on its own panel.
        Placeholder.s_prefabs["Prefabs/Screens/StartScreen"] = new Type[] { typeof(UI.Menus.StartScreen), typeof(DailyChallengeWidget) };
        Placeholder.s_inactiveFields.Add("GameplayScreen.m_dailyChallengeEnd");
    }
}
