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
        public Dictionary<string, int> Balances = new Dictionary<string, int>();
        public Dictionary<string, int> Items = new Dictionary<string, int>();
        public int MutationIndex;
    }

    private readonly Dictionary<string, Player> m_players = new Dictionary<string, Player>();
    private readonly Dictionary<string, Dictionary<string, int>> m_scores = new Dictionary<string, Dictionary<string, int>>();
    private readonly Dictionary<string, JsonObject> m_consents = new Dictionary<string, JsonObject>();
    private readonly Dictionary<string, JsonObject> m_progress = new Dictionary<string, JsonObject>();
    private readonly Dictionary<string, Dictionary<string, JsonObject>> m_storage = new Dictionary<string, Dictionary<string, JsonObject>>();

    private readonly JsonObject m_content;

    public Store(JsonObject content)
    {
        m_content = content;
        MinEdition = (string)content["min_edition"];
    }

    /// <summary>The seed's documents of one kind (currencies, products, ...).</summary>
    public IEnumerable<JsonObject> Content(string kind)
    {
        return (m_content[kind]?.AsArray() ?? new JsonArray()).Select(d => d.AsObject());
    }

    /// <summary>The remote config file's text: the game settings.</summary>
    public string RemoteConfig()
    {
        return m_content["remote_config"].ToJsonString();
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
        foreach (KeyValuePair<string, JsonNode> balance in m_content["starting_balances"]?.AsObject() ?? new JsonObject())
            player.Balances[balance.Key] = (int)balance.Value;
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
        lock (this)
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

    /// <summary>The player's cloud save, one document per storage key: a copy, taken under the lock the requests hold.</summary>
    public IEnumerable<JsonObject> Storage(string playerId)
    {
        lock (this)
            return m_storage.TryGetValue(playerId, out Dictionary<string, JsonObject> storage) ? storage.Values.ToList() : new List<JsonObject>();
    }

    public JsonObject SetStorage(string playerId, string key, JsonNode data)
    {
        if (!m_storage.ContainsKey(playerId))
            m_storage[playerId] = new Dictionary<string, JsonObject>();
        JsonObject storage = Document("GameStorage", "storage:" + playerId + ":" + key);
        storage["storage_key"] = key;
        storage["stored_data"] = data?.DeepClone() ?? new JsonObject();
        return m_storage[playerId][key] = storage;
    }

    private static JsonObject Balances(Dictionary<string, int> balances)
    {
        JsonObject json = new JsonObject();
        foreach (KeyValuePair<string, int> balance in balances)
            json[balance.Key] = balance.Value;
        return json;
    }

    public JsonObject Bank(Player player)
    {
        JsonObject bank = Document("Bank", "bank:" + player.Id);
        bank["balances"] = Balances(player.Balances);
        return bank;
    }

    public JsonObject Inventory(Player player)
    {
        JsonObject inventory = Document("Inventory", "inventory:" + player.Id);
        inventory["player_id"] = player.Id;
        inventory["balances"] = Balances(player.Items);
        return inventory;
    }

    private static void Add(Dictionary<string, int> balances, string code, int amount)
    {
        balances[code] = (balances.TryGetValue(code, out int held) ? held : 0) + amount;
    }

    /// <summary>Applies the device's changes the server has not seen (numbered after the last it took).</summary>
    public JsonObject ApplyMutations(Player player, JsonArray mutations)
    {
        foreach (JsonNode mutation in mutations.OrderBy(m => (int)m["index"]))
        {
            if ((int)mutation["index"] <= player.MutationIndex)
                continue;
            Add((string)mutation["kind"] == "bank" ? player.Balances : player.Items, (string)mutation["code"], (int)mutation["amount"]);
            player.MutationIndex = (int)mutation["index"];
        }
        JsonObject history = Document("MutationHistoryData", "mutations:" + player.Id);
        history["current_mutation_index"] = player.MutationIndex;
        return history;
    }

    /// <summary>Grants a store product for a receipt; null when there is no receipt or no such product.</summary>
    public JsonObject Purchase(Player player, string productCode, string receipt)
    {
        JsonObject product = Content("products").FirstOrDefault(p => (string)p["code"] == productCode);
        if (product == null || string.IsNullOrEmpty(receipt) || product["requires_store_receipt"]?.GetValue<bool>() != true)
            return null;
        foreach (JsonNode effect in product["side_effects"]?.AsArray() ?? new JsonArray())
            Add(player.Items, (string)effect["related_code"], (int)effect["quantity"]);
        JsonObject purchase = Document("Purchase", "purchase:" + player.Id + ":" + productCode + ":" + GameServer.Now());
        purchase["product_code"] = productCode;
        return purchase;
    }
}
