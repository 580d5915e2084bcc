/*
 * Sets local x to _ratio times local y, keeping y and z; for example, a ratio of 2 and y of 50
 * give x of 100.
 */
using UnityEngine;

[ExecuteInEditMode]
public class XPositionRatio : RatioBase
{
	public override void OnChangeResolution()
	{
		base.OnChangeResolution();
		
		if(!enabled)
		{
			return;
		}

		transform.localPosition = new Vector3(_ratio * transform.localPosition.y, transform.localPosition.y, transform.localPosition.z);
	}
}
