// Stand-in for NGUI 2.x, the engine's UI toolkit: panels, layout, scroll bars, sliders, tweens,
// the UI camera's input state and the helper classes. Plain replacement from the project's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Imitates the NGUI classes the project calls: panel clipping, scroll bars, sliders, draggable
/// panels, layout and screen helpers, the UI root and camera, checkboxes, button tints, tweens,
/// tooltips, and the NGUITools and NGUIMath helpers. Hover and selection are set directly through
/// UICamera.Point rather than found from the pointer. Several members that redraw, animate or play
/// sound in NGUI have empty bodies here or act at once.
/// </summary>
public class UIDrawCall : MonoBehaviour
{
    public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

public class UIPanel : MonoBehaviour
{
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    public Vector4 clipRange = Vector4.zero;
    public Vector2 clipSoftness = new Vector2(40f, 40f);
    public bool depthPass, widgetsAreStatic;
    public float alpha = 1f;

    /// <summary>Whether a world point lies inside the clipped area (always, without clipping).</summary>
    public bool IsVisible(Vector3 worldPos)
    {
        if (clipping == UIDrawCall.Clipping.None) return true;
        Vector3 p = transform.InverseTransformPoint(worldPos);
        return Math.Abs(p.x - clipRange.x) <= clipRange.z * 0.5f && Math.Abs(p.y - clipRange.y) <= clipRange.w * 0.5f;
    }
    public bool IsVisible(UIWidget w)
    {
        if (clipping == UIDrawCall.Clipping.None) return w.isVisible;
        Vector2 size = Vector2.Scale(w.relativeSize, w.cachedTransform.localScale);
        Vector2 off = w.pivotOffset;
        Vector3 tl = w.cachedTransform.localPosition + new Vector3(off.x * size.x, off.y * size.y);
        Vector3 c = w.cachedTransform.parent == null ? tl : w.cachedTransform.parent.TransformPoint(tl + new Vector3(size.x / 2, -size.y / 2));
        return IsVisible(c);
    }
    /// <summary>
    /// Both bodies are empty in this stub. In NGUI, Refresh rebuilds the panel's draw calls and
    /// SetDirty marks its widgets as changed, so nothing is redrawn here.
    /// </summary>
    public void Refresh() { }
    public void SetDirty() { }
}

/// <summary>Fades every widget under it with one alpha.</summary>
public class UIPanelAlpha : MonoBehaviour
{
    public float alpha = 1f;
    float applied = -1f;
    void LateUpdate()
    {
        if (applied == alpha) return;
        applied = alpha;
        foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.alpha = alpha;
    }
}

public class UIScrollBar : MonoBehaviour
{
    public enum Direction { Horizontal, Vertical }
    public delegate void OnScrollBarChange(UIScrollBar sb);

    public UISprite background, foreground;
    public Direction direction = Direction.Horizontal;
    public bool inverted;
    public OnScrollBarChange onChange;
    [SerializeField] float mScroll, mSize = 1f;
    public float alpha = 1f;
    Transform mTrans;
    public Transform cachedTransform { get { return mTrans ?? (mTrans = transform); } }

    public float scrollValue
    {
        get { return mScroll; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mScroll == v) return;
            mScroll = v;
            if (onChange != null) onChange(this);
        }
    }
    public float barSize
    {
        get { return mSize; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mSize == v) return;
            mSize = v;
            if (onChange != null) onChange(this);
        }
    }
    /// <summary>
    /// Empty in this stub. NGUI's ForceUpdate resizes and moves the foreground sprite to match
    /// scrollValue and barSize.
    /// </summary>
    public void ForceUpdate() { }
}

public class UISlider : MonoBehaviour
{
    public enum Direction { Horizontal, Vertical }
    public delegate void OnValueChange(float val);

    public Transform foreground, thumb;
    public Direction direction = Direction.Horizontal;
    public Vector2 fullSize = Vector2.zero;
    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";
    public OnValueChange onValueChange;
    public int numberOfSteps;
    [SerializeField] float rawValue = 1f;

