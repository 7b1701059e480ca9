using System;
using Core.XP;
using Evrario;
using UnityEngine;
using Xunit;

namespace Game.Tests.Evrario
{
    public class GameSettingsManagerTests : ServerTest
    {
        private static int ReviewThreshold()
        {
            return DravoviaGameSettingsManager.Instance.GetGameSettings().ratingsSettings.ratingReviewThreshold;
        }

        [Fact]
        public void SettingsLoadAtStartAndReachTheirReaders()
        {
            // As the start does: the settings, then their readers.
            GameSettingsManager.Instance.Touch();
            RateAppManager.Instance.Touch();
            XPManager.Instance.Touch();
            Assert.Equal(3, ReviewThreshold());

            RunUntil(() => ReviewThreshold() == 4);
            Assert.Equal(30, XPManager.Instance.GetNextLevelXPForLevel());
            RateAppManager.Instance.GoToRateUsPage();
            Assert.Contains("OpenURL: https://play.example/dravovia", m_log);

            // The next start has no connection and keeps the last settings.
            StopServer();
            Engine.Quit();
            Assert.Equal(4, ReviewThreshold());
        }

        [Fact]
        public void TheRemoteConfigDownloadRetriesUntilItHasItsText()
        {
            string server = Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
            Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "storage.example=127.0.0.1:9");
            GameSettingsManager.Instance.Touch();
            Engine.Frames(30);
            Assert.Equal(3, ReviewThreshold());

            // The connection comes back; the retry waits its long delay, here passed quickly.
            Environment.SetEnvironmentVariable("UNITY_HOST_MAP", server);
            Time.timeScale = 1000;
            RunUntil(() => ReviewThreshold() == 4);
        }
    }
}
