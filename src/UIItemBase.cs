using UnityEngine;

/// <summary>
/// One row of an item list: a button whose attribute widgets show the columns of its data. Its
/// input goes on to the list root that owns it, which picks, drags and scrolls.
/// </summary>
public class UIItemBase : UIStateButton
{
    public UIItemsRootBase itemsRootControl;
    public string defaultText = string.Empty;

    /// <summary>
    /// One widget per column: a label shows text, a texture a picture, a sprite a name or colour.
    /// </summary>
    [SerializeField]
    protected UIWidget[] _attributes = new UIWidget[0];
    protected DataListItem _data;

    Vector3 _downPosition;

    public int ItemID { get; set; }

    /// <summary>
    /// Position in the root's list, which equals ItemID once the root has reordered.
    /// </summary>
    public int ItemIndex
    {
        get { return itemsRootControl == null ? ItemID : itemsRootControl.items.IndexOf(this); }
    }

    public bool Active { get { return gameObject.activeSelf; } }

    public int AttributeCount { get { return _attributes.Length; } }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    protected override void OnAwake()
    {
        base.OnAwake();

        // A double click on the row is a double pick on its root.
        onDoubleClick += () =>
        {
            if (itemsRootControl != null && itemsRootControl.onDoublePick != null)
                itemsRootControl.onDoublePick(this);
        };
    }

    #region Data
    protected void _InitData(DataListItem data)
    {
        _data = data;
    }

    public virtual void SetData(DataListItem data)
    {
        _data = data;
    }

    public virtual void SetData(int attributeIndex, object attributeData)
    {
        _data.attributes[attributeIndex] = attributeData;
    }

    public DataListItem GetData()
    {
        return _data;
    }

    public virtual T GetData<T>(int attributeIndex)
    {
        return (T)_data.attributes[attributeIndex];
    }

    /// <summary>
    /// Takes a copy of pasted data, so the copied row and this one do not share attributes.
    /// </summary>
    public void Paste(DataListItem data)
    {
        SetData(new DataListItem(data));
    }

    public UIWidget GetRowWidget(int attributeIndex)
    {
        return _attributes[attributeIndex];
    }
    #endregion

    #region Dragging
    public void AddWidgetDepth(int depth)
    {
        foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
            widget.depth += depth;
    }

    public void UpdateDownPosition()
    {
        _downPosition = CachedTransform.localPosition;
    }

    public void DragPosition(Vector2 delta)
    {
        CachedTransform.localPosition = new Vector3(_downPosition.x + delta.x, _downPosition.y + delta.y, CachedTransform.localPosition.z);
    }
    #endregion

    #region Input
    protected override void OnPress(bool pressed)
    {
        base.OnPress(pressed);

        if (itemsRootControl == null)
            return;

        if (pressed)
        {
            itemsRootControl.PickProcess(this);
            itemsRootControl.PressDownItem(this);
        }
        else
        {
            itemsRootControl.PressUpItem();
        }
    }

    protected override void OnDrag(Vector2 dragMount)
    {
        base.OnDrag(dragMount);
        if (itemsRootControl != null)
            itemsRootControl.Drag();
    }

    protected override void OnScroll(float mount)
    {
        base.OnScroll(mount);
        if (itemsRootControl != null)
            itemsRootControl.Scroll(mount);
    }

    protected override void OnHover(bool hovered)
    {
        base.OnHover(hovered);
        // Hovering a row selects the window of its root, so the wheel and keys go to that list.
        if (hovered && itemsRootControl != null && itemsRootControl.window != null)
            itemsRootControl.HoverFocus();
    }
    #endregion
}
