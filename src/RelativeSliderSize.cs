/*
 * Resizes a slider and its sprites to the size computed by RelativeBase, then rebuilds its
 * collider at the end of the frame. The stretched axes come from that size and the others keep the
 * slider's current full size; background, foreground and thumb scale from the result.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UISlider))]
[ExecuteInEditMode]
public class RelativeSliderSize : RelativeBase
{
	public UISprite background;
	public UISprite foreground;
	public UISprite thumb;
	public int backgroundPerThumbSize = 10;
	public float foregroundOffset = 0.98f;
	
	UISlider _slider;
	
	protected override void Awake()
	{
		base.Awake();
		_slider = GetComponent<UISlider>();
	}
	

	public override void OnChangeResolution()
	{
		base.OnChangeResolution();
		if(!enabled) return;
		
		// Styles other than the three below leave the size at (1, 1).
		Vector2 sz = Vector2.one;
		
		if(_style == UIStretch.Style.Horizontal)
			sz = new Vector2(_CalculatedSize.x, _slider.fullSize.y);
		
		else if(_style == UIStretch.Style.Vertical)
			sz = new Vector2(_slider.fullSize.x, _CalculatedSize.y);
		
		else if(_style == UIStretch.Style.Both)
			sz = _CalculatedSize;
		
		_slider.fullSize = sz;
		if (background)	background.transform.localScale = sz;
		
		if (foreground)
		{
			if (_slider.direction == UISlider.Direction.Horizontal)
			{
				// The foreground is thinned across the bar, e.g. height 20 with offset 0.98 gives
				// 19.6.
				foreground.transform.localScale = new Vector3(sz.x, sz.y * foregroundOffset, 1.0f);
			}
			else if (_slider.direction == UISlider.Direction.Vertical)
			{
				foreground.transform.localScale = new Vector3(sz.x * foregroundOffset, sz.y, 1.0f);
			}
		}
		
		// A non-positive divisor skips the thumb; e.g. a 200-wide bar with 10 gives a 20-wide
		// thumb.
		if (thumb && backgroundPerThumbSize > 0)
		{
			if (_slider.direction == UISlider.Direction.Horizontal)
			{
				thumb.transform.localScale = new Vector3(sz.x / backgroundPerThumbSize, sz.y, 1.0f);
			}
			else if (_slider.direction == UISlider.Direction.Vertical)
			{
				thumb.transform.localScale = new Vector3(sz.x, sz.y / backgroundPerThumbSize, 1.0f);
			}
		}
		
		StartCoroutine(_LateUpdateSlider());
	}
	
	IEnumerator _LateUpdateSlider()
	{
		yield return new WaitForEndOfFrame();
		
		BoxCollider collider = NGUITools.AddWidgetCollider(gameObject);
		// The collider size is read from the background, or from the slider's size without one.
		collider.size = background ? background.transform.localScale : (Vector3)_slider.fullSize;
		
		if (_slider.direction == UISlider.Direction.Horizontal)
		{
			// Centring at half the length makes the box span from 0 to the full length along the
			// slider's axis.
			collider.center = new Vector3(collider.size.x * 0.5f, 0, 0);
		}
		else if (_slider.direction == UISlider.Direction.Vertical)
		{
			collider.center = new Vector3(0, collider.size.y * 0.5f, 0);
		}		
		
		_slider.ForceUpdate();
	}
}
