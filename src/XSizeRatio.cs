/*
 * Sets local X scale to _ratio times local Y scale, e.g. ratio 2 and Y 50 give X 100.
 */
using UnityEngine;

[ExecuteInEditMode]
public class XSizeRatio : RatioBase
{
	public override void OnChangeResolution()
	{
		base.OnChangeResolution();
		if(!enabled) return;
		
		transform.localScale = new Vector3( _ratio * transform.localScale.y,  transform.localScale.y, transform.localScale.z);
	}
}
