using System;
using UnityEngine;

/// <summary>
/// Button with a checked state shown as its first selection state. A click flips the state,
/// unless an onClick handler is set: such a handler reads the state from before the click and sets
/// it itself.
/// </summary>
public class UIToggleButton : UIStateButton
{
    public Action<bool> onCheck;

    [SerializeField]
    bool _isChecked;

    /// <summary>
    /// Every assignment raises onCheck, even with an unchanged value, unless IgnoreCallback is set.
    /// </summary>
    public bool IsChecked
    {
        get { return _isChecked; }
        set
        {
            _isChecked = value;
            SelectedState = value ? SelectedState.Selected1 : SelectedState.Deselected;

            if (!IgnoreCallback && onCheck != null)
                onCheck(value);
        }
    }

    protected override void OnClick()
    {
        if (onClick == null && IsEnabled && !isLongTooltip && !Root3D.IsMultiTouching)
            IsChecked = !IsChecked;

        base.OnClick();
    }
}
