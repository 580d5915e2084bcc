/*
 * On resolution change, sets the panel's clip height to _ratio times its clip width, keeping
 * centre and width; e.g. ratio 0.5 and width 800 give height 400.
 */
using UnityEngine;

[ExecuteInEditMode]
public class YClipSizeRatio : RatioBase
{
	UIPanel _panel;
	protected UIPanel _Panel
	{
		get
		{
			if( _panel == null )
				_panel = GetComponent<UIPanel>();
			return _panel;
		}
	}
	
	public override void OnChangeResolution()
	{
		base.OnChangeResolution();
		if(!enabled) return;
		
		// 原点(0, 0)から 右端: 1、下端: _ratio の 向き付きの直線のベクトル
		_Panel.clipRange = new Vector4(_Panel.clipRange.x, _Panel.clipRange.y, _Panel.clipRange.z, _ratio * _Panel.clipRange.z);
	}
}
