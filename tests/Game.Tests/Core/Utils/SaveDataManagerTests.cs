/*
 * Checks SaveDataManager: values set survive Engine.Quit, keys given as a prefix and suffix are
 * kept apart per suffix, and an older single JSON save under saveDataDisk is moved into the
 * manager's storage on first read, while PlayerPrefs is still read for keys that storage lacks.
 */
using Core.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core.Utils
{
    public class SaveDataManagerTests : EngineTest
    {
        [Fact]
        public void ValuesAreKeptForTheNextRun()
        {
            SaveDataManager.SetInt("level", 3);
            // 9,000,000,000 is above int's 2,147,483,647, so it needs a long to round-trip.
            SaveDataManager.SetLong("time_agreed_", "v2", 9000000000L);
            SaveDataManager.SetBool("agreed_", "v2", true);
            SaveDataManager.SetString("anything", "kept");

            Engine.Quit();
            Assert.Equal(3, SaveDataManager.GetInt("level"));
            Assert.Equal(9000000000L, SaveDataManager.GetLong("time_agreed_", "v2"));
            // A long never saved reads as its default.
            Assert.Equal(7L, SaveDataManager.GetLong("time_agreed_", "v1", 7L));
            Assert.Equal(7L, SaveDataManager.GetLong("never_saved", 7L));
            Assert.True(SaveDataManager.GetBool("agreed_", "v2"));
            // A bool never saved under that suffix reads false.
            Assert.False(SaveDataManager.GetBool("agreed_", "v1"));
            Assert.Equal("kept", SaveDataManager.GetString("anything", null));
        }

        [Fact]
        public void TheOldSingleSaveIsMovedIntoTheBuckets()
        {
            PlayerPrefs.SetString("saveDataDisk", "{\"experience\": 40, \"loose\": \"value\"}");
            PlayerPrefs.SetInt("old_setting", 7);

            Assert.Equal(40, SaveDataManager.GetInt("experience"));
            Assert.Equal("value", SaveDataManager.GetString("loose", null));
            // Once moved, the old single-save key is removed.
            Assert.False(PlayerPrefs.HasKey("saveDataDisk"));
            // A key the buckets do not hold is still read from PlayerPrefs.
            Assert.Equal(7, SaveDataManager.GetInt("old_setting"));
        }
    }
}
