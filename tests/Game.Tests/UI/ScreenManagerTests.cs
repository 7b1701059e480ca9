/*
 * Checks the screen stack and its link to MenuObserver. Screens pushed by ScreenID are parented
 * under the root canvas the constructor sets, and the screen beneath is deactivated. Replacing and
 * popping destroy screens, while pushing behind keeps the current screen in front. The class
 * itself is the MenuObserver delegate and records each notified payload in a list.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;
using Xunit;
using Screen = UI.Screen;

namespace Game.Tests.UI
{
    public class ScreenManagerTests : EngineTest, MenuObserver.IDelegate
    {
        private readonly List<object> m_notified = new List<object>();
        private readonly Canvas m_canvas;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own root canvas.
        /// </summary>
        public ScreenManagerTests()
        {
            m_canvas = new GameObject("Canvas").AddComponent<Canvas>();
            ScreenManager.Instance.SetRootCanvas(m_canvas);
        }

        /// <summary>
        /// Collects the payload of each notification for the last test to compare.
        /// </summary>
        void MenuObserver.IDelegate.Notify(object data)
        {
            m_notified.Add(data);
        }

        [Fact]
        public void PushReplaceAndPopByScreenID()
        {
            Screen start = DravoviaScreenManager.PushScreen(ScreenID.START_SCREEN);
            Assert.Equal(ScreenID.START_SCREEN, start.GetScreenID());
            Assert.Same(m_canvas.transform, start.transform.parent);

            Screen map = DravoviaScreenManager.PushScreen(ScreenID.CHALLENGES_MAP_SCREEN);
            Assert.False(start.gameObject.activeSelf);
            Assert.Same(map, ScreenManager.Instance.GetCurrentScreen());

            Screen shop = DravoviaScreenManager.ReplaceScreen(ScreenID.SHOP_SCREEN);
            // Unity destroys objects at the end of the frame, so a frame must pass before the
            // replaced map reads as null.
            Engine.Frame();
            // Unity's overloaded == reports a destroyed object as null; Assert.Null compares the
            // plain reference and would fail here.
            Assert.True(map == null);
            Assert.Equal(ScreenID.SHOP_SCREEN, ScreenManager.Instance.GetCurrentScreen().GetScreenID());

            // Popping the shop destroys it and reactivates the screen beneath.
            ScreenManager.Instance.PopScreen();
            Engine.Frame();
            Assert.True(shop == null);
            Assert.True(start.gameObject.activeSelf);
            Assert.Same(start, ScreenManager.Instance.GetCurrentScreen());

            // ReplaceAllScreens clears the whole stack, the start screen included, before showing
            // the shop.
            DravoviaScreenManager.ReplaceAllScreens(ScreenID.SHOP_SCREEN);
            Engine.Frame();
            Assert.True(start == null);
            Assert.Equal(ScreenID.SHOP_SCREEN, ScreenManager.Instance.GetCurrentScreen().GetScreenID());
        }

        [Fact]
        public void PushedBehindWaitsUnderTheCurrentScreen()
        {
            Screen start = DravoviaScreenManager.PushScreen(ScreenID.START_SCREEN);
            // Passing true puts the shop behind: it stays inactive and the start screen remains
            // current.
            Screen shop = DravoviaScreenManager.PushScreen(ScreenID.SHOP_SCREEN, true);
            Assert.Same(start, ScreenManager.Instance.GetCurrentScreen());
            Assert.False(shop.gameObject.activeSelf);

            // Popping the front screen brings the waiting one forward at once, without a frame
            // passing.
            ScreenManager.Instance.PopScreen();
            Assert.Same(shop, ScreenManager.Instance.GetCurrentScreen());
            Assert.True(shop.gameObject.activeSelf);
        }

        [Fact]
        public void AShownScreenBecomesTheMenuObserversCurrentScreen()
        {
            // The interest ties the trigger to the shop screen, with "rate" as the payload to
            // deliver.
            MenuObserver.Instance.RegisterInterests(new MenuObserver.Observer
            {
                observerInterface = this,
                interests = new[] { MenuObserver.GenerateInterest(ScreenID.SHOP_SCREEN, MenuObserver.Triggers.SESSIONS_SINCE_RATING_NOT_NOW, data: "rate") }
            });
            // The trigger fires with value 3 before any screen shows; the start screen is not the
            // interest's screen, so nothing is delivered.
            MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.SESSIONS_SINCE_RATING_NOT_NOW, 3);
            DravoviaScreenManager.PushScreen(ScreenID.START_SCREEN);
            Assert.Empty(m_notified);

            // Showing the shop delivers the payload once.
            DravoviaScreenManager.PushScreen(ScreenID.SHOP_SCREEN);
            Assert.Equal(new object[] { "rate" }, m_notified);
        }
    }
}
