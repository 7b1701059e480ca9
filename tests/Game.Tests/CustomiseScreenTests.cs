/*
 * Follows a cup from the start screen through the customise screen. A cup the player doesn't own
 * neither equips nor shows an ad; once an inventory transaction grants it, pressing it shows a
 * rewarded video and equips it, the start screen shows its name, and after a restart a challenge
 * level is played with it. An InventoryFetched handler counts fetches so the test can wait for the
 * inventory to refresh.
 */
using System.Linq;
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
            RunUntil(() => fetched > 0 && InventoryItemManager.Instance.GetInventoryItems() != null && LevelManager.Instance.GetLevelSettings(false) != null);
            // The start's requests of the inventory have all been answered.
            RunFor(300);
            Program.Run("tap", "StartScreen.OnPlayPressed");
            Assert.Equal("Regular", CupNameShown());
            Program.Run("tap", "EndlessCupSelectionScreen.OnFooterPreseed");
            // The cup row's cells: the regular cup, equipped, then the beginner cup, not owned: it does not equip.
            int shown = AdNetwork.AdProvider.s_shown.Count;
            Program.Run("tap", "InventoryItemCell#2.OnCellPressed");
            Assert.Equal(shown, AdNetwork.AdProvider.s_shown.Count);
            // Index 1 is the second cell, the beginner cup, still LOCKED.
            Assert.Equal(InventoryItemCellBase.CellState.LOCKED, Object.FindObjectOfType<Category>().GetComponentsInChildren<InventoryItemCell>()[1].GetState());

            // Once owned, as a level-up reward gives it, it is equipped after its rewarded video.
            Program.Run("tap", "CustomiseScreen.OnBackButtonPressed");
            // before marks the fetch count, so the wait ends on a fetch after the transaction.
            int before = fetched;
            MutationHistoryManager.Instance.DoInventoryTransaction("cup_beginner", 1);
            RunUntil(() => fetched > before);
            Program.Run("frames", "60");
            Program.Run("tap", "EndlessCupSelectionScreen.OnFooterPreseed");
            InventoryItemCell[] cells = Object.FindObjectOfType<Category>().GetComponentsInChildren<InventoryItemCell>();
            // The regular cup is still equipped before the press.
            Assert.Equal(InventoryItemCellBase.CellState.EQUIPPED, cells[0].GetState());
            // Each cell shows its item's name.
            Assert.Equal(new[] { "Regular", "Beginner" }, cells.Take(2).Select(cell => cell.transform.Find("title").GetComponent<UnityEngine.UI.Text>().text));
            Program.Run("tap", "InventoryItemCell#2.OnCellPressed");
            // The new ad sits at index shown, the first after those counted earlier.
            Assert.Equal("rewarded video customise_screen_equip_reward_ad", AdNetwork.AdProvider.s_shown[shown]);
            Assert.Equal(InventoryItemCellBase.CellState.EQUIPPED, cells[1].GetState());
            // Equipping the beginner cup unequips the regular one.
            Assert.Equal(InventoryItemCellBase.CellState.UNLOCKED, cells[0].GetState());
            Program.Run("tap", "CustomiseScreen.OnBackButtonPressed");
            Assert.Equal("Beginner", CupNameShown());

            Engine.Quit();
            MainScene.Load(false);
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null);
            GameplayScreen screen = (GameplayScreen)DravoviaScreenManager.PushScreen(ScreenID.GAMEPLAY_SCREEN);
            screen.Configure(LevelManager.Instance.LoadChallengeLevel(0, 0, false));
            // After the restart the level is played with the beginner cup equipped before.
            Assert.Equal("beginner", screen.GetArena().cup.Identifier);
        }

        private static string CupNameShown()
        {
            return Object.FindObjectOfType<EndlessCupSelectionScreen>().transform.Find("currentCupText").GetComponent<TMPro.TextMeshProUGUI>().text;
        }
    }
}
