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
            // Pausing starts the upload; the loop below runs frames until the bucket appears in
            // the server's storage.
            Engine.Pause(true);
            RunUntil(() => m_server.Store.Storage("player-1").Any(s => (string)s["storage_key"] == "DAILY_CHALLENGES"));
            JsonObject daily = m_server.Store.Storage("player-1").First(s => (string)s["storage_key"] == "DAILY_CHALLENGES");
            Assert.Equal(1, (int)daily["stored_data"][BucketDailyChallenges.TOP_100]);
            // A bucket that keeps its data on the device is not sent.
            Assert.DoesNotContain(m_server.Store.Storage("player-1"), s => (string)s["storage_key"] == "BUCKET_CROSS_PROMOTION");

            // The device loses its save; the player's next start brings it back from the server.
            Engine.Quit();
            PlayerPrefs.DeleteKey("DAILY_CHALLENGES");
            PlayerPrefs.Save();
            // This is read before any frame runs, so the server's copy has not arrived yet and the
            // deleted key reads as 0.
            Assert.Equal(0, SaveDataManager.GetInt(BucketDailyChallenges.TOP_100));
            RunUntil(() => SaveDataManager.GetInt(BucketDailyChallenges.TOP_100) == 1);
            Assert.Equal(3, SaveDataManager.GetInt(BucketCrossPromotion.CROSSPROMO_BOOT_COUNTER));
        }
    }
}
