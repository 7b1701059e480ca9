/*
 * Stand-in for UnityEngine.PlayerPrefs: int, float and string values by key, kept in memory and
 * written to PlayerPrefs.json under Application.persistentDataPath by Save (and on quit), so they
 * survive a new process. A read of a key stored with another type gives the default, as in Unity.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        private static Dictionary<string, object> s_values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (KeyValuePair<string, JToken> entry in JObject.Parse(File.ReadAllText(FilePath)))
                        {
                            JArray typed = (JArray)entry.Value;
                            string kind = (string)typed[0];
                            s_values[entry.Key] = kind == "i" ? (object)(int)typed[1] : kind == "f" ? (object)(float)typed[1] : (string)typed[1];
                        }
                    }
                }
                return s_values;
            }
        }

        internal static void Unload()
        {
            s_values = null;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? string.Empty;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object value) && value is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out object value) && value is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object value) && value is string s ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        /// <summary>
        /// Unity keeps these values in platform storage, such as the Windows registry, a plist on
        /// Apple systems or SharedPreferences on Android; this stub writes them all to one indented
        /// JSON file and tags each one i, f or s so its type survives reloading.
        /// </summary>
        public static void Save()
        {
            JObject json = new JObject();
            foreach (KeyValuePair<string, object> entry in Values)
            {
                string kind = entry.Value is int ? "i" : entry.Value is float ? "f" : "s";
                json[entry.Key] = new JArray(kind, JToken.FromObject(entry.Value));
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, json.ToString(Formatting.Indented));
        }
    }
}
