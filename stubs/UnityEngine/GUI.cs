// Stand-in for the Unity 4 engine (UnityEngine): the immediate-mode GUI. Nothing is drawn; a
// text area gives back its text, with the typed keys where it holds the keyboard focus; a button
// reports no press.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
    }

    public enum TextClipping { Overflow, Clip }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        /// <summary>
        /// Copies only the font, size and wrapping. Unity's copy constructor takes every setting of
        /// the other style, so here padding, colours and alignment start at their defaults.
        /// </summary>
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; wordWrap = other.wordWrap; font = other.font; }
        public Font font;
        public int fontSize = 13;
        public FontStyle fontStyle;
        public bool wordWrap, richText, stretchWidth, stretchHeight;
        public TextAnchor alignment;
        public TextClipping clipping;
        public RectOffset padding = new RectOffset(), margin = new RectOffset();
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        public float lineHeight { get { return fontSize * 1.2f; } }

        /// <summary>Every character is half the font size wide; lines are 1.2 sizes high.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content.text ?? string.Empty).Split('\n');
            int longest = 0;
            foreach (string l in lines) longest = Math.Max(longest, l.Length);
            return new Vector2(longest * fontSize / 2f, lines.Length * lineHeight);
        }
        public float CalcHeight(GUIContent content, float width) { return CalcSize(content).y; }
    }

    public class GUISettings
    {
        public Color cursorColor = Color.white;
        public Color selectionColor = Color.cyan;
    }

    public class GUISkin : Object
    {
        public GUISettings settings = new GUISettings();
        public GUIStyle label = new GUIStyle(), textArea = new GUIStyle(), textField = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle();
        public Font font;
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUI
    {
        static string nextName, focusName;
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        public static GUISkin skin = new GUISkin();
        public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
        public static bool enabled = true, changed;
        public static int depth;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        /// <summary>
        /// Never reports a press, unlike Unity, which returns true in the frame the button is
        /// clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static void DrawTexture(Rect position, Texture image) { }
        /// <summary>
        /// Gives back the text unchanged. Unity's text field applies typed keys while it holds the
        /// focus.
        /// </summary>
        public static string TextField(Rect position, string text) { return text; }
        public static string TextArea(Rect position, string text) { return text; }
        public static void SetNextControlName(string name) { nextName = name; }
        public static string GetNameOfFocusedControl() { string name; return names.TryGetValue(GUIUtility.keyboardControl, out name) ? name : string.Empty; }

        /// <summary>The control of that name takes the keyboard focus when it is next laid out with that name.</summary>
        public static void FocusControl(string name) { focusName = name; }

        /// <summary>The next control's ID; it takes the name set for it and the focus asked for that name.</summary>
        internal static int NextControl()
        {
            int id = GUIUtility.NextControlID();
            if (nextName != null)
            {
                names[id] = nextName;
                if (nextName == focusName) GUIUtility.keyboardControl = id;
                nextName = null;
            }
            return id;
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float w) { return new GUILayoutOption(); }
        public static GUILayoutOption MinHeight(float h) { return new GUILayoutOption(); }
        public static GUILayoutOption Width(float w) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
        public static string TextArea(string text, int maxLength, params GUILayoutOption[] options) { return text; }
        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) { return text; }

        /// <summary>Holding the keyboard focus, takes a typed key: a character is added at the end
        /// (Return a new line) within maxLength, Backspace removes the last one.</summary>
        public static string TextArea(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options)
        {
            Event e = Event.current;
            if (GUI.NextControl() != GUIUtility.keyboardControl || e == null || e.type != EventType.KeyDown || e.character == '\0') return text;
            if (e.character == '\b') text = text.Substring(0, Math.Max(text.Length - 1, 0));
            else if (text.Length < maxLength) text += e.character;
            e.Use();
            return text;
        }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
    }

    public static class GUIUtility
    {
        static readonly Dictionary<Type, object> states = new Dictionary<Type, object>();
        static string copyBuffer = string.Empty;
        static int owner, controls;
        public static int keyboardControl { get; set; }

        /// <summary>Before each behaviour's OnGUI: its controls are numbered from there, in the
        /// order they are laid out, so a control keeps its ID from frame to frame.</summary>
        internal static void BeginGUI(int ownerID) { owner = ownerID; controls = 0; }
        internal static int NextControlID() { return unchecked(owner * 397 + ++controls); }
        public static int hotControl { get; set; }

        // The system clipboard as the engine keeps it: not public, as ClipboardHelper expects.
        static string systemCopyBuffer { get { return copyBuffer; } set { copyBuffer = value ?? string.Empty; } }

        /// <summary>
        /// Keeps one object per type and ignores controlID. Unity keeps a separate state object for
        /// each control ID.
        /// </summary>
        public static object GetStateObject(Type t, int controlID)
        {
            object o;
            if (!states.TryGetValue(t, out o)) states[t] = o = Activator.CreateInstance(t);
            return o;
        }
        public static object QueryStateObject(Type t, int controlID) { object o; states.TryGetValue(t, out o); return o; }
        /// <summary>
        /// Returns the point as given. Unity adds the offset of the enclosing GUI groups.
        /// </summary>
        public static Vector2 GUIToScreenPoint(Vector2 p) { return p; }
        public static Vector2 ScreenToGUIPoint(Vector2 p) { return p; }
    }

    /// <summary>The editing state of a text area: text, caret and selection.</summary>
    public class TextEditor
    {
        public string content_text = string.Empty;
        public GUIContent content = new GUIContent(string.Empty);
        public int pos, selectPos;
        public Vector2 scrollOffset;
        public Vector2 graphicalCursorPos;
        public bool multiline = true;
        public bool hasSelection { get { return pos != selectPos; } }
        public string SelectedText
        {
            get
            {
                string t = content.text ?? string.Empty;
                int a = Math.Min(Math.Min(pos, selectPos), t.Length), b = Math.Min(Math.Max(pos, selectPos), t.Length);
                return t.Substring(a, b - a);
            }
        }
        public void SelectAll() { selectPos = 0; pos = (content.text ?? string.Empty).Length; }
        public void MoveTextEnd() { pos = selectPos = (content.text ?? string.Empty).Length; }
        public void MoveTextStart() { pos = selectPos = 0; }
        public bool DeleteSelection()
        {
            if (!hasSelection) return false;
            string t = content.text ?? string.Empty;
            int a = Math.Min(pos, selectPos), b = Math.Max(pos, selectPos);
            content.text = t.Substring(0, a) + t.Substring(Math.Min(b, t.Length));
            pos = selectPos = a;
            return true;
        }
        public void ReplaceSelection(string replace)
        {
            DeleteSelection();
            content.text = (content.text ?? string.Empty).Insert(pos, replace);
            pos = selectPos = pos + replace.Length;
        }
        public void Copy() { typeof(GUIUtility).GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, SelectedText, null); }
        public bool Paste()
        {
            string text = (string)typeof(GUIUtility).GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null, null);
            if (string.IsNullOrEmpty(text)) return false;
            ReplaceSelection(text);
            return true;
        }
        public bool Cut() { if (!hasSelection) return false; Copy(); return DeleteSelection(); }
    }
}
