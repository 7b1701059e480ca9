using System.Linq;
using System.Text.Json.Nodes;
using Core.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests.Evrario.Saving
{
    public class EvrarioSaveDataManagerTests : ServerTest
    {
        [Fact]
        public void CloudSaveSendsTheBucketsAndLoadsTheServersCopyAtTheNextStart()
        {
            CreatePlayer();
            SaveDataManager.SetInt(BucketDailyChallenges.TOP_100, 1);
            SaveDataManager.SetInt(BucketCrossPromotion.CROSSPROMO_BOOT_COUNTER, 3);
            Engine.Pause(true);
            RunUntil(() => m_server.Store.Storage("player-1").Any(s => (string)s["storage_key"] == "DAILY_CHALLENGES"));
            JsonObject daily = m_server.Store.Storage("player-1").First(s => (string)s["storage_key"] == "DAILY_CHALLENGES");
            Assert.Equal(1, (int)daily["stored_data"][BucketDailyChallenges.TOP_100]);
            // A bucket that keeps its data on the device is not sent.
            Assert.DoesNotContain(m_server.Store.Storage("player-1"), s => (string)s["storage_key"] == "BUCKET_CROSS_PROMOTION");

            // Meanwhile the player did better on another device.
            m_server.Store.SetStorage("player-1", "BUCKET_GAMEPLAY", new JsonObject { [BucketGameplay.DIFFICULTY_LEVEL] = 2 });
            Engine.Quit();

            Assert.Equal(0, SaveDataManager.GetInt(BucketGameplay.DIFFICULTY_LEVEL));
            RunUntil(() => SaveDataManager.GetInt(BucketGameplay.DIFFICULTY_LEVEL) == 2);
            Assert.Equal(1, SaveDataManager.GetInt(BucketDailyChallenges.TOP_100));
            Assert.Equal(3, SaveDataManager.GetInt(BucketCrossPromotion.CROSSPROMO_BOOT_COUNTER));
        }
    }
}
