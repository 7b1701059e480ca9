/*
 * The game's text in the player's language (English, the one table that ships): Initialize loads
 * the strings table from Resources/Localisation; Get gives a key's text, or the key itself when the
 * table has no such key. Texts that take values carry {0}-style placeholders for string.Format.
 */
using System.Collections;
using Core.Debugging;
using Core.Utils;
using UnityEngine;

namespace Core.Localisation
{
    public static class TextManager
    {
        private const string TABLE = "Localisation";

        private static Hashtable s_texts;

        public static void Initialize()
        {
            TextAsset table = Resources.Load<TextAsset>(TABLE);
            s_texts = (table != null ? JSON.JsonDecode(table.text) as Hashtable : null) ?? new Hashtable();
        }

        public static string Get(string key)
        {
            if (s_texts == null)
                Initialize();
            if (key != null && s_texts[key] is string text)
                return text;
            Debugger.Log("No text for " + key, Debugger.Severity.WARNING, (int)SharedSystems.Systems.TEXT_MANAGER);
            return key;
        }
    }
}
