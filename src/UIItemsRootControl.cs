using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Item list laid out in rows of columsCount items between two boundaries: only the rows in view
/// are active, picks follow the Ctrl, Shift and right-button rules, and picked rows can be copied
/// and pasted between lists.
/// </summary>
public abstract class UIItemsRootControl : UIItemsRootBase
{
    public enum AutoFocus
    {
        None,
        PickAndFocused,
        PickAndNotFocused,
    }

    /// <summary>
    /// First line of the clipboard text for copied rows.
    /// </summary>
    public const string CopyFormat = "UIItemsRootControl";

    /// <summary>
    /// The list the last copy came from; a paste goes to it.
    /// </summary>
    public static UIItemsRootControl CopiedFocus { get; protected set; }
    static List<DataListItem> _copiedData;

    /// <summary>
    /// Top (or left) and bottom (or right) edges of the view.
    /// </summary>
    public Transform boundary1;
    public Transform boundary2;
    public int columsCount = 1;
    public bool useCopyPaste = false;

    protected int _activeStart;
    protected int _activeLast;
    protected bool _refreshActive;

    #region Layout
    protected float _BoundaryCenterX
    {
        get
        {
            if (boundary1 != null && boundary2 != null)
                return (boundary1.localPosition.x + boundary2.localPosition.x) * 0.5f;
            return background == null ? 0f : background.cachedTransform.localPosition.x;
        }
    }

    protected float _BoundaryCenterY
    {
        get
        {
            if (boundary1 != null && boundary2 != null)
                return (boundary1.localPosition.y + boundary2.localPosition.y) * 0.5f;
            return background == null ? 0f : background.cachedTransform.localPosition.y;
        }
    }

    /// <summary>
    /// Length of the view along the direction: the distance between the boundaries, or the
    /// background's size without them.
    /// </summary>
    protected float _ViewLength
    {
        get
        {
            bool vertical = direction == Direction.Vertical;
            if (boundary1 != null && boundary2 != null)
                return Mathf.Abs(vertical ? boundary1.localPosition.y - boundary2.localPosition.y : boundary1.localPosition.x - boundary2.localPosition.x);
            Vector3 scale = background.cachedTransform.localScale;
            return vertical ? scale.y : scale.x;
        }
    }

    protected override float _ItemGapsize
    {
        get { return (direction == Direction.Vertical ? ItemHeight : ItemWidth) * _ZoomScale; }
    }

    /// <summary>
    /// Items in view: rows that fit in the view times the columns.
    /// </summary>
    protected override float _ToleranceFloatCount
    {
        get { return _ViewLength / _ItemGapsize * columsCount; }
    }

    /// <summary>
    /// Item count rounded up to whole rows; an empty list reports 1 so scroll ranges never become
    /// zero.
    /// </summary>
    protected override float _ScrollbarMax
    {
        get { return ItemCount == 0 ? 1 : Mathf.CeilToInt((float)ItemCount / columsCount) * columsCount; }
    }

    /// <summary>
    /// Row idx / columsCount, column idx % columsCount; rows run down (or right) from the root.
    /// </summary>
    protected override Vector3 _CalcPos(int idx)
    {
        int row = idx / columsCount;
        int column = idx % columsCount;
        switch (direction)
        {
            case Direction.Horizontal: return new Vector3(row * ItemWidth, -column * ItemHeight, -1);
            default: return new Vector3(column * ItemWidth, -row * ItemHeight, -1);
        }
    }

    /// <summary>
    /// Forgets the item sizes read from the prefab, for a prefab that was resized.
    /// </summary>
    public void ResetLayoutParameters()
    {
        _itemWidth = float.NaN;
        _itemHeight = float.NaN;
        _itemScale = float.NaN;
        _itemXYRatio = float.NaN;
    }

    public bool IsViewArea(int itemID, int start, int last)
    {
        return itemID >= start && itemID <= last;
    }

    public UIItemBase FindItemByID(int itemID)
    {
        return items.Find(item => item.ItemID == itemID);
    }

    public abstract UIItemBase FindItemByDirectionPosition(float directionPosition);
    #endregion

    #region Unity Methods
    protected override void OnAwake()
    {
        base.OnAwake();

        if (Application.isPlaying)
            Refresh();
    }

    protected override void OnStart()
    {
        if (scrollbar != null)
        {
            RefreshScrollbar();
            scrollbar.onChange = _DoScroll;
        }
    }

