/*
 * Registers a leaderboard entry's score and two ids under the server's snake_case keys, after the
 * base document's own mappings.
 */
using Evrario;

namespace EvrarioObjects
{
    /// <summary>
    /// One player's score on a leaderboard.
    /// </summary>
    public class HighScoreObject : ServerObjectDocument
    {
        public int score;
        public string playerId;
        public string facebookId;

        protected override void AddMappings()
        {
            // The base call comes first so the inherited document fields are registered as well as
            // these three.
            base.AddMappings();
            AddMapping("score", () => score);
            AddMapping("player_id", () => playerId);
            AddMapping("facebook_id", () => facebookId);
        }
    }
}
