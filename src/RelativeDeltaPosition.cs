/*
 * Places the object at an offset from transformPoint equal to a percentage of the screen, measured
 * in transformPoint's space, on the axes that _style picks. When autoUpdate is set, it reapplies
 * this every frame in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RelativeDeltaPosition : RelativeBase
{
	public Transform transformPoint;
	public bool autoUpdate = false;

	protected override void Update()
	{
		base.Update();


		if(autoUpdate)
		{
			if(enabled && Application.isPlaying)
			{
				OnChangeResolution();
			}
		}
	}

	public override void OnChangeResolution()
	{
		base.OnChangeResolution();
		if(!enabled)
		{
			return;
		}

		// Without a reference point there is nothing to measure from, so the method warns and
		// leaves the position unchanged.
		if(transformPoint == null)
		{
			Debug.LogWarning("기준점(transformPoint)을 지정해주세요.");
			return;
		}

		Vector3 resizeValue = _CalculatedSize;
		// The screen-based offset is taken as local to transformPoint and turned into a world
		// point; for example, (0.5, 0.25) on 1280x720 gives the point (640, 180) in
		// transformPoint's space.
		Vector3 targetPos = transformPoint.TransformPoint(resizeValue.x, resizeValue.y, 0);

		Vector3 originPos = transform.localPosition;

		if(_style == UIStretch.Style.Horizontal)
		{
			// Only the world x is set, and then the local y and z are restored, so the axes that
			// were not chosen stay exactly as they were.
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