    protected override void OnLateUpdate()
    {
        if (IsUpdateFrame)
        {
            IsUpdateFrame = false;

            if (onUpdateFrame != null)
                onUpdateFrame();
        }

        if (!enabled)
            return;

        float realTimeDelta = _realDeltaTime.UpdateRealTimeDelta();

        if (_isDragging)
        {
            if (HoveredRoot != this || (!GUIMainBase.IsPressMouseLeft && !GUIMainBase.IsPressMouseRight))
                _isDragging = false;
        }

        if (!useDragdropOrScroll)
        {
            if (_isDragging)
            {
                float delta = 0;
                switch (direction)
                {
                    case Direction.Horizontal: delta = -UICamera.lastTouchPosition.x + _downScreenPosition.x; break;
                    case Direction.Vertical: delta = UICamera.lastTouchPosition.y - _downScreenPosition.y; break;
                }

                delta = delta * columsCount / (_ItemGapsize * ScreenResolution.HeightScale);
                _downScreenPosition = UICamera.lastTouchPosition;

                if (delta != 0)
                {
                    _FocusByDeltaFloatIndex(delta);
                    _accumulationDragDelta += delta;
                }
            }
            else
            {
                if (Mathf.Abs(_accumulationDragDelta) < 0.0001f)
                    _isDragging = false;

                _FocusByDeltaFloatIndex(_accumulationDragDelta);
            }

            _accumulationDragDelta = NGUIMath.SpringLerp(_accumulationDragDelta, 0, 20, realTimeDelta);
        }

        if (IsScrolling)
        {
            _scrollMount += -5 * _scrollValue * scrollSpeed;
            _scrollValue = 0;
            if (Mathf.Abs(_scrollMount) < 0.0001f)
                IsScrolling = false;

            _FocusByDeltaFloatIndex(_scrollMount);
        }

        _scrollMount = NGUIMath.SpringLerp(_scrollMount, 0, 10, realTimeDelta);

        // Rows come into view or leave it here, once per frame, as FocusByFloatIndex flagged.
        if (_refreshActive)
        {
            _refreshActive = false;

            foreach (UIItemBase item in items)
            {
                if (_dragItems.Contains(item) || IsViewArea(item.ItemID, _activeStart, _activeLast))
                {
                    if (!item.Active) item.SetActive(true);
                }
                else if (item.Active)
                {
                    item.SetActive(false);
                }
            }
        }
    }
    #endregion

    #region Focus
    public override void Refresh()
    {
        base.Refresh();

        // In the editor the rows are the items placed under the root; in play they are bound.
        if (!Application.isPlaying)
        {
            _InitializeDataList();
            return;
        }

        RepositeAll();
        FocusByFloatIndex(FocusedFloatIndex);
    }

