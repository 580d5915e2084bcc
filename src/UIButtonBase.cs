/*
 * Abstract base for UI buttons that holds click, double-click and press callbacks, a cached
 * BoxCollider and tooltip text. Its input hooks are empty virtual methods for subclasses, except
 * OnTooltip, which passes tooltipText to show the tooltip and null to hide it, at the current
 * mouse position.
 */
using System;
using UnityEngine;


[ExecuteInEditMode]
public abstract class UIButtonBase : UIControlBase
{
    public string tooltipText;
    public Action onClick;
    public Action onDoubleClick;
    public Action onPressDown;
    public Action onPressUp;

    protected bool _currentPressed;

    protected BoxCollider _collider;

    public Vector2 ClickSize
    {
        // Returns the collider's x and y size; the Vector2 conversion drops z.
        get { return BoxCollider.size; }
    }

    public BoxCollider BoxCollider
    {
        get 
        { 
            // A non-box collider casts to null, so the lookup repeats on each access.
            if (_collider == null)
                _collider = collider as BoxCollider;
            return _collider;
        }
    }

    public bool isLongTooltip;

    protected override void OnAwake()
    {
    }
    protected override void OnStart()
    {
    }
    protected override void OnUpdate()
    {
    }
    protected override void OnLateUpdate()
    {
    }

    protected virtual void OnPress(bool pressed) 
    {
    }
    protected virtual void OnDrag(Vector2 dragMount) 
    {
    }
    protected virtual void OnHover(bool hovered) 
    { 

    }
    protected virtual void OnScroll(float mount)
    {
    }
    protected virtual void OnClick() 
    {
    }
    protected virtual void OnDoubleClick() 
    {
    }

    protected virtual void OnTooltip(bool show)
    {
        if (show)
        {
            TooltipProcess(tooltipText);
        }
        else
        {
            TooltipProcess(null);
        }
    }
    protected virtual void TooltipProcess(string text, Vector2 mousePos)
    {
        UITooltip.ShowText(gameObject, text, mousePos);
    }

    protected void TooltipProcess(string text)
    {
        TooltipProcess(text, Input.mousePosition);
    }
}
