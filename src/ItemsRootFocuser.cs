/*
 * Moves a highlight window over the control on top of the static keyFocused stack on each
 * LateUpdate. The window closes when focus is stopped, keys are ignored, or the current control is
 * missing, disabled or closed. Otherwise it opens and is fitted to the control's box collider or
 * its items-root background. Screen parameters are cached by _CalculateParameters, which runs on
 * the ScreenResolution resize event and on a direct size check each frame.
 */
using UnityEngine;


[RequireComponent(typeof(Camera))]
public class ItemsRootFocuser : MonoBehaviour
{
    /// <summary>
    /// Static, so every focuser reads the same stack of focused controls.
    /// </summary>
    public static DontOverlapStack<UIControlBase> keyFocused = new DontOverlapStack<UIControlBase>();
    /// <summary>
    /// When set, the highlight is hidden whatever the stack holds.
    /// </summary>
    public static bool focuserStop = false;

    public Color lineColor = Color.green;
    public float lineWidth = 2f;
    public Material glMaterial;

    public Window effectWindow;

    private int _lastRealScreenHeight, _lastRealScreenWidth;
    private float _lastReverseRealScreenWidth;
    private int _lastVirtualScreenHeight;
    private float _lastReverseVirtualScreenHeight, _lastReverseVirtualScreenWidth;

    protected void Awake()
    {
        _CalculateParameters();

        SingletonBase<ScreenResolution>.Instance.onScreenResize += _CalculateParameters;
    }

    protected void OnDestroy()
    {
        // The resolution may outlive this camera, so its handler is removed here.
        ScreenResolution resolution = FindObjectOfType(typeof(ScreenResolution)) as ScreenResolution;
        if (resolution != null)
            resolution.onScreenResize -= _CalculateParameters;
    }

    protected void LateUpdate()
    {
        // This direct check refreshes the cache even on frames where the resize event has not
        // fired.
        if (_lastRealScreenWidth != Screen.width || _lastRealScreenHeight != Screen.height)
        {
            _CalculateParameters();
        }

        UIControlBase uicb = focuserStop ? null : keyFocused.Current;

        if (SingletonBase<GUIMainBase>.Instance.IgnoredKey || uicb == null || !uicb.enabled || !uicb.IsOpened)
        {
            if (effectWindow.IsOpened) effectWindow.Close();
            return;
        }
        
        if (!effectWindow.IsOpened) effectWindow.Open();

        if(uicb is UIButtonBase)
        {
            var control = (UIButtonBase)uicb;

            // The collider center is scaled by 2 / activeHeight on both axes; with activeHeight
            // 360 and center.y 18, y is 18 * 2 / 360 = 0.1.
            float y = control.BoxCollider.center.y * 2f * _lastReverseVirtualScreenHeight;
            float x = control.BoxCollider.center.x * 2f * _lastReverseVirtualScreenHeight;

            effectWindow.background.cachedTransform.position = new Vector3(control.CachedTransform.position.x + x, control.CachedTransform.position.y + y, effectWindow.background.cachedTransform.position.z);
            // The highlight is 2 units larger than the collider on each axis.
            effectWindow.background.cachedTransform.localScale = new Vector3(control.BoxCollider.size.x + 2f, control.BoxCollider.size.y + 2f, 1f);
        }
        else if(uicb is UIItemsRootControl)
        {
            UIItemsRootControl control = uicb as UIItemsRootControl;

            effectWindow.background.cachedTransform.position = new Vector3(control.background.cachedTransform.position.x, control.background.cachedTransform.position.y, effectWindow.background.cachedTransform.position.z);
            // Here the margin is 1 unit, added to the control's background scale.
            effectWindow.background.cachedTransform.localScale = new Vector3(control.background.cachedTransform.localScale.x + 1f, control.background.cachedTransform.localScale.y + 1f, 1f);
        }
    }

    private void _CalculateParameters()
    {
        _lastRealScreenHeight = Screen.height;
        _lastRealScreenWidth = Screen.width;

        // Reads the first UIRoot in the list; activeHeight must be nonzero or the reciprocal below
        // becomes infinite.
        _lastVirtualScreenHeight = UIRoot.list[0].activeHeight;
        _lastReverseVirtualScreenHeight = 1f / _lastVirtualScreenHeight;
    }
}
