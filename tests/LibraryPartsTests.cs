/*
 * Tests UI library parts no screen uses by attaching them to the running main scene, then driving
 * them with clicks and keys given as UI paths or direct calls. Most tests build a window under "UI
 * Root/Windows" inside Engine.LoadScene and mark it opened through its private field. They then
 * check rows, picks, values or text after Type commands and frames. The communication tests share
 * one setup that selects a port, starts monitoring and waits for "Playing"; each test keeps a
 * ControllerStandIn alive around the steps that must connect. The Dispose override closes the
 * serial port before the base teardown.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// J25 to J29: the UI library parts no screen uses, attached to the main scene as a scene would.
/// </summary>
public class LibraryPartsTests : MainSceneTest
{
    static GameObject Windows { get { return GameObject.Find("UI Root/Windows"); } }

    /// <summary>
    /// Builds a window of type T, named and titled name and sized 600 by 500, under the windows
    /// root inside a scene load, and returns it.
    /// </summary>
    static T OpenWindow<T>(string name) where T : Window
    {
        T window = null;
        Engine.LoadScene(() => window = Scenes.Window<T>(Windows, name, name, 600, 500, true));
        return window;
    }

    /// <summary>
    /// Makes a tree node holding a one-attribute data item whose only attribute is name, which is
    /// what the rows display and the assertions read back.
    /// </summary>
    static NTree<DataListItem> Node(string name)
    {
        DataListItem data = new DataListItem(1);
        data.attributes[0] = name;
        return new NTree<DataListItem>(data);
    }

    [Fact]
    public void UITreeBuildsFoldsUnfoldsAndPicks()
    {
        StartMain();
        UITree tree = null;
        Engine.LoadScene(() =>
        {
            Window window = Scenes.Window<Window>(Windows, "Tree Window", null, 300, 400);
            GameObject row = new GameObject("Node");
            UITreeItem item = row.AddComponent<UITreeItem>();
            // The row's collider is what lets the click commands below hit a row by its path.
            row.AddComponent<BoxCollider>().size = new Vector3(200, 30, 0);
            item.background = Scenes.Sprite(row, "Background", "row", 200, 30);
            item.foldingButton = Scenes.Button<UIToggleButton>(row, "Fold", "+", window, 20, 20, -90, 0);
            Scenes.Serialize(item, "_attributes", new UIWidget[] { Scenes.Label(row, "Name", string.Empty) });
            tree = Scenes.Add<UITree>(window.gameObject, "Tree");
            tree.window = window;
            tree.background = Scenes.Sprite(tree.gameObject, "Background", "list", 200, 300);
            tree.panel = tree.gameObject.AddComponent<UIPanel>();
            // The row becomes a prefab that the tree copies for each visible node. The children
            // are found by the paths "Node[i]/Fold" and "Node[i]".
            tree.listItemPrefab = Engine.MakePrefab(row);
            Scenes.Serialize(window, "_isOpened", true);
        });
        // The tree is robot with children arm and leg, and arm has child hand. Hand is added after
        // arm is attached and still appears, so the attached subtree is the same object.
        NTree<DataListItem> root = Node("robot");
        NTree<DataListItem> arm = Node("arm");
        root.AddChildTree(arm);
        arm.AddChild(Node("hand").Data);
        root.AddChild(Node("leg").Data);

        tree.Load(root);
        Step();
        string[] Names() { return tree.items.Select(i => i.GetData<string>(0)).ToArray(); }
        // Rows come out depth first (robot, arm, hand, leg), so hand is at index 2 and depth 2.
        Assert.Equal(new[] { "robot", "arm", "hand", "leg" }, Names());
        Assert.Equal(2, ((UITreeItem)tree.items[2]).Depth);

        // Folding arm's row removes hand from the rows; clicking the same button again restores
        // it.
        Type("click UI Root/Windows/Tree Window/Tree/_Items/Node[1]/Fold");
        Assert.Equal(new[] { "robot", "arm", "leg" }, Names());
        Type("click UI Root/Windows/Tree Window/Tree/_Items/Node[1]/Fold");
        Assert.Equal(new[] { "robot", "arm", "hand", "leg" }, Names());

        Type("click UI Root/Windows/Tree Window/Tree/_Items/Node[3]");
        // Clicking the fourth row picks only leg.
        Assert.Equal(new[] { "leg" }, tree.PickedNodes.Select(n => (string)n.Data.attributes[0]));

        // A disabled row is passed over; the rows after it are still picked.
        tree.items[1].IsEnabled = false;
        // Leg was already picked, so it stays first and appears once. Robot and hand follow, while
        // arm, on the disabled row, is passed over.
        tree.ForcePickHierarchy(SelectedState.Selected1, (UITreeItem)tree.items[0]);
        Assert.Equal(new[] { "leg", "robot", "hand" }, tree.PickedNodes.Select(n => (string)n.Data.attributes[0]));
        // Deselecting rows 1 and 2 removes hand. Arm was never picked, so it changes nothing.
        tree.ForcePick(SelectedState.Deselected, tree.items[1], tree.items[2]);
        Assert.Equal(new[] { "leg", "robot" }, tree.PickedNodes.Select(n => (string)n.Data.attributes[0]));
    }

    [Fact]
    public void UIMonitoringListShowsOnlyTheVisibleRowsAndPicks()
    {
        StartMain();
        UIMonitoringList list = null;
        Engine.LoadScene(() =>
        {
            Window window = Scenes.Window<Window>(Windows, "Monitor", null, 300, 400);
            // The list is 90 high with 30-high rows, so three rows fit fully. The expected four
            // active rows show one more row made ready for a partial view.
            list = Scenes.List<UIMonitoringList>(window.gameObject, "List", window, 200, 90, Scenes.Row<UIListItem3>("Row", 200, 30, 1));
            Scenes.Serialize(window, "_isOpened", true);
        });
        for (int i = 0; i < 10; i++)
        {
            DataListItem data = new DataListItem(1);
            data.attributes[0] = "row " + i;
            list.AddItem();
            // Each new row is bound to a data item by index in the order added, so row i shows
            // "row i".
            list.Bind(i, data);
        }
        list.UpdateItems(0);
        Step();

        Assert.Equal(new[] { "row 0", "row 1", "row 2", "row 3" }, list.items.Where(i => i.Active).Select(i => i.GetData<string>(0)));
        // Focusing index 5 scrolls the list so the active rows run from 5 to 8.
        list.FocusByFloatIndex(5);
        Step();
        Assert.Equal(new[] { "row 5", "row 6", "row 7", "row 8" }, list.items.Where(i => i.Active).Select(i => i.GetData<string>(0)));

        // The row's path is taken from the screen dump line whose label reads "row 6", cut before
        // its column part so the click lands on the row itself.
        string row = Screen.Split('\n').First(l => l.EndsWith("label:\"row 6\""));
        Type("click " + row.Substring(0, row.IndexOf("/Column 0")));
        Assert.Equal("row 6", list.PickedItem.GetData<string>(0));
        // A forced pick adds row 8 while keeping row 6, giving two picked items in pick order.
        list.ForcePick(list.items[8]);
        Assert.Equal(new[] { "row 6", "row 8" }, list.PickedItems.Select(i => i.GetData<string>(0)));

        // A column shorter than the list is an error to the caller.
        Assert.Throws<System.IndexOutOfRangeException>(() => list.SetColumns(0, new object[] { "row 0" }));
    }

    [Fact]
    public void NumericEntryTakesExpressionsArrowKeysAndTheWheel()
    {
        StartMain();
        UIValueController controller = null;
        Engine.LoadScene(() =>
        {
            Window window = Scenes.Window<Window>(Windows, "Values", null, 300, 200);
            controller = Scenes.Add<UIValueController>(window.gameObject, "Value");
            controller.gameObject.AddComponent<BoxCollider>();
            Scenes.Serialize(controller, "_background", Scenes.Sprite(controller.gameObject, "Background", "input", 100, 30));
            UINumericInput input = Scenes.Button<UINumericInput>(controller.gameObject, "Input", string.Empty, window, 100, 30);
            input.panel = input.gameObject.AddComponent<UIPanel>();
            input.root = Scenes.Go(input.gameObject, "Root").transform;
            input.label.transform.parent = input.root;
            input.eventReceiver = controller.gameObject;
            input.functionName = "OnSubmit";
            Scenes.Serialize(controller, "_input", input);
            // The range 0 to 100 with step 1 is set before Initialize below supplies the starting
            // value 10 and the "cm" suffix.
            controller.CtrlValue = new UIValueController.ControlValue { min = 0, max = 100, stepSize = 1, format = "0.0" };
            Scenes.Serialize(window, "_isOpened", true);
        });
        controller.Initialize(0, 100, 10, 1, "0.0", "cm");
        Step(2);
        // The value 10 is shown with format "0.0" and suffix "cm", giving "10.0cm".
        Assert.Equal("10.0cm", controller.GetComponentInChildren<UINumericInput>().text);

        // A typed expression is worked out and clamped to the range.
        Type("click UI Root/Windows/Values/Value/Input");
        // The field shows the keys as typed; the expression is worked out only when Return submits
        // it.
        foreach (string key in new[] { "LeftParen", "2", "KeypadPlus", "3", "RightParen", "KeypadMultiply", "4" })
            Type("key " + key);
        Assert.Equal("(2+3)*4", controller.GetComponentInChildren<UINumericInput>().labelText);
        Type("key Return");
        Step(2);
        // Worked value: (2+3)*4 = 20, which lies within 0 to 100 and so is kept unclamped.
        Assert.Equal(20f, controller.CtrlValue.Value);
        Assert.Equal("20.0cm", controller.GetComponentInChildren<UINumericInput>().text);

        // Arrow keys go to the last clicked value part; the wheel steps ten a notch.
        Type("click UI Root/Windows/Values/Value");
        // Clicking the value part puts it on the key focus stack; the arrow keys below act on the
        // current entry there.
        RNguiIncreaseDecrease.keyFocusedStack.Current.CheckPressArrowKey();
        Input.SetAxis("Mouse ScrollWheel", 0f);
        Type("key UpArrow");
        Type("key UpArrow");
        // Two Up presses at step 1 raise 20 to at least 21.
        Assert.True(controller.CtrlValue.Value >= 21f);
        controller.SendMessage("OnScroll", -0.5f);
        // Scrolling by -0.5 lowers the value by 5 from the previous one, as ten steps a notch
        // times half a notch.
        Assert.Equal(controller.CtrlValue.PrevValue - 5f, controller.CtrlValue.Value);
        // The filter drops the letters and keeps digits and operators, and the calculator returns
        // 0 for an unbalanced expression.
        Assert.Equal("1+2", SybeVel.Helper.FilterNumeric("1a+b2c"));
        Assert.Equal(14f, SybeVel.Math.Calculator("2*(3+4)"));
        Assert.Equal(0f, SybeVel.Math.Calculator("2*(3+"));
    }

    [Fact]
    public void TextInputTakesTypingCaretSelectionCopyAndPaste()
    {
        StartMain();
        UIInput input = null;
        Engine.LoadScene(() =>
        {
            Window window = Scenes.Window<Window>(Windows, "Text", null, 300, 200);
            input = Scenes.Button<UIInput>(window.gameObject, "Input", string.Empty, window, 200, 30);
            input.panel = input.gameObject.AddComponent<UIPanel>();
            input.root = Scenes.Go(input.gameObject, "Root").transform;
            input.label.transform.parent = input.root;
            Scenes.Serialize(window, "_isOpened", true);
        });
        string submitted = null;
        input.onSubmit = text => submitted = text;

        Type("click UI Root/Windows/Text/Input");
        // After typing "abc", two left arrows put the caret after "a", so "x" is inserted there.
        foreach (string key in new[] { "a", "b", "c", "LeftArrow", "LeftArrow", "x" })
            Type("key " + key);
        Assert.Equal("axbc", input.labelText);
        // Shift+End selects from the caret to the end ("bc"), and Ctrl+C copies that to the
        // clipboard.
        Type("key shift+End");
        Type("key ctrl+C");
        Assert.Equal("bc", ClipboardHelper.GetText());
        Type("key Home");
        // Home moves the caret to the start and the paste puts "bc" in front of "axbc".
        Type("key ctrl+V");
        Assert.Equal("bcaxbc", input.labelText);
        Type("key Return");

        Assert.Equal("bcaxbc", submitted);
        // Submitting with Return hands the text to onSubmit and deselects the field.
        Assert.False(input.selected);

        // A password field shows asterisks and submits what was typed.
        input.isPassword = true;
        Type("click UI Root/Windows/Text/Input");
        Type("key p");
        Type("key w");
        // Only the two new letters are expected, shown masked, while text and the submitted value
        // keep the real letters.
        Assert.Equal("**", input.labelText);
        Type("key Return");
        Assert.Equal("pw", submitted);
        Assert.Equal("pw", input.text);
    }

    [Fact]
    public void DialogWindowsOpenReportTheirChoiceAndClose()
    {
        StartMain();
        UIRadioButtonWindow radio = null;
        PopupListWindow popup = null;
        Engine.LoadScene(() =>
        {
            radio = Scenes.Window<UIRadioButtonWindow>(Windows, "Radio", "Radio", 300, 200, true);
            radio.radioButtons = new System.Collections.Generic.List<UIToggleButton>
            {
                Scenes.Toggle(radio.gameObject, "One", "One", radio, -60, 0),
                Scenes.Toggle(radio.gameObject, "Two", "Two", radio, 60, 0),
            };
            Scenes.Closed(radio);

            popup = Scenes.Window<PopupListWindow>(Windows, "Popup", null, 200, 40);
            popup.popupButton = Scenes.Button<UICommonButton>(popup.gameObject, "Button", "-", popup, 150, 30);
            popup.textLabel = popup.popupButton.label;
            popup.listWindow = Scenes.Window<Window>(Windows, "Popup List", null, 200, 100);
            popup.popupList = Scenes.List(popup.listWindow.gameObject, "List", popup.listWindow, 200, 90, 1);
            popup.items = new System.Collections.Generic.List<string> { "slow", "fast" };
            Scenes.Closed(popup.listWindow);
            Scenes.Serialize(popup, "_isOpened", true);
        });
        // Registers the popup's button events, which the scene load does not do on its own here.
        popup.OnRegisterEvent();

        radio.Open();
        Type("click UI Root/Windows/Radio/Two");
        // The value is the index of the checked radio button, and checking one unchecks the other.
        Assert.Equal(1, radio.GetValue());
        Type("click UI Root/Windows/Radio/One");
        Assert.Equal(0, radio.GetValue());
        Assert.False(radio.radioButtons[1].IsChecked);
        Type("click UI Root/Windows/Radio/OK");
        // After OK the window reports -1 instead of the last choice.
        Assert.Equal(-1, radio.GetValue());

        string chosen = null;
        popup.onSelectionChange = item => chosen = item;
        Type("click UI Root/Windows/Popup/Button");
        Assert.True(popup.listWindow.IsOpened);
        // Double-clicking the second list row picks "fast", writes it to the button label and
        // closes the list.
        Type("dblclick UI Root/Windows/Popup List/List/Items/List Row[1]");
        Assert.Equal("fast", chosen);
        Assert.Equal("fast", popup.textLabel.text);
        Assert.False(popup.listWindow.IsOpened);

        // The context menu runs the action picked, the prompt and value windows take text.
        bool ran = false;
        Editor.contextMenuWindow.SetMenu(new[]
        {
            new UIContextMenuWindow.Menu("Cut", "Ctrl+X", null, true),
            new UIContextMenuWindow.Menu("Run", "F5", () => ran = true, false),
        });
        Editor.contextMenuWindow.Open();
        Step();
        // The second menu row is the one with an action; clicking it runs that action and closes
        // the menu.
        Type("click UI Root/Windows/Context Menu/List/Items/Menu Row[1]");
        Assert.True(ran);
        Assert.False(Editor.contextMenuWindow.IsOpened);

        // The value window takes a number and closes once it is entered.
        UIValueInputWindow valueWindow = null;
        Engine.LoadScene(() =>
        {
            valueWindow = Scenes.Window<UIValueInputWindow>(Windows, "Value Input", "Count", 300, 150);
            valueWindow.numericInput = Scenes.Button<UINumericInput>(valueWindow.gameObject, "Input", string.Empty, valueWindow, 100, 30);
            valueWindow.numericInput.panel = valueWindow.numericInput.gameObject.AddComponent<UIPanel>();
            valueWindow.numericInput.root = Scenes.Go(valueWindow.numericInput.gameObject, "Root").transform;
            valueWindow.numericInput.label.transform.parent = valueWindow.numericInput.root;
            Scenes.Closed(valueWindow);
        });
        int entered = 0;
        // On submit the value window's parsed Value is read into the local.
        valueWindow.numericInput.onSubmit = text => entered = valueWindow.Value;
        // The window starts at 5; the typed 42 is expected to take its place, not to be appended
        // to it.
        valueWindow.Initialize(5);
        valueWindow.Open();
        Step();
        Type("key 4");
        Type("key 2");
        Type("key Return");
        Step(2);
        Assert.Equal(42, entered);
        Assert.False(valueWindow.IsOpened);

        // The prompt's editor takes the typed keys; OK hands on the text, Cancel calls onCancel.
        UIPromptWindow prompt = Editor.promptWindow;
        string answer = null;
        bool cancelled = false;
        prompt.textViewer.Text = "Name?";
        prompt.onOK = () => answer = prompt.textEditor.Text;
        prompt.onCancel = () => cancelled = true;
        prompt.Open();
        prompt.textEditor.KeyFocus();
        // "Space" types a blank and the final Backspace removes the stray "x", leaving "my robot".
        foreach (string key in new[] { "m", "y", "Space", "r", "o", "b", "o", "t", "x", "Backspace" })
            Type("key " + key);
        Type("click UI Root/Windows/Prompt/OK");
        Assert.Equal("my robot", answer);
        Assert.False(prompt.IsOpened);
        prompt.Open();
        Step();
        Type("click UI Root/Windows/Prompt/Cancel");
        Assert.True(cancelled);
        Assert.DoesNotContain("[Exception]", Logged);
    }

    /// <summary>
    /// Must be called while a ControllerStandIn exists, since the selected port then has to open
    /// and reach "Playing". Both callers wrap this call in one.
    /// </summary>
    CommunicationWindow StartCommunication()
    {
        StartMain();
        CommunicationWindow communication = null;
        Engine.LoadScene(() =>
        {
            communication = Scenes.Window<CommunicationWindow>(Windows, "Communication", null, 400, 60);
            communication.portListWindow = Editor.portWindow;
            communication.portListButton = Scenes.Button<UICommonButton>(communication.gameObject, "Port", "-", communication, 120, 30);
            communication.monitorButton = Scenes.Toggle(communication.gameObject, "Monitor", "Monitor", communication);
            communication.connectionStatusLabel = Scenes.Label(communication.gameObject, "State", string.Empty);
            Scenes.Serialize(communication, "_isOpened", true);
        });
        communication.OnRegisterEvent();
        Type("click UI Root/Windows/Communication/Port");
        Type("click UI Root/Windows/Ports/OK");
        // The port window's OK is expected to leave "COM7" as the selected port name.
        Assert.Equal("COM7", CommunicationWindow.SelectedPortName);

        Type("click UI Root/Windows/Communication/Monitor");
        // The connection comes up over several frames, so the label is polled until it reads
        // "Playing".
        Assert.True(StepUntil(() => communication.connectionStatusLabel.text == "Playing"));
        Assert.True(SerialPortCTRL.IsOpen);
        return communication;
    }

    [Fact]
    public void CommunicationWindowMonitorsThePort()
    {
        Directory.SetCurrentDirectory(tempDir);
        using (ControllerStandIn controller = new ControllerStandIn(tempDir))
        {
            CommunicationWindow communication = StartCommunication();

            // Toggling monitoring off again closes the port and sets the label to "Disconnected".
            Type("click UI Root/Windows/Communication/Monitor");
            Assert.True(StepUntil(() => communication.connectionStatusLabel.text == "Disconnected"));
            Assert.False(SerialPortCTRL.IsOpen);
        }
    }

    [Fact]
    public void CommunicationWindowMarksALossAndReconnects()
    {
        Directory.SetCurrentDirectory(tempDir);
        CommunicationWindow communication;
        // The controller is disposed as soon as the connection is up, so the steps that follow run
        // without it.
        using (new ControllerStandIn(tempDir))
            communication = StartCommunication();

        // Within 20 frames a "Loss" log line is expected and the port closed.
        Assert.True(StepUntil(() => Logged.Contains("[Log] Loss") && !SerialPortCTRL.IsOpen, 20));

        // A new controller is created and the window is expected to reconnect on its own, back to
        // "Playing" with the port open.
        using (new ControllerStandIn(tempDir))
            Assert.True(StepUntil(() => communication.connectionStatusLabel.text == "Playing" && SerialPortCTRL.IsOpen, 20));
    }

    public override void Dispose()
    {
        // The port state is static on SerialPortCTRL, so it is closed here to keep an open port
        // from carrying into the next test.
        SerialPortCTRL.ClosePort();
        base.Dispose();
    }
}
