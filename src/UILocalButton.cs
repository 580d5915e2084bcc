/*
 * Handles its own hover, press, click, drag and scroll through the UICommonButton base, then
 * relays each event to rootButton with SendMessage, so input on this object also reaches another
 * button. ignoreCallback stops every relay, and eventMask selects which kinds of event are
 * relayed.
 */
using UnityEngine;

public class UILocalButton : UICommonButton
{
	#region PUBLIC

	/// <summary>
	/// When true, events are still handled locally but never reach rootButton.
	/// </summary>
	public bool ignoreCallback;
	public UIButtonBase rootButton;
	public EventMask eventMask = EventMask.All;

	#endregion

	#region PUBLIC
	
	#endregion

	#region USER_METHOD

	protected override void OnHover (bool hovered)
	{
		base.OnHover(hovered);
		
		if(ignoreCallback == true)
		{
			return;
		}
		
		if((eventMask & EventMask.Hover) == EventMask.Hover)
		{
			// DontRequireReceiver keeps a root with no matching method from raising an error.
			rootButton.SendMessage("OnHover", hovered, SendMessageOptions.DontRequireReceiver);
		}
	}

	protected override void OnPress(bool pressed)
	{
		base.OnPress(pressed);

		if(ignoreCallback == true)
		{
			return;
		}
		
		if((eventMask & EventMask.Press) == EventMask.Press)
		{
			rootButton.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
		}
	}

	protected override void OnClick()
	{
		base.OnClick();
			
		if(ignoreCallback == true)
		{
			return;
		}
		
		if((eventMask & EventMask.Press) == EventMask.Press)
		{
			// Click relays are gated by the Press bit of eventMask, so clearing Press also stops
			// click forwarding.
			rootButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}
	
    protected override void OnDrag(Vector2 dragMount)
    {
		base.OnDrag(dragMount);

		if(ignoreCallback == true)
		{
			return;
		}

		if((eventMask & EventMask.Drag) == EventMask.Drag)
		{
			rootButton.SendMessage("OnDrag", dragMount, SendMessageOptions.DontRequireReceiver);
		}
    }

	protected override void OnScroll(float mount)
	{
		base.OnScroll(mount);
		
		if(ignoreCallback == true)
		{
			return;
		}
		
		if((eventMask & EventMask.Scroll) == EventMask.Scroll)
		{
			rootButton.SendMessage("OnScroll", mount, SendMessageOptions.DontRequireReceiver);
		}
	}
	#endregion
}
