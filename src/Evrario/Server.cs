/*
 * The client of the game's backend. Requests are queued and sent over UnityWebRequest to
 * CloudDomains.Api, signed with the player's secret (Core.Utils.Crypto.GetHMAC), and answered
 * through their callbacks in a later frame. The disk cache keeps the documents of answers asked to
 * be cached, the documents uploads change, and the last answer of each request (written to disk
 * when asked and on pause and quit): cached documents,
 * newest first, answer first (cache callback) or alone (onlyUseCache), and a GET asked again within its cacheTimeOut is answered from the cache.
 * A request that needs the player (all but the one that makes it) waits until the player exists.
 * One with the method and path of an earlier request still unanswered then waits until that one is
 * answered, so the uploads of one document reach the server, and are answered, in the order made.
 * A request marked retryRequestFromDisk that cannot reach the server, or waits for the player, is
 * kept on disk (while it waits) and sent again at the next start or FlushQueue. Each answer also
 * brings the server's clock, which GetServerAdjustedEpochTimeMills follows, the oldest game edition
 * it still takes (an older one opens the force-upgrade popup) and any message it has for every
 * player (the god message popup).
 * A request that someone waits for (it has a callback) shows the full-screen loading spinner while
 * it is out. Requests of a destroyed behaviour's group get no answer.
 * The wire format is described at the top of stubs/GameServer/Program.cs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Core.Debugging;
using Core.Utils;
using UI;
using UI.Popups;
using UnityEngine;
using UnityEngine.Networking;

namespace Evrario
{
    public class Server : MonoSingleton<Server>
    {
        private const string AUTH_KEY = "evrario_auth";
        private const string VERSION_KEY = "evrario_last_version";
        private const string CACHE_FILE = "evrario_cache.json";
        private const string RETRY_FILE = "evrario_retry.json";

        private static readonly HashSet<string> s_cancelledGroups = new HashSet<string>();

        private Hashtable m_cachedObjects = new Hashtable();
        private Hashtable m_cachedReplies = new Hashtable();
        private ArrayList m_retries = new ArrayList();
        private ArrayList m_waitingRetries = new ArrayList();
        private readonly Dictionary<string, Coroutine> m_lastQueued = new Dictionary<string, Coroutine>();
        private long m_serverTimeOffset;
        private bool m_upgradeShown;
        private string m_lastGodMessage;

        public AuthDetails AuthDetails { get; private set; }

        /// <summary>True on the first run of this game edition on the device.</summary>
        public bool IsNewVersion { get; private set; }

        protected override void Init()
        {
            base.Init();
            string version = Core.Utils.Application.GetApplicationVersion();
            AuthDetails = JsonUtility.FromJson<AuthDetails>(PlayerPrefs.GetString(AUTH_KEY)) ?? new AuthDetails();
            IsNewVersion = PlayerPrefs.GetString(VERSION_KEY) != version;
            PlayerPrefs.SetString(VERSION_KEY, version);

            Hashtable cache = JSON.JsonDecode(ReadFile(CACHE_FILE)) as Hashtable;
            if (cache != null)
            {
                m_cachedObjects = cache["objects"] as Hashtable ?? m_cachedObjects;
                m_cachedReplies = cache["replies"] as Hashtable ?? m_cachedReplies;
            }
            m_retries = JSON.JsonDecode(ReadFile(RETRY_FILE)) as ArrayList ?? m_retries;
            SendRetries();
        }

        /// <summary>Answers for this group are dropped: its behaviour is gone.</summary>
        public static void CancelRequestGroup(string groupId)
        {
            if (!string.IsNullOrEmpty(groupId))
                s_cancelledGroups.Add(groupId);
        }

        public bool IsCurrentEnvironmentLive()
        {
            return CloudDomains.Api.StartsWith("https://api.", StringComparison.Ordinal);
        }

        public long GetServerAdjustedEpochTimeMills()
        {
            return Date.GetEpochTimeMills() + m_serverTimeOffset;
        }

        public T CreateServerObject<T>() where T : ServerObjectBase, new()
        {
            return new T();
        }

        public void QueueRequest(Request request, string groupId, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback, long cacheTimeOut)
        {
            QueueRequest(request, groupId, errorCallback, successCallback, cacheCallback, cacheTimeOut, null);
        }

        /// <summary>Sends the request; toCache is the document an upload changes, kept in the cache at once.</summary>
        public void QueueRequest(Request request, string groupId, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback, long cacheTimeOut, ServerObjectBase toCache)
        {
            string localKey = null;
            if (toCache is ServerObjectDocument document)
            {
                Hashtable data = document.GenerateHashTable(false);
                data[ServerObjectDocument.OBJECT_TYPE_KEY] = ServerObjectDocument.GetObjectType(document.GetType());
                localKey = document.objectID ?? "local" + request.GetPath();
                m_cachedObjects[localKey] = data;
            }
            string line = request.method + " " + request.GetPath();
            m_lastQueued.TryGetValue(line, out Coroutine before);
            m_lastQueued[line] = StartCoroutine(Send(request, groupId, errorCallback, successCallback, cacheCallback, cacheTimeOut, localKey, before));
        }

        /// <summary>Keeps the requests still to be retried on disk and tries them again.</summary>
        public void FlushQueue()
        {
            WriteRetries();
            SendRetries();
        }

        /// <summary>The cache goes to disk when the game may be ended: on pause and on quit.</summary>
        protected virtual void OnApplicationPause(bool paused)
        {
            if (paused)
                WriteOutCache();
        }

        protected virtual void OnApplicationQuit()
        {
            WriteOutCache();
        }

        public void WriteOutCache()
        {
            Hashtable cache = new Hashtable();
            cache["objects"] = m_cachedObjects;
            cache["replies"] = m_cachedReplies;
            WriteFile(CACHE_FILE, JSON.JsonEncode(cache));
        }

        private IEnumerator Send(Request request, string groupId, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback, long cacheTimeOut, string localKey, Coroutine before)
        {
            // An answer never comes back inside the call that asked, as over a network.
            yield return null;

            // With onlyUseCache the cache's answer is the answer; otherwise it comes first.
            Hashtable cached = SearchCache(request);
            if (request.onlyUseCache)
            {
                if (cached != null)
                    Answer(groupId, () => successCallback?.Invoke(new ResponseObjectHandler(cached)));
                else
                    Answer(groupId, () => errorCallback?.Invoke(Error("not_cached", "Nothing cached answers " + request.GetPath())));
                yield break;
            }
            if (cached != null && cacheCallback != null)
                Answer(groupId, () => cacheCallback(new ResponseObjectHandler(cached)));

            string query = request.method == "GET" ? Query(request.requestData.args) : string.Empty;
            string key = request.method + " " + request.GetPath() + query;
            Hashtable previous = m_cachedReplies[key] as Hashtable;
            if (request.method == "GET" && cacheTimeOut > 0 && previous != null && Date.GetEpochTimeMills() - Convert.ToInt64(previous["time"]) < cacheTimeOut)
            {
                Answer(groupId, () => successCallback?.Invoke(new ResponseObjectHandler((Hashtable)previous["reply"])));
                yield break;
            }

            // Every request but the one that makes the player needs the player: it waits for it, to go signed.
            // One to be retried from disk is kept there while it waits, for a later start if none is made in this one.
            bool needsPlayer = !(request.method == "POST" && request.GetPath() == "/players");
            Hashtable waiting = needsPlayer && request.retryRequestFromDisk && string.IsNullOrEmpty(AuthDetails.authPlayerId) ? Saved(request) : null;
            if (waiting != null)
            {
                m_waitingRetries.Add(waiting);
                WriteRetries();
            }
            while (needsPlayer && string.IsNullOrEmpty(AuthDetails.authPlayerId))
                yield return null;
            if (waiting != null)
            {
                m_waitingRetries.Remove(waiting);
                WriteRetries();
            }
            // One with the method and path of an earlier request goes once that one is answered.
            if (before != null)
                yield return before;

            // A request someone waits for shows the loading spinner while it is out.
            bool spinner = (successCallback != null || errorCallback != null) && MonoSingleton<ScreenManager>.Instance.GetCanvas() != null;
            if (spinner)
                MonoSingleton<FullScreenLoading>.Instance.RequestSent();
            UnityWebRequest web = Build(request, query);
            yield return web.SendWebRequest();
            if (spinner)
                MonoSingleton<FullScreenLoading>.Instance.RequestReceived();

            Hashtable reply = JSON.JsonDecode(web.downloadHandler.text) as Hashtable ?? new Hashtable();
            ReadServerState(reply);
            if (web.result == UnityWebRequest.Result.Success)
            {
                Hashtable objects = reply["objects"] as Hashtable ?? new Hashtable();
                if (request.cacheToDisk || localKey != null)
                {
                    // The server's copy of an uploaded document takes the place of the local one.
                    if (localKey != null && objects.Count > 0)
                        m_cachedObjects.Remove(localKey);
                    foreach (DictionaryEntry entry in objects)
                        m_cachedObjects[entry.Key] = entry.Value;
                }
                if (request.hitCacheSearch != null && request.hitCacheSearch.includeInServerResponse && cached != null)
                    Merge(reply, cached);
                if (request.method == "GET")
                {
                    Hashtable stored = new Hashtable();
                    stored["time"] = Date.GetEpochTimeMills();
                    stored["reply"] = reply;
                    m_cachedReplies[key] = stored;
                }
                Answer(groupId, () => successCallback?.Invoke(new ResponseObjectHandler(reply)));
            }
            else
            {
                if (web.result == UnityWebRequest.Result.ConnectionError && request.retryRequestFromDisk)
                    KeepForRetry(request);
                Hashtable error = reply["error"] as Hashtable ?? Error(web.result == UnityWebRequest.Result.ConnectionError ? "network" : "http_" + web.responseCode, web.error);
                Answer(groupId, () => errorCallback?.Invoke(error));
            }
            web.Dispose();
        }

        private void Answer(string groupId, Action callback)
        {
            if (groupId == null || !s_cancelledGroups.Contains(groupId))
                callback();
        }

        private static Hashtable Error(string code, string message)
        {
            Hashtable error = new Hashtable();
            error["code"] = code;
            error["message"] = message;
            return error;
        }

        /// <summary>The cache's answer to the request at once, or null when nothing cached answers it.</summary>
        public ResponseObjectHandler SearchCacheNow(Request request)
        {
            Hashtable cached = SearchCache(request);
            return cached == null ? null : new ResponseObjectHandler(cached);
        }

        /// <summary>The cached documents that answer the request, as a reply, or null when none does.</summary>
        private Hashtable SearchCache(Request request)
        {
            List<string> hits = new List<string>();
            if (request.cacheObjectIDs != null)
                hits.AddRange(request.cacheObjectIDs.Where(id => m_cachedObjects.ContainsKey(id)));
            if (request.hitCacheSearch != null)
            {
                hits.AddRange(m_cachedObjects.Keys.Cast<string>()
                    .Where(id => m_cachedObjects[id] is Hashtable document && request.hitCacheSearch.Matches(document))
                    .OrderByDescending(id => Convert.ToInt64(((Hashtable)m_cachedObjects[id])["updated_on"] ?? 0L)).ThenBy(id => id, StringComparer.Ordinal));
            }
            if (hits.Count == 0)
                return null;
            List<string> helpers = new List<string>();
            foreach (CacheSearchCriteria related in request.relatedCacheSearches ?? new CacheSearchCriteria[0])
                helpers.AddRange(m_cachedObjects.Keys.Cast<string>().Where(id => m_cachedObjects[id] is Hashtable document && related.Matches(document)));
            Hashtable reply = new Hashtable();
            Hashtable objects = new Hashtable();
            foreach (string id in hits.Concat(helpers))
                objects[id] = m_cachedObjects[id];
            reply["hits"] = new ArrayList(hits);
            reply["helpers"] = new ArrayList(helpers);
            reply["objects"] = objects;
            return reply;
        }

        private static void Merge(Hashtable reply, Hashtable cached)
        {
            ArrayList hits = reply["hits"] as ArrayList ?? new ArrayList();
            Hashtable objects = reply["objects"] as Hashtable ?? new Hashtable();
            foreach (object id in (ArrayList)cached["hits"])
            {
                if (!objects.ContainsKey(id))
                {
                    hits.Add(id);
                    objects[id] = ((Hashtable)cached["objects"])[id];
                }
            }
            reply["hits"] = hits;
            reply["objects"] = objects;
        }

        private static string Query(Hashtable args)
        {
            if (args.Count == 0)
                return string.Empty;
            IEnumerable<string> pairs = args.Keys.Cast<object>().Select(k => k.ToString()).OrderBy(k => k, StringComparer.Ordinal)
                .Select(k => Uri.EscapeDataString(k) + "=" + Uri.EscapeDataString(args[k] is IList list
                    ? string.Join(",", list.Cast<object>().Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)))
                    : Convert.ToString(args[k], CultureInfo.InvariantCulture)));
            return "?" + string.Join("&", pairs);
        }

        private UnityWebRequest Build(Request request, string query)
        {
            string path = request.GetPath() + query;
            string body = request.method == "GET" ? string.Empty : JSON.JsonEncode(request.requestData.args);
            UnityWebRequest web = new UnityWebRequest(CloudDomains.Api.TrimEnd('/') + path, request.method, new DownloadHandlerBuffer(), null);
            if (request.method != "GET")
                web.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body)) { contentType = "application/json" };
            string timestamp = Date.GetEpochTimeMills().ToString(CultureInfo.InvariantCulture);
            web.SetRequestHeader("X-Game-Edition", Core.Utils.Application.GetApplicationVersion());
            web.SetRequestHeader("X-Timestamp", timestamp);
            if (!string.IsNullOrEmpty(AuthDetails.authPlayerId))
            {
                web.SetRequestHeader("X-Player-Id", AuthDetails.authPlayerId);
                web.SetRequestHeader("X-Signature", Crypto.GetHMAC(AuthDetails.authSecret ?? string.Empty, request.method + "\n" + path + "\n" + timestamp + "\n" + body));
            }
            web.timeout = 30;
            return web;
        }

        /// <summary>What every answer may carry besides its documents: the server's clock, new
        /// credentials, the oldest edition it takes and a message for every player.</summary>
        protected virtual void ReadServerState(Hashtable reply)
        {
            string minimum = reply["min_edition"] as string;
            if (!m_upgradeShown && !string.IsNullOrEmpty(minimum) && Core.Utils.Application.PrecedesVersion(Core.Utils.Application.GetApplicationVersion(), minimum))
            {
                m_upgradeShown = true;
                PopupBase.ShowPopup<PopupForceUpgrade>(PopupForceUpgrade.PREFAB_NAME);
            }
            if (reply["god_message"] is Hashtable message && JSON.JsonEncode(message) != m_lastGodMessage)
            {
                m_lastGodMessage = JSON.JsonEncode(message);
                PopupBase.ShowPopup<GodMessagePopup>(GodMessagePopup.PREFAB_NAME).Init(message["title"] as string, message["body"] as string);
            }
            if (reply["server_time"] != null)
                m_serverTimeOffset = Convert.ToInt64(reply["server_time"]) - Date.GetEpochTimeMills();
            if (reply["auth"] is Hashtable auth)
            {
                AuthDetails.authPlayerId = auth["player_id"] as string;
                AuthDetails.authSecret = auth["secret"] as string;
                AuthDetails.authGameEditionVersion = Core.Utils.Application.GetApplicationVersion();
                PlayerPrefs.SetString(AUTH_KEY, JsonUtility.ToJson(AuthDetails));
                PlayerPrefs.Save();
            }
        }

        private void KeepForRetry(Request request)
        {
            m_retries.Add(Saved(request));
            WriteRetries();
            Debugger.Log("Kept to send again: " + request.method + " " + request.GetPath(), Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.HTTP_REQUEST);
        }

        private static Hashtable Saved(Request request)
        {
            Hashtable saved = new Hashtable();
            saved["method"] = request.method;
            saved["endpoint"] = request.endpoint;
            saved["action"] = request.action;
            saved["args"] = request.requestData.args;
            return saved;
        }

        /// <summary>The requests to send again, with those waiting for the player, go to disk.</summary>
        private void WriteRetries()
        {
            ArrayList all = new ArrayList(m_retries);
            all.AddRange(m_waitingRetries);
            WriteFile(RETRY_FILE, JSON.JsonEncode(all));
        }

        private void SendRetries()
        {
            ArrayList retries = m_retries;
            m_retries = new ArrayList();
            foreach (Hashtable saved in retries.OfType<Hashtable>())
            {
                Request request = new Request
                {
                    method = saved["method"] as string,
                    endpoint = saved["endpoint"] as string,
                    action = saved["action"] as string,
                    retryRequestFromDisk = true
                };
                request.requestData.args = saved["args"] as Hashtable ?? new Hashtable();
                QueueRequest(request, null, null, null, null, 0);
            }
        }

        private static string ReadFile(string name)
        {
            string path = Path.Combine(UnityEngine.Application.persistentDataPath, name);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        private static void WriteFile(string name, string text)
        {
            Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
            File.WriteAllText(Path.Combine(UnityEngine.Application.persistentDataPath, name), text);
        }
    }
}