    public float sliderValue
    {
        get { return rawValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (rawValue == v) return;
            rawValue = v;
            ForceUpdate();
            if (onValueChange != null) onValueChange(v);
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>Scales the foreground to the value along the direction.</summary>
    public void ForceUpdate()
    {
        if (foreground == null) return;
        Vector3 s = foreground.localScale;
        if (direction == Direction.Horizontal) s.x = fullSize.x * rawValue;
        else s.y = fullSize.y * rawValue;
        foreground.localScale = s;
        UIWidget w = foreground.GetComponent<UIWidget>();
        if (w != null) w.MarkAsChanged();
    }
}

public class UIDraggablePanel : MonoBehaviour
{
    public enum DragEffect { None, Momentum, MomentumAndSpring }
    public Vector3 scale = new Vector3(0, 1, 0);
    public float scrollWheelFactor = 0.25f;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    public UIScrollBar horizontalScrollBar, verticalScrollBar;
    public Vector2 relativePositionOnReset = Vector2.zero;

    /// <summary>Moves the panel's content by a wheel delta along its drag axis.</summary>
    public void Scroll(float delta)
    {
        // This stub moves the content at once, by delta × scrollWheelFactor × 100 along the scale
        // axes. In NGUI the wheel delta builds a momentum that moves the panel over the following
        // frames.
        if (!enabled || !gameObject.activeInHierarchy) return;
        MoveRelative(new Vector3(scale.x * delta * scrollWheelFactor * 100f, -scale.y * delta * scrollWheelFactor * 100f, 0f));
    }
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = GetComponent<UIPanel>();
        if (p != null) { Vector4 c = p.clipRange; c.x -= relative.x; c.y -= relative.y; p.clipRange = c; }
    }
    public void ResetPosition()
    {
        UIPanel p = GetComponent<UIPanel>();
        if (p != null) { Vector4 c = p.clipRange; Vector3 l = transform.localPosition; c.x += l.x; c.y += l.y; p.clipRange = c; }
        transform.localPosition = Vector3.zero;
    }
    /// <summary>
    /// Both are empty here. In NGUI, UpdateScrollbars sets the scroll bars from the content bounds,
    /// and DisableSpring stops a running SpringPanel.
    /// </summary>
    public void UpdateScrollbars(bool recalculateBounds) { }
    public void DisableSpring() { }
}

public class UIDraggableCamera : MonoBehaviour
{
    public Vector2 scale = Vector2.one;
    public float scrollWheelFactor;
    public void Scroll(float delta)
    {
        transform.localPosition += new Vector3(-scale.x * delta * scrollWheelFactor, scale.y * delta * scrollWheelFactor, 0f);
    }
}

/// <summary>Fits a camera's rectangle between two corners on the screen.</summary>
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft, bottomRight;
    public float fullSize = 1f;
    Camera mCam;
    void Start() { mCam = GetComponent<Camera>(); if (sourceCamera == null) sourceCamera = Camera.main; }
    void LateUpdate()
    {
        if (topLeft == null || bottomRight == null || mCam == null || sourceCamera == null) return;
        Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position), br = sourceCamera.WorldToScreenPoint(bottomRight.position);
        Rect r = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
        float size = fullSize * r.height;
        if (r != mCam.rect) mCam.rect = r;
        if (mCam.orthographicSize != size) mCam.orthographicSize = size;
    }
}

/// <summary>Lays its children out in rows of cells.</summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f, cellHeight = 200f;
    public bool repositionNow, sorted, hideInactive = true;
    void Start() { Reposition(); }
    void Update() { if (repositionNow) { repositionNow = false; Reposition(); } }
    public void Reposition()
    {
        int x = 0, y = 0;
        // The sorted flag is ignored here, and children keep their transform order. NGUI orders
        // them by name before laying them out.
        foreach (Transform t in transform.Children().Where(c => !hideInactive || c.gameObject.activeSelf).ToList())
        {
            float depth = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, depth) : new Vector3(cellWidth * y, -cellHeight * x, depth);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
    }
}

/// <summary>Stacks its children by their widgets' sizes.</summary>
public class UITable : MonoBehaviour
{
    public int columns;
    public Vector2 padding = Vector2.zero;
    public bool repositionNow, sorted, hideInactive = true;
    void Update() { if (repositionNow) { repositionNow = false; Reposition(); } }
    public void Reposition()
    {
        float x = 0, y = 0, rowHeight = 0;
        int col = 0;
        foreach (Transform t in transform.Children().Where(c => !hideInactive || c.gameObject.activeSelf).OrderBy(c => sorted ? c.name : string.Empty).ToList())
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, t);
            t.localPosition = new Vector3(x + padding.x, y - padding.y, t.localPosition.z);
            rowHeight = Math.Max(rowHeight, b.size.y + padding.y * 2);
            x += b.size.x + padding.x * 2;
            if (columns > 0 && ++col >= columns) { col = 0; x = 0; y -= rowHeight; rowHeight = 0; }
            else if (columns == 0) { x = 0; y -= rowHeight; rowHeight = 0; }
        }
    }
}

