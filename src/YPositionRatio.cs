/*
 * Sets local y to _ratio times local x, keeping x and z; for example, a ratio of 0.5 and x of 200
 * give y of 100.
 */
using UnityEngine;

[ExecuteInEditMode]
public class YPositionRatio : RatioBase
{

	public override void OnChangeResolution ()
	{
		base.OnChangeResolution ();

		if (!enabled)
		{
			return;
		}

		transform.localPosition = new Vector3(transform.localPosition.x, _ratio * transform.localPosition.x, transform.localPosition.z);
	}
}
