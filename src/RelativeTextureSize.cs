/*
 * Scales each UITexture found under this object in Awake to the size computed by RelativeBase,
 * changing only the stretched axes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RelativeTextureSize : RelativeBase
{
	UITexture[] _uiTextures;
	
	protected override void Awake()
	{
		base.Awake();
		_uiTextures = GetComponentsInChildren<UITexture>();
	}
	
	public override void OnChangeResolution()
	{
		base.OnChangeResolution();
		if(!enabled) return;

		foreach(UITexture tex in _uiTextures)
		{
			_ForeachTexture(tex);
		}
	}
	
	protected void _ForeachTexture(UITexture texture)
	{
		// Unstretched axes keep their current scale, Z is set to 1, and other styles change
		// nothing.
		Vector3 sz = _CalculatedSize;
		if(_style == UIStretch.Style.Horizontal)
		{
			texture.transform.localScale = new Vector3(sz.x, texture.transform.localScale.y, 1);
		}
		
		else if(_style == UIStretch.Style.Vertical)
		{
			texture.transform.localScale = new Vector3(texture.transform.localScale.x, sz.y, 1);
		}
		
		else if(_style == UIStretch.Style.Both)
		{
			texture.transform.localScale = new Vector3(sz.x, sz.y, 1);
		}
	}
}