/// <summary>Scales its object to a part of the screen.</summary>
public class UIStretch : MonoBehaviour
{
    public enum Style { None, Horizontal, Vertical, Both, BasedOnHeight }
    public Camera uiCamera;
    public UIWidget widgetContainer;
    public Style style = Style.None;
    public Vector2 relativeSize = Vector2.one;
    void Update()
    {
        if (style == Style.None) return;
        float adjust = UIRoot.list.Count > 0 ? UIRoot.list[0].pixelSizeAdjustment : 1f;
        Vector3 s = transform.localScale;
        if (style == Style.Horizontal || style == Style.Both) s.x = relativeSize.x * Screen.width * adjust;
        if (style == Style.Vertical || style == Style.Both) s.y = relativeSize.y * Screen.height * adjust;
        if (style == Style.BasedOnHeight) { s.x = relativeSize.x * Screen.height * adjust; s.y = relativeSize.y * Screen.height * adjust; }
        transform.localScale = s;
    }
}

/// <summary>Places its object at a side of the screen.</summary>
public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }
    public Camera uiCamera;
    public UIWidget widgetContainer;
    public UIPanel panelContainer;
    public Side side = Side.Center;
    public bool halfPixelOffset = true;
    public Vector2 relativeOffset = Vector2.zero;
    void Update()
    {
        // This stub ignores widgetContainer, panelContainer and halfPixelOffset, so the side
        // always comes from the whole uiCamera pixel rect. NGUI uses the area of a widget or panel
        // container when one is set.
        if (uiCamera == null) return;
        float x = side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft ? 0f : side == Side.TopRight || side == Side.Right || side == Side.BottomRight ? 1f : 0.5f;
        float y = side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight ? 0f : side == Side.TopLeft || side == Side.Top || side == Side.TopRight ? 1f : 0.5f;
        Rect r = uiCamera.pixelRect;
        Vector3 screen = new Vector3(r.x + (x + relativeOffset.x) * r.width, r.y + (y + relativeOffset.y) * r.height, 0f);
        Vector3 world = uiCamera.ScreenToWorldPoint(screen);
        world.z = transform.position.z;
        transform.position = world;
    }
}

/// <summary>Scales the UI so that its units are pixels of the given height.</summary>
public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();
    public bool automatic = true;
    public int manualHeight = 720, minimumHeight = 320, maximumHeight = 1536;
    public int activeHeight { get { return automatic ? Math.Max(2, Screen.height) : manualHeight; } }
    public float pixelSizeAdjustment { get { return Screen.height == 0 ? 1f : (float)activeHeight / Screen.height; } }
    void Awake() { list.Add(this); }
    void OnDestroy() { list.Remove(this); }
    void Update()
    {
        float s = 2f / activeHeight;
        transform.localScale = new Vector3(s, s, s);
    }
}

/// <summary>The UI camera's input state. The typed commands point at an object directly; there
/// is no ray cast from a mouse.</summary>
public class UICamera : MonoBehaviour
{
    public static GameObject mHover;
    static GameObject mSel;
    public static UICamera current;
    public static Camera currentCamera;
    public static Vector2 lastTouchPosition = Vector2.zero;
    public static RaycastHit lastHit;
    public static GameObject fallThrough, genericEventHandler;
    public static int currentTouchID = -1;
    public bool useMouse = true, useKeyboard = true, useController = true;
    public LayerMask eventReceiverMask = -1;
    public float tooltipDelay = 1f;
    Camera mCam;

    public Camera cachedCamera { get { return mCam ?? (mCam = GetComponent<Camera>()); } }
    public static Camera mainCamera { get { UICamera c = FindObjectOfType<UICamera>(); return c == null ? null : c.cachedCamera; } }

