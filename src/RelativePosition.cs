/*
 * Places the object at an offset from a UIAnchor, equal to a percentage of the screen and measured
 * in the anchor's space, on the axes that _style picks. The anchor is the serialized one if set;
 * otherwise it is looked up on the parent and then the grandparent.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RelativePosition : RelativeBase
{
//--------------------------------------------------------------
// Protected
//--------------------------------------------------------------
	protected UIAnchor _Anchor
	{
		get
		{
			if(_anchor == null)
			{
				// With no serialized anchor, a parent is required, and a grandparent is too when
				// the parent has none. The result is cached only once found.
				_anchor = transform.parent.GetComponent<UIAnchor>();

				if(_anchor == null)
				{
					_anchor = transform.parent.parent.GetComponent<UIAnchor>();
				}
			}
			
			return _anchor;
		}
	}

	[SerializeField]
	protected UIAnchor _anchor;

	public override void OnChangeResolution()
	{
		base.OnChangeResolution();
		if(!enabled)
		{
			return;
		}

		Vector3 resizeValue = _CalculatedSize;
		// The offset is local to the anchor; for example, (0.5, 0.25) on 1280x720 becomes the
		// world position of the anchor-space point (640, 180).
		Vector3 targetPos = _Anchor.transform.TransformPoint(resizeValue.x, resizeValue.y, 0);

		Vector3 originPos = transform.localPosition;

		// Each branch sets only the chosen world axes and then restores the local values of the
		// other axes, so they do not drift under the parent's transform.
		if(_style == UIStretch.Style.Horizontal)
		{
			transform.position = new Vector3(targetPos.x, transform.position.y, transform.position.z);
			transform.localPosition = new Vector3(transform.localPosition.x, originPos.y, originPos.z);
		}
		else if(_style == UIStretch.Style.Vertical)
		{
			transform.position = new Vector3(transform.position.x, targetPos.y, transform.position.z);
			transform.localPosition = new Vector3(originPos.x, transform.localPosition.y, originPos.z);
		}
		else if(_style == UIStretch.Style.Both)
		{
			transform.position = new Vector3(targetPos.x, targetPos.y, transform.position.z);
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, originPos.z);
		}
	}
}
