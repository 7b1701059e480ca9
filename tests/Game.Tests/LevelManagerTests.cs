/*
 * Loads levels and worlds from the server and checks their order and settings. It then stops the
 * server and restarts the engine to show the same data comes from the local cache.
 */
using System.Linq;
using DravoviaServerObjects;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelManagerTests : ServerTest
    {
        private static void AssertLevelsAndWorlds()
        {
            LevelManager levels = LevelManager.Instance;
            // The order follows the server's list, not the ids: level_2 comes before level_1.
            Assert.Equal(new[] { "level_2", "level_1", "level_3", "level_4", "level_5", "level_6" }, levels.GetLevelSettings(false).Take(6).Select(l => l.objectID));
            Assert.Equal(new[] { 2, 5 }, levels.GetWorldSettings().Select(w => w.levelUpperBound));
            Assert.Equal(30, levels.GetLevelRequiredTimeInSeconds(false, 2));
            Assert.Equal(LevelManager.BallType.TRIANGLE, levels.GetBallType(false, 3));
            // Index 4 is the fifth level, a boss level with its block-destroy probabilities.
            DravoviaLevel boss = levels.GetLevelSettings(false)[4];
            Assert.Equal("boss", boss.levelType);
            Assert.Equal(new[] { 0.5f, 0.3f, 0.2f }, boss.bossSettings.destroyBlockProbabilities);
        }

        [Fact]
        public void LevelsWorldsAndTheirOrderLoadAndLoadAgainFromTheCacheWithTheServerDown()
        {
            CreatePlayer();
            LevelManager.Instance.RequestAllLevels();
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null && LevelManager.Instance.GetWorldSettings() != null);
            AssertLevelsAndWorlds();

            // The server is stopped first, so the second request can only be answered from what
            // the first one stored.
            StopServer();
            Engine.Quit();
            LevelManager.Instance.RequestAllLevels();
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null && LevelManager.Instance.GetWorldSettings() != null);
            AssertLevelsAndWorlds();
        }
    }
}
