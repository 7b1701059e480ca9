/*
 * Checks that adventure progress sent to the server is answered from a local copy after the server
 * is stopped and the engine restarted. The test class is itself the server's delegate: each
 * GotAdventureProgress call is appended to m_got, which the test reads after the upload and clears
 * before the second run.
 */
using System.Collections.Generic;
using DravoviaServerObjects;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AdventureProgressServerTests : ServerTest, AdventureProgressServer.IDelegate
    {
        /// <summary>
        /// Filled only by GotAdventureProgress; the friends' callback adds nothing.
        /// </summary>
        private readonly List<AdventureProgress> m_got = new List<AdventureProgress>();

        void AdventureProgressServer.IDelegate.GotAdventureProgress(AdventureProgress playerProgress)
        {
            m_got.Add(playerProgress);
        }

        void AdventureProgressServer.IDelegate.GotAdventureFriendsProgress(AdventureProgress playerProgress)
        {
        }

        [Fact]
        public void CachedProgressAnswersWhileTheServerIsDown()
        {
            CreatePlayer();
            AdventureProgress progress = new AdventureProgress
            {
                cupType = "regular",
                progress = new[] { new AdventureProgress.Progress { levelId = 4, maxStars = 3, highScore = 90 } }
            };
            new AdventureProgressServer(this).UpdateAdventureData(progress, "regular");
            // The upload's answer arrives through the delegate, so the test waits for that first
            // callback.
            RunUntil(() => m_got.Count == 1);
            Assert.Equal(90, m_got[0].progress[0].highScore);

            // The game closes, the server goes away, and the game starts again.
            StopServer();
            Engine.Quit();
            m_got.Clear();

            new AdventureProgressServer(this).GetAdventureData("regular");
            Engine.Frames(60);
            // Assert.Single: exactly one answer within 60 frames with the server stopped, and it
            // keeps the cup, level and stars sent before.
            AdventureProgress cached = Assert.Single(m_got);
            Assert.Equal("regular", cached.cupType);
            Assert.Equal(4, cached.progress[0].levelId);
            Assert.Equal(3, cached.progress[0].maxStars);
        }
    }
}
