/*
 * Builds the main scene's object tree: a UI root and camera, then a TaskEditor object that carries
 * the language, update, command, data-helper, color and sound components, then every window with
 * its buttons, lists and toggles. Each built part is stored in a field of the editor, the home
 * window or another window, so those objects can reach one another at run time. Because the editor
 * and home window are referenced by button callbacks, shortcuts and shared windows, they are
 * created before anything that points at them. At the end most windows are saved closed.
 * ConfirmWindow, SourceView and TaskElement build reusable windows and prefabs, and Shortcuts adds
 * the keyboard units.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main scene: the task editor with its windows.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// The data helpers and the texture list, whose inspector refresh flags the start ticks
    /// before play.
    /// </summary>
    public static MonoBehaviour[] EditModeParts { get; private set; }

    /// <summary>
    /// The order of steps matters: the editor, the home window and its buttons must exist before
    /// the callbacks bound to them, SharedWindows and Shortcuts are set up, and Closed runs only
    /// after every window is built.
    /// </summary>
    public static void BuildMain()
    {
        Camera camera;
        // This one camera is used for printing, for Resolution and, near the end, as the holder of
        // ItemsRootFocuser.
        GameObject root = UIRootWithCamera(out camera);

        //------------------------------------------------------------ program and its data
        GameObject main = Go(root, "TaskEditor");
        TaskEditor editor = main.AddComponent<TaskEditor>();
        editor.applicationName = "Task Editor";
        editor.uiFont = _font;
        editor.poolRoot = Go(root, "Pool").transform;
        editor.printCamera = camera;

        main.AddComponent<Localization>();
        main.AddComponent<PlatformPluginsManager>();
        Resolution(root, main, camera);
        main.AddComponent<UpdateCheck>();
        main.AddComponent<TaldeNex.TaskStringCommander>();
        main.AddComponent<TaldeNex.TaskPacketCommander>();

        // Each helper's refresh flag is set to true here, and all of them are listed in
        // EditModeParts below.
        JsonDataHelper json = main.AddComponent<JsonDataHelper>();
        json.refreshJsonList = true;
        BlockDataHelper blocks = main.AddComponent<BlockDataHelper>();
        blocks.refreshHelpBlockList = true;
        ScratchDataHelper scratch = main.AddComponent<ScratchDataHelper>();
        scratch.refreshCategory = true;
        scratch.refreshExample = true;
        ExampleDataHelper examples = main.AddComponent<ExampleDataHelper>();
        // The four controller names go to ExampleDataHelper as a string array under the name
        // "controller".
        Serialize(examples, "controller", new[] { "CM-150", "CAR_CONT", "OpenCM7.0", "CM-100A" });
        examples.refreshExample = true;
        TextureResources textures = main.AddComponent<TextureResources>();
        textures.localPath = "R+Scratch/Textures";
        textures.refreshNow = true;
        // Exactly five parts are listed: the four data helpers and the texture list. The color
        // library and the audio manager are not included.
        EditModeParts = new MonoBehaviour[] { json, blocks, scratch, examples, textures };

        ColorLibrary colors = main.AddComponent<ColorLibrary>();
        // Because a dictionary initializer throws on a duplicate key, each key must be unique.
        // Values may repeat, as gray and white do here.
        foreach (KeyValuePair<string, Color> item in new Dictionary<string, Color>
        {
            { "button disable01", Color.gray }, { "button enable01", Color.white }, { "button hover01", Color.cyan },
            { "button press01", Color.blue }, { "button selectL01", Color.yellow }, { "button selectR01", Color.magenta },
            { "dim01", Color.gray }, { "white", Color.white },
        })
            colors.colorItems.Add(new ColorLibrary.ColorItem { key = item.Key, color = item.Value });

        UIAudioManager audio = main.AddComponent<UIAudioManager>();
        // Each clip is created with only a name; no sample data is set on it here.
        audio.commonButtonSound.clip = new AudioClip { name = "button" };
        audio.toggleButtonSound.clip = new AudioClip { name = "toggle" };
        audio.tabButtonSound.clip = new AudioClip { name = "tab" };
        audio.listItemSound.clip = new AudioClip { name = "list item" };
        audio.noticeSound.clip = new AudioClip { name = "notice" };
        audio.warningSound.clip = new AudioClip { name = "warning" };

        //------------------------------------------------------------ windows
        GameObject windows = Go(root, "Windows");
        // WindowRoot is added to the parent before any window is created under it.
        windows.AddComponent<WindowRoot>();

        // Top frame and tabs
        TopFrameWindow top = Window<TopFrameWindow>(windows, "Top", null, 1280, 60);
        top.transform.localPosition = new Vector3(0, 370, 0);
        top.openButton = Button(top.gameObject, "Open", "Open", top, null, -300, 0);
        top.saveButton = Button(top.gameObject, "Save", "Save", top, null, -170, 0);
        editor.topWindow = top;

        HomeWindow home = Window<HomeWindow>(windows, "Home", "Home", 1280, 700);
        WorkspaceWindow workspace = Window<WorkspaceWindow>(windows, "Workspace", null, 1280, 700);
        editor.homeWindow = home;
        editor.workspaceWindow = workspace;

        UITabButtonGroup tabs = Add<UITabButtonGroup>(top.gameObject, "Tabs", 300, 0);
        // The tab buttons sit at x 0 and 110 inside Tabs. With a width of 100 this leaves a
        // 10-unit gap. Their order in tabList gives Home index 0 and Workspace index 1.
        UITabButton2 homeTab = Button<UITabButton2>(tabs.gameObject, "Home", "Home", top, 100, 30, 0, 0);
        UITabButton2 workTab = Button<UITabButton2>(tabs.gameObject, "Workspace", "Workspace", top, 100, 30, 110, 0);
        homeTab.targetWindow = home;
        workTab.targetWindow = workspace;
        homeTab.tabGroup = tabs;
        workTab.tabGroup = tabs;
        tabs.tabList = new List<UITabButton2> { homeTab, workTab };
        tabs.defaultTabIndex = 0;
        editor.mainTab = tabs;

        // Home page
        GameObject homeObject = home.gameObject;
        home.newProjectButton = Button(homeObject, "New", "New", home, null, -560, 280);
        home.openProjectButton = Button(homeObject, "Open", "Open", home, null, -430, 280);
        home.saveProjectButton = Button(homeObject, "Save", "Save", home, null, -300, 280);
        home.saveAsProjectButton = Button(homeObject, "Save As", "Save As", home, null, -170, 280);
        // These callbacks are method groups bound to the editor and home instances built above.
        Button(homeObject, "New Editor Project", "New editor project", home, editor.OnClickNewScratch, -560, 230);
        Button(homeObject, "View Help", "View help", home, editor.OnClickViewHelp, -430, 230);
        Button(homeObject, "Homepage", "Homepage", home, home.OnClickOpenHomepage, -300, 230);
        Button(homeObject, "Support", "Support", home, home.OnClickOpenSupport, -170, 230);
        // SendMessage reaches every component on the main object that has a method named
        // CheckForUpdates. The Ctrl+U shortcut uses the same name.
        Button(homeObject, "Check Updates", "Check for updates", home, () => main.SendMessage("CheckForUpdates"), -40, 230);
        Button(homeObject, "Quit", "Quit", home, Application.Quit, 560, 280);
        // The labels sit at y 260, just below the Open and New buttons at y 280, and share their x
        // positions of -430 and -560.
        Label(homeObject, "Shortcut Open", "Ctrl+O", -430, 260, 14).gameObject.AddComponent<UIShortcutLabel>();
        Label(homeObject, "Shortcut New", "Ctrl+N", -560, 260, 14).gameObject.AddComponent<UIShortcutLabel>();

        // Workspace: the source view of the loaded task
        workspace.source = SourceView(workspace);
        // This button lets the workspace call back into the editor's home-tab handler.
        Button(workspace.gameObject, "Home", "Home", workspace, editor.OnClickHomeTab, -560, 320);

        // Controller choice
        ControllerWindow controller = Window<ControllerWindow>(windows, "Controller", "Controller", 500, 420, true, true);
        // The two firmware toggles sit symmetrically, at x -60 and 60.
        controller.firmwareButtons = new[]
        {
            Toggle(controller.gameObject, "Firmware 1.0", "1.0", controller, -60, 160),
            Toggle(controller.gameObject, "Firmware 2.0", "2.0", controller, 60, 160),
        };
        controller.controllerList = List(controller.gameObject, "List", controller, 300, 240, 2, -80, 0);
        controller.preview = Add<UITexture>(controller.gameObject, "Preview", 170, 0);
        // The preview's size comes from its local scale: 120 by 120.
        controller.preview.transform.localScale = new Vector3(120, 120, 1);
        home.controllerWindow = controller;

        // Connection
        ConnectionWindow connection = Window<ConnectionWindow>(windows, "Connection", null, 400, 60);
        connection.transform.localPosition = new Vector3(360, 300, 0);
        connection.portListButton = Button<UICommonButton>(connection.gameObject, "Port", "-", connection, 120, 30, -70, 0);
        connection.connectionButton = Toggle(connection.gameObject, "Connect", "Connect", connection, 70, 0);
        home.connectionWindow = connection;

        PortListWindow ports = Window<PortListWindow>(windows, "Ports", "Serial ports", 500, 360, true, true);
        ports.searchPort = Button<UICommonButton>(ports.gameObject, "Search", "Search", ports, 100, 30, 0, 130);
        ports.portList = List(ports.gameObject, "List", ports, 440, 200, 2, 0, -10);
        connection.portListWindow = ports;
        editor.portWindow = ports;

        // Examples of the block editor
        ExampleListWindow exampleList = Window<ExampleListWindow>(windows, "Examples", "Examples", 500, 400, true, true);
        exampleList.exampleList = List(exampleList.gameObject, "List", exampleList, 440, 280, 1);
        // The controller window keeps references to both the examples window and the connection
        // window.
        controller.exampleListWindow = exampleList;
        controller.connectionWindow = connection;
        controller.exampleListButton = Button<UICommonButton>(controller.gameObject, "Examples", "Examples", controller, 100, 30, 170, -100);
        editor.exampleWindow = exampleList;

        // Help
        HelpBlockWindow helpBlock = Window<HelpBlockWindow>(windows, "Help Blocks", "Blocks", 400, 300, true);
        helpBlock.exampleCategoryList = List(helpBlock.gameObject, "Categories", helpBlock, 180, 200, 1, -100, 0);
        helpBlock.exampleTaskList = List(helpBlock.gameObject, "Tasks", helpBlock, 180, 200, 2, 100, 0);
        // The window's own okButton already exists once Window returns, and it doubles as
        // confirmBtn.
        helpBlock.confirmBtn = helpBlock.okButton;
        home.helpBlockWindow = helpBlock;
        // The lambda opens the blocks help and then switches to tab index 1, the Workspace.
        Button(homeObject, "Help Blocks", "Blocks help", home, () => { helpBlock.Open(); tabs.Tab(1); }, 90, 230);

        HelpControllerWindow helpController = Window<HelpControllerWindow>(windows, "Help Controller", "Controller detail", 400, 400, true);
        helpController.exampleCategoryList = List(helpController.gameObject, "Categories", helpController, 180, 200, 3, -100, -60);
        helpController.exampleTaskList = List(helpController.gameObject, "Tasks", helpController, 180, 200, 2, 100, -60);
        helpController.confirmBtn = helpController.okButton;
        helpController.preview = Add<UITexture>(helpController.gameObject, "Preview", 0, 100);
        helpController.preview.transform.localScale = new Vector3(200, 120, 1);
        home.helpControllerWindow = helpController;
        // Unlike the blocks help button, this one only opens its window and leaves the tabs alone.
        Button(homeObject, "Help Controller", "Controller help", home, helpController.Open, 220, 230);

        // Recent files and settings
        RecentProjectWindow recent = Window<RecentProjectWindow>(windows, "Recent Files", "Recent files", 600, 360, true, true);
        // The list is handed to Serialize under the name "recentFileList" rather than through a
        // public field.
        Serialize(recent, "recentFileList", List(recent.gameObject, "List", recent, 540, 240, 1));
        Serialize(recent, "confirmButton", recent.okButton);
        home.recentProjectWindow = recent;
        Button(homeObject, "Recent", "Recent files", home, recent.Open, -300, 180);

        UISettingWindow settings = Window<UISettingWindow>(windows, "Settings", "Settings", 300, 200, true);
        settings.hotkeys = Toggle(settings.gameObject, "Hotkeys", "Hotkeys", settings, 0, 30);
        home.settingWindow = settings;
        Button(homeObject, "Settings", "Settings", home, settings.Open, -170, 180);
        Button(homeObject, "Controller", "Controller", home, controller.Open, -430, 180);

        // Shared dialogs
        Window logWindow = SharedWindows(windows, editor);

        UIContextMenuWindow menu = Window<UIContextMenuWindow>(windows, "Context Menu", null, 200, 100);
        // The row template is 194 by 30 and the list is 194 by 90, so three rows fit at once.
        menu.menuList = List<UIList3>(menu.gameObject, "List", menu, 194, 90, Row<UIListItem3>("Menu Row", 194, 30, 2));
        // The line sprite is created without a parent and then turned into a prefab. The menu
        // keeps the sprite component taken from the prefab's result.
        menu.linePrefab = Engine.MakePrefab(Sprite(null, "Line", "line", 10, 3).gameObject).GetComponent<UISprite>();
        menu.lineRoot = Go(menu.gameObject, "Lines").transform;
        editor.contextMenuWindow = menu;

        Window focus = Window<Window>(windows, "Focus", null, 10, 10);
        // The 10-by-10 focus window is the effect window for the focuser on the scene camera.
        camera.gameObject.AddComponent<ItemsRootFocuser>().effectWindow = focus;

        // This call comes after the home buttons are built, because the Ctrl+N and Ctrl+O units
        // refer to them.
        Shortcuts(main, editor, home);

        // Saved closed but for the top frame, the connection window and the log; the tabs open the
        // home page. The connection window is not reopened with it: its Open re-applies the toggle.
        Serialize(top, "_isOpened", true);
        Serialize(connection, "_isOpened", true);
        // Only these eleven windows are passed to Closed. The top frame and the connection window
        // keep their saved open state.
        foreach (Window w in new Window[] { home, workspace, controller, ports, exampleList, helpBlock, helpController,
            recent, settings, menu, focus })
            Closed(w);
    }

    static UIConfirmWindow ConfirmWindow(GameObject windows, string name, string title, bool cancel)
    {
        // This builds a 400-by-200 confirm window with a 360-by-100 text viewer placed 20 above
        // its center.
        UIConfirmWindow window = Window<UIConfirmWindow>(windows, name, title, 400, 200, true, true);
        window.textViewer = TextViewer(window.gameObject, "Text", 360, 100, 0, 20);
        if (!cancel)
        {
            // When cancel is false, the cancel button's object is destroyed at once instead of at
            // frame end. The field is then set to null so it never points to a destroyed object.
            Object.DestroyImmediate(window.cancelButton.gameObject);
            window.cancelButton = null;
        }
        return window;
    }

    /// <summary>
    /// The task source view: lines of icon and text pieces.
    /// </summary>
    static UITaskSource SourceView(WorkspaceWindow workspace)
    {
        // The line prefab's collider and background are both 1200 wide. The number label at x -590
        // sits left of the Columns root at -560, where the elements of a line are placed.
        GameObject linePrefab = new GameObject("Line");
        UITaskLine line = linePrefab.AddComponent<UITaskLine>();
        linePrefab.AddComponent<BoxCollider>().size = new Vector3(1200, UITaskElement.height, 0);
        line.background = Sprite(linePrefab, "Background", "line", 1200, UITaskElement.height);
        line.root = Go(linePrefab, "Columns", -560, 0).transform;
        Serialize(line, "_attributes", new UIWidget[] { Label(linePrefab, "Number", string.Empty, -590, 0, 16) });
        // The prefab is made only after all its children and serialized attributes are added.
        Engine.MakePrefab(linePrefab);

        // The line prefab serves as the row template of a 1200-by-560 source list, set 20 below
        // the workspace center.
        UITaskSource source = List<UITaskSource>(workspace.gameObject, "Source", workspace, 1200, 560, linePrefab, 0, -20);
        // The flags are text, icon and dual in that order. Icon gets only an icon, Text only a
        // text, Icon Text both, and Icon Text Icon Text both plus a second pair.
        source.iconPrefab = TaskElement<UITaskIcon>("Icon", false, true, false);
        source.textPrefab = TaskElement<UITaskText>("Text", true, false, false);
        source.iconTextPrefab = TaskElement<UITaskIconText>("Icon Text", true, true, false);
        source.iconTextIconTextPrefab = TaskElement<UITaskIconTextIconText>("Icon Text Icon Text", true, true, true);
        source.backgroundPrefab = Engine.MakePrefab(Sprite(null, "Box", "box", 10, 10).gameObject).GetComponent<UISprite>();
        source.backgroundRoot = Go(source.gameObject, "Boxes").transform;
        // The half background is 600 wide and centered at x -300, so it covers the left half of
        // the 1200-wide source, from -600 to 0.
        source.background2 = Sprite(source.gameObject, "Half Background", "list", 600, 560, -300, 0);
        return source;
    }

    /// <summary>
    /// This builds one element prefab 40 wide and UITaskElement.height tall. The text label and
    /// icon sprite are added only when their flags are set.
    /// </summary>
    static T TaskElement<T>(string name, bool text, bool icon, bool dual) where T : UITaskElement
    {
        GameObject go = new GameObject(name);
        T element = go.AddComponent<T>();
        go.AddComponent<BoxCollider>().size = new Vector3(40, UITaskElement.height, 0);
        element.background = Sprite(go, "Background", "element", 40, UITaskElement.height);
        // The color controller is placed on the background's object, not on the element root.
        element.colorController = element.background.gameObject.AddComponent<ColorController>();
        if (text) Serialize(element, "_text", Label(go, "Text", string.Empty, 0, 0, 18));
        if (icon) Serialize(element, "_icon", Sprite(go, "Icon", string.Empty, UITaskElement.iconSize, UITaskElement.iconSize));
        // A second background is added only for elements that have both a text and an icon.
        if (text && icon) Serialize(element, "_background2", Sprite(go, "Background 2", "element", 40, UITaskElement.height));
        if (dual)
        {
            // With dual set, a second label and a second icon are added alongside the first pair.
            Serialize(element, "_text2", Label(go, "Text 2", string.Empty, 0, 0, 18));
            Serialize(element, "_icon2", Sprite(go, "Icon 2", string.Empty, UITaskElement.iconSize, UITaskElement.iconSize));
        }
        Engine.MakePrefab(go);
        return element;
    }

    /// <summary>
    /// Keyboard shortcuts of the main scene: their units click buttons or send messages by name.
    /// </summary>
    static void Shortcuts(GameObject main, TaskEditor editor, HomeWindow home)
    {
        // The Shortcut component is added to a child object named Shortcuts, under the main
        // object.
        Shortcut files = Add<Shortcut>(main, "Shortcuts");
        files.shortcutName = "Files";
        // Ctrl+N and Ctrl+O click the home New and Open buttons with forceGlobal set. Ctrl+U sends
        // CheckForUpdates to the main object and leaves forceGlobal at its default.
        files.units = new[]
        {
            new Shortcut.Unit { key = KeyCode.N, keyOption = KeyOption.Down, combineOption = KeyCombine.Ctrl, button = home.newProjectButton, forceGlobal = true },
            new Shortcut.Unit { key = KeyCode.O, keyOption = KeyOption.Down, combineOption = KeyCombine.Ctrl, button = home.openProjectButton, forceGlobal = true },
            new Shortcut.Unit { key = KeyCode.U, keyOption = KeyOption.Down, combineOption = KeyCombine.Ctrl, target = main, functionName = "CheckForUpdates" },
        };
    }
}