    public virtual void Open()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
                child.gameObject.SetActive(true);
        }
        enabled = true;

        FocusByFloatIndex(FocusedFloatIndex);
    }

    public override void FocusByFloatIndex(float floatIndex)
    {
        if (!enabled) return;
        if (window != null && !window.IsOpened) return;

        float minIndex = 0f;
        if (floatIndex < minIndex) floatIndex = minIndex;

        float toleranceFloatCount = _ToleranceFloatCount;
        int toleranceIntCount = ToleranceCount;
        float focusedMaxValue = _ScrollbarMax;
        float focusedFieldSize = _ScrollbarSize;

        float maxValue = focusedMaxValue - focusedFieldSize;
        if (maxValue < minIndex) maxValue = minIndex;
        if (floatIndex > maxValue) floatIndex = maxValue;

        _UpdateScrollbar(floatIndex, focusedFieldSize, focusedMaxValue);

        float floatColumns = (toleranceFloatCount / 2 + floatIndex) / columsCount;
        Vector3 itemsRootLocalPos = itemsRoot.localPosition;
        switch (direction)
        {
            case Direction.Horizontal: itemsRoot.localPosition = new Vector3(_ItemGapsize * (-floatColumns + 0.5f) - _ZoomScale * _BoundaryCenterX, itemsRootLocalPos.y, itemsRootLocalPos.z); break;
            case Direction.Vertical: itemsRoot.localPosition = new Vector3(itemsRootLocalPos.x, _ItemGapsize * (floatColumns - 0.5f) + _ZoomScale * _BoundaryCenterY, itemsRootLocalPos.z); break;
        }

        int startIndex = _ConvertFloatIndexToIntIndex(floatIndex);
        _activeStart = startIndex;
        _activeLast = startIndex + toleranceIntCount;
        _refreshActive = true;

        if (onFocusByIndex != null) onFocusByIndex((int)floatIndex);

        FocusedFloatIndex = floatIndex;
    }

    /// <summary>
    /// Lays the rows out again after they were bound, and optionally picks one.
    /// </summary>
    public virtual void UpdateItems(int pickIndex = 0, AutoFocus autoPick = AutoFocus.None)
    {
        RepositeAll();
        FocusByFloatIndex(FocusedFloatIndex);

        if (autoPick != AutoFocus.None && pickIndex >= 0 && pickIndex < ItemCount)
        {
            Pick(pickIndex, SelectedState.Selected1, autoPick == AutoFocus.PickAndFocused);
            AutoScroll();
        }

        IsUpdateFrame = true;
    }
    #endregion

    #region Pick
    public override void ResetPickedItems()
    {
        // A copy is walked because ForcePick removes entries from _pickedItems.
        foreach (UIItemBase item in _pickedItems.ToArray())
            ForcePick(item, SelectedState.Deselected);
    }

    public override void Pick(UIItemBase item, SelectedState state, bool changeCursor)
    {
        if (!item.IsEnabled) return;

        ResetPickedItems();
        ForcePick(item, state);

        if (IsOpened && changeCursor) KeyFocus();
    }

    public void ForcePick(UIItemBase item)
    {
        ForcePick(item, SelectedState.Selected1);
    }

    public void PickLastItem(SelectedState state)
    {
        if (ItemCount == 0) return;

        Pick(ItemCount - 1, state);
        AutoScroll();
    }

    /// <summary>
    /// A click picks the row alone. With the multiple picker, Ctrl adds or removes the row and
    /// Shift picks the range from the first picked row. The right button picks with the second
    /// state where the list has two pickers, and keeps a pick that already holds the row.
    /// </summary>
    public override void PickProcess(UIItemBase item)
    {
        if (!item.IsEnabled) return;

        bool right = Input.GetMouseButtonUp(1) || Input.GetMouseButton(1);
        SelectedState state = right && useDualPicker ? SelectedState.Selected2 : SelectedState.Selected1;

        KeyFocus();

        if (right && !useDualPicker && item.SelectedState != SelectedState.Deselected)
        {
            if (onPick != null) onPick(item);
        }
        else if (useMultiPicker && GUIMainBase.CurrentKeyCombine == KeyCombine.Ctrl)
        {
            ForcePick(item, item.SelectedState == SelectedState.Deselected ? state : SelectedState.Deselected);
        }
        else if (useMultiPicker && GUIMainBase.CurrentKeyCombine == KeyCombine.Shift && PickedItems.Count > 0)
        {
            Pick(PickedItems[0].ItemIndex, item.ItemIndex, PickedItems[0].SelectedState);
        }
        else
        {
            ResetPickedItems();
            ForcePick(item, state);
        }
    }
    #endregion

    #region Copy and Paste
    /// <summary>
    /// Copies the picked rows in list order; the clipboard gets CopyFormat and a line of
    /// tab-separated columns per row.
    /// </summary>
    public void OnCopy()
    {
        if (PickedItems.Count == 0) return;

        List<UIItemBase> picked = new List<UIItemBase>(PickedItems);
        picked.Sort((item1, item2) => item1.ItemID.CompareTo(item2.ItemID));

        _copiedData = new List<DataListItem>();
        StringBuilder text = new StringBuilder(CopyFormat);
        foreach (UIItemBase item in picked)
        {
            DataListItem data = new DataListItem(item.GetData());
            _copiedData.Add(data);

            text.Append('\n');
            for (int i = 0; i < data.attributes.Count; i++)
            {
                if (i > 0) text.Append('\t');
                text.Append(data.attributes[i]);
            }
        }

        CopiedFocus = this;
        ClipboardHelper.SetText(text.ToString());
    }

    public void OnPaste()
    {
        if (useCopyPaste)
            _PasteProcess();
    }

    /// <summary>
    /// Copies of the copied rows, or none when the clipboard no longer holds a copy of rows.
    /// </summary>
    protected List<DataListItem> _GetCopiedData()
    {
        List<DataListItem> copied = new List<DataListItem>();
        if (_copiedData == null || ClipboardHelper.GetFormat() != CopyFormat)
            return copied;

        foreach (DataListItem data in _copiedData)
            copied.Add(new DataListItem(data));
        return copied;
    }

    protected abstract void _InitializeDataList();
    protected abstract void _PasteProcess();
    #endregion
}