    public static GameObject hoveredObject
    {
        get { return mHover; }
        set
        {
            if (mHover == value) return;
            if (mHover != null) mHover.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver);
            mHover = value;
            if (mHover != null) mHover.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
        }
    }

    public static GameObject selectedObject
    {
        get { return mSel; }
        set
        {
            if (mSel == value) return;
            GameObject old = mSel;
            mSel = value;
            if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
            if (mSel != null) mSel.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>Whether a text input holds the keyboard.</summary>
    public static bool inputHasFocus
    {
        get { return mSel != null && mSel.activeInHierarchy && mSel.GetComponent("UIInput") != null; }
    }

    public static bool IsHighlighted(GameObject go) { return mHover == go; }

    static int mInputFrame = -1;

    /// <summary>Typed characters go to the selected object as OnInput, once a frame.</summary>
    void Update()
    {
        if (mInputFrame == Time.frameCount) return;
        mInputFrame = Time.frameCount;
        if (mSel != null && mSel.activeInHierarchy && !string.IsNullOrEmpty(Input.inputString))
            mSel.SendMessage("OnInput", Input.inputString, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>The nearest collider under a screen point, through the first UI camera.</summary>
    public static bool Raycast(Vector3 inPos, out RaycastHit hit)
    {
        hit = new RaycastHit();
        foreach (UICamera cam in FindObjectsOfType<UICamera>())
        {
            Camera c = cam.cachedCamera;
            if (c == null || !c.pixelRect.Contains(inPos)) continue;
            if (Physics.Raycast(c.ScreenPointToRay(inPos), out hit, c.farClipPlane - c.nearClipPlane, c.cullingMask & cam.eventReceiverMask)) return true;
        }
        return false;
    }

    public static UICamera FindCameraForLayer(int layer)
    {
        return FindObjectsOfType<UICamera>().FirstOrDefault(c => c.cachedCamera != null && (c.cachedCamera.cullingMask & (1 << layer)) != 0);
    }

    /// <summary>Where a typed click lands: the object becomes hovered and selected.</summary>
    internal static void Point(GameObject target)
    {
        Camera cam = NGUITools.FindCameraForLayer(target.layer);
        current = cam == null ? null : cam.GetComponent<UICamera>();
        currentCamera = cam;
        if (cam != null) lastTouchPosition = cam.WorldToScreenPoint(target.transform.position);
        hoveredObject = target;
        selectedObject = target;
    }
}

public class UICheckbox : MonoBehaviour
{
    public delegate void OnStateChange(bool state);
    public static UICheckbox current;
    public UISprite checkSprite;
    public Animation checkAnimation;
    public GameObject eventReceiver;
    public string functionName = "OnActivate";
    public OnStateChange onStateChange;
    public bool startsChecked = true;
    public Transform radioButtonRoot;
    public bool optionCanBeNone;
    bool mChecked = true, mStarted;

    void Start()
    {
        mStarted = true;
        Set(startsChecked);
    }
    void OnClick() { if (enabled) isChecked = !isChecked; }

    public bool isChecked
    {
        get { return mChecked; }
        set { if (radioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value); }
    }

    void Set(bool state)
    {
        if (!mStarted) { mChecked = state; startsChecked = state; return; }
        if (mChecked == state) { ForceUpdateColor(); return; }
        if (radioButtonRoot != null && state)
            foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
                if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
        mChecked = state;
        ForceUpdateColor();
        current = this;
        if (onStateChange != null) onStateChange(mChecked);
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
        current = null;
    }

    /// <summary>Shows the check mark as the state says.</summary>
    public void ForceUpdateColor()
    {
        // In this stub the mark appears or disappears at once. NGUI fades checkSprite with a
        // TweenAlpha.
        if (checkSprite != null) checkSprite.alpha = mChecked ? 1f : 0f;
    }
}


/// <summary>Tints its target on hover and press.</summary>
public class UIButtonColor : MonoBehaviour
{
    public GameObject tweenTarget;
    public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
    public Color pressed = Color.grey;
    public float duration = 0.2f;
    protected Color mColor;
    protected bool mStarted, mHighlighted;

    public Color defaultColor { get { Init(); return mColor; } set { Init(); mColor = value; } }
    void Init()
    {
        if (mStarted) return;
        mStarted = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        UIWidget w = tweenTarget.GetComponent<UIWidget>();
        mColor = w == null ? Color.white : w.color;
    }
    void Start() { Init(); }
    void Set(Color c) { Init(); UIWidget w = tweenTarget.GetComponent<UIWidget>(); if (w != null) w.color = c; }
    protected virtual void OnHover(bool isOver) { if (enabled) { Set(isOver ? hover : mColor); mHighlighted = isOver; } }
    protected virtual void OnPress(bool isPressed) { if (enabled) Set(isPressed ? pressed : (UICamera.IsHighlighted(gameObject) ? hover : mColor)); }
    void OnDisable() { if (mStarted && tweenTarget != null) Set(mColor); }
    public void UpdateColor(bool shouldBeEnabled, bool immediate) { Set(shouldBeEnabled ? mColor : Color.grey); }
}

/// <summary>Moves a value from one state to another over a time.</summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
    public enum Style { Once, Loop, PingPong }
    public delegate void OnFinished(UITweener tween);

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay, duration = 1f;
    public bool ignoreTimeScale = true;
    public int tweenGroup;
    public GameObject eventReceiver;
    public string callWhenFinished;
    public OnFinished onFinished;
    float mFactor, mAmountPerDelta = 1f, mStartTime = -1f;

    public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }
    public AnimationOrTween.Direction direction { get { return mAmountPerDelta < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; } }
    float amountPerDelta { get { return duration > 0f ? Math.Abs(1f / duration) * Math.Sign(mAmountPerDelta) : 1000f * Math.Sign(mAmountPerDelta); } }

    protected virtual void Start() { Update(); }

    void Update()
    {
        // This stub always uses Time.deltaTime and Time.time, even when ignoreTimeScale is set, so
        // a time scale of zero stalls these tweens and their delay. NGUI steps them by real time
        // in that case.
        float delta = Time.deltaTime;
        if (mStartTime < 0f) mStartTime = Time.time + delay;
        if (Time.time < mStartTime) return;
        mFactor += amountPerDelta * delta;
        if (style == Style.Loop) { if (mFactor > 1f) mFactor -= (float)Math.Floor(mFactor); }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 1f - (mFactor - 1f); mAmountPerDelta = -mAmountPerDelta; }
            else if (mFactor < 0f) { mFactor = -mFactor; mAmountPerDelta = -mAmountPerDelta; }
        }
        if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            if (onFinished != null) onFinished(this);
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            if ((mFactor == 1f && mAmountPerDelta > 0f) || (mFactor == 0f && mAmountPerDelta < 0f)) enabled = false;
        }
        else Sample(mFactor, false);
    }

    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        // BounceIn and BounceOut match none of these branches, so they run linearly here. NGUI
        // shapes them with a bounce curve.
        if (method == Method.EaseIn) val = 1f - (float)Math.Sin(0.5f * Math.PI * (1f - val));
        else if (method == Method.EaseOut) val = (float)Math.Sin(0.5f * Math.PI * val);
        else if (method == Method.EaseInOut) val = val - (float)Math.Sin(val * 2f * Math.PI) / (2f * (float)Math.PI);
        OnUpdate(val, isFinished);
    }

    public void Play(bool forward)
    {
        mAmountPerDelta = Math.Abs(mAmountPerDelta) * (forward ? 1f : -1f);
        enabled = true;
    }
    public void Toggle() { mAmountPerDelta = -mAmountPerDelta; enabled = true; }
    public void Reset() { mStartTime = -1f; mFactor = mAmountPerDelta < 0f ? 1f : 0f; Sample(mFactor, false); }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>() ?? go.AddComponent<T>();
        comp.mStartTime = -1f;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mAmountPerDelta = Math.Abs(comp.mAmountPerDelta);
        comp.style = Style.Once;
        comp.enabled = true;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    public Vector3 position { get { return transform.localPosition; } set { transform.localPosition = value; } }
    protected override void OnUpdate(float factor, bool isFinished) { position = from * (1f - factor) + to * factor; }
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.position;
        comp.to = pos;
        if (duration <= 0f) comp.position = pos;
        return comp;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;
    public float alpha
    {
        get
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) return w.alpha;
            UIPanelAlpha p = GetComponent<UIPanelAlpha>();
            return p != null ? p.alpha : 1f;
        }
        set
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) w.alpha = value;
            UIPanelAlpha p = GetComponent<UIPanelAlpha>();
            if (p != null) p.alpha = value;
        }
    }
    protected override void OnUpdate(float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.alpha;
        comp.to = alpha;
        if (duration <= 0f) comp.alpha = alpha;
        return comp;
    }
}

