/*
 * Fits an NGUI label to the size computed by RelativeBase and shows a separate "..." label beside
 * it when the processed text length differs from the raw text length. OnChangeResolution sets line
 * width and/or line count from that size, then UpdateEllipsis creates, places or destroys the
 * sibling mark label. With autoUpdateEllipsis on, Update reruns UpdateEllipsis whenever the raw
 * text length changes.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UILabel))]
public class RelativeLabelSize : RelativeBase
{
	const string mark = "...";
	public bool autoUpdateEllipsis = false;

	[SerializeField]
	UILabel _ellipsis;
	private UILabel _label;
	private int _prevRealLength;
	
	protected override void Awake()
	{
		base.Awake();
		_label = GetComponent<UILabel>();
	}

	protected override void Update()
	{
		base.Update();
		if(autoUpdateEllipsis && _prevRealLength != _label.text.Length)
			UpdateEllipsis();
	}
	
	
	public override void OnChangeResolution()
	{
		base.OnChangeResolution();
		if(!enabled) return;
		
		Vector2 sz = _CalculatedSize;

		if(_style == UIStretch.Style.Horizontal)
			_label.lineWidth = (int)sz.x;

		else if(_style == UIStretch.Style.Vertical)
			_label.maxLineCount = (int)(sz.y / _label.transform.localScale.x);

		else if(_style == UIStretch.Style.Both)
		{
			// Line count is height divided by the label's X scale, e.g. height 60 at scale 20
			// gives 3 lines; the int cast drops any fraction.
			_label.lineWidth = (int)sz.x;
			_label.maxLineCount = (int)(sz.y / _label.transform.localScale.x);
		}

		UpdateEllipsis();
	}


	void OnDestroy()
	{
		if(_ellipsis != null)
		{
			if(Application.isEditor && !Application.isPlaying)
				_ellipsis.gameObject.AddComponent<SelfDestruction>();
			else
				Destroy(_ellipsis.gameObject);
		}
	}

	public void UpdateEllipsis()
	{
		var len_r = _label.text.Length;
		var len_p = _label.processedText.Length;
		
		_prevRealLength = len_r;
		
		if(len_r != len_p)
		{
			if(_ellipsis == null)
			{
				// The mark becomes a sibling under the label's parent, so the label needs a parent
				// here.
				_ellipsis = NGUITools.AddWidget<UILabel>(transform.parent.gameObject);
				_ellipsis.font = _label.font;
				_ellipsis.name = "ellipsis";
			}
			
			_ellipsis.text = string.Empty;
			// Puts maxLineCount - 1 newlines before the mark so it lands on the last line, e.g. 3
			// lines give two newlines then "...".
			for(int i = 0; i < _label.maxLineCount - 1; i++)
			{
				_ellipsis.text += "\n";
			}
			_ellipsis.text += mark;
			
			_ellipsis.color = _label.color;
			_ellipsis.effectColor = _label.effectColor;
			_ellipsis.effectDistance = _label.effectDistance;
			_ellipsis.effectStyle = _label.effectStyle;
			
			var ellipsisT = _ellipsis.transform;
			var labelT = transform;
			ellipsisT.parent = labelT.parent;
			ellipsisT.localScale = labelT.localScale;
			// Left pivots place the mark one line width to the right, centred pivots half a width,
			// and right pivots at the label's own position.
			switch(_label.pivot)
			{
			case UIWidget.Pivot.TopLeft:
			case UIWidget.Pivot.Left:
			case UIWidget.Pivot.BottomLeft:
				ellipsisT.localPosition = labelT.localPosition + Vector3.right * _label.lineWidth;
				break;
			case UIWidget.Pivot.Top:
			case UIWidget.Pivot.Center:
			case UIWidget.Pivot.Bottom:
				ellipsisT.localPosition = labelT.localPosition + Vector3.right * _label.lineWidth * 0.5f;
				break;
			case UIWidget.Pivot.TopRight:
			case UIWidget.Pivot.Right:
			case UIWidget.Pivot.BottomRight:
				ellipsisT.localPosition = labelT.localPosition;
				break;
			}
			
			// The mark keeps the label's vertical alignment but always anchors on its left edge.
			switch(_label.pivot)
			{
			case UIWidget.Pivot.TopLeft:
			case UIWidget.Pivot.Top:
			case UIWidget.Pivot.TopRight:
				_ellipsis.pivot = UIWidget.Pivot.TopLeft;
				break;
				
			case UIWidget.Pivot.Left:
			case UIWidget.Pivot.Center:
			case UIWidget.Pivot.Right:
				_ellipsis.pivot = UIWidget.Pivot.Left;
				break;
				
			case UIWidget.Pivot.BottomLeft:
			case UIWidget.Pivot.Bottom:
			case UIWidget.Pivot.BottomRight:
				_ellipsis.pivot = UIWidget.Pivot.BottomLeft;
				break;
			}
		}
		else
		{
			if(_ellipsis != null)
			{
				DestroyImmediate(_ellipsis.gameObject);
				_ellipsis = null;
			}
		}
	}
}
