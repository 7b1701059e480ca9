/*
 * Checks that the first run creates player-1 on the server, and that a later run after the engine
 * quits gets the same player back instead of creating player-2.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerHandlerTests : ServerTest
    {
        [Fact]
        public void FirstRunCreatesThePlayerAndLaterRunsGetIt()
        {
            PlayerHandler.Instance.Touch();
            RunUntil(() => PlayerHandler.Instance.GetPlayer() != null);
            Assert.Equal("player-1", PlayerHandler.Instance.GetPlayer().objectID);
            Assert.True(PlayerHandler.Instance.HasAuthPlayer());

            Engine.Quit();
            PlayerHandler.Instance.Touch();
            RunUntil(() => PlayerHandler.Instance.GetPlayer() != null);
            Assert.Equal("player-1", PlayerHandler.Instance.GetPlayerID());
            Assert.Null(m_server.Store.FindPlayer("player-2"));
        }
    }
}
