/*
 * Serves as the base for a scrollable list of pooled UIItemBase widgets. Subclasses supply item
 * positions (_CalcPos), focusing (FocusByFloatIndex), picking and drop sorting. This class keeps
 * the items list, the ordered pick list, the lazily measured item size, scrollbar sync, held-key
 * repeat, drag-and-drop and an undo/redo buffer. Items are placed by ItemID, so Reorder must run
 * before RepositeAll whenever list order changes. A press runs PressDownItem, then Drag on each
 * move, then PressUpItem, which lets the subclass reorder, fires onDrop and records undo state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class UIItemsRootBase : UIControlBase
{
    /// <summary>
    /// Read through keyDirection in OnAwake to choose whether left/right or up/down arrows step the
    /// pick.
    /// </summary>
    public enum Direction
    {
        Horizontal,
        Vertical,
    }

    public GameObject listItemPrefab;
    public Transform itemsRoot;
    public Direction direction = Direction.Vertical;

    /// <summary>
    /// Every live item in display order; ItemID is expected to equal the index here, which Reorder
    /// restores and which _RepositeItem and _IsFocusedItem rely on.
    /// </summary>
    public List<UIItemBase> items = new List<UIItemBase>();
    /// <summary>
    /// Picked items in pick order with no duplicates, since ForcePick checks Contains; the last
    /// entry is PickedItem and the first supplies the anchor index and state for keyboard range
    /// picks.
    /// </summary>
    protected List<UIItemBase> _pickedItems = new List<UIItemBase>();

    #region Root에 붙이는 UIScrollbar
    public UIScrollBar scrollbar;
    #endregion
    public UIPanel panel;

    #region Item
    /// <summary>
    /// NaN marks a value as not measured yet; each property below fills its field from the prefab's
    /// BoxCollider on first read and keeps it afterwards.
    /// </summary>
    protected float _itemWidth = float.NaN;
    protected float _itemHeight = float.NaN;
    protected float _itemScale = float.NaN;
    protected float _itemXYRatio = float.NaN;

    public float scrollSpeed = 1;
    /// <summary>
    /// Set only while _UpdateScrollbar writes to the scrollbar, so _DoScroll ignores changes made
    /// by code.
    /// </summary>
    protected bool _ignoreScrollCallbacks;

    /// <summary>
    /// Items carried by the current press: filled from the picked items in PressDownItem and
    /// emptied in PressUpItem.
    /// </summary>
    protected List<UIItemBase> _dragItems = new List<UIItemBase>();
    protected bool _isDragging;
    public float dragThreshold = 0.2f;
    protected float _scrollValue;
    protected float _scrollMount;
    /// <summary>
    /// While an item is dragged, this is added to its widget depth and subtracted from its local z;
    /// release undoes the depth change.
    /// </summary>
    public int itemZOffset = 5;
    #endregion

    #region Action
    public Action<UIItemBase> onPick;
    public Action onScroll;
    public Action onDrag;
    public Action onDrop;
    public Action onUpdateFrame;
    public Action onClear;
    public Action<int> onFocusByIndex;
    public Action<UIItemBase> onDoublePick;
    /// <summary>
    /// Subtracted from ToleranceCount to give the scrollbar size.
    /// </summary>
    public float toleranceCountOffset;
    #endregion

    #region Undo Redo
    protected UndoRedoBuffer _undoRedoBuffer = new UndoRedoBuffer();
    [SerializeField]
    protected UICommonButton _undoButton = null;
    [SerializeField]
    protected UICommonButton _redoButton = null;
    #endregion

    #region KeyDown Event
    public bool useDualPicker = false;
    public bool useMultiPicker = false;
    public Action onPressPageUp;
    public Action onPressPageDown;
    public Action onPressUpArrow;
    public Action onPressDownArrow;
    public Action onPressLeftArrow;
    public Action onPressRightArrow;

    public bool usePageKey = true;
    public bool useArrowKey = true;
    public Direction keyDirection = Direction.Vertical;
    #endregion

    #region Key Event Pressing
    /// <summary>
    /// Seconds each key has been held since its last action; once a timer passes
    /// PressingThresholdArrow the action repeats and that timer restarts at zero.
    /// </summary>
    float pageupPressingTime = 0;
    float pagedownPressingTime = 0;
    float upwardPressingTime = 0;
    float downwardPressingTime = 0;
    float leftwardPressingTime = 0;
    float rightwardPressingTime = 0;
    #endregion

    #region 드래그 or 스크롤
    public bool useDragdropOrScroll = false;
    /// <summary>
    /// Shared by all roots: the one that last took hover focus through HoverFocus.
    /// </summary>
    public static UIItemsRootBase HoveredRoot { get; protected set; }
    /// <summary>
    /// Pointer and root positions captured at press; Drag measures movement relative to them.
    /// </summary>
    protected Vector2 _downScreenPosition;
    protected Vector3 _downRootPosition;
    protected float _accumulationDragDelta = 0f;
    protected RealDeltaTime _realDeltaTime;
    #endregion
    
    public int ItemCount { get { return items.Count; } }
    /// <summary>
    /// The most recently added pick, or null when nothing is picked.
    /// </summary>
    public UIItemBase PickedItem
    {
        get
        {
            if (PickedItems.Count == 0)
                return null;
            return PickedItems[PickedItems.Count - 1];
        }
    }

    public List<UIItemBase> PickedItems { get { return _pickedItems; } }

    public bool IsUpdateFrame { get; set; }

    /// <summary>
    /// Returns items to the pool when GUIMainBase has a pool root, otherwise destroys their
    /// GameObjects. Both lists are emptied before the scrollbar refresh, so it reflects the empty
    /// list; onClear fires last.
    /// </summary>
    public virtual void Clear()
    {
        if (SingletonBase<GUIMainBase>.Instance.poolRoot != null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                Pooler.ReleaseObject(items[i]);
            }
        }
        else
        {
            for (int i = 0; i < items.Count; i++)
                UnityEngine.GameObject.Destroy(items[i].gameObject);
        }

        _pickedItems.Clear();
        items.Clear();

        RefreshScrollbar();

        if (onClear != null)
            onClear();
    }
    
    /// <summary>
    /// Sorts the list by ItemID and repositions every item; the IDs themselves are not renumbered.
    /// </summary>
    protected void _SortByItemID()
    {
        items.Sort(delegate (UIItemBase item1, UIItemBase item2)
        {
            return item1.ItemID.CompareTo(item2.ItemID);
        });
        RepositeAll();
    }

    /// <summary>
    /// Measured once from the x size of the prefab's collider, which is expected to be a
    /// BoxCollider.
    /// </summary>
    public virtual float ItemWidth
    {
        get
        {
            if (float.IsNaN(_itemWidth))
                _itemWidth = (listItemPrefab.collider as BoxCollider).size.x;
            return _itemWidth;
        }
    }

    /// <summary>
    /// Derived from width and the prefab's aspect ratio, so an overridden ItemWidth gets a matching
    /// height: a 200×50 collider gives ratio 4, and a width of 300 gives height 75.
    /// </summary>
    public virtual float ItemHeight
    {
        get
        {
            if (float.IsNaN(_itemHeight))
                _itemHeight = ItemWidth / _ItemXYRatio;
            return _itemHeight;
        }
    }

    /// <summary>
    /// Displayed width over prefab width. With the base ItemWidth this is 1; an ItemWidth override
    /// of 300 on a 200-wide prefab gives 1.5, which _AddItemBase applies to new items.
    /// </summary>
    protected virtual float _ItemScale
    {
        get
        {
            if (float.IsNaN(_itemScale))
                _itemScale = ItemWidth / (listItemPrefab.collider as BoxCollider).size.x;
            return _itemScale;
        }
    }

    protected virtual float _ItemXYRatio
    {
        get
        {
            if (float.IsNaN(_itemXYRatio))
                _itemXYRatio = (listItemPrefab.collider as BoxCollider).size.x /
                      (listItemPrefab.collider as BoxCollider).size.y;
            return _itemXYRatio;
        }
    }

    /// <summary>
    /// Local position for the item whose ItemID is idx; all repositioning goes through it.
    /// </summary>
    protected abstract Vector3 _CalcPos(int idx);

    /// <summary>
    /// Zoom is the root's y scale; setting it refocuses on the current float index so the view
    /// keeps the same first item.
    /// </summary>
    protected virtual float _ZoomScale
    {
        get { return itemsRoot.localScale.y; }
        set
        {
            itemsRoot.localScale = new Vector3(
                itemsRoot.localScale.x,
                value,
                itemsRoot.localScale.z);
            FocusByFloatIndex(FocusedFloatIndex);
        }
    }

    protected virtual float _ItemGapsize
    {
        get { return ItemHeight * _ZoomScale; }
    }

    protected virtual float _ToleranceFloatCount { get; private set; }

    /// <summary>
    /// Number of item slots on screen, rounded up so a partly visible slot counts: 7.2 gives 8.
    /// </summary>
    public int ToleranceCount
    {
        get { return Mathf.CeilToInt(_ToleranceFloatCount); }
    }

    /// <summary>
    /// Renumbers ItemIDs to match list positions; run after inserting, removing or moving entries
    /// and before RepositeAll, since positions come from ItemID.
    /// </summary>
    public void Reorder()
    {
        for (int i = 0; i < items.Count; i++)
            items[i].ItemID = i;
    }

    /// <summary>
    /// Places an item by its ItemID, not by where it sits in items.
    /// </summary>
    protected void _RepositeItem(UIItemBase item)
    {
        item.CachedTransform.localPosition = _CalcPos(item.ItemID);
    }

    /// <summary>
    /// idx indexes items; the position still comes from that item's ItemID.
    /// </summary>
    public void RepositeByID(int idx)
    {
        _RepositeItem(items[idx]);
    }

    public void RepositeAll()
    {
        for (int i = 0; i < items.Count; i++)
            RepositeByID(i);
    }

    /// <summary>
    /// float index는 소수점 포함 3.14 3.15 이런식으로 100등까지 있어도 정상 동작.
    /// </summary>
    public int FocusedIndex { get { return Mathf.FloorToInt(FocusedFloatIndex); } }

    /// <summary>
    /// Fractional first-visible index: 3.4 gives FocusedIndex 3, the lowest ID that _IsFocusedItem
    /// counts as focused.
    /// </summary>
    public float FocusedFloatIndex { get; set; }
    /// <summary>
    /// Subclasses move the view here; _DoScroll, _FocusByDeltaFloatIndex, AutoScroll and the zoom
    /// setter all route through it.
    /// </summary>
    public abstract void FocusByFloatIndex(float floatIndex);

    /// <summary>
    /// <para>Scrollbar 관련 함수들</para>
    /// </summary>

    protected virtual float _ScrollbarSize
    {
        get { return ToleranceCount - toleranceCountOffset; }
    }

    /// <summary>
    /// Total extent the scrollbar represents; the scrollable range is this minus _ScrollbarSize.
    /// </summary>
    protected virtual float _ScrollbarMax { get; private set; }
    public bool IsScrolling { get; protected set; }
    public bool IsGrabbing { get; set; }
    public float downTime { get; set; }

    /// <summary>
    /// Maps a float index to a 0–1 value over the range max - size: index 5 with size 10 and max 30
    /// gives 0.25. The thumb is set to size/max (10/30 ≈ 0.33), capped at 0.999. When max equals
    /// size the value is pinned to 0, avoiding a division by zero; when max is 0 the thumb size is
    /// left unchanged.
    /// </summary>
    protected virtual void _UpdateScrollbar(float floatIndex, float size, float max)
    {
        if (scrollbar != null)
        {
            // Guards _DoScroll against reacting to the values written below.
            _ignoreScrollCallbacks = true;

            if (max == size)
                scrollbar.scrollValue = 0f;
            else
                scrollbar.scrollValue = floatIndex / (max - size);

            if (max > 0f)
            {
                float val = size / max;
                scrollbar.barSize = (val > 0.999f) ? 0.999f : val;
            }
            _ignoreScrollCallbacks = false;
        }
    }

    /// <summary>
    /// 현재 마우스 포커스가 이 Root에 있는지 체크하는 함수.
    /// </summary>
    public void HoverFocus()
    {
        // Acts only when the hovered root changes, so the window's Select runs once per hover
        // entry rather than on every call.
        if (HoveredRoot != this)
        {
            window.Select();
            HoveredRoot = this;
        }
    }
    
    /// <summary>
    /// Max Count가 바뀌었을 때 스크롤바 갱신용
    /// </summary>
    public void RefreshScrollbar()
    {
        _UpdateScrollbar(FocusedFloatIndex, _ScrollbarSize, _ScrollbarMax);
    }

    /// <summary>
    /// OnValueChanged콜백.
    /// 스크롤바가 움직인다 == 수동으로 움직인다!
    /// </summary>
    protected void _DoScroll(UIScrollBar scrollbar)
    {
        if (_ignoreScrollCallbacks)
            return;

        // Values outside 0–1 are logged and ignored instead of focusing past either end.
        if (scrollbar.scrollValue < 0f || scrollbar.scrollValue > 1f)
        {
            Debug.LogError("Scrollbar의 scrollvalue 값의 범위는 0~1이어야 합니다.");
            return;
        }
        // Inverse of _UpdateScrollbar: value 0.25 with size 10 and max 30 focuses index 5.
        float listMaxTolerance = _ScrollbarMax - _ScrollbarSize;
        FocusByFloatIndex(scrollbar.scrollValue * listMaxTolerance);
    }

    /// <summary>
    /// Floors, so 3.9 gives 3 and -0.5 gives -1.
    /// </summary>
    protected virtual int _ConvertFloatIndexToIntIndex(float focusedIndex)
    {
        return Mathf.FloorToInt(focusedIndex);
    }

    /// <summary>
    /// Resets the scroll fields and the IsScrolling flag that Scroll sets.
    /// </summary>
    public void StopScrolling()
    {
        _scrollValue = 0;
        _scrollMount = 0;
        IsScrolling = false;
    }
    
    /// <summary>
    /// Records delta, flags scrolling and notifies onScroll; nothing here moves the focus.
    /// </summary>
    public void Scroll(float delta)
    {
        _scrollValue = delta;
        IsScrolling = true;

        if (onScroll != null)
            onScroll();
    }
    
    /// <summary>
    /// Deltas under 0.00001 are ignored. A result at or below zero clamps to 0, so focus 1.5 with
    /// delta -2 focuses 0; the upper end is not clamped here.
    /// </summary>
    protected void _FocusByDeltaFloatIndex(float deltaFloatIndex)
    {
        if (Mathf.Abs(deltaFloatIndex) < 0.00001f)
            return;

        if (FocusedFloatIndex + deltaFloatIndex <= 0)
        {
            FocusByFloatIndex(0);
        }
        else
        {
            FocusByFloatIndex(FocusedFloatIndex + deltaFloatIndex);
        }
    }

    /// <summary>
    /// True when the ID lies in [FocusedIndex, FocusedIndex + ToleranceCount - 1]: focus 3.7 with
    /// ToleranceCount 5 covers IDs 3 to 7.
    /// </summary>
    protected bool _IsFocusedItem(UIItemBase item)
    {
        int itemID = item.ItemID;
        int minimumFocusedIndex = FocusedIndex;
        int maximumFocusedIndex = minimumFocusedIndex + ToleranceCount - 1;
        return itemID >= minimumFocusedIndex && !(itemID > maximumFocusedIndex);
    }

    /// <summary>
    /// Scrolls only when the last pick is inactive or outside the panel's visible area, placing it
    /// near the middle: ToleranceCount 8 and ItemID 20 focus 20 - 4 + 1 = 17. For early items the
    /// target can be negative and is passed on as is.
    /// </summary>
    public virtual void AutoScroll()
    {
        UIItemBase picked = PickedItem;
        if (picked != null)
        {
            if (picked.Active == false || panel.IsVisible(picked.CachedTransform.position) == false)
            {
                int targetIndex = picked.ItemID - (int)(ToleranceCount * 0.5f) + 1;
                FocusByFloatIndex(targetIndex);
            }
        }
    }

    #region ItemRoot Dragging
    /// <summary>
    /// <para>드래그 or 스크롤 기능</para>
    /// </summary>
    protected UIItemBase _DownItem { get; set; }
    
    /// <summary>
    /// Marks the press as a drag, which PressUpItem checks, and fires onDrag. In drag-and-drop mode
    /// while grabbing, it moves each drag item by the pointer movement since the press.
    /// </summary>
    public void Drag()
    {
        _isDragging = true;
        
        if (onDrag != null)
            onDrag();

        if (useDragdropOrScroll)
        {
            if (IsGrabbing == false)
                return;

            // The root's own movement since the press is removed, and the result is divided by
            // zoom. Example: pointer moves 100 with HeightScale 2 (50), root moves 10 (40), zoom 2
            // gives 20.
            Vector2 virtualOrigin = (Vector2)(itemsRoot.transform.localPosition - _downRootPosition);
            Vector2 currentDelta = (UICamera.lastTouchPosition - _downScreenPosition) / ScreenResolution.HeightScale;
            Vector2 virtualDelta = (currentDelta - virtualOrigin) / _ZoomScale;

            foreach (var item in _dragItems)
                item.DragPosition(virtualDelta);
        }
    }

    /// <summary>
    /// Captures press time and positions on every press. Only in drag-and-drop mode are items
    /// lifted, and only those already picked at this moment; the pressed item itself is kept as
    /// _DownItem.
    /// </summary>
    public void PressDownItem(UIItemBase item)
    {
        _downScreenPosition = UICamera.lastTouchPosition;
        _downRootPosition = itemsRoot.transform.localPosition;
        downTime = Time.time;

        _DownItem = item;

        if (useDragdropOrScroll == false)
            return;

        foreach (UIItemBase pickedItem in _pickedItems)
        {
            _AddDragItem(pickedItem);
            pickedItem.UpdateDownPosition();
        }
    }

    /// <summary>
    /// After a real drag, sorts drag items by ID, lets the subclass reorder by position, refreshes
    /// which items are active and fires onDrop. Undo is recorded only if the first drag item's ID
    /// differs from the lowest ID before the drop.
    /// </summary>
    public void PressUpItem()
    {
        if (useDragdropOrScroll == false)
            return;

        // The flag belongs to this press only; a drag with nothing picked has nothing to drop.
        bool isDragging = _isDragging;
        _isDragging = false;
        if (isDragging && _dragItems.Count > 0)
        {
            _dragItems.Sort(delegate (UIItemBase item1, UIItemBase item2)
            {
                return item1.ItemID.CompareTo(item2.ItemID);
            });

            int beginningItemID = _dragItems[0].ItemID;
            _SortByPosition(_dragItems);
            _RefreshActive();

            if (onDrop != null)
                onDrop();

            if (_dragItems[0].ItemID != beginningItemID)
            {
                PushUndoBuffer();
            }
        }

        // _RemoveDragItem takes each item out of the list, so looping on Count empties it from the
        // back.
        while (_dragItems.Count > 0)
            _RemoveDragItem(_dragItems[_dragItems.Count - 1]);

        RefreshScrollbar();
    }

    /// <summary>
    /// Lifts the item: pressed state, depth raised by itemZOffset and local z lowered by the same
    /// amount; _RemoveDragItem undoes each step.
    /// </summary>
    private void _AddDragItem(UIItemBase dragItem)
    {
        _dragItems.Add(dragItem);
        dragItem.EventState = ButtonState.Pressed;
        dragItem.AddWidgetDepth(itemZOffset);
        dragItem.CachedTransform.localPosition -= new Vector3(0f, 0f, (float)itemZOffset);
    }

    /// <summary>
    /// Ignores items not being dragged, so a repeated release cannot lower depth twice; z is reset
    /// to -1 rather than restored by adding the offset back.
    /// </summary>
    private void _RemoveDragItem(UIItemBase dragItem)
    {
        if (_dragItems.Contains(dragItem))
        {
            _dragItems.Remove(dragItem);
            dragItem.EventState = ButtonState.Idle;
            dragItem.AddWidgetDepth(-itemZOffset);
            dragItem.CachedTransform.localPosition = new Vector3(
                dragItem.transform.localPosition.x,
                dragItem.transform.localPosition.y,
                -1f);
        }
    }

    protected abstract void _SortByPosition(List<UIItemBase> dragItems);

    /// <summary>
    /// Activates items inside the focused ID window and deactivates the rest, calling SetActive
    /// only when the state actually changes.
    /// </summary>
    private void _RefreshActive()
    {
        foreach (UIItemBase item in items)
        {
            if (_IsFocusedItem(item))
            {
                if (item.Active == false)
                    item.SetActive(true);
            }
            else
            {
                if (item.Active)
                    item.SetActive(false);
            }
        }
    }
    #endregion

    #region SelectItem
    public abstract void ResetPickedItems();
    public void PickProcess(int idx)
    {
        PickProcess(items[idx]);
    }

    public abstract void PickProcess(UIItemBase item);

    public void ForcePick(int idx, SelectedState selectedState)
    {
        // Only the upper bound is checked; a negative index reaches the list access, whose error
        // is logged with the index and passed on.
        if (items.Count <= idx)
        {
            Debug.LogWarning("idx out of range!");
            return;
        }

        try
        {
            ForcePick(items[idx], selectedState);
        }
        catch (Exception)
        {
            Debug.LogError(idx);
            throw;
        }
    }

    /// <summary>
    /// Disabled items are skipped entirely, onPick included. Otherwise the state is stored on the
    /// item; Deselected removes it from the pick list, and either selected state appends it once,
    /// keeping its earlier place if already present. Other states change only the item. onPick
    /// fires for every enabled item.
    /// </summary>
    public virtual void ForcePick(UIItemBase item, SelectedState state)
    {
        if (item.IsEnabled == false)
            return;

        item.SelectedState = state;
        switch (state)
        {
            case SelectedState.Deselected:
                _pickedItems.Remove(item);
                break;
            case SelectedState.Selected1:
                if (!_pickedItems.Contains(item))
                    _pickedItems.Add(item);
                break;
            case SelectedState.Selected2:
                if (!_pickedItems.Contains(item))
                    _pickedItems.Add(item);
                break;
            default:
                break;
        }

        if (onPick != null)
            onPick(item);
    }

    /// <summary>
    /// Clears picks, then force-picks from start to end inclusive in either direction, so pick
    /// order follows the direction: Pick(5, 2, s) picks 5, 4, 3, 2 and leaves item 2 as PickedItem.
    /// Equal indexes pick one item.
    /// </summary>
    public void Pick(int startIndex, int endIndex, SelectedState state)
    {
        ResetPickedItems();
        if (startIndex < endIndex)
        {
            for (int i = startIndex; i <= endIndex; i++)
                ForcePick(i, state);
        }
        else
        {
            for (int i = startIndex; i >= endIndex; i--)
                ForcePick(i, state);
        }
    }

    /// <summary>
    /// Indexes are picked in list order; a repeated index is picked again but added to the list
    /// only once.
    /// </summary>
    public void Pick(List<int> indexes, SelectedState state)
    {
        ResetPickedItems();
        for (int i = 0; i < indexes.Count; i++)
        {
            ForcePick(indexes[i], state);
        }
    }

    public abstract void Pick(UIItemBase item, SelectedState state, bool changeCursor);
    public void Pick(int itemIndex, SelectedState state)
    {
        Pick(itemIndex, state, false);
    }

    public void Pick(UIItemBase item, SelectedState state)
    {
        Pick(item, state, false);
    }

    /// <summary>
    /// Out-of-range indexes are ignored silently, unlike ForcePick(int), which warns.
    /// </summary>
    public void Pick(int itemIndex, SelectedState state, bool changeCursor)
    {
        if (itemIndex < 0 || itemIndex >= items.Count)
            return;

        Pick(items[itemIndex], state, changeCursor);
    }

    /// <summary>
    /// Chooses the state from the first item: Selected1 there makes every item Selected2, otherwise
    /// Selected1. Picks are not reset first, so existing picks keep their place in the order.
    /// </summary>
    public void PickAll()
    {
        if (ItemCount > 0)
        {
            SelectedState state = items[0].SelectedState == SelectedState.Selected1
                                  ? SelectedState.Selected2
                                  : SelectedState.Selected1;
            for (int i = 0; i < ItemCount; i++)
                ForcePick(i, state);
        }
    }
    #endregion

    #region Undo Redo
    /// <summary>
    /// _CheckUndoRedo follows every buffer change so the buttons' enabled state matches CanUndo and
    /// CanRedo.
    /// </summary>
    public void ClearUndoBuffer()
    {
        _undoRedoBuffer.Clear();
        _CheckUndoRedo();
    }

    /// <summary>
    /// Stores a snapshot from _CollectUndoData, which returns null unless a subclass overrides it.
    /// </summary>
    public void PushUndoBuffer()
    {
        _undoRedoBuffer.Add(_CollectUndoData());
        _CheckUndoRedo();
    }

    public void OnUndo()
    {
        if (_undoRedoBuffer.CanUndo)
            _UndoProcess(_undoRedoBuffer.Undo());
        _CheckUndoRedo();
    }

    public void OnRedo()
    {
        if (_undoRedoBuffer.CanRedo)
            _RedoProcess(_undoRedoBuffer.Redo());
        _CheckUndoRedo();
    }

    protected virtual void _CheckUndoRedo()
    {
        if (_undoButton != null)
            _undoButton.IsEnabled = _undoRedoBuffer.CanUndo;
        if (_redoButton != null)
            _redoButton.IsEnabled = _undoRedoBuffer.CanRedo;
    }
    /// <summary>
    /// Subclass hooks: undo and redo receive whatever _CollectUndoData stored; the base does
    /// nothing.
    /// </summary>
    protected virtual void _UndoProcess(object data) { }
    protected virtual void _RedoProcess(object data) { }
    protected virtual object _CollectUndoData() { return null; }
    #endregion

    #region KeyCheck, PickUnderCursor
    /// <summary>
    /// Expects one call per frame, since held time is summed from Time.deltaTime. A fresh press
    /// fires at once; holding fires again each time the timer exceeds PressingThresholdArrow, then
    /// restarts it. Timers reset only when their action fires, so held time below the threshold
    /// carries over to the next hold, and with no handler set a timer keeps growing.
    /// </summary>
    public void CheckPressPageKey()
    {
        if (usePageKey == false)
            return;

        bool pageupPressed = Input.GetKeyDown(KeyCode.PageUp);
        bool pagedownPressed = Input.GetKeyDown(KeyCode.PageDown);

        float time = Time.deltaTime;
        if (Input.GetKey(KeyCode.PageUp)) pageupPressingTime += time;
        if (Input.GetKey(KeyCode.PageDown)) pagedownPressingTime += time;

        if (onPressPageUp != null)
        {
            if (pageupPressed || pageupPressingTime > PressingThresholdArrow)
            {
                pageupPressingTime = 0;
                onPressPageUp();
            }
        }
        if (onPressPageDown != null)
        {
            if (pagedownPressed || pagedownPressingTime > PressingThresholdArrow)
            {
                pagedownPressingTime = 0;
                onPressPageDown();
            }
        }
    }

    /// <summary>
    /// Same repeat scheme as CheckPressPageKey, with one timer per arrow.
    /// </summary>
    public void CheckPressArrowKey()
    {
        if (useArrowKey == false)
            return;

        bool upwardPressed = Input.GetKeyDown(KeyCode.UpArrow);
        bool downwardPressed = Input.GetKeyDown(KeyCode.DownArrow);
        bool leftwardPressed = Input.GetKeyDown(KeyCode.LeftArrow);
        bool rightwardPressed = Input.GetKeyDown(KeyCode.RightArrow);

        float time = Time.deltaTime;
        if (Input.GetKey(KeyCode.UpArrow)) upwardPressingTime += time;
        if (Input.GetKey(KeyCode.DownArrow)) downwardPressingTime += time;
        if (Input.GetKey(KeyCode.LeftArrow)) leftwardPressingTime += time;
        if (Input.GetKey(KeyCode.RightArrow)) rightwardPressingTime += time;

        if (onPressUpArrow != null)
        {
            if (upwardPressed || upwardPressingTime > PressingThresholdArrow)
            {
                upwardPressingTime = 0;
                onPressUpArrow();
            }
        }
        if (onPressDownArrow != null)
        {
            if (downwardPressed || downwardPressingTime > PressingThresholdArrow)
            {
                downwardPressingTime = 0;
                onPressDownArrow();
            }
        }
        if (onPressLeftArrow != null)
        {
            if (leftwardPressed || leftwardPressingTime > PressingThresholdArrow)
            {
                leftwardPressingTime = 0;
                onPressLeftArrow();
            }
        }
        if (onPressRightArrow != null)
        {
            if (rightwardPressed || rightwardPressingTime > PressingThresholdArrow)
            {
                rightwardPressingTime = 0;
                onPressRightArrow();
            }
        }
    }

    /// <summary>
    /// Moves back from the last pick by a screen less three items: ToleranceCount 10 and ItemIndex
    /// 25 give 18, clamped, then moved back to the nearest enabled item. Shift with multi-pick
    /// picks from the first pick to the target; otherwise only the target is picked. Both keep the
    /// first pick's state, then AutoScroll brings the result into view.
    /// </summary>
    public virtual void PickPageUp()
    {
        if (PickedItems.Count == 0)
            return;
        int gotoIdx;
        int beginningIdx = PickedItems[0].ItemIndex;
        gotoIdx = _GetBoundIndex(PickedItems[PickedItems.Count - 1].ItemIndex - (ToleranceCount - 3)); // 3:  한 화면에 보이는 갯수에 //  여분의 2줄을 제하고 (한줄은 겹치도록) 하나를 더 뺌.
        gotoIdx = _GetEnablePrev(gotoIdx);

        var state = PickedItems[0].SelectedState;

        var combi = GUIMainBase.CurrentKeyCombine;
        if (useMultiPicker && (combi & KeyCombine.Shift) == KeyCombine.Shift)
        {
            ResetPickedItems();
            Pick(beginningIdx, gotoIdx, state);
        }
        else
        {
            ResetPickedItems();
            Pick(gotoIdx, state);
        }

        AutoScroll();
    }

    /// <summary>
    /// Mirror of PickPageUp: the target is the last pick plus ToleranceCount - 3, clamped, then
    /// moved forward to the nearest enabled item.
    /// </summary>
    public virtual void PickPageDown()
    {
        if (PickedItems.Count == 0)
            return;

        int gotoIdx;
        int beginningIdx = PickedItems[0].ItemIndex;
        gotoIdx = _GetBoundIndex(PickedItems[PickedItems.Count - 1].ItemIndex + (ToleranceCount - 3));
        gotoIdx = _GetEnableNext(gotoIdx);

        var state = PickedItems[0].SelectedState;

        var combi = GUIMainBase.CurrentKeyCombine;
        if (useMultiPicker && (combi & KeyCombine.Shift) == KeyCombine.Shift)
        {
            ResetPickedItems();
            Pick(beginningIdx, gotoIdx, state);
        }
        else
        {
            ResetPickedItems();
            Pick(gotoIdx, state);
        }

        AutoScroll();
    }

    /// <summary>
    /// Ctrl+Shift with multi-pick extends from the first pick to the last enabled item, Ctrl jumps
    /// there, Shift with multi-pick extends one past the last pick, and otherwise the pick steps
    /// one forward. Combinations are compared exactly, so Ctrl+Shift without multi-pick takes the
    /// single-step branch.
    /// </summary>
    public virtual void PickNext()
    {
        if (PickedItems.Count == 0)
            return;

        int gotoIdx;
        int beginningIdx = PickedItems[0].ItemIndex;
        var state = PickedItems[0].SelectedState;

        var combi = GUIMainBase.CurrentKeyCombine;
        if (useMultiPicker && combi == KeyCombine.Ctrl_Shift)
        {
            gotoIdx = items.Count - 1;
            // The search cannot go past the last index, so a disabled last item falls back to the
            // current PickedItem's index.
            gotoIdx = _GetEnableNext(gotoIdx);

            ResetPickedItems();
            Pick(beginningIdx, gotoIdx, state);
        }
        else if (combi == KeyCombine.Ctrl)
        {
            gotoIdx = items.Count - 1;
            gotoIdx = _GetEnableNext(gotoIdx);

            ResetPickedItems();
            Pick(gotoIdx, state);
        }
        else if (useMultiPicker && combi == KeyCombine.Shift)
        {
            gotoIdx = _GetBoundIndex(PickedItems[PickedItems.Count - 1].ItemIndex + 1);
            gotoIdx = _GetEnableNext(gotoIdx);

            ResetPickedItems();
            Pick(beginningIdx, gotoIdx, state);
        }
        else
        {
            gotoIdx = _GetBoundIndex(PickedItems[PickedItems.Count - 1].ItemIndex + 1);
            gotoIdx = _GetEnableNext(gotoIdx);

            ResetPickedItems();
            Pick(gotoIdx, state);
        }
        
        AutoScroll();
    }

    /// <summary>
    /// Mirror of PickNext toward the start; the one-step branches begin at PickedItem, the same
    /// last pick PickNext uses.
    /// </summary>
    public virtual void PickPrev()
    {
        if (PickedItems.Count == 0)
            return;

        int gotoIdx;
        int beginningIdx = PickedItems[0].ItemIndex;
        var state = PickedItems[0].SelectedState;

        KeyCombine combi = GUIMainBase.CurrentKeyCombine;
        if (useMultiPicker && combi == KeyCombine.Ctrl_Shift)
        {
            gotoIdx = 0;
            gotoIdx = _GetEnablePrev(gotoIdx);

            ResetPickedItems();
            Pick(beginningIdx, gotoIdx, state);
        }
        else if (combi == KeyCombine.Ctrl)
        {
            gotoIdx = 0;
            gotoIdx = _GetEnablePrev(gotoIdx);

            ResetPickedItems();
            Pick(gotoIdx, state);
        }
        else if (useMultiPicker && combi == KeyCombine.Shift)
        {
            gotoIdx = _GetBoundIndex(PickedItem.ItemIndex - 1);
            gotoIdx = _GetEnablePrev(gotoIdx);

            ResetPickedItems();
            Pick(beginningIdx, gotoIdx, state);
        }
        else
        {
            gotoIdx = _GetBoundIndex(PickedItem.ItemIndex - 1);
            gotoIdx = _GetEnablePrev(gotoIdx);

            ResetPickedItems();
            Pick(gotoIdx, state);
        }
        
        AutoScroll();
    }

    /// <summary>
    /// Clamps to [0, Count - 1], and a one-item list yields 0; with an empty list a non-negative
    /// idx gives -1.
    /// </summary>
    protected int _GetBoundIndex(int idx)
    {
        if (items.Count == 1)
            return 0;

        if (idx < 0)
            return 0;
        if (idx >= items.Count)
            return items.Count - 1;
        return idx;
    }

    /// <summary>
    /// Walks forward to the first enabled item; past the end it returns PickedItem's index instead,
    /// so a disabled tail keeps the current pick. Expects next in range and a current pick.
    /// </summary>
    protected int _GetEnableNext(int next)
    {
        while (!items[next].IsEnabled)
        {
            next++;
            if (items.Count <= next)
            {
                next = PickedItem.ItemIndex;
                break;
            }
        }

        return next;
    }

    /// <summary>
    /// Backward mirror of _GetEnableNext, falling back to PickedItem's index below 0.
    /// </summary>
    protected int _GetEnablePrev(int prev)
    {
        while (!items[prev].IsEnabled)
        {
            prev--;
            if (prev < 0)
            {
                prev = PickedItem.ItemIndex;
                break;
            }
        }

        return prev;
    }
    #endregion

    #region Pooling
    /// <summary>
    /// Read only when the pooler is first created.
    /// </summary>
    public int maxPoolCount = 80;
    protected ItemBasePooler _pooler;

    /// <summary>
    /// Created on first use from itemsRoot, the prefab's UIItemBase and maxPoolCount; Clear also
    /// reaches it when a pool root exists.
    /// </summary>
    public ItemBasePooler Pooler
    {
        get
        {
            if (_pooler == null)
            {
                _pooler = ItemPooler<UIItemBase>.Create<ItemBasePooler>(
                    itemsRoot,
                    listItemPrefab.GetComponent<UIItemBase>(),
                    maxPoolCount);
            }
            return _pooler;
        }
    }

    /// <summary>
    /// Takes a pooled item under itemsRoot, fits it to this root's background and scales x and y by
    /// _ItemScale; it neither adds the item to items nor sets its ItemID.
    /// </summary>
    protected UIItemBase _AddItemBase()
    {
        UIItemBase item = Pooler.GetObject(itemsRoot);
        Resize(item);
        item.CachedTransform.localScale = new Vector3(_ItemScale, _ItemScale, 1f);
        return item;
    }

    /// <summary>
    /// Copies this root's background x scale and x position to the item's collider size and center
    /// and to its background, leaving y and z untouched.
    /// </summary>
    public virtual void Resize(UIItemBase item)
    {
        BoxCollider bc = (item.collider as BoxCollider);
        bc.size = new Vector3(background.cachedTransform.localScale.x, bc.size.y, bc.size.z);
        bc.center = new Vector3(background.cachedTransform.localPosition.x, bc.center.y, bc.center.z);
        Transform trm = item.background.cachedTransform;
        trm.localScale = new Vector3(background.cachedTransform.localScale.x, trm.localScale.y, trm.localScale.z);
        trm.localPosition = new Vector3(background.cachedTransform.localPosition.x, trm.localPosition.y, trm.localPosition.z);
    }
    #endregion
    /// <summary>
    /// Binds the undo and redo buttons, makes sure a RealDeltaTime component exists, and wires
    /// default handlers: page keys to PickPageUp/PickPageDown and, by keyDirection, left/right or
    /// up/down to PickPrev/PickNext. Handlers assigned before this run are replaced whenever the
    /// matching flag is set.
    /// </summary>
    protected override void OnAwake()
    {
        if (_undoButton != null)
            _undoButton.onClick = OnUndo;
        if (_redoButton != null)
            _redoButton.onClick = OnRedo;

        _realDeltaTime = GetComponent<RealDeltaTime>();
        if (_realDeltaTime == null)
        {
            _realDeltaTime = gameObject.AddComponent<RealDeltaTime>();
        }

        if (usePageKey)
        {
            onPressPageUp = PickPageUp;
            onPressPageDown = PickPageDown;
        }

        if (useArrowKey)
        {
            switch (keyDirection)
            {
                case Direction.Horizontal:
                    onPressLeftArrow = PickPrev;
                    onPressRightArrow = PickNext;
                    break;
                case Direction.Vertical:
                    onPressUpArrow = PickPrev;
                    onPressDownArrow = PickNext;
                    break;
            }
        }
    }

    protected override void OnUpdate()
    {
    }
}
