/*
 * Scales each UISprite found under this object in Awake to the size computed by RelativeBase along
 * the stretched axes, and optionally adds a widget collider.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RelativeSpriteSize : RelativeBase
{
	[SerializeField] protected bool _updateCollider;
	protected bool _prevUpdateCollider;

	protected UISprite[] _sprites;

	protected override void Awake()
	{
		base.Awake();
		// Includes this object's own sprite; sprites added later are not picked up.
		_sprites = GetComponentsInChildren<UISprite>();
	}

	protected override void Update()
	{
		base.Update();
		// Changing _updateCollider forces one rerun of OnChangeResolution.
		if(_updateCollider != _prevUpdateCollider)
		{
			_prevUpdateCollider = _updateCollider;
			_doUpdate = true;
		}
	}
	
	
	public override void OnChangeResolution()
	{
		base.OnChangeResolution();
		if(!enabled) return;

		foreach(UISprite sp in _sprites)
		{
			_ForeachSprite(sp);
		}

		if(_updateCollider)
			NGUITools.AddWidgetCollider(gameObject);
	}

	void _ForeachSprite(UISprite sprite)
	{
		// Unstretched axes keep their scale and Z is set to 1.
		Vector3 sz = _CalculatedSize;
		if(_style == UIStretch.Style.Horizontal)
		{
			sprite.transform.localScale = new Vector3(sz.x, sprite.transform.localScale.y, 1);
		}
		
		else if(_style == UIStretch.Style.Vertical)
		{
			sprite.transform.localScale = new Vector3(sprite.transform.localScale.x, sz.y, 1);
		}
		
		else if(_style == UIStretch.Style.Both)
		{
			sprite.transform.localScale = new Vector3(sz.x, sz.y, 1);
		}
	}
}
