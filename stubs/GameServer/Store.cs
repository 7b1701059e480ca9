/*
 * Stand-in for the game's backend: the in-memory data behind GameServer, seeded from content.json.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

public class Store
{
    public class Player
    {
        public string Id;
        public string Secret;
        public JsonObject Document;
    }

    private readonly Dictionary<string, Player> m_players = new Dictionary<string, Player>();
    private readonly Dictionary<string, Dictionary<string, int>> m_scores = new Dictionary<string, Dictionary<string, int>>();
    private readonly Dictionary<string, JsonObject> m_consents = new Dictionary<string, JsonObject>();
    private readonly Dictionary<string, JsonObject> m_progress = new Dictionary<string, JsonObject>();

    public Store(JsonObject content)
    {
        MinEdition = (string)content["min_edition"];
    }

    /// <summary>The oldest game edition the server still takes.</summary>
    public string MinEdition { get; set; }

    /// <summary>A message for every player ({"title", "body"}), or null.</summary>
    public JsonObject GodMessage { get; set; }

    public static JsonObject Document(string type, string id)
    {
        return new JsonObject { ["object_type"] = type, ["object_id"] = id, ["updated_on"] = GameServer.Now() };
    }

    public Player CreatePlayer()
    {
        string id = "player-" + (m_players.Count + 1);
        Player player = new Player { Id = id, Secret = Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)), Document = Document("Player", id) };
        player.Document["record_analytics"] = true;
        m_players[id] = player;
        return player;
    }

    public Player FindPlayer(string id)
    {
        return m_players.TryGetValue(id, out Player player) ? player : null;
    }

    /// <summary>Keeps the player's best score on the board.</summary>
    public void PostScore(string code, string playerId, int score)
    {
        if (!m_scores.TryGetValue(code, out Dictionary<string, int> board))
            m_scores[code] = board = new Dictionary<string, int>();
        board[playerId] = board.TryGetValue(playerId, out int best) ? Math.Max(best, score) : score;
    }

    public IEnumerable<JsonObject> Scores(string code)
    {
        if (!m_scores.TryGetValue(code, out Dictionary<string, int> board))
            return new JsonObject[0];
        return board.Select(entry =>
        {
            JsonObject score = Document("HighScoreObject", code + ":" + entry.Key);
            score["score"] = entry.Value;
            score["player_id"] = entry.Key;
            return score;
        }).ToList();
    }

    /// <summary>Adds the answers to the player's consent record, one per consent id, the latest kept.</summary>
    public JsonObject RecordConsents(string playerId, JsonArray consents)
    {
        JsonObject record = Document("GDPRConsentRecord", "gdpr:" + playerId);
        JsonArray list = m_consents.TryGetValue(playerId, out JsonObject old) ? old["consents"].DeepClone().AsArray() : new JsonArray();
        foreach (JsonNode consent in consents)
        {
            JsonNode replaced = list.FirstOrDefault(c => (string)c["consent_id"] == (string)consent["consent_id"]);
            if (replaced != null)
                list.Remove(replaced);
            list.Add(consent.DeepClone());
        }
        record["consents"] = list;
        return m_consents[playerId] = record;
    }

    public JsonObject GetConsents(string playerId)
    {
        return m_consents.TryGetValue(playerId, out JsonObject record) ? record : null;
    }

    public JsonObject GetProgress(string playerId, string cup)
    {
        return m_progress.TryGetValue(playerId + ":" + cup, out JsonObject progress) ? progress : null;
    }

    /// <summary>Replaces the player's progress on the cup's levels.</summary>
    public JsonObject SetProgress(string playerId, string cup, JsonArray levels)
    {
        JsonObject progress = Document("AdventureProgress", "progress:" + playerId + ":" + cup);
        progress["cup_type"] = cup;
        progress["progress"] = levels.DeepClone();
        return m_progress[playerId + ":" + cup] = progress;
    }
}
