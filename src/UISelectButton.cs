/*
 * Toggles selection on click: releasing the left button toggles Selected1, releasing the right
 * toggles Selected2, and either switches straight over from the other. onSelect then receives the
 * resulting state.
 */
using System;
using UnityEngine;

public class UISelectButton : UICommonButton
{
    public Action<SelectedState> onSelect;

    protected override void OnClick()
    {
        base.OnClick();

        // Clicks the base class ignores (during a pinch, disabled, long tooltip) select nothing.
        if (Root3D.IsMultiTouching || !IsEnabled || isLongTooltip) return;

        if (Input.GetMouseButtonUp(0))
        {
            if (SelectedState == SelectedState.Selected1)
            {
                SelectedState = SelectedState.Deselected;
            }
            else
            {
                SelectedState = SelectedState.Selected1;
            }
        }
        else if (Input.GetMouseButtonUp(1))
        {
            if (SelectedState == SelectedState.Selected2)
            {
                SelectedState = SelectedState.Deselected;
            }
            else
            {
                SelectedState = SelectedState.Selected2;
            }
        }



        // Called even when neither button was released this frame, with the state unchanged.
        if (onSelect != null) onSelect(SelectedState);
    }

    /// <summary>
    /// This empty override keeps hover from changing EventState, so hover colors never show.
    /// </summary>
    protected override void OnHover(bool hovered)
    {
    }
}
