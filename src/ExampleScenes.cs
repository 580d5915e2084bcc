using UnityEngine;

/// <summary>
/// The example scenes: GUIExample, GUIExample20131112, GraphSample and UIList3Example.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// The pool, the windows and the focus highlight of a GUIMainBase example program.
    /// </summary>
    static GameObject GUIMainWindows<T>(GameObject root, T main, string applicationName) where T : GUIMainBase
    {
        main.applicationName = applicationName;
        main.uiFont = _font;
        main.poolRoot = Go(root, "Pool").transform;
        main.gameObject.AddComponent<Localization>();

        GameObject windows = Go(root, "Windows");
        windows.AddComponent<WindowRoot>();
        SharedWindows(windows, main);
        Resolution(root, main.gameObject, root.transform.Find("Camera").GetComponent<Camera>());
        root.transform.Find("Camera").gameObject.AddComponent<ItemsRootFocuser>().effectWindow = Window<Window>(windows, "Focus", null, 10, 10);
        return windows;
    }

    /// <summary>
    /// GUIExample: a list of 100 rows and a text viewer showing the picked row.
    /// </summary>
    public static void BuildGUIExample()
    {
        Camera camera;
        GameObject root = UIRootWithCamera(out camera);
        GUIExample main = Add<GUIExample>(root, "GUIExample");
        GameObject windows = GUIMainWindows(root, main, "GUI Example");

        Window page = Window<Window>(windows, "Page", null, 1280, 600);
        Serialize(page, "_isOpened", true);
        main.list1 = List(page.gameObject, "List", page, 600, 500, 2, -300, 0);
        main.list1.useMultiPicker = true;
        main.list1.useCopyPaste = true;
        main.textViewer1 = TextViewer(page.gameObject, "Viewer", 500, 100, 350, 0);
        EditModeParts = new MonoBehaviour[0];
    }

    /// <summary>
    /// GUIExample20131112: opens the file dialog at the start and logs the chosen file.
    /// </summary>
    public static void BuildGUIExample20131112()
    {
        Camera camera;
        GameObject root = UIRootWithCamera(out camera);
        GUIExample20131112 main = Add<GUIExample20131112>(root, "GUIExample20131112");
        GUIMainWindows(root, main, string.Empty);
        EditModeParts = new MonoBehaviour[0];
    }

    /// <summary>
    /// GraphSample: three graphs of random samples over a background, seen by a camera through a
    /// viewport.
    /// </summary>
    public static void BuildGraphSample()
    {
        Camera camera;
        GameObject root = UIRootWithCamera(out camera);
        root.AddComponent<SybeVelNGUI>();
        Serialize(root.GetComponent<SybeVelNGUI>(), "_defaultResolution", new Vector2(1280, ScreenHeight));

        GraphSample sample = Add<GraphSample>(root, "GraphSample");
        sample.graphs = new Graph[3];
        for (int i = 0; i < sample.graphs.Length; i++)
            sample.graphs[i] = Add<Graph>(sample.gameObject, "Graph " + i, 0, i * 10);
        Serialize(sample, "_background", Sprite(sample.gameObject, "Background", "graph", 100, 400));

        Camera graphCamera = Add<Camera>(sample.gameObject, "Graph Camera");
        graphCamera.cullingMask = 2;
        UIViewport viewport = graphCamera.gameObject.AddComponent<UIViewport>();
        viewport.sourceCamera = camera;
        viewport.topLeft = Go(root, "Top Left", -600, 300).transform;
        viewport.bottomRight = Go(root, "Bottom Right", 600, -300).transform;
        UIDraggableCamera draggable = graphCamera.gameObject.AddComponent<UIDraggableCamera>();
        draggable.scrollWheelFactor = 0.01f;
        EditModeParts = new MonoBehaviour[0];
    }

    /// <summary>
    /// UIList3Example: three lists filled with 50 rows each over several frames, with the logger
    /// reporting each list done; the lists live in a GUIExample program.
    /// </summary>
    public static void BuildUIList3Example()
    {
        BuildGUIExample();
        GameObject windows = GameObject.Find("UI Root/Windows");
        Window page = Window<Window>(windows, "Lists", null, 1280, 400);
        page.transform.localPosition = new Vector3(0, 200, -5);
        Serialize(page, "_isOpened", true);
        UIList3Example example = Add<UIList3Example>(page.gameObject, "UIList3Example");
        example.lists = new UIList3[3];
        for (int i = 0; i < example.lists.Length; i++)
            example.lists[i] = List(page.gameObject, "List " + i, page, 400, 300, 4, -420 + i * 420, 0);
    }
}
