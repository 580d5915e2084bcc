/*
 * Pop-up menu window that builds its rows from Menu entries and places itself at the last touch
 * point. SetMenu fits the background, list clip area and boundaries to the entry count, lays out
 * the item prefab's two row widgets, rebuilds the list and adds divider sprites under marked
 * entries. Picking a selected row closes the window and then runs that row's stored action.
 * Entries without an action are disabled. A left or right click outside the list cancels the
 * window.
 */
using UnityEngine;

public class UIContextMenuWindow : Window
{
    public class Menu
    {
        public string name;
        public string shortcut;
        public System.Action onClickAction;
        public bool underLine;

        public Menu(string name, string shortcut, System.Action onClickAction, bool underLine = false)
        {
            this.name = name;
            this.shortcut = shortcut;
            this.onClickAction = onClickAction;
            this.underLine = underLine;
        }
    }

    public float buttonHeight = 30;
    public float heightOffset = 6;
    public float widthOffset = 6;
    public float textPositionOffset = 2;
    public float divisionLineSize = 3;

    public UIList3 menuList;
    public UISprite linePrefab;
    public Transform lineRoot;

    public float BackWidth { get { return background.cachedTransform.localScale.x; } }
    public float BackHeight { get { return background.cachedTransform.localScale.y; } }

    /// <summary>
    /// Indices into each row's DataListItem attributes; Count sizes that array at 3.
    /// </summary>
    public enum DataIndex
    {
        Name, ShortCut, ClickAction, Count
    }

    protected override void Awake()
    {
        base.Awake();

        menuList.useMultiPicker = false;
        menuList.toleranceCountOffset = -1;
        menuList.onPick = (item) =>
        {
            if (item.SelectedState != SelectedState.Deselected)
            {
                // The window is closed before the action runs, so the action sees it closed.
                Close();

                var action = item.GetData<System.Action>((int)DataIndex.ClickAction);

                if (action != null)
                    action();
            }
        };
    }

    protected void LateUpdate()
    {
        if (!IsOpened)
            return;

        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
        {
            GameObject hoveredObject = UICamera.hoveredObject;

            if (hoveredObject != null)
            {
                UIItemBase hoveredItem = hoveredObject.GetComponent<UIItemBase>();

                // Clicks on items of this menu's own list keep it open; any other object, or empty
                // space, cancels it.
                if (hoveredItem == null || hoveredItem.itemsRootControl != menuList)
                    Cancel();
            }
            else
            {
                Cancel();
            }
        }
    }

    public void SetMenu(Menu[] menus)
    {
        // 폭
        float width = BackWidth - widthOffset;
        // 높이
        float height = buttonHeight * menus.Length;
        //  항목 크기
        Vector3 itemViewSize = new Vector3(width, buttonHeight, 1);

        // With a background 200 wide, widthOffset 6 and five entries of buttonHeight 30, width is
        // 194, height 150 and the background becomes 200x156.
        background.cachedTransform.localScale = new Vector3(BackWidth, height + heightOffset, 1);
        menuList.background.cachedTransform.localScale = new Vector3(width, height, 1);
        menuList.panel.clipRange = new Vector4(0, 0, width, height);

        Transform topBoundary = menuList.boundary1;
        // Boundaries sit at plus and minus half the list height, 75 and -75 for five rows.
        topBoundary.localPosition = new Vector3(topBoundary.localPosition.x, height * 0.5f, topBoundary.localPosition.z);

        Transform bottomBoundary = menuList.boundary2;
        bottomBoundary.localPosition = new Vector3(topBoundary.localPosition.x, height * -0.5f, bottomBoundary.localPosition.z);


        // 기본 항목
        UIItemBase itemPrefab = menuList.listItemPrefab.GetComponent<UIItemBase>();

        // The prefab itself is edited, not rows that already exist.
        itemPrefab.BoxCollider.size = itemViewSize;
        itemPrefab.background.cachedTransform.localScale = itemViewSize;


        // 줄 1
        UIWidget wd1 = itemPrefab.GetRowWidget(0);
        // The first row widget is left-aligned: width 194 and textPositionOffset 2 give x = -95;
        // the second mirrors it at 95.
        wd1.cachedTransform.localPosition = new Vector3(
            width * -0.5f + textPositionOffset,
            wd1.cachedTransform.localPosition.y,
            wd1.cachedTransform.localPosition.z
            );


        // 줄 2
        UIWidget wd2 = itemPrefab.GetRowWidget(1);
        wd2.cachedTransform.localPosition = new Vector3(
            width * 0.5f - textPositionOffset,
            wd2.cachedTransform.localPosition.y,
            wd2.cachedTransform.localPosition.z
            );


        #region 줄

        // Destroy is deferred to the end of the frame, so childCount stays stable while this loop
        // runs.
        for (int i = 0; i < lineRoot.childCount; i++)
        {
            Destroy(lineRoot.GetChild(i).gameObject);
        }

        #endregion


        #region 항목

        menuList.Clear();
        menuList.ResetLayoutParameters();
        menuList.Refresh();

        for (int i = 0; i < menus.Length; i++)
        {
            DataListItem data = new DataListItem((int)DataIndex.Count);

            data.attributes[(int)DataIndex.Name] = menus[i].name;
            data.attributes[(int)DataIndex.ShortCut] = menus[i].shortcut;
            data.attributes[(int)DataIndex.ClickAction] = menus[i].onClickAction;

            menuList.AddItem();
            menuList.Bind(i, data);

            // An entry with a null action is shown but disabled.
            menuList.items[i].IsEnabled = menus[i].onClickAction != null;

            // 줄 만들기
            if (menus[i].underLine)
            {
                GameObject go = NGUITools.AddChild(lineRoot.gameObject, linePrefab.gameObject);

                UISprite sprite = go.GetComponent<UISprite>();
                sprite.cachedTransform.localScale = new Vector3(itemViewSize.x, divisionLineSize, 1);
                // The divider goes half a row below the item's position; with buttonHeight 30 that
                // is 15 units down.
                sprite.cachedTransform.localPosition = menuList.items[i].CachedTransform.localPosition + Vector3.down * buttonHeight * 0.5f;
            }
        }

        menuList.UpdateItems(0, UIItemsRootControl.AutoFocus.None);

        #endregion
    }

    public override void Open()
    {
        base.Open();

        // 위치 조절
        float height = Screen.height;
        float width = Screen.width;

        Vector3 position = (Vector3)UICamera.lastTouchPosition;
        Vector3 pivot = Root.transform.localPosition;

        Vector3 centeredPosition = new Vector3(
            position.x - pivot.x,
            position.y - pivot.y - height,
            CachedTransform.localPosition.z
            );

        // The menu flips left when it would pass the right edge: on a 1080-wide screen a touch at
        // x 950 with BackWidth 200 reaches 1150, so offsetX is -100.
        float offsetX = ((position.x + BackWidth) > width) ? -BackWidth * 0.5f : BackWidth * 0.5f;
        // It flips upward near the bottom: a touch at y 50 with BackHeight 156 gives -106, so
        // offsetY is -78 and the window moves up.
        float offsetY = ((position.y - BackHeight) < 0f) ? -BackHeight * 0.5f : BackHeight * 0.5f;

        CachedTransform.localPosition = new Vector3(
            centeredPosition.x + offsetX,
            centeredPosition.y - offsetY,
            centeredPosition.z);
    }
}
