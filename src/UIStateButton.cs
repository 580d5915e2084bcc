/*
 * Button whose look follows three states: event (idle, hover, press), enable and selection. Each
 * state setter stores the value and calls UpdateShape. UpdateShape sends either a fixed color key
 * or, when a skin name is set, a skin color index to the background ColorController and to every
 * label ColorController. OnClick keeps the last two click positions so that OnDoubleClick fires
 * only for clicks close together. It plays a sound and runs onClick only when the button is
 * enabled, no pinch is active and isLongTooltip is off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public abstract class UIStateButton : UIButtonBase
{
    /// <summary>
    /// A negative value plays the sound UIAudioManager picks for this button; zero or more plays
    /// that sound index.
    /// </summary>
    public int audioIndex = -1;
    public ColorController colorController;
    public List<ColorController> labelColorControllers;
    public UILabel label;

    /// <summary>
    /// When non-empty, skin lookups replace the colorKey fields: index 0 is disabled, 1 idle, 2
    /// hover, 3 press, 4 Selected1 and 5 Selected2.
    /// </summary>
    public string skinColor = string.Empty;
    /// <summary>
    /// Same scheme for labels. Without it, labels use only labelColorKeyDisable or
    /// labelColorKeyEnable, with no hover, press or selection colors.
    /// </summary>
    public string labelSkinColor = string.Empty;
    public string colorKeyDisable = "button disable01";
    public string colorKeyEnable = "button enable01";
    public string colorKeyHover  = "button hover01";
    public string colorKeyPress  = "button press01";
    public string colorKeySelectL = "button selectL01";
    public string colorKeySelectR = "button selectR01";

    public string labelColorKeyDisable = "dim01";
    public string labelColorKeyEnable = "white";

    [SerializeField] ButtonState _eventState;
    [SerializeField] EnableState _enableState;
    [SerializeField] SelectedState _focusState;

    public bool IgnoreCallback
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
            UpdateShape();
        }
    }
    protected EnableState EnabledState { 
        get { return _enableState; } 
        set 
        { 
            _enableState = value;
            UpdateShape();
        } 
    }
    public SelectedState SelectedState
    {
        get { return _focusState; }
        set
        {
            _focusState = value;
            UpdateShape();
        }
    }
    /// <summary>
    /// True only when the component is enabled and EnabledState is Enabled. Setting it changes only
    /// EnabledState and redraws.
    /// </summary>
    public override bool IsEnabled
    {
        get { return enabled && EnabledState == EnableState.Enabled; }
        set { EnabledState = value ? EnableState.Enabled : EnableState.Disabled; }
    }


    /// <summary>
    /// Holds at most two click positions, oldest first.
    /// </summary>
    Queue<Vector2> _clickQueue = new Queue<Vector2>();

    protected override void OnDisable()
    {
        base.OnDisable();
        // Returns a button disabled mid-hover or mid-press to Idle so it is not left highlighted;
        // the check avoids a redundant redraw.
        if (EventState != ButtonState.Idle)
        {
            EventState = ButtonState.Idle;
        }
    }

    protected override void OnPress(bool pressed)
    {
        KeyFocus();
        base.OnPress(pressed);

        if (pressed)
        {
            // onPressDown and onPressUp fire on every press and release, even while disabled,
            // unlike onClick.
            if (onPressDown != null) onPressDown();
        }
        else
        {
            if (onPressUp != null) onPressUp();
        }
    }

    protected override void OnClick()
    {
        base.OnClick();
        // Ignored clicks also skip the click queue, so they cannot form half of a double click.
        if (!Root3D.IsMultiTouching && IsEnabled && !isLongTooltip)
        {
            _clickQueue.Enqueue(ScreenResolution.LastTouchPosition);

            // A third click drops the oldest, so the queue holds the latest two.
            if (_clickQueue.Count > 2)
            {
                _clickQueue.Dequeue();
            }

            AudioEffect();

            if (onClick != null) onClick();
        }
    }

    protected override void OnDoubleClick()
    {
        base.OnDoubleClick();

        // Both positions are dequeued, so the next double click needs two fresh clicks. With fewer
        // than two queued, nothing happens and the queue is kept.
        if (_clickQueue.Count == 2)
        {
            var first = _clickQueue.Dequeue();
            var second = _clickQueue.Dequeue();
            float distance = Vector2.Distance(first, second);
            
            // Clicks at (100,100) and (106,108) are exactly 10 apart and do not count, because the
            // limit is strict.
            if(distance < 10f)
            {
                if (onDoubleClick != null) onDoubleClick();
            }
        }
    }
    protected virtual void AudioEffect()
    {
        if (audioIndex < 0)
        {
            UIAudioManager.PlaySound(this);
        }
        else
            UIAudioManager.PlaySound(audioIndex);
    }


    protected bool _UseSkinColor
    {
        get
        {
            return !string.IsNullOrEmpty(skinColor);
        }
    }
    protected bool _UseLabelSkinColor
    {
        get
        {
            return !string.IsNullOrEmpty(labelSkinColor);
        }
    }
    public override void Refresh()
    {
        base.Refresh();
        // Adds the label's own ColorController once; the Contains check keeps repeated refreshes
        // from duplicating it.
        if (label != null)
        {
            var labelColorController = label.GetComponent<ColorController>();
            if (labelColorController != null)
            {
                if (!labelColorControllers.Contains(labelColorController))
                {
                    labelColorControllers.Add(labelColorController);
                }
            }
        }
        // Redraws so that a newly added label controller gets the current state color.
        UpdateShape();
    }

    public virtual void UpdateShape()
    {
        // Disabled overrides hover, press and selection for both the background and the labels.
        if (EnabledState == EnableState.Disabled)
        {
            if (colorController != null)
            {
                if (_UseSkinColor)
                    colorController.SetSkinColor(skinColor, 0);
                else
                    colorController.SetColorKey(colorKeyDisable);
            }

            if (labelColorControllers != null)
            {
                if (_UseLabelSkinColor)
                {
                    foreach (var labelColorController in labelColorControllers)
                    {
                        labelColorController.SetSkinColor(labelSkinColor, 0);
                    }
                }
                else
                {
                    foreach (var labelColorController in labelColorControllers)
                    {
                        labelColorController.SetColorKey(labelColorKeyDisable);
                    }
                }
            }
            
        }
        else
        {
            // Enabled path: labels are colored first, then the background. With a label skin,
            // labels follow the same index choice as the background below.
            if (labelColorControllers != null)
            {
                if (_UseLabelSkinColor)
                {
                    if (EventState == ButtonState.MouseOvered)
                    {
                        foreach (var labelColorController in labelColorControllers)
                        {
                            labelColorController.SetSkinColor(labelSkinColor, 2);
                        }
                    }
                    else if (EventState == ButtonState.Pressed)
                    {
                        foreach (var labelColorController in labelColorControllers)
                        {
                            labelColorController.SetSkinColor(labelSkinColor, 3);
                        }
                    }
                    else if (EventState == ButtonState.Idle)
                    {
                        if (SelectedState == SelectedState.Selected1)
                        {
                            foreach (var labelColorController in labelColorControllers)
                            {
                                labelColorController.SetSkinColor(labelSkinColor, 4);
                            }
                        }
                        else if (SelectedState == SelectedState.Selected2)
                        {
                            foreach (var labelColorController in labelColorControllers)
                            {
                                labelColorController.SetSkinColor(labelSkinColor, 5);
                            }
                        }
                        else
                        {
                            foreach (var labelColorController in labelColorControllers)
                            {
                                labelColorController.SetSkinColor(labelSkinColor, 1);
                            }
                        }
                    }
                }
                else
                {
                    // Without a label skin, labels keep labelColorKeyEnable through hover, press
                    // and selection.
                    foreach (var labelColorController in labelColorControllers)
                    {
                        labelColorController.SetColorKey(labelColorKeyEnable);
                    }
                }
                
            }
            if (colorController != null)
            {
                // Hover and press take priority over selection, so a selected button under the
                // pointer shows the hover color. Selection colors appear only while Idle.
                if (EventState == ButtonState.MouseOvered)
                {
                    if (_UseSkinColor)
                    {
                        colorController.SetSkinColor(skinColor, 2);
                    }
                    else
                    {
                        colorController.SetColorKey(colorKeyHover);
                    }
                }
                else if (EventState == ButtonState.Pressed)
                {
                    if (_UseSkinColor)
                    {
                        colorController.SetSkinColor(skinColor, 3);
                    }
                    else
                    {
                        colorController.SetColorKey(colorKeyPress);
                    }
                }
                else if (EventState == ButtonState.Idle)
                {

                    // For example, Idle and Selected2 with skinColor "blue" calls
                    // SetSkinColor("blue", 5); with no skin it uses colorKeySelectR.
                    if (SelectedState == SelectedState.Selected1)
                    {
                        if (_UseSkinColor)
                        {

                            colorController.SetSkinColor(skinColor, 4);
                        }
                        else
                        {
                            colorController.SetColorKey(colorKeySelectL);
                        }
                    }
                    else if (SelectedState == SelectedState.Selected2)
                    {
                        if (_UseSkinColor)
                        {

                            colorController.SetSkinColor(skinColor, 5);
                        }
                        else
                        {
                            colorController.SetColorKey(colorKeySelectR);
                        }
                    }
                    else
                    {

                        // Any selection other than Selected1 or Selected2, such as Deselected,
                        // uses the plain enabled color, index 1.
                        if (_UseSkinColor)
                        {
                            colorController.SetSkinColor(skinColor, 1);
                        }
                        else
                        {
                            colorController.SetColorKey(colorKeyEnable);
                        }
                    }
                }
            }
        }
        
    }
}
