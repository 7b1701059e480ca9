/*
 * Stand-in for Unity's immediate-mode GUI (GUI, GUILayout). The engine calls OnGUI once a frame;
 * nothing is drawn, but each frame's controls are numbered and listed with the texts shown (Drawn),
 * and a control clicked by number (Click) answers as pressed in the next OnGUI pass.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleLeft = 3,
        MiddleCenter = 4
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
    }

    public class GUISkin
    {
        public GUIStyle button { get; } = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();

        private static List<string> s_drawing = new List<string>();
        private static int s_control;
        private static int s_click = -1;

        /// <summary>The last frame's controls ("[n] label") and texts, in drawing order.</summary>
        public static IReadOnlyList<string> Drawn { get; private set; } = new List<string>();

        /// <summary>Clicks the control of that number as the next frame draws it.</summary>
        public static void Click(int control)
        {
            s_click = control;
        }

        internal static void BeginFrame()
        {
            s_drawing = new List<string>();
            s_control = 0;
        }

        internal static void EndFrame()
        {
            Drawn = s_drawing;
        }

        internal static bool Control(string label)
        {
            int control = s_control++;
            s_drawing.Add("[" + control + "] " + label);
            if (control != s_click)
                return false;
            s_click = -1;
            return true;
        }

        internal static void Text(string text)
        {
            s_drawing.Add(text);
        }
    }

    public static class GUILayout
    {
        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUI.Control("button " + text);
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                if (GUI.Control("grid " + texts[i]))
                    selected = i;
            }
            return selected;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            GUI.Text(text);
            return text;
        }
    }
}
