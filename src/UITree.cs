/*
 * Displays a tree of data items as a flat, scrollable list of indented rows. NTree holds each
 * node's children and a folding flag. UITree walks the tree in pre-order with Traverse and adds
 * one UITreeItem row per visited node, skipping the descendants of folded nodes. Dragging, wheel
 * scrolling and the scrollbar all end in FocusByFloatIndex, which slides the items root and
 * activates only the rows in view. Toggling a row's folding button sets the node's flag and calls
 * Redraw, which rebuilds every row and re-picks the previously picked nodes through the matcher
 * given to Load.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Children keep insertion order. Data is fixed at construction.
/// </summary>
public class NTree<T>
{
	//==============================
	public LinkedList<NTree<T>>         Children        {get; private set;}
	public T                            Data            {get; private set;}
	
	/// <summary>
	/// When true, Traverse still visits this node but skips its descendants.
	/// </summary>
	public bool                         IsFolding       {get; set;}
	//==============================
	public NTree (T data)
	{
		Data = data;
		Children = new LinkedList<NTree<T>>();
	}
	/// <summary>
	/// Only the children are removed. Data and IsFolding are unchanged.
	/// </summary>
	public void Clear ()
	{
		Children.Clear();
	}
	public NTree<T> AddChild (T data)
	{
		return Children.AddLast(new NTree<T>(data)).Value;
	}
	public void AddChildTree (NTree<T> child)
	{
		Children.AddLast(child);
	}
	/// <summary>
	/// Linear walk from the first child: idx 2 returns the third child. A negative or too-large idx
	/// returns null.
	/// </summary>
	public NTree<T> GetChild (int idx)
	{
		foreach (NTree<T> child in Children)
            if (idx-- == 0)
                return child;
        
		return null; // 오류 표시
	}
	/// <summary>
	/// Pre-order list of all descendants, excluding this node and ignoring IsFolding. A root with
	/// children A (child A1) and B gives [A, A1, B].
	/// </summary>
	public List<NTree<T>> GetTree ()
	{
		List<NTree<T>> list = new List<NTree<T>>();
		
		GetTreeRecursively(this, list);
		
		return list;
	}
	private void GetTreeRecursively (NTree<T> node, List<NTree<T>> output)
	{
		foreach (NTree<T> child in node.Children)
		{
			output.Add(child);
			
			GetTreeRecursively(child, output);
		}
	}
	/// <summary>
	/// Pre-order visit that works on the node argument rather than this instance. The
	/// post-increment passes depth to the visitor and depth+1 to the children, so a root at 0 gives
	/// its children 1.
	/// </summary>
	public void Traverse (NTree<T> node, TreeVisitor<T> visitor, int depth)
	{
		visitor(node, depth++);
		
		if (node.IsFolding) return;
		
		foreach (NTree<T> child in node.Children)
			Traverse(child, visitor, depth);
	}
}
[RequireComponent(typeof(UIPanel))]
public class UITree : UIItemsRootBase
{
	//--Member Variable--//
	Vector3              _viewSize;					// Size of an effective visual field.
	
	/// <summary>
	/// Matcher kept from Load, used by Redraw to find the rebuilt row that stands for a previously
	/// picked node.
	/// </summary>
	protected Func<NTree<DataListItem>, UITreeItem, bool> _existData;
	/// <summary>
	/// Horizontal indent per depth level: depth 2 puts a row at x = 30.
	/// </summary>
	public float tabSpace = 15;
	//==============================
	public NTree<DataListItem>           RootNode         {get; private set;}
	/// <summary>
	/// A new list is built on each call, in pick order.
	/// </summary>
	public List<NTree<DataListItem>>     PickedNodes
	{
		get
		{
			List<NTree<DataListItem>> pickedNodes = new List<NTree<DataListItem>>();
			for (int i=0; i<PickedItems.Count; i++)
			{
				UITreeItem item = PickedItems[i] as UITreeItem;
				pickedNodes.Add(item.Node);
			}
			return pickedNodes;
		}
	}
	/// <summary>
	/// Rows that fit in the view height: a 300-unit view with a 20-unit gap gives 15.
	/// </summary>
	protected override float             _ToleranceFloatCount { get{ return _viewSize.y / _ItemGapsize; } }
	/// <summary>
	/// Last row's ItemID + 1, which is the row count since _Visitor numbers rows from 0. An empty
	/// tree gives 1.
	/// </summary>
	protected override float             _ScrollbarMax { get { return ItemCount == 0 ? 1 : items[ItemCount-1].ItemID + 1; } }
	//==============================
	protected override void OnAwake ()
	{
		base.OnAwake ();
		
		if (Application.isPlaying) Refresh();
	}
	protected override void OnStart ()
	{
		if (scrollbar != null)
		{
			RefreshScrollbar();
			// Replaces any existing scrollbar handler rather than adding another.
			scrollbar.onChange = _DoScroll;
		}
	}
	protected override void OnLateUpdate ()
	{
		// Runs before the enabled check, so a pending frame callback fires even while disabled.
		if (IsUpdateFrame)
		{
			IsUpdateFrame = false;
			
			if (onUpdateFrame != null)
				onUpdateFrame();
		}
		
		if (!enabled) return;
		
		float realTimeDelta = _realDeltaTime.UpdateRealTimeDelta();
		
		// Dragging ends once the pointer leaves this root or no mouse button is held.
		if (_isDragging)
			if (HoveredRoot != this || !(GUIMainBase.IsPressMouseLeft || GUIMainBase.IsPressMouseRight))         // VERY IMPORTANT
				_isDragging = false;
		
		// Dragging
		if (!useDragdropOrScroll)
		{
			if (_isDragging)
			{
				float dragAmount = 0;
				
				// 미세한 픽셀단위 오차를 잡으려고 OnDrag()이벤트함수 대신 mousePosition차이로 계산하였다.
				dragAmount = UICamera.lastTouchPosition.y - _downScreenPosition.y;
				// Converts the per-frame pixel move into rows: a 40-pixel move with a 20-unit gap
				// and HeightScale 1 scrolls 2 rows.
				dragAmount /= _ItemGapsize * ScreenResolution.HeightScale;
				
				// Resets the baseline each frame so the next delta is per-frame.
				_downScreenPosition = UICamera.lastTouchPosition;
				if (dragAmount != 0)
				{
					_FocusByDeltaFloatIndex(dragAmount);
					_accumulationDragDelta += dragAmount;
				}
				
			}
			else
			{
				// After release, the leftover drag keeps being applied as momentum until the
				// spring below decays it.
				if (Mathf.Abs(_accumulationDragDelta) < 0.0001f)
					_isDragging = false;
				
				_FocusByDeltaFloatIndex(_accumulationDragDelta);
			}
			_accumulationDragDelta = NGUIMath.SpringLerp(_accumulationDragDelta, 0, 20, realTimeDelta);
		}
		
		// Scrolling
		if (IsScrolling)
		{
			// scroll value transform to scroll mount.
			_scrollMount += -5 * _scrollValue * scrollSpeed;
			_scrollValue = 0;
			if (Mathf.Abs(_scrollMount) < 0.0001f) IsScrolling = false;
			
			_FocusByDeltaFloatIndex(_scrollMount);
		}
		
		// Decays the scroll momentum every frame, even when not scrolling.
		_scrollMount = NGUIMath.SpringLerp(_scrollMount, 0, 10, realTimeDelta);
	}
	public override void Refresh ()
	{
		base.Refresh();
		
		_ResetRootObject();
		
		_viewSize = background.transform.localScale;
		
		panel.clipRange = new Vector4(panel.clipRange.x,
		                              panel.clipRange.y,
		                              _viewSize.x,
		                              _viewSize.y);
	}
	/// <summary>
	/// Destroys the row container with all its rows, then builds a fresh empty container.
	/// </summary>
	public override void Clear ()
	{
		base.Clear ();
		
		Destroy(itemsRoot.gameObject);
		itemsRoot = null;
		
		_ResetRootObject();
	}
	/// <summary>
	/// The root node itself becomes a row at depth 0. After adding the rows, positions and focus
	/// are reapplied so the scrollbar and visible range match the new row count.
	/// </summary>
	public void Load (NTree<DataListItem> root, Func<NTree<DataListItem>, UITreeItem, bool> ExistData = null)
    {
		RootNode = root;
		
		_existData = ExistData;
		
		RootNode.Traverse(RootNode, new TreeVisitor<DataListItem>(_Visitor), 0);
		
		RepositeAll();
		FocusByFloatIndex(FocusedFloatIndex);
    }
	public void Redraw ()
	{
		// Picks are captured before Clear because Clear discards the rows that hold them.
		List<NTree<DataListItem>> savedPickedNodes = _existData != null ? PickedNodes : null;
		
		Clear();
		Load(RootNode, _existData);
		
		// Matching
		if (_existData != null)
		{
			List<UITreeItem> pickTargets = new List<UITreeItem>();
			// Each saved node re-picks the first rebuilt row the matcher accepts. Nodes with no
			// match are dropped.
			for (int i=0; i<savedPickedNodes.Count; i++)
			{
				for (int j=0; j<ItemCount; j++)
				{
					UITreeItem item = items[j] as UITreeItem;
					if (_existData(savedPickedNodes[i], item))
					{
						pickTargets.Add(item);
						break;
					}
				}
			}
			
			for (int i=0; i<pickTargets.Count; i++)
				ForcePick(SelectedState.Selected1, pickTargets[i]);
		}
	}
	//==============================
	protected override Vector3 _CalcPos (int idx)
	{
		// Row 3 at depth 2 with tabSpace 15 and ItemHeight 20 sits at (30, -60, -1).
		return new Vector3(((UITreeItem)items[idx]).Depth*tabSpace, -idx*ItemHeight, -1);
	}
	private void _Visitor (NTree<DataListItem> node, int depth)
	{
		// Row IDs are the item count before adding, so they run from 0 in traversal order.
		UITreeItem child = _AddItemBase() as UITreeItem;
		
		child.itemsRootControl = this;
		child.Initialize(node, depth, items.Count, isChecked =>
		{
			node.IsFolding = isChecked;
			Redraw();
		});
		items.Add(child);
	}
	private void _ResetRootObject ()
	{
		// Setting itemRoot
		if (itemsRoot == null)
		{
			// The container gets this object's layer and an identity local transform under it.
			GameObject rootObject = new GameObject("_Items");
			itemsRoot = rootObject.transform;
			itemsRoot.gameObject.layer = gameObject.layer;
			itemsRoot.transform.parent = transform;
			itemsRoot.transform.localPosition = Vector3.zero;
			itemsRoot.transform.localRotation = Quaternion.identity;
			itemsRoot.transform.localScale = Vector3.one;
		}
		
		// Reset position.
		itemsRoot.localPosition = new Vector3(background.transform.localScale.x * -0.5f,
		                                      (background.transform.localScale.y - ItemHeight) * 0.5f,
		                                      -1);
	}
	/// <summary>
	/// Reactivates inactive direct children, enables this component and reapplies the last focus
	/// index.
	/// </summary>
	public virtual void Open ()
	{
		// Activating also itemroot's child objects.
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
			{
				if (child == itemsRoot)
				{
					child.gameObject.SetActive(true);
				}
				else
				{
					child.gameObject.SetActive(true);
				}
			}
		}
		enabled = true;

		FocusByFloatIndex(FocusedFloatIndex);
	}
	public override void FocusByFloatIndex (float floatIndex)
	{
		if (!enabled) return;
		if (window != null && !window.IsOpened) return;
		
		float minimumIndex = 0;
		if (floatIndex < minimumIndex)
			floatIndex = minimumIndex;
		
		float tolerance = _ToleranceFloatCount;
		int toleranceInt = ToleranceCount;
		
		float scrollMax = _ScrollbarMax;
		float scrollbarValue = _ScrollbarSize;
		
		// floatIndex is clamped to [0, max(0, scrollMax - barSize)]. With 30 rows and 15 visible,
		// the range is 0 to 15.
		float range = scrollMax - scrollbarValue;
		if (range < minimumIndex) range = minimumIndex;
		if (floatIndex > range) floatIndex = range;
		
		// Updating scrollbar.
		_UpdateScrollbar(floatIndex, scrollbarValue, scrollMax);
		
		// Changed matching position.
		float offsetIndex = (tolerance/2 + floatIndex);
		Vector3 localPos = itemsRoot.localPosition;
		itemsRoot.localPosition = new Vector3(localPos.x,
		                                      _ItemGapsize * (offsetIndex - 0.5f),
		                                      localPos.z);		// z is -1
		
		// Rows from intIndex up to intIndex + toleranceInt stay active. The rest are deactivated.
		int intIndex = _ConvertFloatIndexToIntIndex(floatIndex);
		int offset = intIndex;
		int endIndex = intIndex + toleranceInt;
		foreach (UITreeItem child in items)
		{
			if (child.ItemIndex >= offset && child.ItemID < endIndex)
			{
				if (!child.Active) child.SetActive(true);
			}
			else
			{
				if (child.Active) child.SetActive(false);
			}
		}
		
		// Update data that has been connected.
		if (onFocusByIndex != null)
			onFocusByIndex((int)floatIndex);
		
		// Stored after the callback, which receives the truncated index.
		FocusedFloatIndex = floatIndex;
	}
	public override void ResetPickedItems ()
	{
		// A copy is passed because ForcePick removes items from _pickedItems while looping.
		ForcePick(SelectedState.Deselected, _pickedItems.ToArray());
	}
	public override void Pick (UIItemBase item, SelectedState state, bool changeCursor)
	{
		_NormalPick(state, item);
		
		if (IsOpened && changeCursor) KeyFocus();
	}
	/// <summary>
	/// Applies the state to the target and to all its descendant rows that currently exist.
	/// Disabled rows are skipped, and onPick fires per row.
	/// </summary>
	public void ForcePickHierarchy (SelectedState state, UITreeItem target)
	{
		if (target == null) return;
		
		List<UITreeItem> pickTargets = new List<UITreeItem>();
		pickTargets.Add(target);
		
		_FindChildrenRecursively(target.Node, pickTargets);
		
		for (int i=0; i<pickTargets.Count; i++)
		{
			UITreeItem item = pickTargets[i];
			
			if (!item.IsEnabled) continue;
			
			item.SelectedState = state;
			
			switch(state)
			{
				case SelectedState.Deselected: _pickedItems.Remove(item); break;
				case SelectedState.Selected1: if (!_pickedItems.Contains(item)) _pickedItems.Add(item); break;
				case SelectedState.Selected2: if (!_pickedItems.Contains(item)) _pickedItems.Add(item); break;
			}
			
			if (onPick != null) onPick(item);
		}
	}
	/// <summary>
	/// Indexes refer to positions in the items list.
	/// </summary>
	public void ForcePick (SelectedState state, params int[] indexes)
	{
		UITreeItem[] items = new UITreeItem[indexes.Length];
		for (int i=0; i<indexes.Length; i++)
			items[i] = (UITreeItem)this.items[indexes[i]];
		
		ForcePick(state, items);
	}
	public void ForcePick (SelectedState state, params UIItemBase[] targets)
	{
		if (targets.Length == 0) return;
		
		for (int i=0; i<targets.Length; i++)
		{
			UITreeItem item = targets[i] as UITreeItem;
			
			// Disabled rows keep their current state and are not added.
			if (!item.IsEnabled) continue;
			
			item.SelectedState = state;
			
			switch(state)
			{
				case SelectedState.Deselected: _pickedItems.Remove(item); break;
				case SelectedState.Selected1: if (!_pickedItems.Contains(item)) _pickedItems.Add(item); break;
				case SelectedState.Selected2: if (!_pickedItems.Contains(item)) _pickedItems.Add(item); break;
			}
			
			if (onPick != null) onPick(item);
		}
	}
	
	/// <summary>
	/// A left or right button held or released picks as Selected1. Otherwise the state is
	/// Deselected. In drag-or-scroll mode, the whole subtree replaces the selection.
	/// </summary>
	public override void PickProcess (UIItemBase item)
	{
		SelectedState state = SelectedState.Deselected;
		
		state = Input.GetMouseButtonUp(1) || Input.GetMouseButton(1) ?             SelectedState.Selected1 : state;		// NGUI Printing problem.
		state = Input.GetMouseButtonUp(0) || Input.GetMouseButton(0) ?             SelectedState.Selected1 : state;
		
		if (state != SelectedState.Deselected) KeyFocus();
		
		if (!useDragdropOrScroll)
		{
			_NormalPick(state, item);
		}
		else
		{
			ResetPickedItems();
			ForcePickHierarchy(SelectedState.Selected1, item as UITreeItem);
		}
	}
	/// <summary>
	/// Changing state clears every other pick first, so only the target stays picked. An unchanged
	/// state only re-raises onPick.
	/// </summary>
	protected virtual void _NormalPick (SelectedState state, UIItemBase target)
	{
		if (!target.IsEnabled) return;
		
		if (target.SelectedState != state)
		{
			ResetPickedItems();
			ForcePick(state, target);
		}
		else if (onPick != null)
			onPick(target);
	}
	/// <summary>
	/// Dragged items are stacked from the pressed item's position, one unit apart. Rows are then
	/// sorted by position, top to bottom for Vertical, before being reordered and repositioned.
	/// </summary>
	protected override void _SortByPosition (List<UIItemBase> dragItems)
	{
		if (dragItems != null)
		{
			Vector3 goalPos = _DownItem.CachedTransform.localPosition;
			foreach (UIItemBase item in dragItems)
			{
				item.CachedTransform.localPosition = goalPos;
				
				switch (direction)
				{
					case Direction.Horizontal:
						goalPos += Vector3.right * 1;
						break;
					case Direction.Vertical:
						goalPos += Vector3.down * 1;
						break;
				}
			}
		}
		
		switch (direction)
		{
			case Direction.Horizontal:
				items.Sort((item1, item2) =>
				{
					if (item1.transform.localPosition.x == item2.transform.localPosition.x)
						return item2.transform.localPosition.y.CompareTo(item1.transform.localPosition.y);
					return item1.transform.localPosition.x.CompareTo(item2.transform.localPosition.x);
				});
				break;
			case Direction.Vertical:
				items.Sort((item1, item2) =>
				{
					if (item1.transform.localPosition.y == item2.transform.localPosition.y)
						return item1.transform.localPosition.x.CompareTo(item2.transform.localPosition.x);
					return item2.transform.localPosition.y.CompareTo(item1.transform.localPosition.y);
				});
				break;
		}
		Reorder();
		RepositeAll();
	}
	/// <summary>
	/// Each level scans all rows for direct children of the node, so descendants hidden by folding
	/// have no rows and are not found.
	/// </summary>
	private void _FindChildrenRecursively (NTree<DataListItem> node, List<UITreeItem> output)
	{
		for (int i=0; i<items.Count; i++)
			if (node.Children.Contains(((UITreeItem)items[i]).Node))
				output.Add((UITreeItem)items[i]);
		
		foreach (NTree<DataListItem> child in node.Children)
			_FindChildrenRecursively(child, output);
	}
}
/// <summary>
/// A tree row that shows its node's attributes and carries its depth and folding toggle.
/// </summary>
public class UITreeItem : UIItemBase
{
	public UIToggleButton foldingButton;
	//==============================
	public virtual int Depth           { get; protected set; }
	public NTree<DataListItem> Node    { get; protected set; }
	//==============================
	protected override void OnAwake ()
	{
		base.OnAwake();
		
		// Flipping the toggle runs the fold handler installed by Initialize, which folds the node
		// and redraws.
		onDoubleClick += () =>
		{
			foldingButton.IsChecked = !foldingButton.IsChecked;
		};
	}
	protected virtual void _UpdateUI (int attributeIndex)
	{
		// Attribute indexes beyond the row's attribute views are ignored.
		if (_attributes.Length <= attributeIndex) return;
		
		// Update UI by data.
		DataListItem data = Node.Data;
		
		bool isNullValue = data.attributes[attributeIndex] == null;		// This value is either Default data or default value of datatype.
		
		if (_attributes[attributeIndex] is UILabel)
		{
			((UILabel)_attributes[attributeIndex]).text = isNullValue ? defaultText : data.attributes[attributeIndex].ToString();
		}
		else if (_attributes[attributeIndex] is UITexture)
		{
			// The texture is assigned only when the row has a parent.
			if (transform.parent != null)
				((UITexture)_attributes[attributeIndex]).mainTexture = isNullValue ? null : (Texture)data.attributes[attributeIndex];
		}
		else if (_attributes[attributeIndex] is UISprite)
		{
			((UISprite)_attributes[attributeIndex]).color = isNullValue ? Color.white : (Color)data.attributes[attributeIndex];
		}
	}
	/// <summary>
	/// onCheck is cleared while IsChecked is restored from the node, so setting it cannot run the
	/// fold handler and trigger a Redraw during construction.
	/// </summary>
	public void Initialize (NTree<DataListItem> node, int depth, int id, Action<bool> onFold)
	{
		SetData(node);
		
		Depth = depth;
		
		ItemID = id;
		
		foldingButton.onCheck = null;
		foldingButton.IsChecked = node.IsFolding;
		foldingButton.onCheck = onFold;
	}
	public void SetData (NTree<DataListItem> node)
	{
		Node = node;
		
		for (int i=0; i<_attributes.Length; i++)
			_UpdateUI (i);
	}
	/// <summary>
	/// Casts the raw attribute value, so a mismatched T throws InvalidCastException.
	/// </summary>
	public override T GetData<T> (int attributeIndex)
	{
		return (T)Node.Data.attributes[attributeIndex];
	}
}
