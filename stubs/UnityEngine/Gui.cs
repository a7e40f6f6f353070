// Stands in for the Unity engine: the immediate-mode GUI. Nothing is painted; each GUI pass records what was drawn
// as text, and controls answer the clicks and typed text the host queued (EngineHost.Click, EngineHost.Type).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GUIStyle { }

    public sealed class GUISkin
    {
        public GUIStyle box { get; } = new GUIStyle();
    }

    /// <summary>Size options; no layout is computed, so they change nothing.</summary>
    public sealed class GUILayoutOption { }

    public static class GUI
    {
        /// <summary>Identity at the start of each OnGUI.</summary>
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        /// <summary>True at the start of each OnGUI; controls drawn while false are marked disabled and cannot be clicked.</summary>
        public static bool enabled { get; set; } = true;
        public static GUISkin skin { get; } = new GUISkin();
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            bool clicked = GuiPass.Clicked(text);
            GuiPass.Line("button", text);
            return clicked;
        }

        public static void Label(string text, params GUILayoutOption[] options) { GuiPass.Line("label", text); }
        public static string TextField(string text, params GUILayoutOption[] options) { return GuiPass.Field("field", text); }
        public static string TextArea(string text, params GUILayoutOption[] options) { return GuiPass.Field("area", text); }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            if (GuiPass.Clicked(text)) value = !value;
            GuiPass.Line(value ? "toggle on" : "toggle off", text);
            return value;
        }

        /// <summary>Recorded on one line, the selected item marked: a |b*| c.</summary>
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            for (int i = 0; i < texts.Length; i++)
                if (GuiPass.Clicked(texts[i])) selected = i;
            GuiPass.Line("grid", string.Join(" ", texts.Select((t, i) => i == selected ? "|" + t + "*|" : t)));
            return selected;
        }

        /// <summary>Recorded as its size: 200x200.</summary>
        public static void Box(Texture image, params GUILayoutOption[] options)
        {
            GuiPass.Line("box", image == null ? "" : image.width + "x" + image.height);
        }

        public static void BeginHorizontal(params GUILayoutOption[] options) { GuiPass.depth++; }
        public static void EndHorizontal() { GuiPass.depth--; }
        public static void BeginVertical(params GUILayoutOption[] options) { GuiPass.depth++; }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { GuiPass.depth++; }
        public static void EndVertical() { GuiPass.depth--; }
        public static void BeginArea(Rect screenRect) { GuiPass.depth++; }
        public static void EndArea() { GuiPass.depth--; }

        /// <summary>Nothing scrolls: the position comes back as it was.</summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            GuiPass.depth++;
            return scrollPosition;
        }

        public static void EndScrollView() { GuiPass.depth--; }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
    }

    /// <summary>
    /// The record of a GUI pass: one line per control, indented two spaces per layout group, e.g. "[button] login",
    /// "[field#0] text" (the number counts TextField and TextArea in draw order), "[toggle on] text",
    /// "[label disabled] text"; line breaks in a text show as \n.
    /// </summary>
    internal static class GuiPass
    {
        internal static List<(string text, int nth)> nextClicks = new List<(string, int)>();
        internal static Dictionary<int, string> nextTyped = new Dictionary<int, string>();
        internal static string screen = "";
        internal static int depth;
        static List<(string text, int nth)> clicks = new List<(string, int)>();
        static List<string> lines = new List<string>();
        static Dictionary<int, string> typed = new Dictionary<int, string>();
        static int fields;

        /// <summary>Takes the queued input; what this pass does not use is dropped.</summary>
        internal static void Begin()
        {
            clicks = nextClicks;
            typed = nextTyped;
            nextClicks = new List<(string, int)>();
            nextTyped = new Dictionary<int, string>();
            lines = new List<string>();
            fields = 0;
        }

        /// <summary>Each OnGUI starts with a fresh GUI state.</summary>
        internal static void BeginBehaviour()
        {
            GUI.matrix = Matrix4x4.identity;
            GUI.enabled = true;
            depth = 0;
        }

        internal static void End() { screen = string.Join("\n", lines); }

        internal static void Reset()
        {
            Begin();
            End();
        }

        internal static bool Clicked(string text)
        {
            int i = GUI.enabled ? clicks.FindIndex(c => c.text == text) : -1;
            if (i < 0) return false;
            int nth = clicks[i].nth;
            if (nth > 0) clicks[i] = (text, nth - 1);
            else clicks.RemoveAt(i);
            return nth == 0;
        }

        internal static string Field(string kind, string text)
        {
            int index = fields++;
            if (GUI.enabled && typed.TryGetValue(index, out var newText)) text = newText;
            Line(kind + "#" + index, text);
            return text;
        }

        internal static void Line(string kind, string text)
        {
            lines.Add(new string(' ', 2 * depth) + "[" + kind + (GUI.enabled ? "" : " disabled") + "] " + text?.Replace("\n", "\\n"));
        }
    }
}
