/*
 * Keeps typed game data in memory-backed buckets and exposes it through static get, set and delete
 * calls that forward to the singleton instance. Each key is routed to the bucket registered for
 * it, and unknown keys go to the default bucket. Reads fall back to PlayerPrefs when the bucket
 * lacks the key. At start-up Init builds the buckets and key map, loads every bucket, migrates the
 * old single-blob save and loose default-bucket keys into their proper buckets, and then loads
 * from the server if a player is authenticated. Saving writes every bucket, flushes PlayerPrefs
 * and optionally saves to the server, and it runs automatically on pause and quit.
 */
using Evrario;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Utils 
{
	/// <summary>
	/// Subclasses extend it through CreateBuckets, ProcessMigrationDataToMarket,
	/// TransferAnyDataBetweenBuckets, LoadFromServer and SaveToServer; the base versions of the
	/// last three hooks do nothing.
	/// </summary>
	public class SaveDataManager : MonoSingleton<SaveDataManager>
	{
		/// <summary>
		/// Holds the decoded old save blob only between LoadFromDisk decoding it and
		/// FixUpLegacyData distributing it, after which it is null again.
		/// </summary>
		protected Hashtable m_legacyData = null;

		/// <summary>
		/// Maps each individual data key to its owning bucket, filled by each bucket's AddKeys; any
		/// key not in here is handled by m_bucketDefault.
		/// </summary>
		private Dictionary<string, BucketBase> m_keyBucketDict;
		/// <summary>
		/// Keyed by each bucket's GetBucketKey, so it decides whether AddBucket rejects or replaces
		/// a bucket and lets HandleBucketServerData route a server payload to one bucket.
		/// </summary>
		private Dictionary<string, BucketBase> m_storageKeyBucketDict;
		private BucketBase m_bucketDefault;

		/// <summary>
		/// When true, Save returns at once, skipping bucket writes, PlayerPrefs.Save and the server
		/// save.
		/// </summary>
		private bool m_dontSave = false;

		/// <summary>
		/// Registration order; every save, load, delete and migration loop walks the buckets in
		/// this order.
		/// </summary>
		protected List<BucketBase> m_buckets;

		private const string BUCKET_DEFAULT = "BUCKET_DEFAULT";

        /// <summary>
        /// PlayerPrefs key of the older single JSON save; FixUpLegacyData deletes it, so it is read
        /// at most once after it is written.
        /// </summary>
        private string DISK_URI = "saveDataDisk";

		public static bool DontSave
		{
			set {SaveDataManager.Instance.m_dontSave = value;}
		}

		/// <summary>
		/// The order matters: buckets must exist before CreateBucketDictionary asks them for keys,
		/// and the key map must be complete before LoadFromDisk, whose migration steps route keys
		/// through it.
		/// </summary>
		protected override void Init()
		{
			//create all buckets
			m_buckets = new List<BucketBase>();
			m_keyBucketDict = new Dictionary<string, BucketBase>();
			m_storageKeyBucketDict = new Dictionary<string, BucketBase>();

			CreateBuckets();
			CreateBucketDictionary();

			//call load-from-disk from each bucket.
			LoadFromDisk();

			if (MonoSingleton<PlayerHandler>.Instance.HasAuthPlayer())
				LoadFromServer();
		}

		/// <summary>
		/// The default bucket is kept in m_bucketDefault because GetBucketForKey falls back to it,
		/// so an override must still assign it.
		/// </summary>
		protected virtual void CreateBuckets()
		{
			m_bucketDefault = new BucketDefault();
			AddBucket(m_bucketDefault);
			AddBucket(new BucketAds());
			AddBucket(new BucketGDPR());
			AddBucket(new BucketBank());
			AddBucket(new BucketThemeManager());
			AddBucket(new XP.BucketXP());
			AddBucket(new BucketProducts());
			AddBucket(new BucketSpecialOffer());
			AddBucket(new BucketHaptic());
			AddBucket(new BucketUseStats());
		}

		/// <summary>
		/// A second bucket with the same storage key is dropped silently unless allowReplaceBucket
		/// is set. On replacement the old bucket is removed and the new one is appended, so it
		/// moves to the end of the processing order.
		/// </summary>
		protected void AddBucket(BucketBase bucket, bool allowReplaceBucket = false)
		{
			if(!m_storageKeyBucketDict.ContainsKey(bucket.GetBucketKey()))
			{
				m_buckets.Add(bucket);
				m_storageKeyBucketDict.Add(bucket.GetBucketKey(), bucket);
			}
			else if (allowReplaceBucket)
			{
				var bucketReplace = m_storageKeyBucketDict[bucket.GetBucketKey()];

				m_buckets.Remove(bucketReplace);
				m_buckets.Add(bucket);
				m_storageKeyBucketDict[bucket.GetBucketKey()] = bucket;
			}
		}

		/// <summary>
		/// Runs once, after all AddBucket calls; a bucket added later would have no keys mapped and
		/// its data would go to the default bucket.
		/// </summary>
		private void CreateBucketDictionary()
		{
			foreach(BucketBase bucket in m_buckets)
				bucket.AddKeys(m_keyBucketDict);
		}

		/// <summary>
		/// The subKey overloads call this with the bare key, so every key+subKey entry lives in the
		/// same bucket as its base key.
		/// </summary>
		private BucketBase GetBucketForKey(string paramKey)
		{
			if(m_keyBucketDict.ContainsKey(paramKey))
				return m_keyBucketDict[paramKey];
			else
				return m_bucketDefault;
		}

		// long
		public static long GetLong(string key, long defaultValue = 0)
		{
			// Each static accessor forwards to the private instance method of the same type on the
			// singleton.
			return SaveDataManager.Instance.GetLongInternal(key, defaultValue);
		}	

		public static long GetLong(string key, string subKey, long defaultValue = 0)
		{
			// Sub-keyed values are stored under plain concatenation, so key "level" with subKey
			// "3" becomes the entry "level3".
			return SaveDataManager.Instance.GetLongInternal(key, subKey, defaultValue);
		}

		// bool
		public static bool GetBool(string key, bool defaultValue = false)
		{
			return SaveDataManager.Instance.GetBoolInternal(key, defaultValue);
		}
		
		public static bool GetBool(string key, string subKey, bool defaultValue = false)
		{
			return SaveDataManager.Instance.GetBoolInternal(key, subKey, defaultValue);
		}
				
		public static float GetFloat(string key, float defaultValue = 0)
		{
			return SaveDataManager.Instance.GetFloatInternal(key, defaultValue);
		}
		
		public static float GetFloat(string key, string subKey, float defaultValue = 0)
		{
			return SaveDataManager.Instance.GetFloatInternal(key, subKey, defaultValue);
		}
		
		public static string GetString(string key, string defaultValue)
		{
			return SaveDataManager.Instance.GetStringInternal(key, defaultValue);
		}
		
		public static string GetString(string key, string subKey, string defaultValue)
		{
			return SaveDataManager.Instance.GetStringInternal(key, subKey, defaultValue);
		}
		
		public static int GetInt(string key, int defaultValue = 0)
		{
			return SaveDataManager.Instance.GetIntInternal(key, defaultValue);
		}
		
		public static int GetInt(string key, string subKey, int defaultValue = 0)
		{
			return SaveDataManager.Instance.GetIntInternal(key, subKey, defaultValue);
		}
		
		public static void SetBool(string key, bool value)
		{
			SaveDataManager.Instance.SetBoolInternal(key, value);
		}
		
		public static void SetBool(string key, string subKey, bool value)
		{
			SaveDataManager.Instance.SetBoolInternal(key, subKey, value);
		}

		public static void SetLong(string key, long value)
		{
			SaveDataManager.Instance.SetLongInternal(key, value);
		}

		public static void SetLong(string key, string subKey, long value)
		{
			SaveDataManager.Instance.SetLongInternal(key, subKey, value);
		}

		public static void SetFloat(string key, float value)
		{
			SaveDataManager.Instance.SetFloatInternal(key, value);
		}	
		
		public static void SetFloat(string key, string subKey, float value)
		{
			SaveDataManager.Instance.SetFloatInternal(key, subKey, value);
		}	
		
		public static void SetString(string key, string value)
		{
			SaveDataManager.Instance.SetStringInternal(key, value);
		}

		public static void SetString(string key, string subKey, string value)
		{
			SaveDataManager.Instance.SetStringInternal(key, subKey, value);
		}	
		
		public static void SetInt(string key, int value)
		{
			SaveDataManager.Instance.SetIntInternal(key, value);
		}	
		
		public static void SetInt(string key, string subKey, int value)
		{
			SaveDataManager.Instance.SetIntInternal(key, subKey, value);
		}		

		private bool GetBoolInternal(string key, bool defaultValue)
		{
			// Booleans are stored as the ints 1 and 0, and only a stored 1 reads back as true. A
			// default of true is passed down as 1, so a missing key still returns true.
			return (GetIntInternal(key, (defaultValue == true) ? 1 : 0) == 1);
		}
		
		private bool GetBoolInternal(string key, string subKey, bool defaultValue)
		{
			return (GetIntInternal(key, subKey, (defaultValue == true) ? 1 : 0) == 1);
		}
		
		private float GetFloatInternal(string key, float defaultValue)
		{
			BucketBase bucket = GetBucketForKey(key);
			bool keyExists = false;
			// Convert.ToSingle accepts whatever numeric type the bucket returns, so a stored int
			// such as 3 reads back as 3.0f.
			float floatValue = Convert.ToSingle(bucket.GetValue(key, defaultValue, ref keyExists));
			
			if(!keyExists)
			{
				// Only when the bucket lacks the key does this fall back to a value saved directly
				// in PlayerPrefs under the same key.
				if(PlayerPrefs.HasKey(key))
					floatValue = PlayerPrefs.GetFloat(key, defaultValue);
			}

			return floatValue;
		}
		
		private float GetFloatInternal(string key, string subKey, float defaultValue)
		{
			BucketBase bucket = GetBucketForKey(key);
			string innerKey = key + subKey;
			bool keyExists = false;
			float floatValue = Convert.ToSingle(bucket.GetValue(innerKey, defaultValue, ref keyExists));

			if(!keyExists)
			{
				if(PlayerPrefs.HasKey(innerKey))
					floatValue = PlayerPrefs.GetFloat(innerKey, defaultValue);
			}

			return floatValue;
		}
		
		private string GetStringInternal(string key, string defaultValue)
		{
			BucketBase bucket = GetBucketForKey(key);
			bool keyExists = false;
			string stringValue = (string)bucket.GetValue(key, defaultValue, ref keyExists);

			// Same rule as the numeric getters: PlayerPrefs is consulted only when the bucket
			// reports the key missing.
			if(!keyExists && PlayerPrefs.HasKey(key))
				stringValue = PlayerPrefs.GetString(key, defaultValue);
			
			return stringValue;
		}
		
		private string GetStringInternal(string key, string subKey, string defaultValue)
		{
			BucketBase bucket = GetBucketForKey(key);
			string innerKey = key + subKey;
			bool keyExists = false;
			string stringValue = (string)bucket.GetValue(innerKey, defaultValue, ref keyExists);
			
			if(!keyExists && PlayerPrefs.HasKey(innerKey))
				stringValue = PlayerPrefs.GetString(innerKey, defaultValue);
			
			return stringValue;
		}
		
		private int GetIntInternal(string key, int defaultValue)
		{
			BucketBase bucket = GetBucketForKey(key);
			bool keyExists = false;
			int intValue = (int)bucket.GetValue(key, defaultValue, ref keyExists);

			if(!keyExists)
			{
				if(PlayerPrefs.HasKey(key))
					intValue = PlayerPrefs.GetInt(key, defaultValue);
			}
			
			return intValue;
		}
		
		private int GetIntInternal(string key, string subKey, int defaultValue)
		{
			BucketBase bucket = GetBucketForKey(key);
			string innerKey = key + subKey;
			bool keyExists = false;
			int intValue = (int)bucket.GetValue(innerKey, defaultValue, ref keyExists);
			
			if(!keyExists)
			{
				if(PlayerPrefs.HasKey(innerKey))
					intValue = PlayerPrefs.GetInt(innerKey, defaultValue);
			}
			
			return intValue;
		}

		private long GetLongInternal(string key, long defaultValue)
		{
			BucketBase bucket = GetBucketForKey(key);
			bool keyExists = false;
			object obj = bucket.GetValue(key, defaultValue, ref keyExists);
			long l = defaultValue;

			// Longs are written as decimal strings by SetLongInternal, so reading parses the text;
			// a stored "9000000000" returns 9000000000. A missing key gives back the default, and
			// text that fails to parse yields 0.
			if( obj.GetType() == typeof(string) ) {
				var str = (string)obj;
				long.TryParse(str, out l);
			}

			return l;
		}

		private long GetLongInternal(string key, string subKey, long defaultValue)
		{
			BucketBase bucket = GetBucketForKey(key);
			string innerKey = key + subKey;
			bool keyExists = false;
			object obj = bucket.GetValue(innerKey, defaultValue, ref keyExists);
			long l = defaultValue;

			if( obj.GetType() == typeof(string) ) {
				var str = (string)obj;
				long.TryParse(str, out l);
			}

			return l;
		}
		
		private void SetBoolInternal(string key, bool value)
		{
			SetValue(key, (value == true) ? 1 : 0);
		}
		
		private void SetBoolInternal(string key, string subKey, bool value)
		{
			SetValue(key, subKey, (value == true) ? 1 : 0);
		}
		
		private void SetFloatInternal(string key, float value)
		{
			SetValue(key, value);
		}
		
		private void SetFloatInternal(string key, string subKey, float value)
		{
			SetValue(key, subKey, value);
		}	
		
		private void SetStringInternal(string key, string value)
		{
			SetValue(key, value);
		}
		
		private void SetStringInternal(string key, string subKey, string value)
		{
			SetValue(key, subKey, value);
		}
		
		private void SetLongInternal(string key, long value)
		{
			// Stored as decimal text rather than a number so the value round-trips exactly through
			// GetLongInternal's long.TryParse.
			var v = value.ToString();
			SetValue(key, v);
		}

		private void SetLongInternal(string key, string subKey, long value)
		{
			var v = value.ToString();
			SetValue(key, subKey, v);
		}
		
		private void SetIntInternal(string key, int value)
		{
			SetValue(key, value);
		}
		
		private void SetIntInternal(string key, string subKey, int value)
		{
			SetValue(key, subKey, value);
		}	

		private void SetValue(string key, object value)
		{
			// Writes go only to the owning bucket; nothing is written to PlayerPrefs here.
			BucketBase bucket = GetBucketForKey(key);
			bucket.SetValue(key, value);
		}

		private void SetValue(string key, string subKey, object value)
		{
			BucketBase bucket = GetBucketForKey(key);
			// Routes by the bare key but stores under key+subKey, which matches how the sub-keyed
			// getters read.
			string innerKey = key + subKey;
			bucket.SetValue(innerKey, value);
		}
		
		/// <summary>
		/// Buckets write first so that PlayerPrefs.Save flushes whatever they put there. The server
		/// save needs both the caller's permission and an authenticated player.
		/// </summary>
		public void Save(bool allowServerSave)
		{
			if (m_dontSave == true)
				return;

			SaveToDisk();
			PlayerPrefs.Save();

			if(allowServerSave && MonoSingleton<PlayerHandler>.Instance != null && MonoSingleton<PlayerHandler>.Instance.HasAuthPlayer())
				SaveToServer();
		}

		private void SaveToDisk()
		{
			foreach(BucketBase bucket in m_buckets)
			{
				bucket.SaveToDisk();
			}
		}

		protected virtual void OnApplicationPause(bool pause)
		{
			// Saving happens on entering pause, not on resume, since a mobile OS may end a paused
			// app without OnApplicationQuit ever running. FlushQueue is called after Save so any
			// server save queued here is included.
			if(pause)
			{
				Save(true);
				Server.Instance.FlushQueue();
			}
		}

		protected virtual void OnApplicationQuit()
		{
			Save(true);
			Server.Instance.FlushQueue();
		}
		
		public static void DeleteKey(string key)
		{
			SaveDataManager.Instance.DeleteKeyInternal(key);
		}
		
		private void DeleteKeyInternal(string key)
		{
			// The PlayerPrefs copy is also removed; otherwise the getters' PlayerPrefs fallback
			// would bring back the old value once the bucket no longer has the key.
			BucketBase bucket = GetBucketForKey(key);
			bucket.DeleteKey(key);
			//if we have keys in playerprefs then delete them
			if(PlayerPrefs.HasKey(key))
				PlayerPrefs.DeleteKey(key);
		}

		public static void DeleteAll()
		{
			// Outside play mode only PlayerPrefs is cleared and the singleton is not touched. In
			// play mode only the buckets are cleared, and PlayerPrefs is left alone.
			if(UnityEngine.Application.isPlaying)
				SaveDataManager.Instance.DeleteAllInternal();
			else
				PlayerPrefs.DeleteAll();
		}
		
		private void DeleteAllInternal()
		{
			foreach(BucketBase bucket in m_buckets)
			{
				bucket.DeleteAll();
			}
		}

		protected void RemoveAnyOldKeys()
		{
			foreach(BucketBase bucket in m_buckets)
				bucket.RemoveAnyOldKeys();
		}

		/// <summary>
		/// Asks every non-default bucket in order to cut the key, and the first non-empty answer
		/// wins. If no bucket recognises it, the full key is returned unchanged.
		/// </summary>
		private string CutLegacyKey(string fullKey)
		{
			string resultKey = fullKey;

			foreach(BucketBase bucket in m_buckets)
			{
				if(bucket == m_bucketDefault)
					continue;


				//if its not default bucket, check to see if it's a bucket data to match key to bucket
				string bucketData = bucket.CutLegacyKey(fullKey);
				if(!string.IsNullOrEmpty(bucketData))
				{
					resultKey = bucketData;
					break;
				}
			}
			return resultKey;
		}

		public void LoadFromDisk()
		{
			string saveData = PlayerPrefs.GetString(DISK_URI);
			// If the stored JSON is not an object, the as cast gives null and FixUpLegacyData then
			// only deletes the old key.
			if(!string.IsNullOrEmpty(saveData))
				m_legacyData = JSON.JsonDecode(saveData) as Hashtable;

			//for each bucket call load from disk
			foreach(BucketBase bucket in m_buckets)
			{
				// Each bucket loads its own storage first, so the migration steps below write on
				// top of the loaded state.
				bucket.LoadFromDisk();
			}

			//since initially we had 1 game, but we are now creating a game per market
			//we need to make sure we take the data from the old hashtable and move it along
			//into each specific bucket.  5/28/15
			FixUpLegacyData();
			
			// Migration order is: distribute the old blob, pull recognised keys out of the default
			// bucket, let buckets pass keys to each other, drop obsolete keys, then run the
			// subclass market hook.
			MoveStuffFromDefaultBucket();
			TransferAnyDataBetweenBuckets();
			RemoveAnyOldKeys();


			//in special occassions, data will be migrated from one dictionary bucket to another and nothing will be lost
			ProcessMigrationDataToMarket();
		}

		public virtual void ProcessMigrationDataToMarket() { }

		protected virtual void TransferAnyDataBetweenBuckets()
		{
			foreach(BucketBase bucket in m_buckets)
				bucket.TransferAnyKeysToAnotherBucket();
		}

		public void FixUpLegacyData()
		{
			if (m_legacyData != null)
			{
				foreach (DictionaryEntry entry in m_legacyData)
				{
					string key = (string)entry.Key;
					string cutKey = CutLegacyKey(key);
					// The cut key only chooses the bucket; the value is still stored under the
					// original full key.
					BucketBase bucket = GetBucketForKey(cutKey);
					bucket.SetValue(key, entry.Value);
				}
				
			}
			
			// Deleted even when nothing was decoded, so the old blob is never processed twice.
			PlayerPrefs.DeleteKey(DISK_URI);	

			m_legacyData = null;
		}

		private void MoveStuffFromDefaultBucket()
		{
			// Keys are collected first and deleted after the loop, so the collection from GetData
			// is not changed while it is being enumerated.
			List<string> foundKeys = new List<string>();
			//parse default bucket, and determine if any of those keys should be in a special bucket
			foreach(DictionaryEntry entry in m_bucketDefault.GetData())
			{
				string defaultKey = (string)entry.Key;
				string keyWithoutVersion = CutLegacyKey(defaultKey);

				//now look up, if that key matches a bucket, cut and move the value over, and delete from the default bucket
				//remember to just cut the key string by itself and compare it against the bucket keys
				if(m_keyBucketDict.ContainsKey(keyWithoutVersion))
				{
					//set value to bucket
					BucketBase bucket = m_keyBucketDict[keyWithoutVersion];
					// The value keeps its full default-bucket key in the new bucket; only the cut
					// form is used to find that bucket.
					bucket.SetValue(defaultKey, entry.Value);
					foundKeys.Add(defaultKey);
					//mark for deletion from default bucket
				}
			}

			foreach(string key in foundKeys)
			{
				//delete from default bucket.
				m_bucketDefault.DeleteKey(key);
			}
		}

		protected void HandleBucketServerData(Hashtable data, string bucketKey)
		{
			//For each key in the hashtable of data, save out that key to the disk of the bucket it belongs to.
			if(m_storageKeyBucketDict.ContainsKey(bucketKey))
			{
				BucketBase bucket = m_storageKeyBucketDict[bucketKey];
				bucket.HandleServerData(data);
			}

			//finally just remove the default key for the kind of hashtable we handle, namely ones that are in own bucket and not default bucket if they happen to be there.
			RemoveAnyOldKeys();

		}

		protected void HandleLegacyServerData(Hashtable data)
		{
			//compare server data in data hashtable from legacy key storage with
			//what's already to be saved on disk in every bucket
			foreach(BucketBase bucket in m_buckets)
			{
				// Every bucket sees the whole legacy payload and takes what it owns.
				bucket.HandleLegacyServerData(data);
			}

			//then save the data out to disk from memory
			RemoveAnyOldKeys();
			// Writes the buckets only; unlike Save, this does not call PlayerPrefs.Save or the
			// server.
			SaveToDisk();
		}

		// this method is intended to be delayable (down in the structure) so that we gather all the data we need
		// before we make the server call (like stats and stuff)
		public virtual void LoadFromServer(Action finishLoadCallback = null) { }

		/// <summary>
		/// Called from Save only when server saving is allowed and a player is authenticated.
		/// </summary>
		protected virtual void SaveToServer() { }
	}
}
