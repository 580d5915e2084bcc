/*
 * These tests drive the controller window's list in the main scene to check binding and reading
 * rows, and picking by click, with Ctrl and Shift and with the right button. They also check
 * inserting an empty row, pressing after a drag, double clicks, and copy and paste into another
 * list. OpenControllerList starts the scene and opens the controller window, so every test begins
 * with the three controller rows bound. PickedNames turns the picks into names for the
 * comparisons.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The item lists as the screens use them: the controller window's list of the main scene.
/// </summary>
public class UIListTests : MainSceneTest
{
    const string Rows = "UI Root/Windows/Controller/List/Items/List Row";

    UIList3 OpenControllerList()
    {
        // Starts the scene and clicks Controller on the home page, then steps two frames so the
        // window and its rows are in place before anything is clicked.
        StartMain();
        Type("click UI Root/Windows/Home/Controller");
        Step(2);
        return Find<ControllerWindow>("UI Root/Windows/Controller").controllerList;
    }

    static string[] PickedNames(UIList3 list)
    {
        // Sorting by ItemID makes the result independent of the order in which rows were picked.
        return list.PickedItems.OrderBy(i => i.ItemID).Select(i => i.GetData<string>(0)).ToArray();
    }

    [Fact]
    public void RowsAreBoundAndReadBackByColumn()
    {
        UIList3 list = OpenControllerList();

        Assert.Equal(new[] { "CM-150", "CAR_CONT", "OpenCM7.0" }, list.GetColumns<string>(0));
        Assert.Contains(Rows + "[1]/Column 0  label:\"CAR_CONT\"", Screen);
    }

    [Fact]
    public void AClickPicksTheRowAlone()
    {
        UIList3 list = OpenControllerList();

        Type("click " + Rows + "[2]");
        Type("click " + Rows + "[1]");

        Assert.Equal(new[] { "CAR_CONT" }, PickedNames(list));
        Assert.Equal(SelectedState.Deselected, list.items[2].SelectedState);
    }

    [Fact]
    public void CtrlAddsAndRemovesRowsAndShiftPicksARange()
    {
        UIList3 list = OpenControllerList();
        list.useMultiPicker = true;

        Type("click " + Rows + "[0]");
        // A held key needs one frame to register, hence the Step before the click. Trace: click
        // row 0 picks it, Ctrl+click row 2 adds it, Ctrl+click row 0 removes it, and Shift+click
        // row 0 then picks the range from row 2 back to 0.
        Input.HoldKey(KeyCode.LeftControl, true);
        Step();
        Type("click " + Rows + "[2]");
        Assert.Equal(new[] { "CM-150", "OpenCM7.0" }, PickedNames(list));
        Type("click " + Rows + "[0]");
        Assert.Equal(new[] { "OpenCM7.0" }, PickedNames(list));
        Input.HoldKey(KeyCode.LeftControl, false);

        Input.HoldKey(KeyCode.LeftShift, true);
        Step();
        Type("click " + Rows + "[0]");
        Input.HoldKey(KeyCode.LeftShift, false);
        Assert.Equal(new[] { "CM-150", "CAR_CONT", "OpenCM7.0" }, PickedNames(list));
    }

    [Fact]
    public void TheRightButtonPicksWithTheSecondStateOrKeepsTheMultiplePick()
    {
        UIList3 list = OpenControllerList();
        GameObject Row(int i) { return GameObject.Find(Rows + "[" + i + "]"); }

        list.useDualPicker = true;
        // With the dual picker on, this click gives row 1 the second selected state instead of the
        // first.
        Engine.Click(Row(1), false, 1);
        Assert.Equal(SelectedState.Selected2, list.items[1].SelectedState);

        list.useDualPicker = false;
        list.useMultiPicker = true;
        // Rows 0 and 1 are picked first, so this click on row 0 must keep both picked rather than
        // narrow the pick to row 0.
        list.Pick(0, 1, SelectedState.Selected1);
        Engine.Click(Row(0), false, 1);
        Assert.Equal(new[] { "CM-150", "CAR_CONT" }, PickedNames(list));
    }

    [Fact]
    public void AnEmptyRowGoesInAtItsIndex()
    {
        UIList3 list = OpenControllerList();

        list.InsertEmptyItem(1);

        // The new row has no data or a null first column; it lands at index 1 and pushes the old
        // row 1 down to index 2.
        Assert.Equal(1, list.items.FindIndex(i => i.GetData() == null || i.GetData<string>(0) == null));
        Assert.Equal("CAR_CONT", list.items[2].GetData<string>(0));
    }

    [Fact]
    public void APressAfterADragDropsNothing()
    {
        UIList3 list = OpenControllerList();
        list.useDragdropOrScroll = true;
        list.useMultiPicker = true;
        GameObject row = GameObject.Find(Rows + "[0]");
        // The press, drag and release are sent straight to the row with SendMessage, not through a
        // typed command.
        row.SendMessage("OnPress", true);
        row.SendMessage("OnDrag", Vector2.zero);
        row.SendMessage("OnPress", false);

        // Ctrl+click takes the row out of the pick, so the press drags nothing.
        Input.HoldKey(KeyCode.LeftControl, true);
        Step();
        Type("click " + Rows + "[0]");
        Input.HoldKey(KeyCode.LeftControl, false);

        // Nothing is left picked and no exception is logged after the release that followed the
        // drag.
        Assert.Empty(list.PickedItems);
        Assert.DoesNotContain("[Exception]", Logged);
    }

    [Fact]
    public void ADoubleClickRaisesOnDoublePick()
    {
        UIList3 list = OpenControllerList();
        UIItemBase doublePicked = null;
        list.onDoublePick += item => doublePicked = item;

        // dblclick sends a double click, which must raise onDoublePick with the row that was
        // clicked.
        Type("dblclick " + Rows + "[1]");

        Assert.NotNull(doublePicked);
        Assert.Equal("CAR_CONT", doublePicked.GetData<string>(0));
    }

    [Fact]
    public void CopiedRowsPasteIntoAnotherList()
    {
        UIList3 source = OpenControllerList();
        // The help blocks window's example list is the paste target and gets three rows of two
        // columns each.
        UIList3 target = Find<HelpBlockWindow>("UI Root/Windows/Help Blocks").exampleTaskList;
        for (int i = 0; i < 3; i++)
        {
            DataListItem data = new DataListItem(2);
            data.attributes[0] = "row " + i;
            target.AddItem();
            target.Bind(i, data);
        }
        target.useCopyPaste = true;

        Type("click " + Rows + "[2]");
        source.OnCopy();
        // Row 1 of the target is picked, so the paste replaces that row, and column 0 then reads
        // row 0, the copied name, row 2.
        target.Pick(1, SelectedState.Selected1);
        target.OnPaste();

        Assert.Equal(new object[] { "row 0", "OpenCM7.0", "row 2" }, target.GetColumns(0));
        // The clipboard holds the copy format line and then one row per line with tab-separated
        // columns; both columns of the copied row hold the controller name.
        Assert.StartsWith(UIItemsRootControl.CopyFormat + "\nOpenCM7.0\tOpenCM7.0", ClipboardHelper.GetText());
    }
}
