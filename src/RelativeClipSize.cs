/*
 * Resizes a UIPanel's clip range to a percentage of the screen on the axes that _style picks. When
 * the object also has a UITable and a UIDraggablePanel, each chosen axis gets the new size and a
 * center at half that size, right in x and down in y, and then the drag panel resets its position.
 * Otherwise only the size changes, and the horizontal pivot sets the clip's x center. Update also
 * watches the pivot, so changing it reruns the layout.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RelativeClipSize : RelativeBase
{
	/// <summary>
	/// None leaves the clip's x center as it is; the other values move it in the pivot switch
	/// below.
	/// </summary>
	public enum PivotHorizental
	{
		None = -1,
		Center = 0,
		Left,
		Right,
	};

	[SerializeField]
	protected UIPanel _panel;

	protected UIPanel _Panel {
		get {
			if (_panel == null) {
				_panel = GetComponent<UIPanel> ();
			}
			
			return _panel;
		}
	}
	private UIDraggablePanel _dragPanel;
	protected UIDraggablePanel _DragPanel {
		get {
			if (_dragPanel == null) {
				_dragPanel = GetComponent<UIDraggablePanel> ();
			}
			
			return _dragPanel;
		}
	}
	private UITable _table;
	protected UITable _Table {
		get {
			if (_table == null) {
				_table = GetComponent<UITable> ();
			}
			
			return _table;
		}
	}

	protected override void Awake() {
		base.Awake ();
		
	}
	
	// Update is called once per frame
	protected override void Update() {
		base.Update ();

		// base.Update has already run this frame, so a pivot change set here is applied on the
		// next frame's Update.
		if (_pivotHorizental != _prevPivotHorizental) {
			_prevPivotHorizental = _pivotHorizental;
			_doUpdate = true;
		}
	}

	[SerializeField]
	protected PivotHorizental _pivotHorizental;
	private PivotHorizental _prevPivotHorizental;

	public override void OnChangeResolution ()
	{
		base.OnChangeResolution ();
		
		if(!enabled)
		{
			return;
		}

		Vector4 originClipRange = _Panel.clipRange;
		Vector2 resizeValue = _CalculatedSize;

		// Both lookups retry GetComponent on every call while they return null.
		if (_Table != null && _DragPanel != null)
		{
			// Example: a resize of (800, 600) gives a center of (400, -300), so Both yields the
			// clip (400, -300, 800, 600).
			Vector2 originCenterValue = new Vector2(resizeValue.x * 0.5f, resizeValue.y * -0.5f);
			if (_style == UIStretch.Style.Horizontal)
			{
				_Panel.clipRange = new Vector4(originCenterValue.x, originClipRange.y, resizeValue.x, originClipRange.w);
			}
			else if (_style == UIStretch.Style.Vertical)
			{
				_Panel.clipRange = new Vector4(originClipRange.x, originCenterValue.y, originClipRange.z, resizeValue.y);
			}
			else if (_style == UIStretch.Style.Both)
			{
				_Panel.clipRange = new Vector4(originCenterValue.x, originCenterValue.y, resizeValue.x, resizeValue.y);
			}

			_DragPanel.ResetPosition();
		}
		else
		{
			// A style other than the three below keeps the clip's size.
			Vector4 clip = originClipRange;

			if(_style == UIStretch.Style.Horizontal)
			{
				clip = new Vector4(originClipRange.x, originClipRange.y, resizeValue.x, originClipRange.w);
			}
			else if(_style == UIStretch.Style.Vertical)
			{
				clip = new Vector4(originClipRange.x, originClipRange.y, originClipRange.z, resizeValue.y);
			}
			else if(_style == UIStretch.Style.Both)
			{
				clip = new Vector4(originClipRange.x, originClipRange.y, resizeValue.x, resizeValue.y);
			}

			// With a width of 800, Left sets the x center to 400, Right to -400 and Center to 0; y
			// and the size stay unchanged.
			switch(_pivotHorizental)
			{
			case PivotHorizental.Center:
				clip = new Vector4(0, clip.y, clip.z, clip.w);
				break;
			case PivotHorizental.Left:
				clip = new Vector4(resizeValue.x * 0.5f, clip.y, clip.z, clip.w);
				break;
			case PivotHorizental.Right:
				clip = new Vector4(resizeValue.x * -0.5f, clip.y, clip.z, clip.w);
				break;
			default:
				break;
			}

			_Panel.clipRange = clip;
		}
	}
}
