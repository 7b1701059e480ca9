/*
 * Checks that a save in the old single-string format is migrated at the first start. The active
 * cups, endless high score, Facebook flag and level stars are read from it, and the migrated
 * progress is uploaded for player-1. A cup chosen afterwards survives the next start and is not
 * overwritten by the old save.
 */
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LegacySaveSystemTests : ServerTest
    {
        /// <summary>
        /// The old save's cup indices are read against this order: challengesCup 1 is "beginner"
        /// and endlessCup 2 is "decagon", as asserted below.
        /// </summary>
        private static readonly string[] s_cups = { "regular", "beginner", "decagon", "slim_jim", "star", "circular", "duo_decagon", "hexagon" };

        /// <summary>The game starts: the scene with the cups, then the challenge data.</summary>
        private static void StartScene()
        {
            MainScene.LoadContent(s_cups);
            ChallengesDataManager.Instance.Touch();
        }

        private static string OldSave()
        {
            StringBuilder levels = new StringBuilder();
            // Writes 133 levels for each of the eight cups. Index 4*133+5 = 537 is the sixth level
            // of the fifth cup, "star"; it gets 3 stars and is read back as GetLevelStars("star",
            // 5).
            for (int i = 0; i < 8 * 133; i++)
                levels.Append(i == 0 ? "" : ",").Append("{\"stars\":").Append(i == 4 * 133 + 5 ? 3 : 0).Append('}');
            string arLevels = string.Join(",", Enumerable.Repeat("{\"stars\":0}", 20));
            string endless = string.Join(",", s_cups.Select(id => "{\"highscore\":" + (id == "decagon" ? 250 : 0) + "}"));
            return "{\"levelData\":[" + levels + "],\"arLevelData\":[" + arLevels + "],\"endlessCupData\":[" + endless +
                "],\"challengesCup\":1,\"arCup\":0,\"endlessCup\":2,\"facebookLoggedIn\":true}";
        }

        [Fact]
        public void TheOldSaveMigratesOnce()
        {
            // A first start of this edition: the player is made as the migrated progress goes out.
            PlayerPrefs.SetString("save_data", OldSave());
            MainScene.Load(false);

            DravoviaSaveManager save = DravoviaSaveManager.Instance;
            Assert.Equal("decagon", save.GetActiveCup(false, true));
            Assert.Equal("beginner", save.GetActiveCup(false, false));
            Assert.Equal(250, save.GetEndlessScore("decagon"));
            Assert.True(save.HasFacebookLoggedIn());
            // Six progress entries for "star" cover its levels 0 to 5, the last of which holds the
            // stars.
            RunUntil(() => m_server.Store.GetProgress("player-1", "star")?["progress"]?.AsArray().Count == 6);
            Engine.Frames(30);
            Assert.Equal(3, ChallengesDataManager.Instance.GetLevelStars("star", 5));

            // The player picks another cup; the next start keeps it.
            save.SetActiveCup(false, true, "hexagon");
            Engine.Quit();
            StartScene();
            Assert.Equal("hexagon", DravoviaSaveManager.Instance.GetActiveCup(false, true));
        }
    }
}
