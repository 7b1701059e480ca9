/*
 * Builds a map level tile, a ranking cell and a milestone widget from placeholder prefabs and
 * gives each a friend with a Facebook id. Each must show the score but no friend avatars or names.
 */
using System.Collections.Generic;
using EvrarioObjects;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class FacebookLoggedOutTests : EngineTest
    {
        /// <summary>
        /// Reads the text of the named child. A missing child or Text component raises an exception
        /// rather than returning an empty string.
        /// </summary>
        private static string Text(Component owner, string child)
        {
            return owner.transform.Find(child).GetComponent<Text>().text;
        }

        [Fact]
        public void TheMapTileRankingCellAndMilestoneShowTheirLoggedOutState()
        {
            HighScoreObject friend = new HighScoreObject { score = 50, playerId = "player-9", facebookId = "fb-9" };

            LevelTile tile = Placeholder.Prefab("LevelTile", typeof(LevelTile)).GetComponent<LevelTile>();
            // Level 0 lists the friend's Facebook id, yet the friends panel must stay hidden.
            tile.UpdateWithFriends(new Dictionary<int, List<string>> { { 0, new List<string> { "fb-9" } } });
            Assert.False(tile.transform.Find("friendsContent").gameObject.activeSelf);

            RankingCell cell = Placeholder.Prefab("RankingCell", typeof(RankingCell)).GetComponent<RankingCell>();
            cell.Configure(friend, 1);
            Assert.Equal("50", Text(cell, "score"));
            Assert.Equal(string.Empty, Text(cell, "nameField"));

            MilestoneWidget milestone = Placeholder.Prefab("MilestoneWidget", typeof(MilestoneWidget)).GetComponent<MilestoneWidget>();
            milestone.Configure(friend, false);
            Assert.Equal("50", Text(milestone, "distanceText"));
            Assert.Equal(string.Empty, Text(milestone, "name"));
        }
    }
}
