using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class DravoviaBootstrapTests : ServerTest
    {
        [Fact]
        public void TheStartLoadsTheGamesContent()
        {
            MainScene.Load(false);
            RunUntil(() => PlayerHandler.Instance.GetPlayer() != null);
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null && LevelManager.Instance.GetWorldSettings() != null);
        }
    }
}
