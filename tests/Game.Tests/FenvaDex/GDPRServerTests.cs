/*
 * Sends a GDPR agreement through GDPRServer. The server must keep exactly one consent for player-1
 * with the id, a "consented" status for the true flag, and the device time that was passed in.
 */
using System.Linq;
using System.Text.Json.Nodes;
using FenvaDex;
using Xunit;

namespace Game.Tests.FenvaDex
{
    public class GDPRServerTests : ServerTest
    {
        [Fact]
        public void ConsentIsRecordedForThePlayer()
        {
            CreatePlayer();
            new GDPRServer().UpdateGDPRAgreed("v2", true, 1234L);
            RunUntil(() => m_server.Store.GetConsents("player-1") != null);

            JsonNode consent = m_server.Store.GetConsents("player-1")["consents"].AsArray().Single();
            Assert.Equal("v2", (string)consent["consent_id"]);
            Assert.Equal("consented", (string)consent["status"]);
            Assert.Equal(1234L, (long)consent["device_time"]);
        }
    }
}
