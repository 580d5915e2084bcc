/*
 * Builds a scrollable list of task lines from TSKCommon.srcList, turning each entry's
 * "::"-separated parameters into pooled text, icon, icon-text or dual elements laid out in
 * columns. A redraw fills each line's element list through _RefreshLineUI, _AddElement and
 * _SetLineUI, then _UpdateBox draws nested background boxes from each entry's Level. Movement
 * along the item axis goes through the base list's float index. Column movement goes through
 * FocusByFloatIndex2, which shifts ColumnRootPosition and backgroundRoot and keeps
 * horizontalScrollbar in sync. Focus state is static, so all instances share one focused line,
 * column and block, and OnLateUpdate applies drag inertia, wheel scrolling and item visibility
 * each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITaskSource : UIList3
{
	public UITaskIcon iconPrefab;
	protected TaskElementPooler _iconElemPooler;
	public UITaskText textPrefab;
	protected TaskElementPooler _textElemPooler;
	public UITaskIconText iconTextPrefab;
	protected TaskElementPooler _iconTextElemPooler;
	public UITaskIconTextIconText iconTextIconTextPrefab;
	protected TaskElementPooler _iconTextIconTextElemPooler;

	public UISprite backgroundPrefab;
	protected SpriteItemPooler _backgroundPooler;
	public Transform backgroundRoot;

	public UISprite background2;
	public UISprite originalBackground;

	public UIScrollBar horizontalScrollbar;

	/// <summary>
	/// Lazily creates the icon element pool on first use, parented to itemsRoot and sized at 40% of
	/// maxPoolCount rounded, e.g. 25 becomes 10; Initialize creates it eagerly instead.
	/// </summary>
	public TaskElementPooler IconElemPooler
	{
		get
		{
			if (_iconElemPooler == null)
			{
				_iconElemPooler = ItemPooler<UITaskElement>.Create<TaskElementPooler>(this.itemsRoot, this.iconPrefab, Mathf.RoundToInt(maxPoolCount * 0.4f));
			}

			return _iconElemPooler;
		}
	}

	/// <summary>
	/// Same lazy pattern as IconElemPooler, for text-only elements.
	/// </summary>
	public TaskElementPooler TextElemPooler
	{
		get
		{
			if (_textElemPooler == null)
			{
				_textElemPooler = ItemPooler<UITaskElement>.Create<TaskElementPooler>(this.itemsRoot, this.textPrefab, Mathf.RoundToInt(maxPoolCount * 0.4f));
			}

			return _textElemPooler;
		}
	}

	public TaskElementPooler IconTextElemPooler
	{
		get
		{
			if (_iconTextElemPooler == null)
			{
				_iconTextElemPooler = ItemPooler<UITaskElement>.Create<TaskElementPooler>(this.itemsRoot, this.iconTextPrefab, Mathf.RoundToInt(maxPoolCount * 0.4f));
			}

			return _iconTextElemPooler;
		}
	}

	public TaskElementPooler IconTextIconTextElemPooler
	{
		get
		{
			if (_iconTextIconTextElemPooler == null)
			{
				_iconTextIconTextElemPooler = ItemPooler<UITaskElement>.Create<TaskElementPooler>(this.itemsRoot, this.iconTextIconTextPrefab, Mathf.RoundToInt(maxPoolCount * 0.4f));
			}

			return _iconTextIconTextElemPooler;
		}
	}

	/// <summary>
	/// Lazily creates the box pool used by _UpdateBox and _ClearBox; its size scales maxPoolCount
	/// by PressingThresholdTab.
	/// </summary>
	public SpriteItemPooler BackgroundPooler
	{
		get
		{
			if (_backgroundPooler == null)
			{
				_backgroundPooler = ItemPooler<UISprite>.Create<SpriteItemPooler>(this.itemsRoot, this.backgroundPrefab, Mathf.RoundToInt(maxPoolCount * PressingThresholdTab));
			}

			return _backgroundPooler;
		}
	}

	/// <summary>
	/// Static, so focus is shared by every instance; -1 means nothing is focused, as set by
	/// OnDefocused.
	/// </summary>
	public static int FocusedColumn { get; set; }
	public static int FocusedLine { get; set; }
	public static UITaskElement FocusedBlock { get; set; }
	/// <summary>
	/// Set only when OnFocused is called with cached true; OnDefocused leaves it unchanged.
	/// </summary>
	public static int CachedColumnIndex { get; set; }

	/// <summary>
	/// Current horizontal scroll offset in pixels, kept between 0 and MaxItemWidth minus ViewWidth
	/// by the clamping in FocusByFloatIndex2.
	/// </summary>
	protected float _FocusedFloatIndex2 { get; private set; }
	/// <summary>
	/// The x of the line prefab's root, captured by Initialize; scrolling subtracts the offset from
	/// it to get ColumnRootPosition.
	/// </summary>
	public float InitialColumnPosition { get; private set; }
	public float ColumnRootPosition { get; private set; }

	public Vector2 verticalScrollbarOffset = new Vector2(7.0f, 0.0f);

	private bool _ignoreEvent = false;
	/// <summary>
	/// Column-axis counterpart of the base _accumulationDragDelta: drag motion still to apply after
	/// release, decaying toward zero each frame.
	/// </summary>
	private float _accumulationDragDelta2 = 0.0f;

	/// <summary>
	/// Total content width; Clear resets it to ViewWidth, which leaves zero horizontal scroll
	/// range.
	/// </summary>
	private float _maxItemWidth = 0;
	/// <summary>
	/// True while _UpdateScrollbar2 writes the scrollbar, so any onChange raised by those writes
	/// does not feed back into FocusByFloatIndex2 through _DoScroll2.
	/// </summary>
	private bool _ignoreScrollCallbacks2 = false;

	/// <summary>
	/// One entry per nesting box drawn behind the lines; _UpdateBox reuses entries by position and
	/// releases the surplus.
	/// </summary>
	private List<BackgroundInfo> _backgrounds = new List<BackgroundInfo>();
	private bool _showBox = false;

	/// <summary>
	/// The old block is read before the static state is cleared, so FocusedBlock is already null
	/// when RecoveryShape runs on it.
	/// </summary>
	public static void OnDefocused()
	{
		UITaskElement cachedBlock = FocusedBlock;
		FocusedBlock = null;
		FocusedLine = -1;
		FocusedColumn = -1;

		if (cachedBlock != null)
		{
			cachedBlock.RecoveryShape();
		}
	}

	public static void OnFocused(int line, int column, bool cached)
	{
		FocusedLine = line;
		FocusedColumn = column;

		if (cached)
		{
			CachedColumnIndex = column;
		}
	}

	/// <summary>
	/// Defocuses only when the element's line or column differs from the current focus, so clicking
	/// the focused element again keeps its shape; the parent line is then picked in
	/// TaskEditor.Source, and OnLateUpdate applies FocusShape to the new block.
	/// </summary>
	public static void MoveFocus(UITaskElement taskElement, bool cached = false)
	{
		if ((FocusedColumn != taskElement.columnIndex) || (FocusedLine != taskElement.ParentLine.ItemIndex))
		{
			OnDefocused();
		}

		OnFocused(taskElement.ParentLine.ItemIndex, taskElement.columnIndex, cached);
		TaskEditor.Source.Pick(taskElement.ParentLine, SelectedState.Selected1);
		
		// http 링크라면 링크 열어주기
		string etc = taskElement.ParentLine.getEtc(taskElement.columnIndex);
		if (etc != null && etc.StartsWith("http"))
		{
			Application.OpenURL(etc);
		}
	}

	/// <summary>
	/// Falls back to the serialized background as the full-range view, then resets horizontal
	/// scroll to zero before the base awake; FocusByFloatIndex2 does nothing if the component is
	/// disabled or the window is closed.
	/// </summary>
	protected override void OnAwake()
	{
		if (originalBackground == null)
		{
			originalBackground = background;
		}

		this._showBox = true;
		FocusByFloatIndex2(0.0f);

		base.OnAwake();
	}

	/// <summary>
	/// The scrollbar is synced before onChange is hooked, so this first sync cannot reach
	/// _DoScroll2.
	/// </summary>
	protected override void OnStart()
	{
		base.OnStart();

		if (horizontalScrollbar != null)
		{
			RefreshScrollbar2();
			horizontalScrollbar.onChange = this._DoScroll2;
		}
	}

	/// <summary>
	/// Brings FocusedBlock in line with FocusedLine and FocusedColumn, restoring the old block's
	/// shape first; out-of-range or null slots leave the block as it is.
	/// </summary>
	protected override void OnLateUpdate()
	{
		if ((FocusedLine > -1) && (FocusedColumn > -1) && (items.Count > FocusedLine) && (items[FocusedLine] != null))
		{
			UITaskLine line = items[FocusedLine] as UITaskLine;

			if ((line.items.Count > FocusedColumn) && (line.items[FocusedColumn] != null))
			{
				UITaskElement column = line.items[FocusedColumn];

				if (FocusedBlock != column)
				{
					if (FocusedBlock != null)
					{
						FocusedBlock.RecoveryShape();
					}

					FocusedBlock = column;
					FocusedBlock.FocusShape();
				}
			}
		}

        if (IsUpdateFrame)
        {
            IsUpdateFrame = false;

            if (onUpdateFrame != null)
            {
                onUpdateFrame();
            }
        }

		// Everything below runs only while enabled; the focus sync and frame callback above run
		// regardless.
		if (!base.enabled)
		{
			return;
		}

		float delta = this._realDeltaTime.UpdateRealTimeDelta();

		// A drag ends once the pointer leaves this root or neither mouse button is held.
		if (_isDragging)
		{
			if (UIItemsRootBase.HoveredRoot != this || (!GUIMainBase.IsPressMouseLeft && !GUIMainBase.IsPressMouseRight))
			{
				_isDragging = false;
			}
		}

		if (!useDragdropOrScroll)
		{
			if (_isDragging)
			{
				float deltaXRatio = 0;
				float deltaYRatio = 0;

				// Horizontal lists take x motion for items and y motion for columns, vertical
				// lists swap them; dragging left gives a positive delta on whichever axis uses x,
				// dragging up a positive delta on whichever uses y.
				switch (direction)
				{
					case Direction.Horizontal:
						deltaXRatio = -UICamera.lastTouchPosition.x + _downScreenPosition.x;
						deltaYRatio = UICamera.lastTouchPosition.y - _downScreenPosition.y;
						break;
					case Direction.Vertical:
						deltaXRatio = UICamera.lastTouchPosition.y - _downScreenPosition.y;
						deltaYRatio = -UICamera.lastTouchPosition.x + _downScreenPosition.x;
						break;
				}

				// The item delta becomes item units: pixels times columsCount over the gap size,
				// e.g. 40 px with columsCount 1, gap 80 and scale 1 gives half an item. The column
				// delta becomes a fraction of view width, turned back into pixels via Screen.width
				// in _FocusByDeltaFloatIndex2.
				deltaXRatio = deltaXRatio * columsCount / (_ItemGapsize * ScreenResolution.HeightScale);
				deltaYRatio = deltaYRatio / (ViewWidth * ScreenResolution.HeightScale);

				// Resetting the reference point makes each frame apply only the movement since the
				// previous frame.
				_downScreenPosition = UICamera.lastTouchPosition;

				if (deltaXRatio != 0)
				{
					_FocusByDeltaFloatIndex(deltaXRatio);
					this._accumulationDragDelta += deltaXRatio;
				}

				if (deltaYRatio != 0)
				{
					_FocusByDeltaFloatIndex2(deltaYRatio);
					this._accumulationDragDelta2 += deltaYRatio;
				}
			}
			else
			{
				// After release the leftover accumulated deltas keep scrolling as inertia; once
				// both are near zero the drag flag is cleared.
				if (Mathf.Abs(_accumulationDragDelta) < 0.0001f && Mathf.Abs(_accumulationDragDelta2) < 0.0001f)
				{
					_isDragging = false;
				}

				_FocusByDeltaFloatIndex(_accumulationDragDelta);
				_FocusByDeltaFloatIndex2(_accumulationDragDelta2);
			}

			// SpringLerp toward zero with strength 20 makes the inertia fade over a few frames.
			_accumulationDragDelta = NGUIMath.SpringLerp(_accumulationDragDelta, 0f, 20f, delta);
			_accumulationDragDelta2 = NGUIMath.SpringLerp(_accumulationDragDelta2, 0f, 20f, delta);
		}

		// Wheel input adds -5 times the value times scrollSpeed to _scrollMount, which is applied
		// as an item delta and decays below with strength 10.
		if (IsScrolling)
		{
			_scrollMount += -5.0f * _scrollValue * this.scrollSpeed;
			_scrollValue = 0.0f;

			if (Mathf.Abs(_scrollMount) < 0.0001f)
			{
				IsScrolling = false;
			}

			_FocusByDeltaFloatIndex(_scrollMount);
		}

		_scrollMount = NGUIMath.SpringLerp(_scrollMount, 0f, 10f, delta);

		// Shows items being dragged or lying between _activeStart and _activeLast and hides the
		// rest, calling SetActive only when the state changes.
		if (_refreshActive)
		{
			_refreshActive = false;

			foreach (UIItemBase item in items)
			{
				if (_dragItems.Contains(item) || IsViewArea(item.ItemID, _activeStart, _activeLast))
				{
					if (!item.Active)
					{
						item.SetActive(true);
					}
				}
				else if (item.Active)
				{
					item.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Must run before scrolling or redraws: it captures the column origin, aligns backgroundRoot
	/// with it, and creates the line pool plus every element and box pool, replacing any created
	/// lazily.
	/// </summary>
	public void Initialize()
	{
		InitialColumnPosition = listItemPrefab.GetComponent<UITaskLine>().root.localPosition.x;
		ColumnRootPosition = InitialColumnPosition;
		backgroundRoot.localPosition = new Vector3(ColumnRootPosition, backgroundRoot.localPosition.y, backgroundRoot.localPosition.z);

		_pooler = ItemPooler<UIItemBase>.Create<ItemBasePooler>(this.itemsRoot, this.listItemPrefab.GetComponent<UIItemBase>(), maxPoolCount);

		_textElemPooler = ItemPooler<UITaskElement>.Create<TaskElementPooler>(this.itemsRoot, this.textPrefab, Mathf.RoundToInt(maxPoolCount * 0.4f));
		_iconElemPooler = ItemPooler<UITaskElement>.Create<TaskElementPooler>(this.itemsRoot, this.iconPrefab, Mathf.RoundToInt(maxPoolCount * 0.4f));
		_iconTextElemPooler = ItemPooler<UITaskElement>.Create<TaskElementPooler>(this.itemsRoot, this.iconTextPrefab, Mathf.RoundToInt(maxPoolCount * 0.4f));
		_iconTextIconTextElemPooler = ItemPooler<UITaskElement>.Create<TaskElementPooler>(this.itemsRoot, this.iconTextIconTextPrefab, Mathf.RoundToInt(maxPoolCount * 0.4f));
		_backgroundPooler = ItemPooler<UISprite>.Create<SpriteItemPooler>(this.itemsRoot, this.backgroundPrefab, Mathf.RoundToInt(maxPoolCount * PressingThresholdTab));
	}

	public override void FocusByFloatIndex(float floatIndex)
	{
		if (_ignoreEvent == false)
		{
			this._ignoreEvent = true;
			this._ignoreEvent = false;
			base.FocusByFloatIndex(floatIndex);
		}
	}

	/// <summary>
	/// Clamps the upper bound first and the lower bound second, so content narrower than the view
	/// pins the offset at 0. Example: MaxItemWidth 1000, ViewWidth 400 and a request of 700 give
	/// 600, and ColumnRootPosition becomes InitialColumnPosition minus 600.
	/// </summary>
	public void FocusByFloatIndex2(float floatIndex)
	{
		if (!enabled)
		{
			return;
		}

		if (window != null && !window.IsOpened)
		{
			return;
		}

		float maxValue = this.MaxItemWidth;
		float sizeValue = this.ViewWidth;
		float maxScrollValue = maxValue - sizeValue;

		if (floatIndex > maxScrollValue)
		{
			floatIndex = maxScrollValue;
		}

		if (floatIndex < 0.0f)
		{
			floatIndex = 0.0f;
		}

		this.ColumnRootPosition = this.InitialColumnPosition - floatIndex;
		backgroundRoot.localPosition = new Vector3(ColumnRootPosition, backgroundRoot.localPosition.y, backgroundRoot.localPosition.z);

		this._UpdateScrollbar2(floatIndex, sizeValue, maxValue);

		// Each item is cast to UITaskLine, so the list must hold task lines only.
		foreach (UITaskLine item in this.items)
		{
			item.RepositeColumns();
		}

		this._FocusedFloatIndex2 = floatIndex;
	}

	/// <summary>
	/// Tiny deltas are ignored. The delta is a fraction of screen width, so 0.1 on a 1920-pixel
	/// screen moves 192 px; negative results are sent as 0, and FocusByFloatIndex2 clamps the upper
	/// end.
	/// </summary>
	void _FocusByDeltaFloatIndex2(float deltaFloatIndex)
	{
		if (Mathf.Abs(deltaFloatIndex) < 0.00001f)
		{
			return;
		}

		deltaFloatIndex *= Screen.width;

		if (_FocusedFloatIndex2 + deltaFloatIndex <= 0)
		{
			FocusByFloatIndex2(0);
		}
		else
		{
			FocusByFloatIndex2(_FocusedFloatIndex2 + deltaFloatIndex);
		}
	}

	/// <summary>
	/// Maps the pixel offset to a 0–1 value over max minus size, e.g. 300 of 600 gives 0.5; equal
	/// max and size give 0 instead of dividing by zero. Bar size is the visible fraction capped at
	/// 0.999, and it is left as is when max is not positive.
	/// </summary>
	void _UpdateScrollbar2(float floatIndex, float size, float max)
	{
		if (horizontalScrollbar != null)
		{
			this._ignoreScrollCallbacks2 = true;

			if (max == size)
			{
				horizontalScrollbar.scrollValue = 0;
			}
			else
			{
				horizontalScrollbar.scrollValue = floatIndex / (max - size);
			}

			if (max > 0)
			{
				float clampedSize = (size / max);
				horizontalScrollbar.barSize = (clampedSize > 0.999f) ? 0.999f : clampedSize;
			}

			this._ignoreScrollCallbacks2 = false;
		}
	}

	/// <summary>
	/// Turns the bar's 0–1 value back into pixels over the scroll range, e.g. 0.5 with MaxItemWidth
	/// 1000 and ViewWidth 400 gives 300; values outside 0–1 are logged and dropped.
	/// </summary>
	void _DoScroll2(UIScrollBar scrollbar)
	{
		if (this._ignoreScrollCallbacks2)
		{
			return;
		}

		if (horizontalScrollbar.scrollValue < 0 ||
			horizontalScrollbar.scrollValue > 1)
		{
			Debug.LogError("Scrollbar의 scrollvalue 값의 범위는 0~1이어야 합니다.");
			return;
		}

		float scrollValue = MaxItemWidth - ViewWidth;
		this.FocusByFloatIndex2(horizontalScrollbar.scrollValue * scrollValue);
	}

	public void RefreshScrollbar2()
	{
		this._UpdateScrollbar2(this._FocusedFloatIndex2, this.ViewWidth, this.MaxItemWidth);
	}

	/// <summary>
	/// Scrolls only when the picked item falls outside FocusedIndex+1 to
	/// ToleranceCount+FocusedIndex-2 as judged by IsViewArea; e.g. FocusedIndex 10 and
	/// ToleranceCount 20 give the range 11 to 28.
	/// </summary>
	public override void AutoScroll()
	{
		int preIndex = this.FocusedIndex + 1;
		int lastIndex = ToleranceCount + this.FocusedIndex - 2;

		if (this.PickedItem != null && !this.IsViewArea(this.PickedItem.ItemID, preIndex, lastIndex))
		{
			base.AutoScroll();
		}
	}

	/// <summary>
	/// Read from the background sprite's x scale, so swapping background in ChangeViewRange changes
	/// it.
	/// </summary>
	public float ViewWidth
	{
		get
		{
			return this.background.cachedTransform.localScale.x;
		}
	}

	/// <summary>
	/// Setting it re-syncs the scrollbar at once but does not re-clamp the current offset.
	/// </summary>
	public float MaxItemWidth
	{
		get
		{
			return this._maxItemWidth;
		}
		set
		{
			this._maxItemWidth = value;
			this.RefreshScrollbar2();
		}
	}

	/// <summary>
	/// Picks the pool by content: a TaskDualElement uses the icon-text-icon-text pool; otherwise no
	/// icon means the text pool even with empty text, an icon with empty text the icon pool, and
	/// both the icon-text pool. Without a line the element is parented to itemsRoot at x 0.
	/// </summary>
	public UITaskElement CreateOrDequeueTaskElement(UITaskLine line, int columnIndex, TaskElement element)
	{
		UITaskElement newoby;

		if (element is TaskDualElement)
		{
			newoby = this.IconTextIconTextElemPooler.GetObject(line == null ? this.itemsRoot : line.root);
		}
		else if (element.icon == null)
		{
			newoby = this.TextElemPooler.GetObject(line == null ? this.itemsRoot : line.root);
		}
		else if (string.IsNullOrEmpty(element.text))
		{
			newoby = this.IconElemPooler.GetObject(line == null ? this.itemsRoot : line.root);
		}
		else
		{
			newoby = this.IconTextElemPooler.GetObject(line == null ? this.itemsRoot : line.root);
		}

		newoby.RegisterLine(line);
		newoby.columnIndex = columnIndex;
		newoby.SetValue(line == null ? 0 : line.CalculateColumnPosition(columnIndex), element);

		return newoby;
	}

	/// <summary>
	/// Gives a detached element with column -1 and no parent line.
	/// </summary>
	public UITaskElement CreateOrDequeueTaskElement(TaskElement element)
	{
		return CreateOrDequeueTaskElement(null, -1, element);
	}

	/// <summary>
	/// Returns the element to the pool matching its runtime type; an element of none of these types
	/// is not released.
	/// </summary>
	public void EnqueueTaskElement(UITaskElement item)
	{
		if (item is UITaskIcon)
		{
			this.IconElemPooler.ReleaseObject(item);
		}
		else if (item is UITaskText)
		{
			this.TextElemPooler.ReleaseObject(item);
		}
		else if (item is UITaskIconText)
		{
			this.IconTextElemPooler.ReleaseObject(item);
		}
		else if (item is UITaskIconTextIconText)
		{
			this.IconTextIconTextElemPooler.ReleaseObject(item);
		}
	}

	public override void Pick(UIItemBase item, SelectedState state, bool changeCursor)
	{
		if (this._ignoreEvent == false)
		{
			this._ignoreEvent = true;
			this._ignoreEvent = false;
			base.Pick(item, state, changeCursor);
		}
	}

	public override void ForcePick(UIItemBase item, SelectedState state)
	{
		if (_ignoreEvent == false)
		{
			this._ignoreEvent = true;
			this._ignoreEvent = false;
			base.ForcePick(item, state);
		}
	}

	/// <summary>
	/// Collapsing MaxItemWidth to ViewWidth makes the scroll range zero and resets the scrollbar
	/// before the base clears the items.
	/// </summary>
	public override void Clear()
	{
		if (_ignoreEvent == false)
		{
			this._ignoreEvent = true;
			this.MaxItemWidth = ViewWidth;
			this._ignoreEvent = false;
			base.Clear();
		}
	}

	public override void Delete(int itemIndex)
	{
		base.Delete(itemIndex);
	}

	/// <summary>
	/// The arguments are ignored: it always updates with pick index 0 and moves horizontal scroll
	/// back to the left edge.
	/// </summary>
	public override void UpdateItems(int pickIndex = 0, AutoFocus autoPick = 0)
	{
		base.UpdateItems(0);
		this.FocusByFloatIndex2(0);
	}

	/// <summary>
	/// Full rebuild order: drop focus, clear items, rebuild line data from srcList, then update
	/// items, which also resets horizontal scroll.
	/// </summary>
	public void RedrawUI()
	{
		OnDefocused();
		Clear();
		this._RedrawUI();
		UpdateItems(0);
	}

	public void PartialRedrawUI(bool reorderIndex, List<int> indexes = null)
	{
		OnDefocused();
		this._PartialRedrawUI(indexes);
	}

	/// <summary>
	/// Pads srcList to at least 50 entries and makes sure it ends with a BLANK entry, appending one
	/// if needed, before renumbering lines and building every line's UI and boxes.
	/// </summary>
	void _RedrawUI()
	{
		while (TSKCommon.srcList.Count < 50)
		{
			TSKCommon.srcList.Add(new Element());
		}

		if ((TSKCommon.srcList.Count == 0) || (TSKCommon.srcList[TSKCommon.srcList.Count - 1].lineState != TSKCommand.LINESTATE.BLANK))
		{
			TSKCommon.srcList.Add(new Element());
		}

		TSKCommon.UpdateLineNumber(true);

		for (int position = 0; position <= TSKCommon.srcList.Count - 1; position++)
		{
			_RefreshLineUI(position, TSKCommon.srcList[position]);
		}

		this._UpdateBox();
	}

	/// <summary>
	/// Rebuilds only lines listed in indexes or whose Level differs from PrevLevel, clearing each
	/// first so its elements are not appended twice.
	/// </summary>
	void _PartialRedrawUI(List<int> indexes = null)
	{
		TSKCommon.UpdateLineNumber(true);

		for (int i = 0; i < TSKCommon.srcList.Count; i++)
		{
			Element e = TSKCommon.srcList[i];

			if ((indexes != null && indexes.Contains(i)) || (e.PrevLevel != e.Level))
			{
				this._ClearLine(i);
				this._RefreshLineUI(i, e);
			}
		}

		UpdateItems(0);

		this._UpdateBox();
	}

	/// <summary>
	/// Each param is split on "::" into tag and value parts. A "txt" entry becomes a black text
	/// element; if a "link" tag sits at an even position, the part after it becomes the element's
	/// etc and the text turns blue and clickable, e.g. "txt::Docs::link::X" gives clickable "Docs"
	/// with etc "X". An "img" entry gives an icon element; other tags and entries with no value are
	/// skipped, and BLANK lines are cleared.
	/// </summary>
	void _RefreshLineUI(int position, Element e)
	{
		if (e.lineState == TSKCommand.LINESTATE.BLANK)
		{
			this._ClearLine(position);
		}
		else
		{
			for (int i = 0; i < e.paramList.Count; i++)
			{
				string[] line = e.paramList[i].Split(new string[] { "::" }, System.StringSplitOptions.None);

				if (line.Length < 2)
				{
					continue;
				}

				if (line[0].Equals("txt"))
				{
					if (line.Length > 2)
					{
						bool clickable = false;
						string link = null;

						for (int linkindex = 0; linkindex < line.Length; linkindex += 2)
						{
							if (line[linkindex].Equals("link"))
							{
								link = line[linkindex + 1];
								clickable = true;
								break;
							}
						}

						if (clickable)
						{
							this._AddElement(position, null, line[1], link, BLOCK.COLOR.BLUE, true);
						}
						else
						{
							this._AddElement(position, null, line[1], false);
						}
					}
					else
					{
						this._AddElement(position, null, line[1], false);
					}
				}
				else if (line[0].Equals("img"))
				{
					this._AddElement(position, line[1], null, false);
				}
			}
		}
	}

	/// <summary>
	/// Appends one new line item when the index is missing, binds the element list to it and
	/// repositions its columns; otherwise it replaces the existing line's data. Because only one
	/// item is appended, line must equal items.Count on that path.
	/// </summary>
	void _SetLineUI(int line, List<TaskElement> taskLine)
	{
		if (items.Count <= line)
		{
			DataListItem data = new DataListItem(1);
			data.attributes[0] = line + 1;
			this.AddItem();

			data = new DataListItem(1);
			data.attributes[0] = taskLine;
			this.Bind(line, data);
			(items[line] as UITaskLine).RepositeColumns();
		}
		else
		{
			items[line].SetData(0, taskLine);
		}
	}

	/// <summary>
	/// Empties the line's existing list in place, or uses a new list for a line not yet created.
	/// </summary>
	void _ClearLine(int line)
	{
		List<TaskElement> elementList = (items.Count > line) ? items[line].GetData<List<TaskElement>>(0) : new List<TaskElement>();
		elementList.Clear();

		this._SetLineUI(line, elementList);
	}

	/// <summary>
	/// Appends to the line's existing list, so elements accumulate in the order _RefreshLineUI adds
	/// them.
	/// </summary>
	void _AddElementUI(int line, TaskElement elem)
	{
		List<TaskElement> elementList = (items.Count > line) ? items[line].GetData<List<TaskElement>>(0) : new List<TaskElement>();
		elementList.Add(elem);

		this._SetLineUI(line, elementList);
	}

	void _AddElement(int line, string itemIcon, string itemLabel, bool clickable)
	{
		TaskElement element = new TaskElement()
		{
			icon = itemIcon,
			text = itemLabel,
			textColor = Color.black,
			clickable = clickable,
		};
		this._AddElementUI(line, element);
	}

	void _AddElement(int line, string itemIcon, string itemLabel, Color labelColor, bool clickable)
	{
		TaskElement element = new TaskElement()
		{
			icon = itemIcon,
			text = itemLabel,
			textColor = labelColor,
			clickable = clickable,
		};
		this._AddElementUI(line, element);
	}

	void _AddElement(int line, string itemIcon, string itemLabel, string itemEtc, Color labelColor, bool clickable)
	{
		TaskElement element = new TaskElement()
		{
			icon = itemIcon,
			text = itemLabel,
			etc = itemEtc,
			textColor = labelColor,
			clickable = clickable,
		};
		this._AddElementUI(line, element);
	}

	/// <summary>
	/// Builds a TaskDualElement, which CreateOrDequeueTaskElement sends to the icon-text-icon-text
	/// pool.
	/// </summary>
	void _AddElement(int line, string itemIcon, string itemLabel, Color labelColor, string itemIcon2, string itemLabel2, Color labelColor2, bool clickable)
	{
		TaskElement element = new TaskDualElement()
		{
			icon = itemIcon,
			text = itemLabel,
			textColor = labelColor,
			icon2 = itemIcon2,
			text2 = itemLabel2,
			textColor2 = labelColor2,
			clickable = clickable,
		};
		this._AddElementUI(line, element);
	}

	/// <summary>
	/// True selects the original background and false selects background2; ViewWidth follows that
	/// choice, so the scrollbar and the current offset are re-synced and re-clamped.
	/// </summary>
	public void ChangeViewRange(bool fullOrHalf)
	{
		if (originalBackground == null)
		{
			originalBackground = background;
		}

		this.background = fullOrHalf ? originalBackground : background2;

		this.RefreshScrollbar2();
		this.FocusByFloatIndex2(this._FocusedFloatIndex2);

		// Puts a vertical scrollbar at the background's right edge: x is offset plus this x plus
		// background x plus half the background width, and y is offset plus this y plus background
		// y plus half the scrollbar background height.
		if (scrollbar.direction == UIScrollBar.Direction.Vertical)
		{
			Transform item = CachedTransform;
			Transform background = this.background.cachedTransform;
			Vector3 scrollPos = new Vector3(verticalScrollbarOffset.x + item.localPosition.x + background.localPosition.x + background.localScale.x * 0.5f,
											verticalScrollbarOffset.y + item.localPosition.y + background.localPosition.y + scrollbar.background.cachedTransform.localScale.y * 0.5f,
											item.localPosition.z);

			scrollbar.cachedTransform.localPosition = scrollPos;
		}
	}

	/// <summary>
	/// Releases boxes from the end of the list until none remain.
	/// </summary>
	void _ClearBox()
	{
		while (this._backgrounds.Count > 0)
		{
			BackgroundInfo item = _backgrounds[_backgrounds.Count - 1];
			BackgroundPooler.ReleaseObject(item.background);
			this._backgrounds.Remove(item);
		}

		this._backgrounds.Clear();
	}

	void _UpdateBox()
	{
		if (!this._showBox)
		{
			return;
		}

		int index = 0;
		int depth = -1;
		int prevDepth = -1;

		for (int line = 0; line < TSKCommon.srcList.Count; line++)
		{
			depth = TSKCommon.srcList[line].Level;

			// Because prevDepth starts at -1, the first line never opens a box.
			if (depth > prevDepth && prevDepth > -1)
			{
				int tempDepth = depth - 1;
				int tempLine = line;

				if (_backgrounds.Count <= index)
				{
					this._backgrounds.Add(new BackgroundInfo() { background = BackgroundPooler.GetObject(backgroundRoot), });
				}

				this._backgrounds[index].depth = tempDepth;
				this._backgrounds[index].start = tempLine;
				this._backgrounds[index].background.cachedTransform.localPosition = new Vector3((24f + 4f) * (tempDepth - 1), this.items[tempLine].CachedTransform.localPosition.y + this.ItemHeight * 0.5f, 0);
				this._backgrounds[index].background.cachedTransform.localScale = new Vector3(6000, this.ItemHeight * TSKCommon.srcList.Count, 1);
				index++;
			}
			else if (depth < prevDepth)
			{
				int tempDepth = depth;
				int tempLine = line;

				// 갯수를 초과하는 것을 끝내려고 할 때의 예외처리
				for (int i = index - 1; i >= 0; i--)
				{
					if (this._backgrounds[i].depth == tempDepth)
					{
						this._backgrounds[i].background.cachedTransform.localScale = new Vector3(6000, this.ItemHeight * (tempLine - this._backgrounds[i].start), 1);
						break;
					}
				}
			}

			prevDepth = depth;
		}

		while (this._backgrounds.Count > index)
		{
			BackgroundInfo item = _backgrounds[_backgrounds.Count - 1];
			BackgroundPooler.ReleaseObject(item.background);
			this._backgrounds.Remove(item);
		}
	}

	/// <summary>
	/// Turning it off leaves boxes already drawn in place, since _UpdateBox then returns early.
	/// </summary>
	public void SetShowBox(bool show)
	{
		this._showBox = show;
	}
}
