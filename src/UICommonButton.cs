/*
 * Drives EventState from hover and press so that UIStateButton redraws. Releasing sets Idle even
 * if the pointer is still over the button, until the next hover message arrives.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UICommonButton : UIStateButton
{
    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnClick()
    {
        base.OnClick();
    }

    protected override void OnHover(bool hovered)
    {
        // Base handling runs before the state change, so its press callbacks fire first.
        base.OnHover(hovered);

        if (hovered)
        {
            EventState = ButtonState.MouseOvered;
        }
        else
        {
            EventState = ButtonState.Idle;
        }
    }

    protected override void OnPress(bool pressed)
    {
        base.OnPress(pressed);

        if (pressed)
        {
            EventState = ButtonState.Pressed;
        }
        else
        {
            EventState = ButtonState.Idle;
        }
    }

}
