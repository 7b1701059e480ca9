/*
 * Keeps the game settings: the last ones received, saved for a start without a connection, and
 * until any arrive, the defaults that ship with the game (Resources/GameSettings). New settings
 * are announced through EvrarioEvents.GameSettingsUpdated.
 */
using System.IO;
using Core.Utils;
using Evrario.Utils;
using EvrarioObjects;
using UnityEngine;
using Application = UnityEngine.Application;

namespace Evrario
{
    public class GameSettingsManager : MonoSingleton<GameSettingsManager>
    {
        private const string DEFAULT_SETTINGS = "GameSettings";
        private const string SETTINGS_FILE = "game_settings.json";

        private GameSettings m_gameSettings;

        private static string SettingsPath
        {
            get { return Path.Combine(Application.persistentDataPath, SETTINGS_FILE); }
        }

        protected override void Init()
        {
            string json = File.Exists(SettingsPath) ? File.ReadAllText(SettingsPath) : Resources.Load<TextAsset>(DEFAULT_SETTINGS).text;
            m_gameSettings = ParseGameSettings(json);
        }

        /// <summary>The settings class the game reads; a game with its own settings overrides it.</summary>
        protected virtual GameSettings ParseGameSettings(string json)
        {
            return JsonUtility.FromJson<GameSettings>(json);
        }

        /// <summary>New settings as the remote config's text: kept, saved and announced.</summary>
        public void SetGameSettings(string json)
        {
            m_gameSettings = ParseGameSettings(json);
            File.WriteAllText(SettingsPath, json);
            EvrarioEvents.SendGameSettingsUpdatedEvent();
        }

        public GameSettings GetGameSettings()
        {
            return m_gameSettings;
        }
    }
}
