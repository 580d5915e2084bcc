/*
 * A list control that places items along one axis and scrolls them by dragging, by scroll input or
 * through an attached scrollbar, all converted into a fractional focus index. Drag and scroll
 * offsets decay each frame by spring interpolation, which gives momentum after release.
 * FocusByFloatIndex clamps that index, moves the items root, syncs the scrollbar and marks a
 * window of items to activate; the next OnLateUpdate shows those items and hides the rest. Items
 * also carry column data for binding, bulk reads and writes, sorting and paste.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Also runs in the editor, outside play mode.
/// </summary>
[ExecuteInEditMode()]
public class UIMonitoringList : UIItemsRootControl
{
	public System.Action<int> onScrollbar;

	protected override void OnStart()
	{
		if(scrollbar != null) 
		{
			RefreshScrollbar();

			scrollbar.onChange = _Scroll;
		}
	}

	protected override void OnLateUpdate()
	{
		// onUpdateFrame fires once per request, on the late update after IsUpdateFrame is set.
		if(IsUpdateFrame) 
		{
			IsUpdateFrame = false;

			if(onUpdateFrame != null) onUpdateFrame();
		}
		
		if(enabled == false) return;
	
		float realTimeDelta = _realDeltaTime.UpdateRealTimeDelta();
		
		if(_isDragging)
		{
			// A drag ends when the pointer leaves this list or both mouse buttons are up.
			if (UIItemsRootBase.HoveredRoot != this || (!GUIMainBase.IsPressMouseLeft && !GUIMainBase.IsPressMouseRight)) 
			{
				_isDragging = false;
			}
		}
		
		if(useDragdropOrScroll == false)
		{
			if(_isDragging) 
			{
				float delta = 0;
				switch(direction)
				{
					// The horizontal delta is inverted so that dragging left advances the list;
					// dragging up advances a vertical list.
					case Direction.Horizontal: delta = -UICamera.lastTouchPosition.x + _downScreenPosition.x; break;
					case Direction.Vertical: delta = +UICamera.lastTouchPosition.y - _downScreenPosition.y; break;
				}
				
				// Converts pixels into item units: a 60 px drag with 2 columns, a 40 gap and
				// HeightScale 1 gives 60·2/40 = 3 items.
				delta = delta * columsCount / (_ItemGapsize * ScreenResolution.HeightScale);
				_downScreenPosition = UICamera.lastTouchPosition;
				
				if(delta != 0) 
				{
					_FocusByDeltaFloatIndexForThis(delta, true);
					_accumulationDragDelta += delta;
				}
			}
			else
			{
				// 스프링
				if(Mathf.Abs(_accumulationDragDelta) < 0.0001f) _isDragging = false;

				_FocusByDeltaFloatIndexForThis(_accumulationDragDelta);
			}
			
			// The accumulated drag decays toward zero with strength 20. While not dragging, the
			// remainder keeps moving the focus.
			_accumulationDragDelta = NGUIMath.SpringLerp(_accumulationDragDelta, 0, 20, realTimeDelta);
		}	
		
		if(IsScrolling)
		{			
			// Each frame's scroll input, scaled by -5·scrollSpeed, is added to _scrollMount and
			// then consumed; scrolling stops once the amount drops below 0.0001.
			_scrollMount += -5 * _scrollValue * scrollSpeed;
			_scrollValue = 0;
			if(Mathf.Abs(_scrollMount) < 0.0001f) IsScrolling = false;

			_FocusByDeltaFloatIndexForThis(_scrollMount, IsScrolling);
		}
		
		// Scroll momentum decays with the weaker strength 10, so it glides longer than drag
		// momentum.
		_scrollMount = NGUIMath.SpringLerp(_scrollMount, 0, 10, realTimeDelta);

		if(_refreshActive)
		{
			_refreshActive = false;

			foreach(var item in items)
			{
			    // Items being dragged stay active even outside the visible window.
			    if(_dragItems.Contains(item) || IsViewArea(item.ItemID, _activeStart, _activeLast))
			    {
			        if(!item.Active) item.SetActive(true);
			    }
			    else
			    {
			        if(item.Active) item.SetActive(false);
			    }
			}
		}
	}
	
	// drag event by UIScrollBar
	protected void _Scroll(UIScrollBar scrollbar)
	{
		if(_ignoreScrollCallbacks) return;
		// Values outside 0..1 are logged and ignored.
		if(scrollbar.scrollValue < 0f || scrollbar.scrollValue > 1)
		{
			Debug.LogError("Scrollbar의 scrollvalue 값의 범위는 0~1이어야 합니다.");
			return;
		}
		var maxValue = _ScrollbarMax - _ScrollbarSize;
		
		// Maps 0..1 onto 0..(max − size): with max 20 and size 5, a value of 0.5 focuses index
		// 7.5.
		FocusByFloatIndex(scrollbar.scrollValue * maxValue);

	    if(onScrollbar != null) onScrollbar(FocusedIndex);
	}

	public void Bind(int itemIndex, DataListItem data)
	{
		// The item must already exist; call AddItem first.
		if(itemIndex >= ItemCount) 
		{
			Debug.LogError("UIListItem을 먼저 생성하세요. index : " + itemIndex + ", itemsCount :" + ItemCount);
			return;
		}
		items[itemIndex].SetData(data);
	}
	
	public UIListItem3 AddItem()
	{
		var newItem = _AddItemBase() as UIListItem3;
		RegisterItem(newItem, true);

		return newItem;
	}
		
	public UIListItem3 RegisterItem(UIListItem3 item, bool repositeNow)
	{
		// IDs follow registration order, taken from the count before the add. Items start hidden
		// until a focus pass marks them visible.
		item.ItemID = ItemCount;
		item.itemsRootControl = this;
		items.Add(item);
		item.SetActive(false);
		if(repositeNow) _RepositeItem(item);

		RefreshScrollbar();
		
		return item;
	}
	
	public UIListItem3 InsertEmptyItem(int itemIndex)
	{
		var newItem = _AddItemBase() as UIListItem3;
		newItem.itemsRootControl = this;
		// Placed one unit right or down from the slot for itemIndex, so the position sort orders
		// it just after an item sitting exactly in that slot.
		var pos = _CalcPos(itemIndex);
		switch(direction)
		{
			case Direction.Horizontal: pos += Vector3.right; break;
			case Direction.Vertical: pos += Vector3.down; break;
		}
		newItem.CachedTransform.localPosition = pos;
		
		items.Add(newItem);
		newItem.SetActive(false);

		_SortByPosition(null);

		RefreshScrollbar();

        return newItem;
	}
	
	public void Delete(int itemIndex)
	{
		// Looks the item up by ItemID, not by list position. It goes back to the pool when a pool
		// root exists and is destroyed otherwise.
		var item = FindItemByID(itemIndex);
		 
		if(_pickedItems.Contains(item)) _pickedItems.Remove(item);
		items.Remove(item);
		
		if(SingletonBase<GUIMainBase>.Instance.poolRoot != null) Pooler.ReleaseObject(item);
		else Destroy(item.gameObject);

		
		Reorder();
	}
	
	public override UIItemBase FindItemByDirectionPosition(float directionPosition)
	{
		var itemsgap = _ItemGapsize;
		// Rounds to the nearest slot: with a gap of 40, position 55 gives floor(75/40) = 1.
		var index = Mathf.FloorToInt((directionPosition + itemsgap * 0.5f) / itemsgap);
		if(index < 0 || index >= ItemCount) return null;
		return items[index];
	}


	protected override void _InitializeDataList()
	{
		items = new List<UIItemBase>();
		for (int i=0; i < itemsRoot.childCount; i++) 
		{
			var child = itemsRoot.GetChild(i);
			var item = child.GetComponent<UIListItem3>();
			if (item != null) RegisterItem(item, false);
		}
		
		// Children found at start are ordered by GameObject name before layout.
		_SortByName();
	}
	
	protected void _SortByName()
	{
		Debug.Log("_SortByName");
		items.Sort((item1, item2) => item1.name.CompareTo(item2.name));
		Reorder();
		RepositeAll();
	}

	protected override void _SortByPosition(List<UIItemBase> dragItems)
	{
		if(dragItems != null)
		{
			// Dragged items are stacked from the pressed item's position, one unit apart in drag
			// order, so the sort keeps them together there.
			var firstPos = _DownItem.CachedTransform.localPosition;
			foreach(var item in dragItems)
			{
				item.CachedTransform.localPosition = firstPos;
				switch(direction)
				{
					case Direction.Horizontal: firstPos += Vector3.right; break;
					case Direction.Vertical: firstPos += Vector3.down; break;
				}
			}
		}
		
		switch (direction)
		{
			// Horizontal order is x ascending with ties broken top first; vertical order is y
			// descending with ties broken left first.
			case Direction.Horizontal: items.Sort((item1, item2) =>
				{
					if(item1.CachedTransform.localPosition.x == item2.CachedTransform.localPosition.x) 
					{
						return item2.CachedTransform.localPosition.y.CompareTo(item1.CachedTransform.localPosition.y);
					}
					else return item1.CachedTransform.localPosition.x.CompareTo(item2.CachedTransform.localPosition.x);
				}
				); break;
			case Direction.Vertical: items.Sort((item1, item2) => 
				{
					if(item1.CachedTransform.localPosition.y == item2.CachedTransform.localPosition.y) 
					{
						return item1.CachedTransform.localPosition.x.CompareTo(item2.CachedTransform.localPosition.x);
					}
					else return item2.CachedTransform.localPosition.y.CompareTo(item1.CachedTransform.localPosition.y);
				}
				); break;
		}

		Reorder();
		RepositeAll();
	}
	
	public override void FocusByFloatIndex(float floatIndex)
	{
		if(enabled == false) return;
		if(window != null && window.IsOpened == false) return;
		
		var minIndex = 0f;
		if(floatIndex < minIndex) floatIndex = minIndex;

		var _toleranceFloatCount = _ToleranceFloatCount;
		var _toleranceIntCount = ToleranceCount;
		var _focusedMaxValue = _ScrollbarMax;
		var _focusedFieldSize = _ScrollbarSize;

		// The upper bound is max − size, floored at 0 for short lists: max 10 and size 4 allow
		// 0..6, so 8 becomes 6.
		var MaxValue = _focusedMaxValue - _focusedFieldSize;
		if(MaxValue < minIndex) MaxValue = minIndex;
		if(floatIndex > MaxValue) floatIndex = MaxValue;

		_UpdateScrollbar(floatIndex, _focusedFieldSize, _focusedMaxValue);
				
		// Adds half the tolerance count to the index and divides by the column count to get the
		// root offset in rows.
		var floatColumns = (_toleranceFloatCount/2 + floatIndex) / columsCount;
		var itemsRootLocalPos = itemsRoot.localPosition;
		switch(direction)
		{
			case Direction.Horizontal: itemsRoot.localPosition = new Vector3(_ItemGapsize * (-floatColumns + 0.5f) - _ZoomScale * _BoundaryCenterX, itemsRootLocalPos.y, itemsRootLocalPos.z); break;
			case Direction.Vertical: itemsRoot.localPosition = new Vector3(itemsRootLocalPos.x, _ItemGapsize * (+floatColumns - 0.5f) + _ZoomScale * _BoundaryCenterY, itemsRootLocalPos.z); break;
		}

		var startIndex = _ConvertFloatIndexToIntIndex(floatIndex);
		var fromMin = startIndex;
		// Marks items startIndex..startIndex+ToleranceCount for activation; OnLateUpdate applies
		// the mark.
		var toMax = fromMin + _toleranceIntCount;

		_activeStart = fromMin;
		_activeLast = toMax;
		_refreshActive = true;
		
		// onFocusByIndex receives the truncated integer index.
		if(onFocusByIndex != null) onFocusByIndex((int)floatIndex);

		FocusedFloatIndex = floatIndex;
	}
	
	protected void _FocusByDeltaFloatIndexForThis(float deltaFloatIndex, bool onAction = false)
	{
		// Deltas below 0.00001 are ignored, and sums at or below zero focus index 0.
		if(Mathf.Abs(deltaFloatIndex) < 0.00001f)
		{
			deltaFloatIndex = 0;
			return;
		}
		
		if(FocusedFloatIndex + deltaFloatIndex <= 0)
			FocusByFloatIndex(0);
		else
			FocusByFloatIndex(FocusedFloatIndex + deltaFloatIndex);
	}
	
	protected override void _PasteProcess()
	{
		var copied = _GetCopiedData();
		if(copied.Count == 0) return;
		
		// Equal counts paste one to one into PickedItems in their order. Otherwise pasting runs
		// over consecutive items from the lowest picked ID and stops at the list end: with 5
		// items, lowest ID 3 and 4 copies, only items 3 and 4 are filled.
		if(copied.Count == PickedItems.Count)
		{
			List<UIItemBase> pickedTargets = new List<UIItemBase>();
			for(var i = 0; i < copied.Count; i++)
			{
				PickedItems[i].Paste(copied[i]);
				pickedTargets.Add(PickedItems[i]);
			}

			UpdateItems(0);
			ResetPickedItems();
			
			// ResetPickedItems clears the picks, which are then restored on the pasted items.
			for(var i = 0; i < pickedTargets.Count; i++) ForcePick(pickedTargets[i]);			
		}
		else
		{
			var pickedMinimumID = int.MaxValue;
			foreach(var i in PickedItems)
			{
				pickedMinimumID = i.ItemID < pickedMinimumID ? i.ItemID : pickedMinimumID;
			}
			
			var pasteEndId = ItemCount < copied.Count + pickedMinimumID ? ItemCount : copied.Count + pickedMinimumID;
			
			for(var i = pickedMinimumID; i < pasteEndId; i++)
			{
				items[i].Paste(copied[i - pickedMinimumID]);
			}
			
			UpdateItems(0);
			ResetPickedItems();
			
			for(var i = pickedMinimumID; i < pasteEndId; i++)
				ForcePick(items[i]);
				
		}
	}

	public object[] GetColumns(int columnsIndex)
	{
		object[] Columns = new object[ItemCount];
		for(var i = 0; i < ItemCount; i++) Columns[i] = items[i].GetData().attributes[columnsIndex];

		return Columns;
	}
	
	public T [] GetColumns<T>(int columnsIndex)
	{
		T[] Columns = new T[ItemCount];      
		// Casts each attribute to T; a stored value of another type throws InvalidCastException.
		for(var i = 0; i < ItemCount; i++) Columns[i] = (T)items[i].GetData().attributes[columnsIndex];
		return Columns;
	}
	
	public void SetColumns(int columnsIndex, object[] dataArray)
	{
		try
		{
			// Disabled items are skipped, and dataArray must be at least ItemCount long. Errors
			// log the column index and are rethrown.
			for(var i = 0; i < ItemCount; i++) 
			{
				if(items[i].IsEnabled)
				{
					items[i].SetData(columnsIndex, dataArray[i]);
				}
			}			
		}
		catch (System.Exception)
		{
			Debug.LogError(columnsIndex);
			throw;
		}
	}
	
	public void SetColumns<T>(int columnsIndex, T[] dataArray)
	{
		try
		{
			for(var i = 0; i < ItemCount; i++) 
			{
				if(items[i].IsEnabled)
				{
					items[i].SetData(columnsIndex, dataArray[i]);
				}
			}			
		}
		catch (System.Exception)
		{
			Debug.LogError(columnsIndex);
			throw;
		}
	}
	
	// sortBy
	public void Sort(SortOrder sortOrder, int attributeIndex)
	{
		// Sorts and refreshes the UI.
		Sort(sortOrder, attributeIndex, true);
	}

	public void Sort(SortOrder sortOrder, int attributeIndex, bool updateUI)
	{
		switch(sortOrder)
		{
			case SortOrder.AscendingString: _AscendingSortBy<string>(attributeIndex); break;
			case SortOrder.DesendingString: _DescendingSortBy<string>(attributeIndex); break;
			case SortOrder.AscendingInt: _AscendingSortBy<int>(attributeIndex); break;
			case SortOrder.DesendingInt: _DescendingSortBy<int>(attributeIndex); break;
			case SortOrder.AscendingFloat: _AscendingSortBy<float>(attributeIndex); break;
			case SortOrder.DesendingFloat: _DescendingSortBy<float>(attributeIndex); break;
		}
		
		
		// Reorder runs after every sort, and Refresh only when updateUI is true, so callers can
		// batch several sorts.
		Reorder();
		if(updateUI) Refresh();
	}
	
	protected void _AscendingSortBy<T>(int attributeIndex) where T : System.IComparable
	{
		items.Sort((a, b) => { return a.GetData<T>(attributeIndex).CompareTo(b.GetData<T>(attributeIndex)); });
	}
	
	protected void _DescendingSortBy<T>(int attributeIndex) where T : System.IComparable
	{
		// Swapping the operands gives descending order.
		items.Sort((a, b) => { return b.GetData<T>(attributeIndex).CompareTo(a.GetData<T>(attributeIndex)); });
	}
}
