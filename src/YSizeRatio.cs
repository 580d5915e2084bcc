/*
 * Sets local Y scale to _ratio times local X scale, e.g. ratio 0.5 and X 80 give Y 40.
 */
using UnityEngine;

[ExecuteInEditMode]
public class YSizeRatio : RatioBase
{	
	public override void OnChangeResolution()
	{
		base.OnChangeResolution();
		if(!enabled) return;

		transform.localScale = new Vector3(transform.localScale.x,  _ratio * transform.localScale.x, transform.localScale.z);
	}
}
