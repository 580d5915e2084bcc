/*
 * Turns mouse and touch input into camera moves on Root3D's camera3DController whenever the UI has
 * nothing under the pointer or the hovered object's layer is in ignoreLayer. With two or more
 * touches, LateUpdate treats them as a pinch that scrolls and moves the camera vertically;
 * otherwise it handles a secondary-button drag and the scroll wheel. The IsDragging and
 * IsMultiTouching setters act only on change and reset the stored positions each gesture measures
 * from. Notify tracks which Object3D is pressed and passes every trigger to OnEvent for
 * subclasses.
 */
using UnityEngine;

public class Object3DObserver : MonoBehaviour
{
    public LayerMask ignoreLayer;

    private bool _isDragging;
    private Vector3 _prevMouse;
    
    /// <summary>
    /// Mouse button 1 is the secondary button in Unity's numbering.
    /// </summary>
    private int _buttonIndex = 1;

    private bool _isMultiTouch;
    private Vector2 _prevTouchCenter;
    private float _prevTouchDistance;

    private Vector3 _firstGapPos;

    private GameObject _focusedObject;
    public GameObject FocusedObject
    {
        get { return _focusedObject; }
    }

    public Vector3 TouchPos
    {
        get { return Input.mousePosition; }
    }

    public bool Is3DTouching
    {
        get { return IsDragging || IsMultiTouching; }
    }


    public bool IsDragging
    {
        get { return _isDragging; }
        set
        {
            if (_isDragging != value)
            {
                _isDragging = value;
                if (value)
                {
                    // Starting from the current pointer position keeps the first DragProcess delta
                    // from jumping.
                    _prevMouse = TouchPos;
                }
                else
                {
                    _focusedObject = null;
                }
            }
        }
    }
    public bool IsMultiTouching
    {
        get { return _isMultiTouch; }
        set 
        { 
            if (_isMultiTouch != value)
            {
                _isMultiTouch = value;
                if (value)
                {
                    // BeginMultiTouch reads touches 0 and 1, so this must only be set true while
                    // two touches are down.
                    BeginMultiTouch();
                    SingletonBase<UI3DBilboardRoot>.Instance.SetEnable(false);
                }
                else
                {
                    _prevMouse = TouchPos;
                    // _isMultiTouch is already false here, so this always passes true and
                    // re-enables the billboards.
                    SingletonBase<UI3DBilboardRoot>.Instance.SetEnable(!IsMultiTouching);
                }
            }
            
        }
    }


    public Root3D Root
    {
        get { return SingletonBase<Root3D>.Instance; }
    }

    public void Notify(GameObject object3D, Object3D.Trigger trigger)
    {
        if (trigger == Object3D.Trigger.OnPress)
        {
            _focusedObject = object3D;
        }
        else if (trigger == Object3D.Trigger.OnRelease)
        {
            _focusedObject = null;
        }
        OnEvent(trigger, object3D);
    }
    public virtual void OnEvent(Object3D.Trigger trigger, GameObject object3D)
    {
    }

    public void DragProcess()
    {
        Root.camera3DController.OnDrag(TouchPos - _prevMouse);
        _prevMouse = TouchPos;
    }

    public void BeginMultiTouch()
    {
        Vector2 touch1 = Input.GetTouch(0).position;
        Vector2 touch2 = Input.GetTouch(1).position;

        // Pixels are scaled by 0.001: touches at (100,200) and (300,400) give center (0.2,0.3) and
        // a distance of about 0.283.
        Vector2 center = ((touch1 + touch2) * 0.5f) * 0.001f;
        float distance = Vector2.Distance(touch1, touch2)* 0.001f;

        _prevTouchCenter = center;
        _prevTouchDistance = distance;

    }
    public void MultiTouchProcess()
    {

        Vector2 touch1 = Input.GetTouch(0).position;
        Vector2 touch2 = Input.GetTouch(1).position;

        Vector2 center = ((touch1 + touch2) * 0.5f) * 0.001f; 
        float distance = Vector2.Distance(touch1, touch2) * 0.001f;

        // Only vertical movement of the center is used, and it is negated: center y going from 0.3
        // to 0.35 sends OnUpDownKey(-0.05). Spreading the fingers gives a positive OnScroll.
        if (center.y != _prevTouchCenter.y) Root.camera3DController.OnUpDownKey(-(center.y - _prevTouchCenter.y));
        if (distance != _prevTouchDistance) Root.camera3DController.OnScroll(distance - _prevTouchDistance);

        _prevTouchCenter = center;
        _prevTouchDistance = distance;

    }

    void LateUpdate()
    {
        var hoveredObject             = UICamera.hoveredObject;
        var hoverObjectIsNull         = hoveredObject == null;
        // True when the hovered object's layer is in ignoreLayer. Input goes to the camera when
        // nothing is hovered or the hovered object's layer is in the mask.
        var isIgnoredHoverObject      = hoveredObject != null && (((1 << hoveredObject.layer) & ignoreLayer.value) != 0);
        var canHandleInput            = hoverObjectIsNull || isIgnoredHoverObject;

        // A pinch starts only when input is free, but once started it continues while two touches
        // remain, even over UI. Returning here skips all mouse handling.
        if (Input.touchCount >= 2)
        {
            if (canHandleInput)
            {
                IsMultiTouching = true;
            }

            if(IsMultiTouching)
                MultiTouchProcess();

            return;
        }
        else
        {

            bool mouseDown = Input.GetMouseButtonDown(_buttonIndex);
            bool mouseUp = Input.GetMouseButtonUp(_buttonIndex);
            bool mouseDrag = Input.GetMouseButton(_buttonIndex);

            float wheelAxis = Input.GetAxis("Mouse ScrollWheel");


            if (wheelAxis != 0 && canHandleInput)
            {
                Root.camera3DController.OnScroll(wheelAxis);
            }


            // The hover check applies only on button down, so a drag started over free space
            // continues across UI.
            if (canHandleInput && mouseDown)
            {
                IsDragging = true;
            }


            // Each frame with fewer than two touches ends any pinch.
            IsMultiTouching = false;


            // This is checked after the down test, so a press and release in the same frame leaves
            // no drag running.
            if (mouseUp)
            {
                IsDragging = false;
            }

            if (IsDragging && mouseDrag)
            {
                DragProcess();
            }
        }
    }
}
