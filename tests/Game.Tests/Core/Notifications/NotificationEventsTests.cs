/*
 * Sends the unseen-messages event first with no subscriber, which logs nothing, then with one,
 * which receives the location and count; exactly one log line is written for that send.
 */
using Core.Debugging;
using Core.Notifications;
using Xunit;

namespace Game.Tests.Core.Notifications
{
    public class NotificationEventsTests : EngineTest
    {
        [Fact]
        public void RaisesAndLogsOnlyWithSubscribers()
        {
            Debugger.Init(typeof(SharedSystems.Systems));
            NotificationEvents.SendUnseenMessagesEvent("shop", 1);
            Assert.Empty(m_log);

            string heard = null;
            NotificationEvents.UnseenMessagesDelegate handler = (location, num) => heard = location + num;
            NotificationEvents.SendUnseenMessages += handler;
            try
            {
                NotificationEvents.SendUnseenMessagesEvent("shop", 3);
            }
            finally
            {
                // The event is static, so the handler is removed in finally.
                NotificationEvents.SendUnseenMessages -= handler;
            }

            Assert.Equal("shop3", heard);
            Assert.Equal(new[] { "[NOTIFICATIONS] Event Unseen Messages Sent shop, 3" }, m_log);
        }
    }
}
