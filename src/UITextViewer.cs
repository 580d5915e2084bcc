using UnityEngine;

/// <summary>
/// This module is based on the NGUI's panel, scroll bar, and label.
/// </summary>
[ExecuteInEditMode]
public class UITextViewer : UIControlBase
{
	//--NGUI Objects--//
	public UILabel        label;
	public UIPanel        panel;
	public UIScrollBar    scrollbar;
	
	//--Member Variables--//
	Vector2       _viewSize;		// Size of an display region.
	Vector2       _labelSize;

	float         _min;				// Maximum and minimum of the label's position y.
	float         _max;

	bool          _ignoreCallBacks;		// Whether to ignore call backs of scrollbar or not.

	RealDeltaTime _realDeltaTime;
	bool          _isScrolling;     // Whether to scrolling or not.
	float         _scrollValue;     // The amount of mouse scrolling.
	float         _scrollMount;     // The degree to which the dragging is done by the frame.
	
	public float scrollSpeed = 1;
	//============================================================
	public static UITextViewer FocusedTextViewer { get; protected set; }
	public string Text
	{
		set
		{
			label.text = value;
			Refresh();
		}
		get { return label.text; }
	}
	//============================================================
	protected override void OnAwake ()
	{
		// An existing RealDeltaTime is reused so only one per object is added.
		_realDeltaTime = GetComponent<RealDeltaTime>();
		if (_realDeltaTime == null)
			_realDeltaTime = gameObject.AddComponent<RealDeltaTime>();
		
		// ExecuteInEditMode also runs Awake in the editor, where layout is refreshed only when
		// asked.
		if (Application.isPlaying) Refresh();
	}
	protected override void OnStart ()
	{
	}
	protected override void OnUpdate ()
	{
	}
	protected override void OnLateUpdate ()
	{
		if (!enabled) return;
		
		// Scrolling
		if (_isScrolling)
		{
			float realTimeDelta = _realDeltaTime.UpdateRealTimeDelta();
			
			_scrollMount += _scrollValue;
			_scrollValue = 0;
			// The stop test runs before the spring decay, so one last small step is still applied
			// on the frame scrolling ends.
			if (Mathf.Abs(_scrollMount) < 0.0001f) _isScrolling = false;
			
			// Momentum eases toward zero using unscaled frame time, so scrolling still works while
			// the game is paused.
			_scrollMount = NGUIMath.SpringLerp(_scrollMount, 0, 5, realTimeDelta);
			
			// Example: a momentum of 1 at scrollSpeed 1 lowers the scrollbar value by 0.05. The
			// scrollbar callback then moves the label.
			float diff = -0.05f * _scrollMount * scrollSpeed;
			if (scrollbar != null)
			{			
				float goalScrollbarValue = diff + scrollbar.scrollValue;
				scrollbar.scrollValue = goalScrollbarValue;
			}
		}
	}
	void ScrollCallback (UIScrollBar scrollbar)
	{
		if (_ignoreCallBacks) return;
		
		_ScrollValue(scrollbar.scrollValue);
	}
	protected void _ScrollValue (float scrollValue)
	{
		float goalPos = scrollValue * (_max - _min) + _min;
		_Scroll(goalPos);
	}
	protected void _Scroll (float goalPos)
	{
		goalPos =
			goalPos > _max ? _max :
			goalPos < _min ? _min :
			goalPos;
		
		label.transform.localPosition = new Vector3(
			label.transform.localPosition.x,
			goalPos,
			label.transform.localPosition.z);
	}
	public void Drag (float deltaPos)
	{
		float goalPos = label.transform.localPosition.y + deltaPos;
		_Scroll(goalPos);
		
		// When the text fits the view, _max equals _min and the division would be by zero, so the
		// bar is left alone.
		if (scrollbar != null && _max > _min)
		{
			// The scrollbar is synced to the dragged position. ScrollCallback is muted so it does
			// not reposition the label a second time.
			_ignoreCallBacks = true;
			scrollbar.scrollValue = (goalPos - _min) / (_max - _min);
			_ignoreCallBacks = false;
		}
	}
	public void StopScrolling ()
	{
		_scrollMount = 0;
		_scrollValue = 0;
		_isScrolling = false;
	}
	public void Scroll (float delta)
	{
		_scrollValue = delta;
		_isScrolling = true;
	}
	public override void Refresh ()
	{
		base.Refresh();
		
		if (scrollbar != null)
		{
			// The handler list is cleared before adding so repeated Refresh calls never stack
			// several ScrollCallbacks.
			scrollbar.onChange = null;
			scrollbar.onChange += ScrollCallback;
		}
		
		_viewSize = background.transform.localScale;
		_labelSize = label.relativeSize * label.transform.localScale.y;
		
		panel.clipRange = new Vector4(panel.clipRange.x,
		                              panel.clipRange.y,
		                              _viewSize.x,
		                              _viewSize.y);
		
		label.lineWidth = (int)_viewSize.x;
		
		// The label rests with its top at 0.49 of the view height. Example: view 200 high and
		// label 500 high give _min 98 and _max 398, so the label can scroll 300 units.
		_min = _viewSize.y*0.49f;
		_max = _min + _labelSize.y - _viewSize.y;
		// Text shorter than the view would give _max below _min. Clamping gives a zero range, so
		// the text stays pinned at the top.
		_max = _max < _min ? _min : _max;
		
		if (scrollbar != null)
		{
			// Setting barSize can raise onChange. The flag stops that from moving the label.
			_ignoreCallBacks = true;
			// The bar fraction is view height over text height, e.g. 200/500 = 0.4. An empty label
			// gets a full bar instead of dividing by zero.
			scrollbar.barSize = _labelSize.y > 0 ? _viewSize.y / _labelSize.y : 1;
			// The bar goes back to the top with the label.
			scrollbar.scrollValue = 0;
			_ignoreCallBacks = false;
		}
		
		// Every refresh, including a new Text, jumps back to the top.
		_Scroll(_min);
	}
}

/// <summary>
/// This gives events from NGUI's 'UIEventResponder' to text viewer.
/// </summary>
public class UITextViewerBackground : MonoBehaviour
{
	public UITextViewer textViewer;
	//==============================
	void OnScroll (float delta)           { textViewer.Scroll(delta); }
	
	void OnPress (bool pressed)           { if (pressed) textViewer.StopScrolling(); }			// This module makes the scrolling stop after the click mouse.
	
	/// <summary>
	/// Only vertical drag movement scrolls the text.
	/// </summary>
	void OnDrag (Vector2 dragMount)       { textViewer.Drag(dragMount.y); }
}
