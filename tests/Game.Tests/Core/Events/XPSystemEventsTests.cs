/*
 * Subscribes one handler to each of the three static XP events, sends each once and removes the
 * handlers in finally. The send after removal must reach nobody, so heard holds exactly the three
 * entries, in send order.
 */
using System.Collections.Generic;
using Core.Events;
using Xunit;

namespace Game.Tests.Core.Events
{
    public class XPSystemEventsTests
    {
        [Fact]
        public void EachSendReachesItsSubscribers()
        {
            List<string> heard = new List<string>();
            System.Action<int> xp = total => heard.Add("xp " + total);
            XPSystemEvents.LevelUpEventDelegate levelUp = () => heard.Add("level up");
            System.Action<bool> doubleXp = flash => heard.Add("double " + flash);
            XPSystemEvents.XPUpdated += xp;
            XPSystemEvents.LevelUp += levelUp;
            XPSystemEvents.DoubleXPLevelUp += doubleXp;
            try
            {
                XPSystemEvents.SendXPEarnedEvent(120);
                XPSystemEvents.SendLevelUpEvent();
                XPSystemEvents.SendDoubleXPLevelUp(true);
            }
            finally
            {
                // Removed in finally so the static events keep no handler from this test even if a
                // send throws.
                XPSystemEvents.XPUpdated -= xp;
                XPSystemEvents.LevelUp -= levelUp;
                XPSystemEvents.DoubleXPLevelUp -= doubleXp;
            }
            // Sent with no handler left: "xp 5" must not appear in heard.
            XPSystemEvents.SendXPEarnedEvent(5);

            Assert.Equal(new[] { "xp 120", "level up", "double True" }, heard);
        }
    }
}
