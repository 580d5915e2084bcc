// Stand-in for the Unity 4 engine (UnityEngine): keyboard, mouse and GUI events, fed by the
// typed commands ("key [ctrl+][shift+][alt+]KEYCODE" holds the key for one frame).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    [Flags]
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12, Ignore = 11 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    public enum IMECompositionMode { Auto, On, Off }

    public class Event
    {
        public EventType type;
        public EventType rawType { get { return type == EventType.Used ? originalType : type; } }
        EventType originalType;
        public KeyCode keyCode;
        public char character;
        public EventModifiers modifiers;
        public Vector2 mousePosition;
        public int button;
        public int clickCount;
        public Vector2 delta;
        public static Event current { get; set; }
        public bool isKey { get { return rawType == EventType.KeyDown || rawType == EventType.KeyUp; } }
        public bool isMouse { get { return rawType <= EventType.MouseDrag; } }
        public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } }
        public bool control { get { return (modifiers & EventModifiers.Control) != 0; } }
        public bool alt { get { return (modifiers & EventModifiers.Alt) != 0; } }
        public bool command { get { return (modifiers & EventModifiers.Command) != 0; } }
        public void Use() { if (type != EventType.Used) { originalType = type; type = EventType.Used; } }
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<string> pending = new List<string>();
        static readonly List<Event> events = new List<Event>();
        static readonly List<Event> pressed = new List<Event>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];

        public static string inputString { get; private set; }
        /// <summary>
        /// Settable here so tests can place the pointer; in Unity mousePosition is read-only and
        /// follows the real cursor.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Always 0 in this stub, and GetTouch throws for any index, whereas Unity reports the
        /// current touches, so touch-driven branches never run here.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException("index"); }
        public static bool multiTouchEnabled { get; set; }
        public static IMECompositionMode imeCompositionMode { get; set; }
        /// <summary>
        /// Always empty here; Unity returns the text the input method is composing.
        /// </summary>
        public static string compositionString { get { return string.Empty; } }
        public static Vector2 compositionCursorPos { get; set; }
        public static bool anyKey { get { return held.Count > 0 || held_.Count > 0; } }
        public static bool anyKeyDown { get { return down.Count > 0; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key) || held_.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        /// <summary>
        /// Names are parsed as KeyCode enum names with spaces dropped and case ignored, so "left
        /// shift" finds LeftShift, but Unity key names such as "up" or "1" do not map to UpArrow or
        /// Alpha1 here, and an unknown name gives false where Unity throws an ArgumentException.
        /// </summary>
        public static bool GetKey(string name) { KeyCode k; return TryKey(name, out k) && GetKey(k); }
        public static bool GetKeyDown(string name) { KeyCode k; return TryKey(name, out k) && GetKeyDown(k); }
        public static bool GetKeyUp(string name) { KeyCode k; return TryKey(name, out k) && GetKeyUp(k); }
        public static bool GetMouseButton(int button) { return mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }
        /// <summary>Presses or releases a mouse button for this frame.</summary>
        public static void SetMouseButton(int button, bool down)
        {
            mouseHeld[button] = down;
            if (down) mouseDown[button] = true; else mouseUp[button] = true;
        }
        /// <summary>Holds a key (a modifier, say) until it is released here.</summary>
        public static void HoldKey(KeyCode key, bool held)
        {
            if (held) { held_.Add(key); down.Add(key); } else { held_.Remove(key); up.Add(key); }
        }
        static readonly HashSet<KeyCode> held_ = new HashSet<KeyCode>();
        /// <summary>
        /// Both always return false in this stub; Unity reads buttons from the project's input
        /// settings and throws an ArgumentException for a name that is not set up.
        /// </summary>
        public static bool GetButton(string name) { return false; }
        public static bool GetButtonDown(string name) { return false; }

        /// <summary>An axis ("Mouse ScrollWheel", "Horizontal" ...) is 0 unless a test sets it
        /// for the next frame.</summary>
        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
        /// <summary>
        /// Any axis name is accepted here, reading 0 unless set, and EndFrame clears set values;
        /// Unity throws an ArgumentException for an axis not defined in the input settings.
        /// </summary>
        public static void SetAxis(string name, float value) { axes[name] = value; }

        static bool TryKey(string name, out KeyCode key)
        {
            return Enum.TryParse(name.Replace(" ", string.Empty), true, out key);
        }

        /// <summary>Holds a key ("ctrl+shift+Z", "Return", "a") for the next frame.</summary>
        public static bool Press(string key)
        {
            KeyCode code; EventModifiers mods; char ch;
            if (!Parse(key, out code, out mods, out ch)) return false;
            pending.Add(key);
            return true;
        }

        internal static bool Parse(string key, out KeyCode code, out EventModifiers mods, out char ch)
        {
            mods = EventModifiers.None;
            ch = '\0';
            code = KeyCode.None;
            string[] parts = key.Split('+');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                string m = parts[i].Trim().ToLowerInvariant();
                if (m == "ctrl" || m == "control") mods |= EventModifiers.Control;
                else if (m == "shift") mods |= EventModifiers.Shift;
                else if (m == "alt") mods |= EventModifiers.Alt;
                else return false;
            }
            string name = parts[parts.Length - 1].Trim();
            if (name.Length == 1 && char.IsDigit(name[0])) name = "Alpha" + name;
            if (!TryKey(name, out code)) return false;
            bool shift = (mods & EventModifiers.Shift) != 0;
            if (code >= KeyCode.A && code <= KeyCode.Z) ch = (char)(shift ? code - 32 : code);
            else if (code >= KeyCode.Alpha0 && code <= KeyCode.Alpha9) ch = (char)(code - KeyCode.Alpha0 + '0');
            else if (code >= KeyCode.Space && code <= KeyCode.Slash || code >= KeyCode.Colon && code <= KeyCode.BackQuote) ch = (char)code;
            else if (code >= KeyCode.Keypad0 && code <= KeyCode.Keypad9) ch = (char)(code - KeyCode.Keypad0 + '0');
            else if (code >= KeyCode.KeypadPeriod && code <= KeyCode.KeypadPlus) ch = "./*-+"[code - KeyCode.KeypadPeriod];
            else if (code == KeyCode.Return || code == KeyCode.KeypadEnter) ch = '\n';
            else if (code == KeyCode.Backspace) ch = '\b';
            if ((mods & (EventModifiers.Control | EventModifiers.Alt)) != 0 && ch != '\n' && ch != '\b') ch = '\0';
            return true;
        }

        internal static void BeginFrame()
        {
            foreach (KeyCode k in down) if (!held_.Contains(k)) up.Add(k);
            held.ExceptWith(down);
            down.Clear();
            StringBuilder typed = new StringBuilder();
            events.Clear();
            // The keys of the last frame come up in this one.
            foreach (Event e in pressed) events.Add(new Event { type = EventType.KeyUp, keyCode = e.keyCode, modifiers = e.modifiers });
            pressed.Clear();
            foreach (string key in pending)
            {
                KeyCode code; EventModifiers mods; char ch;
                Parse(key, out code, out mods, out ch);
                if ((mods & EventModifiers.Control) != 0) down.Add(KeyCode.LeftControl);
                if ((mods & EventModifiers.Shift) != 0) down.Add(KeyCode.LeftShift);
                if ((mods & EventModifiers.Alt) != 0) down.Add(KeyCode.LeftAlt);
                down.Add(code);
                if (ch != '\0') typed.Append(ch);
                pressed.Add(new Event { type = EventType.KeyDown, keyCode = code, modifiers = mods, character = ch });
            }
            events.AddRange(pressed);
            pending.Clear();
            up.ExceptWith(down);
            held.UnionWith(down);
            inputString = typed.ToString();
        }

        internal static void EndFrame()
        {
            up.Clear();
            axes.Clear();
            for (int i = 0; i < 3; i++) { mouseDown[i] = false; mouseUp[i] = false; }
        }

        internal static IEnumerable<Event> FrameEvents()
        {
            foreach (Event e in events.ToArray()) yield return new Event { type = e.type, keyCode = e.keyCode, modifiers = e.modifiers, character = e.character };
        }

        internal static void Reset()
        {
            held.Clear(); held_.Clear(); down.Clear(); up.Clear(); pending.Clear(); events.Clear(); pressed.Clear(); axes.Clear();
            for (int i = 0; i < 3; i++) { mouseHeld[i] = false; mouseDown[i] = false; mouseUp[i] = false; }
            inputString = string.Empty;
        }
    }
}
