/*
 * One part of the saved data: the keys it owns (AddKeys; a key ending in "_" owns every key that
 * starts with it) and their values, written to PlayerPrefs under the bucket's key as JSON. Data
 * from the server is merged in; old loose PlayerPrefs keys it now owns are dropped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Utils
{
    public abstract class BucketBase
    {
        protected Hashtable m_data = new Hashtable();

        private List<string> m_keys;

        public abstract string GetBucketKey();

        public virtual void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
        }

        /// <summary>Whether the bucket goes into the player's cloud save.</summary>
        public virtual bool GetAllowsCloudSave()
        {
            return true;
        }

        private List<string> OwnKeys
        {
            get
            {
                if (m_keys == null)
                {
                    Dictionary<string, BucketBase> keys = new Dictionary<string, BucketBase>();
                    AddKeys(keys);
                    m_keys = new List<string>(keys.Keys);
                }
                return m_keys;
            }
        }

        public object GetValue(string key, object defaultValue, ref bool keyExists)
        {
            keyExists = m_data.ContainsKey(key);
            return keyExists ? m_data[key] : defaultValue;
        }

        public void SetValue(string key, object value)
        {
            m_data[key] = value;
        }

        public void DeleteKey(string key)
        {
            m_data.Remove(key);
        }

        public void DeleteAll()
        {
            m_data.Clear();
        }

        public IDictionary GetData()
        {
            return m_data;
        }

        public void SaveToDisk()
        {
            PlayerPrefs.SetString(GetBucketKey(), JSON.JsonEncode(m_data));
        }

        public void LoadFromDisk()
        {
            m_data = JSON.JsonDecode(PlayerPrefs.GetString(GetBucketKey(), string.Empty)) as Hashtable ?? new Hashtable();
            ProcessDataFromDisk();
        }

        protected virtual void ProcessDataFromDisk()
        {
        }

        /// <summary>The bucket key a saved key belongs under, if this bucket owns it, else null.</summary>
        public string CutLegacyKey(string fullKey)
        {
            foreach (string key in OwnKeys)
            {
                if (fullKey == key || (key.EndsWith("_") && fullKey.StartsWith(key)))
                    return key;
            }
            return null;
        }

        /// <summary>Drops the loose PlayerPrefs copies of keys this bucket now keeps.</summary>
        public void RemoveAnyOldKeys()
        {
            foreach (object key in new ArrayList(m_data.Keys))
            {
                if (PlayerPrefs.HasKey((string)key))
                    PlayerPrefs.DeleteKey((string)key);
            }
        }

        public virtual void TransferAnyKeysToAnotherBucket()
        {
        }

        /// <summary>This bucket's data from the server, taking the place of what it holds.</summary>
        public void HandleServerData(Hashtable data)
        {
            foreach (DictionaryEntry entry in data)
                m_data[entry.Key] = entry.Value;
            SaveToDisk();
        }

        /// <summary>The old single server save: this bucket takes the keys it owns.</summary>
        public void HandleLegacyServerData(Hashtable data)
        {
            foreach (DictionaryEntry entry in data)
            {
                if (CutLegacyKey((string)entry.Key) != null)
                    m_data[entry.Key] = entry.Value;
            }
        }
    }
}