/// <summary>Shows a tooltip text; the stand-in logs it.</summary>
public class UITooltip : MonoBehaviour
{
    public static string shownText { get; private set; }
    public static void ShowText(string tooltipText) { shownText = tooltipText; if (!string.IsNullOrEmpty(tooltipText)) Debug.Log("[Tooltip] " + tooltipText); }
    public static void ShowText(GameObject target, string tooltipText, Vector2 offset) { ShowText(tooltipText); }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject("GameObject");
        if (parent != null)
        {
            go.transform.parent = parent.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        go.name = prefab.name;
        if (parent != null)
        {
            go.transform.parent = parent.transform;
            go.transform.localPosition = prefab.transform.localPosition;
            go.transform.localRotation = prefab.transform.localRotation;
            go.transform.localScale = prefab.transform.localScale;
            go.layer = parent.layer;
        }
        return go;
    }

    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        go.name = typeof(T).Name;
        return go.AddComponent<T>();
    }

    public static T AddWidget<T>(GameObject go) where T : UIWidget
    {
        T w = AddChild<T>(go);
        int depth = 0;
        foreach (UIWidget o in go.GetComponentsInChildren<UIWidget>(true)) depth = Math.Max(depth, o.depth + 1);
        w.depth = depth;
        w.transform.localScale = new Vector3(100f, 100f, 1f);
        return w;
    }

    /// <summary>A box collider the size of the object's widgets.</summary>
    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        if (go == null) return null;
        BoxCollider box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
        box.center = b.center;
        box.size = new Vector3(b.size.x, b.size.y, 0f);
        return box;
    }

    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (Camera c in UnityEngine.Object.FindObjectsOfType<Camera>()) if ((c.cullingMask & mask) != 0) return c;
        return null;
    }

    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
    public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
    public static void SetActiveSelf(GameObject go, bool state) { SetActive(go, state); }
    public static void SetActiveChildren(GameObject go, bool state)
    {
        foreach (Transform child in go.transform.Children().ToList()) child.gameObject.SetActive(state);
    }

    public static string StripSymbols(string text)
    {
        return text == null ? null : Regex.Replace(text, @"\[([0-9A-Fa-f]{6}|-)\]", string.Empty);
    }

    public static AudioSource PlaySound(AudioClip clip) { return PlaySound(clip, 1f); }
    public static AudioSource PlaySound(AudioClip clip, float volume)
    {
        // This stub only logs the clip name and returns null, so callers never get a source to
        // adjust. NGUI plays the clip at the given volume through an AudioSource on the listener's
        // object and returns that source.
        if (clip != null) Debug.Log("[Audio] play " + clip.name);
        return null;
    }

    public static string GetHierarchy(GameObject obj) { return Engine.PathOf(obj.transform); }
    public static void Destroy(UnityEngine.Object obj) { UnityEngine.Object.Destroy(obj); }
}

