/*
 * Checks that TextManager returns texts with format placeholders, and that a key with no text
 * comes back as the key itself with a log line.
 */
using Core.Localisation;
using Xunit;

namespace Game.Tests.Core.Localisation
{
    public class TextManagerTests : EngineTest
    {
        [Fact]
        public void LooksUpTextsThatTakeValues()
        {
            TextManager.Initialize();
            Assert.Equal("Zone 3", string.Format(TextManager.Get("ChallengeMap.Zone"), 3));
            // The explicit object[] is the whole argument list and fills {0} and {1}.
            Assert.Equal("4/11", string.Format(TextManager.Get("DailyChallenge.DateFormat"), new object[] { "4", "11" }));
        }

        [Fact]
        public void AMissingKeyShowsTheKey()
        {
            Assert.Equal("Nowhere.Title", TextManager.Get("Nowhere.Title"));
            Assert.Contains("[TEXT_MANAGER] No text for Nowhere.Title", m_log);
        }
    }
}
