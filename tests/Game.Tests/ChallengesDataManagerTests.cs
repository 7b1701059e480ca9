/*
 * Runs the challenge data manager against the test server's store: progress seeded on the server
 * reaches the manager at start, a new level's stars are uploaded, and deleting the cup's data
 * clears its stars both locally and after saving.
 */
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    public class ChallengesDataManagerTests : ServerTest
    {
        [Fact]
        public void ProgressDownloadsAtStartAndUploadsWhenALevelsStarsChange()
        {
            CreatePlayer();
            // Seeds level 0 with 2 stars and score 10 for player-1, whose progress the test later
            // reads back.
            m_server.Store.SetProgress("player-1", "regular", new JsonArray { new JsonObject { ["level_id"] = 0, ["max_stars"] = 2, ["high_score"] = 10 } });
            MainScene.LoadContent("regular", "star");
            ChallengesDataManager.Instance.Touch();
            RunUntil(() => ChallengesDataManager.Instance.GetLevelStars("regular", 0) == 2);

            ChallengesDataManager.Instance.SetLevelStars("regular", 1, 40, 3);
            // Two entries: level 0 from the seed and level 1 from this set.
            RunUntil(() => m_server.Store.GetProgress("player-1", "regular")["progress"].AsArray().Count == 2);
            JsonNode level = m_server.Store.GetProgress("player-1", "regular")["progress"][1];
            // SetLevelStars takes the high score before the stars, so 40 and 3 land in high_score
            // and max_stars.
            Assert.Equal(3, (int)level["max_stars"]);
            Assert.Equal(40, (int)level["high_score"]);

            // The cup's data deleted: its stars are gone here and stay gone once all is saved.
            ChallengesDataManager.Instance.DeleteDataForCup("regular");
            Assert.Equal(0, ChallengesDataManager.Instance.GetLevelStars("regular", 0));
            ChallengesDataManager.Instance.SaveAllProgress();
            RunFor(300);
            Assert.Equal(0, ChallengesDataManager.Instance.GetLevelStars("regular", 0));
            // After deletion the store may hold no progress array; the ?? treats that as empty.
            Assert.Empty(m_server.Store.GetProgress("player-1", "regular")["progress"]?.AsArray() ?? new JsonArray());
        }
    }
}
