/*
 * After a resolution change, puts the draggable camera back at a set local position and then
 * scrolls it by the set amount.
 */
using UnityEngine;

[RequireComponent(typeof(UIDraggableCamera))]
public class OnChangeResolutionDragCamera : OnChangeResolutionBase
{
	public Vector2 position = Vector2.zero;
	public float scrollValue = 100.0f;

	protected override void _Reposition()
	{
		transform.localPosition = position;
		GetComponent<UIDraggableCamera>().Scroll(scrollValue);
	}
}
