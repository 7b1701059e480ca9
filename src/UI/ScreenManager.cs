/*
 * Keeps the stack of screens under the root canvas. A pushed screen is made from its prefab (by
 * Resources path or by reference) and shown on top, hiding the one below; pushed behind, it goes
 * under the current screen, hidden until that one is popped. Replace takes the place of the top
 * screen, ReplaceAllScreens of the whole stack; Pop removes the top and shows the one below.
 */
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

namespace UI
{
    public class ScreenManager : MonoSingleton<ScreenManager>
    {
        private Canvas m_canvas;
        private readonly List<Screen> m_screens = new List<Screen>();

        public void SetRootCanvas(Canvas canvas)
        {
            m_canvas = canvas;
        }

        public Canvas GetCanvas()
        {
            return m_canvas;
        }

        public Screen GetCurrentScreen()
        {
            m_screens.RemoveAll(s => s == null);
            return m_screens.Count > 0 ? m_screens[m_screens.Count - 1] : null;
        }

        public Screen PushScreen(string path, bool pushBehind = false)
        {
            return PushScreen(Resources.Load<Screen>(path), pushBehind);
        }

        public Screen PushScreen(Screen prefab, bool pushBehind = false)
        {
            Screen current = GetCurrentScreen();
            Screen screen = Instantiate(prefab, m_canvas != null ? m_canvas.transform : null, false);
            if (pushBehind && current != null)
            {
                m_screens.Insert(m_screens.Count - 1, screen);
                screen.transform.SetSiblingIndex(current.transform.GetSiblingIndex());
                screen.gameObject.SetActive(false);
            }
            else
            {
                if (current != null)
                    current.gameObject.SetActive(false);
                m_screens.Add(screen);
                screen.transform.SetAsLastSibling();
            }
            return screen;
        }

        public Screen ReplaceScreen(string path, bool pushBehind = false)
        {
            return ReplaceScreen(Resources.Load<Screen>(path), pushBehind);
        }

        public Screen ReplaceScreen(Screen prefab, bool pushBehind = false)
        {
            Screen current = GetCurrentScreen();
            if (current != null)
            {
                m_screens.Remove(current);
                Destroy(current.gameObject);
            }
            return PushScreen(prefab, pushBehind);
        }

        public void ReplaceAllScreens(string path)
        {
            foreach (Screen screen in m_screens)
            {
                if (screen != null)
                    Destroy(screen.gameObject);
            }
            m_screens.Clear();
            PushScreen(path);
        }

        public void PopScreen()
        {
            Screen current = GetCurrentScreen();
            if (current == null)
                return;
            m_screens.Remove(current);
            Destroy(current.gameObject);
            Screen below = GetCurrentScreen();
            if (below != null)
                below.gameObject.SetActive(true);
        }
    }
}
