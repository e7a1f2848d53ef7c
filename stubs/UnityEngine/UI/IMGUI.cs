// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, GUILayoutOption, Event): nothing is drawn, buttons are never pressed, toggles keep their value.
namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }

    public class Event
    {
        public EventType type { get; set; }
        // Outside a real GUI pass, OnGUI code sees the layout event, the first one Unity sends each frame.
        public static Event current { get; set; } = new Event { type = EventType.Layout };
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { name = other.name; alignment = other.alignment; wordWrap = other.wordWrap; }
        public string name { get; set; } = "";
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public bool wordWrap { get; set; }
        public static implicit operator GUIStyle(string str) => GUI.skin.GetStyle(str);
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new GUIStyle { name = "label", wordWrap = true };
        public GUIStyle box { get; set; } = new GUIStyle { name = "box", alignment = TextAnchor.UpperCenter };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter };

        public GUIStyle GetStyle(string styleName)
        {
            foreach (var s in new[] { label, box, button }) if (string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase)) return s;
            Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
            return new GUIStyle { name = styleName };
        }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly object value;
        internal GUILayoutOption(string kind, object value) { this.kind = kind; this.value = value; }
    }

    public static class GUI
    {
        private static GUISkin s_Skin;
        public static GUISkin skin { get => s_Skin ? s_Skin : (s_Skin = ScriptableObject.CreateInstance<GUISkin>()); set => s_Skin = value; }
        public static bool enabled { get; set; } = true;
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) => value;
        public static void Space(float pixels) { }
        public static void EndHorizontal() { }
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption("ExpandWidth", expand);
    }
}
