// Stand-in for the Unity 4 engine (UnityEngine): application, time, screen, log, preferences.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown = 42, Hungarian = 18
    }

    public static class Application
    {
        static string data;
        internal static bool quitCancelled;

        public static bool isPlaying { get; internal set; }
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Always reports a Windows player, whatever system the process runs on; Unity reports the
        /// platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static string loadedLevelName { get; internal set; }
        public static int loadedLevel { get; internal set; }

        /// <summary>The data folder: UNITY_DATA_PATH, else the nearest folder named Assets at or
        /// above the program's own folder or the working directory.</summary>
        public static string dataPath
        {
            get
            {
                if (data != null) return data;
                string set = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (!string.IsNullOrEmpty(set)) return data = Path.GetFullPath(set);
                foreach (string start in new[] { AppDomain.CurrentDomain.BaseDirectory, Directory.GetCurrentDirectory() })
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Assets")))
                            return data = Path.Combine(d.FullName, "Assets").Replace('\\', '/');
                return data = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            }
            set { data = value; }
        }

        /// <summary>The language of the system, from the culture the process runs in.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                while (!culture.IsNeutralCulture && !culture.Equals(CultureInfo.InvariantCulture)) culture = culture.Parent;
                string english = culture.Equals(CultureInfo.InvariantCulture) ? "English" : culture.EnglishName.Split(' ')[0];
                SystemLanguage lang;
                return Enum.TryParse(english, out lang) ? lang : SystemLanguage.Unknown;
            }
        }

        /// <summary>Opens a URL; the stand-in logs it.</summary>
        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Engine.Write("[OpenURL] " + url);
        }
        public static readonly List<string> openedURLs = new List<string>();

        /// <summary>Sends OnApplicationQuit to the scene; unless a script calls CancelQuit in it,
        /// the player loop ends.</summary>
        public static void Quit() { Engine.RequestQuit(); }
        public static void CancelQuit() { quitCancelled = true; }

        static readonly List<Action> levels = new List<Action>();
        /// <summary>The scenes in build order, each a method that builds one.</summary>
        public static void AddLevel(Action build) { levels.Add(build); }
        public static AsyncOperation LoadLevelAsync(int index)
        {
            // The level is built at once and the operation is done on return, and loadedLevelName
            // is left unchanged; Unity loads over later frames and sets the level's name.
            AsyncOperation op = new AsyncOperation();
            Engine.Clear();
            loadedLevel = index;
            if (index >= 0 && index < levels.Count) levels[index]();
            op.isDone = true;
            return op;
        }
        public static void LoadLevel(int index) { LoadLevelAsync(index); }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime { get { return deltaTime; } }
        /// <summary>
        /// Both return the scaled deltaTime; Unity's unscaledDeltaTime ignores timeScale and its
        /// smoothDeltaTime is averaged over frames.
        /// </summary>
        public static float unscaledDeltaTime { get { return deltaTime; } }
        public static float timeScale { get; set; }
        public static int frameCount { get; private set; }
        /// <summary>
        /// Equals time, so loading a level does not restart it, unlike Unity, which counts from the
        /// last level load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        public static float realtimeSinceStartup { get { return (float)Engine.realTime; } }
        public static float fixedDeltaTime { get; set; }
        static Time() { timeScale = 1f; fixedDeltaTime = 0.02f; }

        internal static void Advance(float dt)
        {
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    public static class Screen
    {
        static int w = 1280, h = 800;
        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static bool fullScreen { get; set; }
        /// <summary>
        /// Fixed at 96, where Unity reports the display's real density.
        /// </summary>
        public static float dpi { get { return 96f; } }
        public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; fullScreen = fullscreen; }

        /// <summary>What the renderer would show: each active object's path with its texts and
        /// pictures.</summary>
        public static string Describe()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject g in Engine.AllGameObjects(false))
            {
                sb.Append(Engine.PathOf(g.transform));
                foreach (Component c in g.components)
                {
                    IRendered r = c as IRendered;
                    if (r == null || (c is Behaviour && !((Behaviour)c).enabled)) continue;
                    string shown = r.Shown;
                    if (!string.IsNullOrEmpty(shown)) sb.Append("  ").Append(shown);
                }
                sb.Append('\n');
            }
            return sb.ToString().TrimEnd('\n');
        }
    }

    /// <summary>What a renderer draws of a component, for the screen command.</summary>
    internal interface IRendered
    {
        string Shown { get; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Engine.Write("[Log] " + message); }
        /// <summary>
        /// The context object is dropped; in Unity it picks the object the editor highlights.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Engine.Write("[Warning] " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Engine.Write("[Error] " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { Engine.Write("[Exception] " + e); }
        /// <summary>
        /// Draws nothing; Unity draws these lines in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        /// <summary>
        /// Always true, where Unity gives false in a non-development player.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
    }

    /// <summary>Preferences kept in one file per user (UNITY_PREFS_FILE, else the user's
    /// application data folder).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        public static string FilePath
        {
            get
            {
                string set = Environment.GetEnvironmentVariable("UNITY_PREFS_FILE");
                if (!string.IsNullOrEmpty(set)) return set;
                string home = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                if (string.IsNullOrEmpty(home)) home = Path.GetTempPath();
                return Path.Combine(Path.Combine(home, "TaskEditor"), "prefs.txt");
            }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                return values;
            }
        }

        /// <summary>Forgets what was read, so the file is read again (a new start).</summary>
        public static void Reload() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static string GetString(string key, string defaultValue = "") { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }
        public static int GetInt(string key, int defaultValue = 0) { int v; return int.TryParse(GetString(key, null), out v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float v;
            return float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }
        public static void SetFloat(string key, float value) { SetString(key, value.ToString("R", CultureInfo.InvariantCulture)); }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)), Encoding.UTF8);
        }
    }

    public static class QualitySettings
    {
        static int level = 3;
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = index; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
    }

    public enum CursorMode { Auto, ForceSoftware }
    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { }
        public static bool visible { get; set; }
    }
}
