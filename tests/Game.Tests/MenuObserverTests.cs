/*
 * Tests MenuObserver, with the test class as the delegate that records each notification. The
 * session counter counts starts and resets when the stored last edition differs. Fired values are
 * compared with EQUAL, GREATER and LESSTHAN, and a trigger's last fired value meets an interest
 * registered later. An interest tied to a screen waits until that screen is current.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MenuObserverTests : EngineTest, MenuObserver.IDelegate
    {
        private readonly List<object> m_notified = new List<object>();

        void MenuObserver.IDelegate.Notify(object data)
        {
            m_notified.Add(data);
        }

        private void Register(params MenuObserver.Interest[] interests)
        {
            // All interests share one observer named "test", so their notifications come back to
            // this class in firing order.
            MenuObserver.Instance.RegisterInterests(new MenuObserver.Observer { name = "test", observerInterface = this, interests = interests });
        }

        [Fact]
        public void CountsSessionsUntilANewEditionRuns()
        {
            MenuObserver.Instance.Touch();
            Assert.Equal(1, PlayerPrefs.GetInt("sessions_since_update"));

            Engine.Quit();
            MenuObserver.Instance.Touch();
            Assert.Equal(2, PlayerPrefs.GetInt("sessions_since_update"));

            Engine.Quit();
            // A stored edition that differs from the running one counts as an update and resets
            // the counter to 1.
            PlayerPrefs.SetString("evrario_last_version", "1.1.7.3000");
            MenuObserver.Instance.Touch();
            Assert.Equal(1, PlayerPrefs.GetInt("sessions_since_update"));

            // The count was fired as a trigger, so a later interest in it is met at once.
            Register(MenuObserver.GenerateInterest(ScreenID.NONE, MenuObserver.Triggers.SESSIONS_SINCE_UPDATE, Operator.EQUAL, 1, "sessions"));
            Assert.Equal(new object[] { "sessions" }, m_notified);
        }

        [Fact]
        public void EachOperatorComparesTheFiredValue()
        {
            Register(
                MenuObserver.GenerateInterest(ScreenID.NONE, MenuObserver.Triggers.COMPLETED_CHALLENGE, Operator.EQUAL, 3, "equal"),
                MenuObserver.GenerateInterest(ScreenID.NONE, MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, Operator.GREATER, 5, "greater"),
                MenuObserver.GenerateInterest(ScreenID.NONE, MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, Operator.LESSTHAN, 2, "less"));

            MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.COMPLETED_CHALLENGE, 2);
            MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, 5);
            // 2 is not equal to 3, and 5 is neither greater than 5 nor less than 2, so nothing is
            // notified.
            Assert.Empty(m_notified);

            MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.COMPLETED_CHALLENGE, 3);
            MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, 6);
            MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, 1);
            // Now 3 equals 3, 6 is greater than 5 and 1 is less than 2; the list follows the
            // firing order.
            Assert.Equal(new object[] { "equal", "greater", "less" }, m_notified);
        }

        [Fact]
        public void InterestInAScreenWaitsForIt()
        {
            Register(MenuObserver.GenerateInterest(ScreenID.CHALLENGES_SCREEN, MenuObserver.Triggers.SESSIONS_SINCE_RATING_NOT_NOW, data: "rate"));
            // Fired while no screen is set; the interest is met only once its screen becomes
            // current.
            MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.SESSIONS_SINCE_RATING_NOT_NOW, 12);
            MenuObserver.Instance.SetCurrentScreen(ScreenID.START_SCREEN);
            Assert.Empty(m_notified);

            MenuObserver.Instance.SetCurrentScreen(ScreenID.CHALLENGES_SCREEN);
            Assert.Equal(new object[] { "rate" }, m_notified);
        }
    }
}
