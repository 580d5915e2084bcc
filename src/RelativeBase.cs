/*
 * Base for components that size or place things by a percentage of the current screen. Each Update
 * polls the serialized percent and style, and a change sets _doUpdate. When the flag is set,
 * Update calls OnChangeResolution, which subclasses override to apply the new size. The base
 * version stores the shared change time and clears the flag. OnEnable reruns the layout only when
 * the shared time differs from the one last stored here.
 */
using UnityEngine;

[ExecuteInEditMode]
public abstract class RelativeBase : MonoBehaviour
{
	[SerializeField]
	protected UIStretch.Style _style;
	
	[SerializeField]
	private Vector2 _percentValue = SybeVel.Const.NAN_VECTOR2;
	
	[SerializeField]
	protected bool _doUpdate = false;
	
	private Vector2 _prevPercentValue = SybeVel.Const.NAN_VECTOR2;



	
	protected Camera _UiCamera
	{
		get
		{
			if(_uiCamera == null)
			{
				_uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
			}

			return _uiCamera;
		}
	}
	private Camera _uiCamera = null;

	private UIStretch.Style _prevStyle;

	protected Vector3 _CalculatedSize
	{
		get
		{
			Vector2 curScreen = SybeVel.Const.ScreenSize;
			// Each axis is scaled by the screen, and z is always 1; for example, percent (0.5,
			// 0.25) on a 1280x720 screen gives (640, 180, 1).
			Vector3 resizeValue = new Vector3(_percentValue.x * curScreen.x, _percentValue.y * curScreen.y, 1);

			return resizeValue;
		}
	}

	
	private float _changingResolutionTime = -1;
    
	protected virtual void Awake()
	{
	}
	
	// Use this for initialization
	protected virtual void Start()
	{
	}
	
	// Update is called once per frame
	protected virtual void Update()
	{
		if(!enabled)
		{
			return;
		}
		
		_PollPercentValue();

		if(_doUpdate)
		{
            OnChangeResolution();
		}
	}
                                                                           
	protected void OnEnable()
	{
		// The stored time starts at -1, so the first enable always lays out; after that, only a
		// change recorded elsewhere triggers a new layout.
		if (SybeVel.Const.changingResolutionTime != _changingResolutionTime)
		{
			OnChangeResolution();
		}
	}
	
	private void _PollPercentValue()
	{
		if(SybeVel.Math.IsNanVector2(_percentValue))
		{
			return;
		}
		
		// The first poll after a percent is set copies it into the previous value, so it does not
		// count as a change.
		if (SybeVel.Math.IsNanVector2(_prevPercentValue))
		{
			_prevPercentValue = _percentValue;
		}

		// A percent change is handled first; when both change in the same frame, the style change
		// is caught on the next poll.
		if(_percentValue != _prevPercentValue)
		{
			_prevPercentValue = _percentValue;
			_doUpdate = true;
		}	
		else if(_style != _prevStyle)
		{
			_prevStyle = _style;
			_doUpdate = true;
		}
	}
	
	public void SetPercentValue(Vector2 value)
	{
		_percentValue = value;
	}

	public virtual void OnChangeResolution()
	{
		if(!enabled)
		{
			return;
		}
		
		// Subclasses call this base first and then check enabled again, because a disabled
		// component returns here without clearing the flag.
		_changingResolutionTime = SybeVel.Const.changingResolutionTime;
        
		_doUpdate = false;
	}
}
