/*
 * Checks XP from level wins, the map's XP bar, a level-up reward and doubling by rewarded video.
 * StartAtTheMap loads the game, waits for level, world, inventory and rating settings
 * (ratingChallenges must read 1), then shows the map. WinALevel starts a level from a tile of the
 * first chunk, lets it run 60 frames and sends the given number of balls into the cup before the
 * finish.
 */
using System.Text.Json.Nodes;
using Core.XP;
using Evrario.Market;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class XPBarTests : ServerTest
    {
        /// <summary>From the map, the level won with the given balls in the cup.</summary>
        private static void WinALevel(int tile, int balls)
        {
            ChallengeMapScreen map = Object.FindObjectOfType<ChallengeMapScreen>();
            // The tile index is within the map's first chunk, and the press goes through the
            // tile's "button" child.
            map.GetChunk(0).GetTile(tile).transform.Find("button").GetComponent<Button>().Press();
            Program.Run("tap", "StarRequirementPopup.OnStartPressed");
            Program.Run("frames", "60");
            CupTrigger cupTrigger = Object.FindObjectOfType<CupTrigger>();
            Ball[] inLevel = Object.FindObjectsOfType<Ball>();
            // balls must not exceed the balls found in the level, or inLevel[i] throws.
            for (int i = 0; i < balls; i++)
                cupTrigger.gameObject.SendMessage("OnTriggerEnter2D", inLevel[i].GetComponent<Collider2D>());
            Program.Run("trigger", "Cup", "Finish");
        }

        private void StartAtTheMap()
        {
            MainScene.Load(false);
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null && LevelManager.Instance.GetWorldSettings() != null
                && InventoryItemManager.Instance.GetInventoryItems() != null && DravoviaGameSettingsManager.Instance.GetGameSettings().ratingsSettings.ratingChallenges == 1);
            DravoviaScreenManager.ReplaceScreen(ScreenID.CHALLENGES_MAP_SCREEN);
        }

        [Fact]
        public void TheMapsBarShowsTheXPOfALevelAndALevelUpGrantsTheRewardXPManagerPicks()
        {
            // The catalogue also holds a cup this edition does not know, with no rarity: the reward is picked among the rest.
            ServerContent()["inventory_items"].AsArray().Add(JsonNode.Parse("{\"object_type\": \"InventoryItem\", \"object_id\": \"item-cup-gold\", \"code\": \"cup_gold\", \"client_id\": \"cup_gold\", \"category_id\": \"category-cup\"}"));
            StartAtTheMap();
            WinALevel(0, 10);
            Program.Run("tap", "GameplayScreen.OnQuitPressed");
            // Ten balls give 10 XP, so the bar reads "10/30".
            Assert.Equal("10/30", Object.FindObjectOfType<XPBar>().transform.Find("XPText").GetComponent<Text>().text);

            // After a second win (20 XP) the player is still level 1.
            WinALevel(1, 10);
            Program.Run("tap", "GameplayScreen.OnQuitPressed");
            Assert.Equal(1, XPManager.Instance.GetLevel());
            // The third win brings 30 XP, reaching level 2 after 60 frames and opening the reward
            // screen.
            WinALevel(2, 10);
            Program.Run("tap", "GameplayScreen.OnQuitPressed");
            Program.Run("frames", "60");
            Assert.Equal(2, XPManager.Instance.GetLevel());
            Assert.NotNull(Object.FindObjectOfType<XPRewardScreen>());
            // The reward granted on the server is cup_beginner, not the cup with no rarity.
            RunUntil(() => m_server.Store.FindPlayer("player-1").Items.ContainsKey("cup_beginner"));
            Program.Run("tap", "XPRewardScreen.OnCollectPressed");
            Assert.IsType<ChallengeMapScreen>(global::UI.ScreenManager.Instance.GetCurrentScreen());
            // The map built again holds every level's tile in order: the fourth, past the open gate, opens level 4.
            Program.Run("tap", "LevelTile#4.OnPressedCell");
            // The level index is zero-based, so level 4 reads 3.
            Assert.Equal(3, LevelManager.Instance.GetCurrentLevelIndex());
        }

        [Fact]
        public void ARewardedVideoDoublesALevelsXP()
        {
            StartAtTheMap();
            // Seven balls give 7 XP; the rewarded video doubles it to 14.
            WinALevel(0, 7);
            Program.Run("tap", "DoubleXPButton.OnDoubleXPPressed");
            Assert.Equal(14, XPManager.Instance.GetXP());
        }
    }
}
