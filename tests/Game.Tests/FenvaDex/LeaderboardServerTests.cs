/*
 * Tests LeaderboardServer through the delegate it calls back. Posting a score returns the board
 * sorted high to low, and a fetch returns the same order by player. A request made before any
 * player exists waits and then completes, and a request signed as an unknown player fails. The two
 * fields hold the latest answer; null means none has arrived yet.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvrarioObjects;
using FenvaDex;
using Xunit;

namespace Game.Tests.FenvaDex
{
    public class LeaderboardServerTests : ServerTest, LeaderboardServer.IDelegate
    {
        private List<HighScoreObject> m_scores;
        private Hashtable m_error;

        void LeaderboardServer.IDelegate.LeaderboardSuccess(List<HighScoreObject> scores)
        {
            m_scores = scores;
        }

        void LeaderboardServer.IDelegate.LeaderboardFail(Hashtable error)
        {
            m_error = error;
        }

        [Fact]
        public void PostAndFetchComeBackSortedHighToLow()
        {
            CreatePlayer();
            m_server.Store.PostScore("weekly", "rival-a", 70);
            m_server.Store.PostScore("weekly", "rival-b", 20);
            LeaderboardServer server = new LeaderboardServer(this);

            server.PostLeaderboardData(45, "weekly");
            RunUntil(() => m_scores != null);
            Assert.Equal(new[] { 70, 45, 20 }, m_scores.Select(s => s.score));

            // Cleared so the next RunUntil waits for the fetch's own answer, not the post's.
            m_scores = null;
            server.GetLeaderboard("weekly");
            RunUntil(() => m_scores != null);
            Assert.Equal(new[] { "rival-a", "player-1", "rival-b" }, m_scores.Select(s => s.playerId));
        }

        [Fact]
        public void ARequestBeforeThePlayerExistsWaitsForItAndOneOfAnUnknownPlayerFails()
        {
            new LeaderboardServer(this).GetLeaderboard();
            // With neither callback called after 300 ms, the request is shown to be held rather
            // than failed.
            RunFor(300);
            Assert.Null(m_scores);
            Assert.Null(m_error);
            CreatePlayer();
            RunUntil(() => m_scores != null);

            // Signing as an id the server does not know turns the next request into an error with
            // code "unknown_player".
            global::Evrario.Server.Instance.AuthDetails.authPlayerId = "nobody";
            new LeaderboardServer(this).GetLeaderboard("weekly");
            RunUntil(() => m_error != null);
            Assert.Equal("unknown_player", m_error["code"]);
        }
    }
}
