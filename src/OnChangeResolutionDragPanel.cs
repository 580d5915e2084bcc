/*
 * After a resolution change, scrolls the required draggable panel by the set scroll value.
 */
using UnityEngine;

[RequireComponent(typeof(UIDraggablePanel))]
public class OnChangeResolutionDragPanel : OnChangeResolutionBase
{
	public float scrollValue = 1000.0f;

	protected override void _Reposition()
	{
		GetComponent<UIDraggablePanel>().Scroll(scrollValue);
	}
}