public static class NGUIMath
{
    /// <summary>Framerate-independent spring interpolation.</summary>
    public static float SpringLerp(float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        int ms = Mathf.RoundToInt(deltaTime * 1000f);
        deltaTime = 0.001f * strength;
        float cumulative = 0f;
        for (int i = 0; i < ms; ++i) cumulative = Mathf.Lerp(cumulative, 1f, deltaTime);
        return cumulative;
    }
    public static float SpringLerp(float from, float to, float strength, float deltaTime) { return Mathf.Lerp(from, to, SpringLerp(strength, deltaTime)); }
    public static Vector2 SpringLerp(Vector2 from, Vector2 to, float strength, float deltaTime) { return Vector2.Lerp(from, to, SpringLerp(strength, deltaTime)); }
    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime) { return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime)); }
    public static Quaternion SpringLerp(Quaternion from, Quaternion to, float strength, float deltaTime) { return Quaternion.Slerp(from, to, SpringLerp(strength, deltaTime)); }

    public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans); }

    /// <summary>The bounds of every widget under child, in root's local space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
    {
        UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
        Matrix4x4 toLocal = root.worldToLocalMatrix;
        bool first = true;
        Bounds b = new Bounds();
        foreach (UIWidget w in widgets)
        {
            Vector2 size = w.relativeSize, off = w.pivotOffset;
            Matrix4x4 m = toLocal * w.cachedTransform.localToWorldMatrix;
            float x0 = off.x * size.x, x1 = x0 + size.x, y0 = off.y * size.y, y1 = y0 - size.y;
            foreach (Vector3 corner in new[] { new Vector3(x0, y0), new Vector3(x1, y0), new Vector3(x0, y1), new Vector3(x1, y1) })
            {
                Vector3 p = m.MultiplyPoint3x4(corner);
                if (first) { b = new Bounds(p, Vector3.zero); first = false; }
                else b.Encapsulate(p);
            }
        }
        return b;
    }
}
