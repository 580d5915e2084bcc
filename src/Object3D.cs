/*
 * Base component for interactive 3D objects. It turns Unity's Awake, Start, Update and LateUpdate
 * into overridable On* hooks and forwards press, hover, click and double-click messages to an
 * Object3DObserver as Trigger values. Its three state properties, for event, enable and selection,
 * each store the new value and call _UpdateColor, which picks exactly one state hook for
 * subclasses to recolor themselves. Update runs a pending refresh first, then OnKey when focused
 * and a key is active, then OnUpdate.
 */
using UnityEngine;

public class Object3D : MonoBehaviour
{
    public int disableColorIndex;
    public int enableColorIndex;
    public int selectedColorIndex;
    public int hoverColorIndex;
    public int pressColorIndex;
    public Object3DObserver observer;
    
    [SerializeField] ButtonState _eventState;
    [SerializeField] EnableState _enableState;
    [SerializeField] SelectedState _focusState;
    /// <summary>
    /// When set, the next Update clears it and runs OnRefresh once.
    /// </summary>
    private bool refreshNow;
    public bool IsFocused
    {
        get;
        set;
    }
    public ButtonState EventState
    {
        get { return _eventState; }
        set 
        { 
            _eventState = value;
            _UpdateColor();
        }
    }
    public EnableState EnabledState { 
        get { return _enableState; } 
        set 
        { 
            _enableState = value;
            _UpdateColor();
        } 
    }
    public SelectedState SelectedState
    {
        get { return _focusState; }
        set
        {
            _focusState = value;
            _UpdateColor();
        }
    }
    protected void Awake()
    {
        OnAwake();
    }
    protected void Start()
    {
        OnStart();
    }
    protected void Update()
    {
        if (!enabled) return;
        
        if (refreshNow)
        {
            refreshNow = false;
            OnRefresh();
        }

        if (IsFocused)
        {
            
            // OnKey fires on every frame a key is held, not just on the frame it goes down.
            if (Input.anyKey || Input.anyKeyDown)
            {
                OnKey();
            }

        }
        OnUpdate();
    }
    protected void LateUpdate()
    {
        OnLateUpdate();
    }

    /// <summary>
    /// Refresh runs before _UpdateColor so subclasses rebuild their parts before the state color is
    /// applied.
    /// </summary>
    protected virtual void OnRefresh()
    {
        Refresh();
        _UpdateColor();
    }
    public virtual void OnAwake() { }
    public virtual void OnStart() { }
    public virtual void OnKey() { }
    public virtual void OnUpdate() { }
    public virtual void OnLateUpdate() { }
    public virtual void Refresh() { }

    protected virtual void OnPress(bool pressed) 
    {
        if (observer == null) return;

        // Press and release become OnPress and OnRelease, which make the observer set and clear
        // its focused object.
        if(pressed)
            observer.Notify(gameObject, Trigger.OnPress);
        else
            observer.Notify(gameObject, Trigger.OnRelease);
    }
    protected virtual void OnDrag(Vector2 dragMount) 
    {
        if (observer == null) return;
    }
    protected virtual void OnHover(bool hovered) 
    {
        if (observer == null) return;
        if (hovered) 
        {
            observer.Notify(gameObject, Trigger.OnMouseOver);
        }
        else
        {
            observer.Notify(gameObject, Trigger.OnMouseOut);
        }
    }
    protected virtual void OnClick() 
    {
        if (observer == null) return;
        observer.Notify(gameObject, Trigger.OnClick);
    }
    protected virtual void OnDoubleClick() 
    {
        if (observer == null) return;
        observer.Notify(gameObject, Trigger.OnDoubleClick);
    }
    /// <summary>
    /// Event kinds passed to Object3DObserver.Notify, whose OnEvent hook receives them.
    /// </summary>
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
    }
    #region state color apply
    protected void _UpdateColor()
    {
        
        // Disabled wins over every other state. Otherwise hover and press win over selection, and
        // selection only matters while Idle.
        if (EnabledState == EnableState.Disabled)
        {
            OnDisableState();
        }
        else
        {
            if (EventState == ButtonState.MouseOvered)
            {
                OnHoverState();
            }
            else if (EventState == ButtonState.Pressed)
            {
                OnPressState();
            }
            else if (EventState == ButtonState.Idle)
            {
                if (SelectedState == SelectedState.Selected1)
                {
                    OnLeftSelectState();
                }
                else
                {
                    // Deselected as well as Selected2 land here.
                    OnRightSelectState();
                }
            }
        }
    }
    protected virtual void OnRightSelectState()
    {
    }
    protected virtual void OnLeftSelectState()
    {
    }
    protected virtual void OnPressState()
    {
    }
    protected virtual void OnHoverState()
    {
    }
    protected virtual void OnDisableState()
    {
    }
    #endregion state color apply


}
