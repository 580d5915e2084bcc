/*
 * Sets a UIGrid's cell width, height or both to a percentage of the screen, then flags the grid to
 * reposition its children.
 */
using UnityEngine;

[RequireComponent(typeof(UIGrid))]
public class RelativeGridSize : RelativeBase
{
	protected UIGrid _Grid
	{
		get
		{
			if(_grid == null)
			{
				_grid = GetComponent<UIGrid>();
				
				// A missing grid is only logged here, and null is returned to the caller.
				if(_grid == null)
				{
					Debug.LogError("UIGrid가 필요합니다.");
				}
			}
			
			return _grid;
		}
	}
	private UIGrid _grid = null;
	
	public override void OnChangeResolution()
	{
		base.OnChangeResolution();
		
		if(!enabled)
		{
			return;
		}
		
		Vector3 resizeValue = _CalculatedSize;
		
		// Example: percent x 0.1 on a 1280-wide screen gives a cell width of 128. Any other style
		// leaves the cells as they are, but the grid still repositions.
		switch(_style)
		{
		case UIStretch.Style.Horizontal:
			_Grid.cellWidth = resizeValue.x;
			break;
		case UIStretch.Style.Vertical:
			_Grid.cellHeight = resizeValue.y;
			break;
		case UIStretch.Style.Both:
			_Grid.cellWidth = resizeValue.x;
			_Grid.cellHeight = resizeValue.y;
			break;
		};
		
		_Grid.repositionNow = true;
	}
//------------------------------------------------------
// Constructor
//------------------------------------------------------
	public RelativeGridSize()
	{
	}
}
