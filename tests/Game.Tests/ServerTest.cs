using System;
using System.Diagnostics;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using Evrario;
using EvrarioRequests;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests that talk to the GameServer stand-in, started on a free loopback port, with
    /// the client's backend and remote config hosts mapped to it.
    /// </summary>
    public abstract class ServerTest : EngineTest
    {
        protected GameServer m_server = GameServer.Start("http://127.0.0.1:0");

        protected ServerTest()
        {
            string server = new Uri(m_server.Url).Authority;
            Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "api.example=" + server + ",storage.example=" + server + ",img.example=" + server);
        }

        /// <summary>Runs frames until the condition holds; fails after ten seconds.</summary>
        protected static void RunUntil(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "the condition was not met in time");
                Engine.Frame();
                Thread.Sleep(1);
            }
        }

        /// <summary>Runs frames for the given real time, while the server's answers arrive.</summary>
        protected static void RunFor(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            RunUntil(() => watch.ElapsedMilliseconds > milliseconds);
        }

        /// <summary>The content the server serves, read at each request, for a test to change.</summary>
        protected JsonObject ServerContent()
        {
            return (JsonObject)typeof(Store).GetField("m_content", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_server.Store);
        }

        /// <summary>Creates the player the game's later requests are signed as.</summary>
        protected void CreatePlayer()
        {
            bool created = false;
            Players.CreatePlayer(new BaseOptions(), error => throw new Exception("create failed"), response => created = true);
            RunUntil(() => created);
        }

        protected void StopServer()
        {
            m_server?.DisposeAsync().AsTask().Wait();
            m_server = null;
        }

        public override void Dispose()
        {
            StopServer();
            Environment.SetEnvironmentVariable("UNITY_HOST_MAP", null);
            base.Dispose();
        }
    }
}
