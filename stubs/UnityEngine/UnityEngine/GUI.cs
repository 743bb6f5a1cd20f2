// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, Event) used by debug
// overlays. Nothing is drawn: a button is never pressed, a toggle or slider keeps its value.
using System;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public enum EventType
    {
        KeyDown = 4,
        Ignore = 11
    }

    // An input event; there is one only while the engine draws the GUI, which it never does here.
    public sealed class Event
    {
        public static Event current => null;

        public KeyCode keyCode { get; set; }

        public bool shift { get; set; }

        /// <summary>
        /// Always Ignore in this stub; Unity gives the current event's type as seen by that
        /// control.
        /// </summary>
        public EventType GetTypeForControl(int controlID)
        {
            return EventType.Ignore;
        }
    }

    public class GUIContent
    {
        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            normal.textColor = other.normal.textColor;
            alignment = other.alignment;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
        }

        public static GUIStyle none { get; } = new GUIStyle();

        public GUIStyleState normal { get; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }

        // A rough measure: a fixed advance a character at the style's size.
        public Vector2 CalcSize(GUIContent content)
        {
            int size = fontSize > 0 ? fontSize : 12;
            return new Vector2((content?.text?.Length ?? 0) * size * 0.6f, size * 1.5f);
        }
    }

    public sealed class GUISkin
    {
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle toggle { get; set; } = new GUIStyle();
    }

    public class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static GUISkin skin { get; set; } = new GUISkin();

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            return value;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            return value;
        }
    }

    public class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return false;
        }

        public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public class GUIUtility
    {
        /// <summary>
        /// Does nothing here, whereas Unity rotates GUI.matrix about the pivot for the controls
        /// drawn after it.
        /// </summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
        }
    }
}
