/*
 * Checks which challenge map tiles can start a level. A tile counts as unlocked when its child
 * "button" is interactable. The first test starts level 0 through its star-target popup and shows
 * that a locked tile leaves the map in place; the second sets stars per level through
 * ChallengesDataManager and rebuilds the map to see zone gates open at their star counts.
 */
using Evrario.Market;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ChallengeMapScreenTests : ServerTest
    {
        private static bool Unlocked(LevelTile tile)
        {
            return tile.transform.Find("button").GetComponent<Button>().interactable;
        }

        [Fact]
        public void AnUnlockedLevelStartsBehindItsStarTargetsAndALockedOneDoesNot()
        {
            MainScene.Load(false);
            RunUntil(() => LevelManager.Instance.GetWorldSettings() != null && LevelManager.Instance.GetLevelSettings(false) != null);
            ChallengeMapScreen map = (ChallengeMapScreen)DravoviaScreenManager.ReplaceScreen(ScreenID.CHALLENGES_MAP_SCREEN);

            // A new player's third tile is locked: pressed by its number, it does not start.
            Program.Run("tap", "LevelTile#3.OnPressedCell");
            // The current screen is still the map, so no level started.
            Assert.Same(map, global::UI.ScreenManager.Instance.GetCurrentScreen());

            // Tile numbers count from 1 and level indexes from 0: tile #1 is level 0.
            Program.Run("tap", "LevelTile#1.OnPressedCell");
            Assert.IsType<GameplayScreen>(global::UI.ScreenManager.Instance.GetCurrentScreen());
            Assert.Equal(0, LevelManager.Instance.GetCurrentLevelIndex());
            StarRequirementPopup targets = Object.FindObjectOfType<StarRequirementPopup>();
            // The popup shows the level's two-star target of 10; pressing start hides it.
            Assert.Equal("10", targets.transform.Find("text2StarRequirement").GetComponent<Text>().text);
            Program.Run("tap", "StarRequirementPopup.OnStartPressed");
            Assert.False(targets.gameObject.activeSelf);
        }

        [Fact]
        public void AStarGateOpensOnlyWhenEnoughStarsAreHeld()
        {
            MainScene.Load(false);
            RunUntil(() => LevelManager.Instance.GetWorldSettings() != null && InventoryItemManager.Instance.GetInventoryItems() != null);
            // Lets the start-up requests settle before stars are set.
            RunFor(300);
            string cup = LevelManager.Instance.GetCurrentCup().Identifier;
            // Arguments are cup, level index, high score and stars, so levels 0 to 2 hold 2 + 2 +
            // 1 = 5 stars.
            ChallengesDataManager.Instance.SetLevelStars(cup, 0, 10, 2);
            ChallengesDataManager.Instance.SetLevelStars(cup, 1, 10, 2);
            ChallengesDataManager.Instance.SetLevelStars(cup, 2, 10, 1);

            // The first zone holds five stars of the six its gate asks.
            ChallengeMapScreen map = (ChallengeMapScreen)DravoviaScreenManager.ReplaceScreen(ScreenID.CHALLENGES_MAP_SCREEN);
            Assert.True(Unlocked(map.GetChunk(0).GetTile(2)));
            // The second zone's first tile stays locked at 5 stars.
            Assert.False(Unlocked(map.GetChunk(1).GetTile(0)));

            ChallengesDataManager.Instance.SetLevelStars(cup, 2, 10, 2);
            // Leaving and reopening the map builds it again from the new total of 6 stars.
            DravoviaScreenManager.ReplaceScreen(ScreenID.START_SCREEN);
            map = (ChallengeMapScreen)DravoviaScreenManager.ReplaceScreen(ScreenID.CHALLENGES_MAP_SCREEN);
            Assert.True(Unlocked(map.GetChunk(1).GetTile(0)));
            // Only the first tile of the opened zone unlocks here.
            Assert.False(Unlocked(map.GetChunk(1).GetTile(1)));

            // Past the worlds: the second zone's full stars open the third, and level 7 starts from its tile.
            for (int level = 3; level < 6; level++)
                ChallengesDataManager.Instance.SetLevelStars(cup, level, 10, 3);
            DravoviaScreenManager.ReplaceScreen(ScreenID.START_SCREEN);
            DravoviaScreenManager.ReplaceScreen(ScreenID.CHALLENGES_MAP_SCREEN);
            Engine.Frame();
            Program.Run("tap", "LevelTile#7.OnPressedCell");
            // Tile #7 is level index 6; levels 3 to 5 at 3 stars each give the second zone its
            // full 9 stars.
            Assert.Equal(6, LevelManager.Instance.GetCurrentLevelIndex());
        }
    }
}
