using System;
using System.Collections.Generic;
using System.IO;
using Core.Debugging;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests that run the game on the engine stand-in: a fresh scene, a fresh saved-data
    /// folder and the log lines written during the test.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly List<string> m_log = new List<string>();
        protected readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_dataPath);
            Engine.Reset();
            Application.logMessageReceived += OnLog;
            // As the bootstrap does first.
            Debugger.Init(typeof(SharedSystems.Systems));
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            m_log.Add(condition);
        }

        public virtual void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Engine.Reset();
            if (Directory.Exists(m_dataPath))
                Directory.Delete(m_dataPath, true);
        }
    }
}
