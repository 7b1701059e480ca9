/*
 * Checks that the game settings download at start from the server's remote config and reach the
 * managers that read them. It also checks that a later start with no connection keeps the last
 * settings, and that a download answered with an error page is retried until the real text
 * arrives. The host is redirected through UNITY_HOST_MAP: first to a port where nothing answers,
 * then to a local HttpListener that returns a 404 page, then back to the original mapping.
 * ReviewThreshold shows which settings are in effect: 3 before the download and 4 after.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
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
            // Touch creates each singleton in the start's order: settings first, then their
            // readers.
            RateAppManager.Instance.Touch();
            XPManager.Instance.Touch();
            Assert.Equal(3, ReviewThreshold());

            RunUntil(() => ReviewThreshold() == 4);
            // The server's settings give 30 XP for the next level.
            Assert.Equal(30, XPManager.Instance.GetNextLevelXPForLevel());
            RateAppManager.Instance.GoToRateUsPage();
            // Opening the rate page shows up in the log as an OpenURL line.
            Assert.Contains("OpenURL: https://play.example/dravovia", m_log);

            // The next start has no connection and keeps the last settings.
            StopServer();
            Engine.Quit();
            // After the offline restart, the threshold is still the downloaded 4.
            Assert.Equal(4, ReviewThreshold());
        }

        [Fact]
        public void TheRemoteConfigDownloadRetriesUntilItHasItsText()
        {
            string server = Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
            // The storage host is mapped to loopback port 9; after 30 frames the settings are
            // unchanged.
            Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "storage.example=127.0.0.1:9");
            GameSettingsManager.Instance.Touch();
            Engine.Frames(30);
            Assert.Equal(3, ReviewThreshold());

            // The host answers with an error page, not the file: the settings stay and the download tries again.
            using HttpListener missing = new HttpListener();
            int port = FreePort();
            missing.Prefixes.Add("http://127.0.0.1:" + port + "/");
            missing.Start();
            int asked = 0;
            // The listener answers one request with status 404 and an HTML body, counting it in
            // asked.
            Task.Run(() =>
            {
                HttpListenerContext context = missing.GetContext();
                asked++;
                context.Response.StatusCode = 404;
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("<html>Not Found</html>"));
                context.Response.Close();
            });
            Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "storage.example=127.0.0.1:" + port);
            // A time scale of 1000 lets the retry's long delay pass within a few frames.
            Time.timeScale = 1000;
            RunUntil(() => asked == 1);
            Engine.Frames(30);
            Assert.Equal(3, ReviewThreshold());

            // The connection comes back; the retry waits its long delay, here passed quickly.
            Environment.SetEnvironmentVariable("UNITY_HOST_MAP", server);
            // The original host mapping was restored above, so the retry now gets the real text.
            RunUntil(() => ReviewThreshold() == 4);
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the system pick a free port, which is read and then released
            // so the HttpListener can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
