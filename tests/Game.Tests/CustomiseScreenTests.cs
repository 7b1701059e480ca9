using Evrario.Market;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CustomiseScreenTests : ServerTest
    {
        [Fact]
        public void AnOwnedCupEquippedAfterAVideoInTheCustomiseScreenIsKeptAndPlayedNext()
        {
            int fetched = 0;
            global::Core.Events.InventoryEvents.InventoryFetched += () => fetched++;
            MainScene.Load(false);
            RunUntil(() => fetched == 1 && InventoryItemManager.Instance.GetInventoryItems() != null && LevelManager.Instance.GetLevelSettings(false) != null);
            // The player owns a second cup, as a level-up reward gives it.
            MutationHistoryManager.Instance.DoInventoryTransaction("cup_beginner", 1);
            RunUntil(() => fetched == 2);
            Program.Run("tap", "StartScreen.OnPlayPressed");
            Program.Run("tap", "EndlessCupSelectionScreen.OnFooterPreseed");
            InventoryItemCell[] cells = Object.FindObjectOfType<Category>().GetComponentsInChildren<InventoryItemCell>();
            // The cup row's cells: the regular cup, equipped, then the beginner cup.
            Assert.Equal(InventoryItemCellBase.CellState.EQUIPPED, cells[0].GetState());
            Assert.Equal(InventoryItemCellBase.CellState.UNLOCKED, cells[1].GetState());
            // Equipped once its rewarded video is watched.
            int shown = AdNetwork.AdProvider.s_shown.Count;
            cells[1].OnCellPressed();
            Assert.Equal("rewarded video customise_screen_equip_reward_ad", AdNetwork.AdProvider.s_shown[shown]);
            Assert.Equal(InventoryItemCellBase.CellState.EQUIPPED, cells[1].GetState());
            Assert.Equal(InventoryItemCellBase.CellState.UNLOCKED, cells[0].GetState());

            Engine.Quit();
            MainScene.Load(false);
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null);
            GameplayScreen screen = (GameplayScreen)DravoviaScreenManager.PushScreen(ScreenID.GAMEPLAY_SCREEN);
            screen.Configure(LevelManager.Instance.LoadChallengeLevel(0, 0, false));
            Assert.Equal("beginner", screen.GetArena().cup.Identifier);
        }
    }
}
