using UnityEngine;
using System.Collections;

/// <summary>
/// Resizes a panel's clip from the screen percentage and moves the panel to transformPoint's local
/// position.
/// </summary>
[ExecuteInEditMode]
public class RelativeDeltaClipSize : RelativeBase
{
	public Transform transformPoint;
	public bool autoUpdate = false;

	private UIPanel _panel;

	protected UIPanel _Panel {
		get {
			if (_panel == null) {
				_panel = GetComponent<UIPanel> ();
			}
			
			return _panel;
		}
	}

	protected override void Awake()
	{
		base.Awake ();
	}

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

	public override void OnChangeResolution ()
	{
		base.OnChangeResolution ();
		
		if(!enabled)
		{
			return;
		}

		// Throws when transformPoint is unset; the panel keeps its own z.
		Vector3 autoUpdatePos = new Vector3(transformPoint.localPosition.x, transformPoint.localPosition.y, transform.localPosition.z);

		Vector4 originClipRange = _Panel.clipRange;
		Vector2 resizeValue = _CalculatedSize;

		// The double negation gives a centre of half width and negative half height: 400 by 300
		// gives 200, -150.
		Vector2 originCenterValue = -new Vector3(resizeValue.x * -0.5f, resizeValue.y * 0.5f, 0);
		
		if(_style == UIStretch.Style.Horizontal)
		{
			_Panel.clipRange = new Vector4(originCenterValue.x, originClipRange.y, resizeValue.x, originClipRange.w);
		}
		else if(_style == UIStretch.Style.Vertical)
		{
			_Panel.clipRange = new Vector4(originClipRange.x, originCenterValue.y, originClipRange.z, resizeValue.y);
		}
		else if(_style == UIStretch.Style.Both)
		{
			_Panel.clipRange = new Vector4(originCenterValue.x, originCenterValue.y, resizeValue.x, resizeValue.y);
		}
		
		StartCoroutine(_LateUpdatePosition(autoUpdatePos));
	}

	
	/// <summary>
	/// 끝 프레임까지 시간을 기다려줍니다.
	/// </summary>
	private IEnumerator _LateUpdatePosition(Vector3 position)
	{
		// The move waits until the end of the frame, after the clip change, and takes
		// transformPoint's local x and y with the panel's own z.
		yield return new WaitForEndOfFrame();
		transform.localPosition = position;
	}
}
