/*
 * After the base class's resolution handling, adds a widget collider to the object, but only while
 * enabled.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RelativeButtonSize : RelativeSpriteSize
{
	public override void OnChangeResolution()
	{
		base.OnChangeResolution();
		
		if(!enabled)
		{
			return;
		}
		NGUITools.AddWidgetCollider(gameObject);
	}
}
