/*
 * Holds the scene's design resolution, derives scale values from it and reacts to screen size
 * changes. Each update compares Screen.width and Screen.height with the last seen values and
 * invokes onScreenResize when either changes. OnAwake replaces any existing handlers with one that
 * adapts the virtual height and UIRoot.manualHeight on Android, and elsewhere resizes the window
 * to keep the design aspect ratio. That handler then resets every viewport. The class also keeps
 * an optional newest-first log capped at max characters and a per-frame FPS estimate.
 */
using UnityEngine;
using System.Text;

public class ScreenResolution : SingletonBase<ScreenResolution>
{
    #region 로깅

    [SerializeField]
    private Vector2 _resolutionSize = new Vector2(540, 265); // 540X265

    private static StringBuilder logBuilder = new StringBuilder();

    /// <summary>
    /// Length cap of the log in characters, not entries.
    /// </summary>
    protected static int max = 500;

    public static string Log
    {
        get { return (isLogging) ? logBuilder.ToString() : string.Empty; }
        set
        {
            if (isLogging)
            {
                // Each entry is timestamped and prepended, so the newest comes first; past max the
                // oldest tail is cut, e.g. a 520-character builder keeps its first 500.
                value = string.Format("{0} : {1}\n", System.DateTime.Now.ToString(), value);

                logBuilder.Insert(0, value);

                if (logBuilder.Length > max)
                    logBuilder = logBuilder.Remove(max, logBuilder.Length - max);
            }
        }
    }

    protected Rect _LoggerRect
    {
        get { return new Rect(0, lastScreenHeight - 100, lastScreenWidth, 100); }
    }

    #endregion

    public static Vector2 SceneSize { get { return Instance._resolutionSize; } }
    public static Vector2 ScreenSize { get { return new Vector2(Screen.width, Screen.height); } }
    /// <summary>
    /// Touch offset from the screen center in design units: a 530-pixel-tall screen over a 265
    /// design height gives HeightScale 2, so a touch 100 pixels right of center reads 50.
    /// </summary>
    public static Vector2 LastTouchPosition { get { return (UICamera.lastTouchPosition - ScreenSize * 0.5f) / HeightScale; } }

    public static float SceneRatio
    {
        get
        {
            if (SceneSize.y > 0)
                return SceneSize.x / SceneSize.y;

            Debug.LogError("Resolution Size가 제대로 지정되지 않았습니다. " + SceneSize);
            return 1;
        }
    }


    public static float HeightScale
    {
        get
        {
            // Screen pixels per design unit, measured vertically.
            return ScreenSize.y / SceneSize.y;
        }
    }

    public System.Action onScreenResize;

    public bool logger;
    
    public bool fpsView = true;
    
    private Rect _framePerSecondRect = new Rect(0f, 0f, 100, 30);
    public UIRoot rootUI;
    public UICamera cameraUI;

    private float _minimumRatio;
    private float _framePerSeconds;

    private static bool isLogging;

    protected override void OnAwake()
    {
        // isLogging is static, so the logger flag of the last instance to awake governs the shared
        // log.
        isLogging = logger;

        base.OnAwake();

        // Fixed at awake from the serialized size, e.g. 540 / 265 ≈ 2.038, and not updated when
        // _resolutionSize later changes.
        _minimumRatio = _resolutionSize.x / _resolutionSize.y;

        // The lambda captures this copy, so it keeps the original design size while
        // _resolutionSize is rewritten.
        Vector2 sceneSize = _resolutionSize;

        // Handlers added before this point are discarded, so subscribers must register after this
        // Awake has run.
        onScreenResize = null;
        onScreenResize += () =>
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                float screenRatio = Screen.width / (float)Screen.height;
                bool isNarrower = _minimumRatio > screenRatio;

                // On Android, a screen narrower than the design ratio keeps the design width and
                // gets a taller virtual height. Example: on 1080x720, diff is 0.5, so the size
                // becomes 540x360 and manualHeight is 360.
                if (isNarrower)
                {
                    float diff = sceneSize.x / Screen.width;

                    // view port 높이 시작
                    _resolutionSize.x = sceneSize.x;
                    _resolutionSize.y = Screen.height * diff;

                    rootUI.manualHeight = (int)_resolutionSize.y;

                    Debug.LogWarning("_resolutionSize : " + sceneSize + " : "+ _resolutionSize+":"+diff);
                }
                else
                {
                    _resolutionSize.x = sceneSize.x;
                    _resolutionSize.y = sceneSize.y;
                    rootUI.manualHeight = (int)sceneSize.y;
                }
            }
            else
            {
                // The width the design ratio needs at the current height: at height 530 it is
                // RoundToInt(530 * 2.038) = 1080, so a 1000-wide window is widened to 1080x530.
                int newWidth = Mathf.RoundToInt(Screen.height * _minimumRatio);

                Debug.Log("screen size : " + Screen.width + "(" + newWidth + ")");

                if (Screen.width < newWidth)
                {
                    Debug.Log("Resize Screen true");
                    Screen.SetResolution(newWidth, Screen.height, false);
                }
                else
                {
                    Debug.Log("Resize Screen false");
                    Screen.SetResolution((int)_resolutionSize.x, (int)_resolutionSize.y, false);
                }
            }

            foreach (var viewport in SingletonBase<ViewPortRoot>.Instance._viewPorts)
            {
                viewport.Reset();
            }
        };
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Instantaneous rate from the last frame's duration only, with no averaging.
        if (fpsView)
            _framePerSeconds = 1 / Time.deltaTime;

        _UpdateScreenSize();
    }

    private int lastScreenWidth;
    private int lastScreenHeight;
    private void _UpdateScreenSize()
    {
        // The stored sizes start at 0, so the first update fires onScreenResize for any real
        // screen.
        if (lastScreenWidth != Screen.width || lastScreenHeight != Screen.height)
        {
            lastScreenWidth = Screen.width;
            lastScreenHeight = Screen.height;

            if (onScreenResize != null)
                onScreenResize();
        }
    }
}
