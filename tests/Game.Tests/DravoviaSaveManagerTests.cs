/*
 * Checks the save manager's persistence in an engine test with no server. Values set through it
 * survive Engine.Quit. Each key is written into the PlayerPrefs bucket of the class that declares
 * it, and keys no bucket owns go to a default bucket. Pausing writes the save, so a reset without
 * a quit keeps it. The save manager is the same object as SaveDataManager.Instance and the generic
 * singleton's instance, so static SaveDataManager calls and instance calls share one store.
 */
using System.Collections;
using Core.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DravoviaSaveManagerTests : EngineTest
    {
        [Fact]
        public void GameValuesSurviveARestart()
        {
            DravoviaSaveManager save = DravoviaSaveManager.Instance;
            Assert.Same(save, SaveDataManager.Instance);
            Assert.Same(save, MonoSingleton<SaveDataManager>.Instance);
            // The two flags pick separate active-cup slots: (false, true) and (false, false) each
            // keep their own cup.
            save.SetActiveCup(false, true, "star");
            save.SetActiveCup(false, false, "slim_jim");
            save.SetEndlessScore(120, "star");
            SaveDataManager.SetInt(BucketDailyChallenges.CHALLENGE_BALLS, "2026-12-18", 7);

            Engine.Quit();
            save = DravoviaSaveManager.Instance;
            Assert.Equal("star", save.GetActiveCup(false, true));
            Assert.Equal("slim_jim", save.GetActiveCup(false, false));
            // The (true, false) slot was never set and reads its default, "ar_regular".
            Assert.Equal("ar_regular", save.GetActiveCup(true, false));
            Assert.Equal(120, save.GetEndlessScore("star"));
            // A cup with no score stored reads 0.
            Assert.Equal(0, save.GetEndlessScore("regular"));
            Assert.Equal(7, SaveDataManager.GetInt(BucketDailyChallenges.CHALLENGE_BALLS, "2026-12-18"));
        }

        private static Hashtable Bucket(string key)
        {
            // A bucket is a JSON object stored under its own PlayerPrefs key; a missing key
            // decodes "{}" to an empty Hashtable.
            return (Hashtable)JSON.JsonDecode(PlayerPrefs.GetString(key, "{}"));
        }

        [Fact]
        public void KeysLandInTheBucketThatOwnsThem()
        {
            SaveDataManager.SetInt(BucketDailyChallenges.TOP_10, 1);
            SaveDataManager.SetInt(BucketStats.SESSIONS_PLAYED, 4);
            SaveDataManager.SetInt(BucketCrossPromotion.CROSSPROMO_BOOT_COUNTER, 2);
            SaveDataManager.SetString(BucketAnalyticsUAEvents.ANALYTICS_UA_EVENTS_TIMESTAMPS, "1,2");
            SaveDataManager.SetInt("no_bucket_owns_this", 9);
            // Save(false) writes the buckets to PlayerPrefs, where the checks below read them.
            DravoviaSaveManager.Instance.Save(false);

            Assert.True(Bucket("DAILY_CHALLENGES").ContainsKey(BucketDailyChallenges.TOP_10));
            Assert.True(Bucket("BUCKET_STATS").ContainsKey(BucketStats.SESSIONS_PLAYED));
            Assert.True(Bucket("BUCKET_CROSS_PROMOTION").ContainsKey(BucketCrossPromotion.CROSSPROMO_BOOT_COUNTER));
            Assert.True(Bucket("ANALYTICS_UA_EVENTS_PROMOTION").ContainsKey(BucketAnalyticsUAEvents.ANALYTICS_UA_EVENTS_TIMESTAMPS));
            Hashtable defaults = Bucket("BUCKET_DEFAULT");
            // The decoded value must equal a boxed int 9, so the stored number comes back as an
            // int.
            Assert.Equal(9, defaults["no_bucket_owns_this"]);
            // A key owned by another bucket is not copied into the default bucket.
            Assert.False(defaults.ContainsKey(BucketStats.SESSIONS_PLAYED));
        }

        [Fact]
        public void PausingTheGameSaves()
        {
            DravoviaSaveManager.Instance.SetEndlessScore(300, "hexagon");
            // Pausing alone has to write the save; the reset below ends the game with no quit.
            Engine.Pause(true);

            // The system ends the paused game without a quit.
            Engine.Reset();
            Assert.Equal(300, DravoviaSaveManager.Instance.GetEndlessScore("hexagon"));
        }
    }
}
