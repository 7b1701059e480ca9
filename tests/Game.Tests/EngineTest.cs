using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Core.Events;
using PopupBase = Core.Utils.PopupBase;
using Core.Debugging;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests that run the game on the engine stand-in: a fresh scene, a fresh saved-data
    /// folder and the log lines written during the test, none of which may be an error.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly List<string> m_log = new List<string>();
        protected readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_dataPath);
            Engine.Reset();
            // The prefabs as the host wires them, whatever ran before.
            Wiring.Apply();
            // A new run of the app: no popup counted, none listening to the back key.
            typeof(PopupBase).GetField("s_popupsActive", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
            typeof(PopupBase).GetField("s_popupPending", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            typeof(GeneralEvents).GetField("SystemBackPressed", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // Nothing of an earlier run listens to the gameplay's or the framework's events.
            foreach (Type events in new[] { typeof(GameplayEvents), typeof(global::Evrario.Utils.EvrarioEvents) })
            {
                foreach (EventInfo staticEvent in events.GetEvents())
                    events.GetField(staticEvent.Name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
            Application.logMessageReceived += OnLog;
            // As the bootstrap does first.
            Debugger.Init(typeof(SharedSystems.Systems));
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            m_log.Add(condition);
            if (type == LogType.Exception || type == LogType.Error)
                m_errors.Add(type + ": " + condition);
        }

        protected readonly List<string> m_errors = new List<string>();

        public virtual void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Engine.Reset();
            if (Directory.Exists(m_dataPath))
                Directory.Delete(m_dataPath, true);
            // The game logged no error or exception while the test ran.
            Assert.True(m_errors.Count == 0, string.Join("\n", m_errors));
        }
    }
}
