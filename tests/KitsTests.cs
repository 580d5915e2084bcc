/*
 * Checks the layout, effect, 3D and styling kits by building each part inside the running main
 * scene and asserting on the numbers and states it produces. Each test starts the program, adds
 * parts in an Engine.LoadScene callback, and keeps references in locals that the callback assigns.
 * It then drives frames with Step, input with Input, or the parts' own methods, and compares the
 * results. The layout test also changes the screen resolution partway through, so each expected
 * value is read against either the 1280 by 800 screen or the later 2000 by 800 units.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// J30 to J33: the layout, effects, 3D and styling kits, attached to the main scene as a scene
/// would and checked by what they compute.
/// </summary>
public class KitsTests : MainSceneTest
{
    /// <summary>
    /// Looked up by name on every access, so it only resolves once the main scene has built its "UI
    /// Root".
    /// </summary>
    static GameObject UIRootObject { get { return GameObject.Find("UI Root"); } }

    [Fact]
    public void LayoutPartsResizeOnAResolutionChange()
    {
        // The graph sample is loaded and run for two frames before the layout parts are attached,
        // so they join a live UI root.
        Program.Load(Scenes.BuildGraphSample);
        Step(2);
        XSizeRatio ratio = null;
        UISprite sprite = null;
        UITable table = null;
        UIPanel clip = null;
        RelativeDeltaClipSize delta = null;
        // Every part is built inside the scene load, and the locals above receive them for the
        // assertions after it.
        Engine.LoadScene(() =>
        {
            table = Scenes.Add<OnChangeResolutionTableReposite>(UIRootObject, "Table").GetComponent<UITable>();
            // With a single column the table stacks its 40-high cells vertically, which is what
            // the later -40 position check relies on.
            table.columns = 1;
            Scenes.Sprite(table.gameObject, "First", "cell", 100, 40);
            Scenes.Sprite(table.gameObject, "Second", "cell", 100, 40);
            ratio = Scenes.Add<XSizeRatio>(UIRootObject, "Ratio");
            // The ratio part is expected to set its x scale from its y scale: with y 10 and a
            // ratio of 2, x becomes 20.
            ratio.transform.localScale = new Vector3(1, 10, 1);
            Scenes.Serialize(ratio, "_ratio", 2f);
            RelativeSpriteSize relative = Scenes.Add<RelativeSpriteSize>(UIRootObject, "Relative");
            sprite = Scenes.Sprite(relative.gameObject, "Sprite", "bar", 10, 10);
            Scenes.Serialize(relative, "_style", UIStretch.Style.Both);
            // Half the width and a quarter of the height: on the 1280 by 800 start screen this
            // gives 640 by 200.
            relative.SetPercentValue(new Vector2(0.5f, 0.25f));
            // A clip with no style, a moved panel and a slider without a background.
            RelativeClipSize clipSize = Scenes.Add<RelativeClipSize>(UIRootObject, "Clip");
            // The clip range's size (300 by 200) is expected to survive the resolution change
            // unchanged, because this clip part has no style.
            clip = clipSize.gameObject.AddComponent<UIPanel>();
            clip.clipRange = new Vector4(0, 0, 300, 200);
            delta = Scenes.Add<RelativeDeltaClipSize>(UIRootObject, "Delta");
            delta.gameObject.AddComponent<UIPanel>();
            delta.transform.localPosition = new Vector3(0, 0, -5);
            // The delta panel starts at z -5; after the change it is expected at the point's x and
            // y (40, 30) while keeping its own z.
            delta.transformPoint = Scenes.Go(UIRootObject, "Point", 40, 30).transform;
            RelativeSliderSize slider = Scenes.Add<RelativeSliderSize>(UIRootObject, "Slider");
            // All three parts get the same percentage, including the slider, which has no
            // background; the final no-exception check covers that case.
            foreach (RelativeBase part in new RelativeBase[] { clipSize, delta, slider })
                part.SetPercentValue(new Vector2(0.5f, 0.25f));
        });
        Step(3);
        // Worked value: y stays 10 and x = 10 × 2 = 20.
        Assert.Equal(new Vector3(20, 10, 1), ratio.transform.localScale);
        // Worked value: 1280 × 0.5 = 640 wide and 800 × 0.25 = 200 high.
        Assert.Equal(new Vector3(640, 200, 1), sprite.transform.localScale);

        // The y scale is raised and the second cell is knocked out of place before the resize. The
        // assertions below can then only pass if the resize re-applies the ratio and re-lays out
        // the table.
        ratio.transform.localScale = new Vector3(1, 30, 1);
        table.transform.GetChild(1).localPosition = Vector3.zero;
        UnityEngine.Screen.SetResolution(1000, 400, false);
        Step(3);

        // The table lays its cells out again, one under the other.
        Assert.Equal(-40f, table.transform.GetChild(1).localPosition.y, 3);
        // The UI root keeps 800 units of height, so the screen is 2000 by 800 units.
        Assert.Equal(new Vector3(60, 30, 1), ratio.transform.localScale);
        // Worked value: 2000 × 0.5 = 1000 wide, while 800 × 0.25 keeps the height at 200.
        Assert.Equal(new Vector3(1000, 200, 1), sprite.transform.localScale);
        Assert.Equal(new Vector2(300, 200), new Vector2(clip.clipRange.z, clip.clipRange.w));
        Assert.Equal(new Vector3(40, 30, -5), delta.transform.localPosition);
        // Any exception logged by a part during the resize, such as the slider without a
        // background, fails the test.
        Assert.DoesNotContain("[Exception]", Logged);
    }

    [Fact]
    public void EffectorsReachTheirGoalAndStartStates()
    {
        StartMain();
        PanelOnOff onOff = null;
        AlphaFader fader = null;
        Mover mover = null;
        Transform goal = null;
        Engine.LoadScene(() =>
        {
            onOff = Scenes.Add<PanelOnOff>(UIRootObject, "Panel");
            Scenes.Sprite(onOff.gameObject, "Content", "content", 10, 10);
            fader = Scenes.Sprite(UIRootObject, "Faded", "fade", 10, 10).gameObject.AddComponent<AlphaFader>();
            // The fader starts disabled so the next assertion can show that the switch on the same
            // object is what turns it on.
            fader.enabled = false;
            fader.gameObject.AddComponent<EffectSwitch>();
            goal = Scenes.Go(UIRootObject, "Goal", 300, 100).transform;
            mover = Scenes.Add<Mover>(UIRootObject, "Mover");
            // The goal is set through the private serialized field, as a scene would set it.
            Scenes.Serialize(mover, "_goalTransform", goal);
        });

        // Going to the goal hides the panel's first child, and toggling from there shows it again.
        onOff.GoGoalState();
        Assert.False(onOff.transform.GetChild(0).gameObject.activeSelf);
        onOff.ToggleState();
        Assert.True(onOff.transform.GetChild(0).gameObject.activeSelf);

        // The switch fades its fader in; going to the goal fades the widget out.
        Assert.True(fader.enabled);
        fader.GoGoalState();
        // Thirty frames give the fade time to finish before the end alpha is checked; the same
        // wait is used for the move below.
        Step(30);
        Assert.Equal(0f, fader.GetComponent<UIWidget>().alpha);
        fader.GoStartState();
        Step(30);
        Assert.Equal(1f, fader.GetComponent<UIWidget>().alpha);

        mover.GoGoalState();
        Step(30);
        // The mover's goal is the goal transform's local position (300, 100 as built); its start
        // state is the origin.
        Assert.Equal(goal.localPosition, mover.transform.localPosition);
        mover.GoStartState();
        Step(30);
        Assert.Equal(Vector3.zero, mover.transform.localPosition);
    }

    [Fact]
    public void ThreeDViewPortsFitTheirCamerasAndTheObserverDrivesTheCamera()
    {
        StartMain();
        ViewPortRoot viewPorts = ViewPortRoot.Instance;
        UI3DViewPort[] ports = new UI3DViewPort[2];
        Camera3DController controller = null;
        Object3DObserver observer = null;
        Engine.LoadScene(() =>
        {
            // Two 400 by 300 windows sit side by side at x -200 and 200, each given a camera of
            // its own, and both begin closed.
            for (int i = 0; i < ports.Length; i++)
            {
                Window window = Scenes.Window<Window>(viewPorts.gameObject, "View " + i, null, 400, 300);
                window.transform.localPosition = new Vector3(-200 + 400 * i, 0, 0);
                ports[i] = window.gameObject.AddComponent<UI3DViewPort>();
                ports[i].window = window;
                ports[i].background = window.background;
                ports[i].cameras = new[] { Scenes.Add<Camera>(UIRootObject, "3D Camera " + i) };
                Scenes.Closed(window);
            }
            Root3D root3D = Scenes.Add<Root3D>(UIRootObject, "Root3D");
            root3D.bilboardWindowRoot = Scenes.Add<UI3DBilboardRoot>(root3D.gameObject, "Bilboards");
            Scenes.Go(root3D.bilboardWindowRoot.gameObject, "Label Window");
            controller = Scenes.Add<Camera3DController>(root3D.gameObject, "3D Camera Controller");
            // The controller starts 10 units back on z; the wheel checks below measure from this
            // depth.
            controller.transform.position = new Vector3(0, 0, -10);
            root3D.camera3DController = controller;
            observer = Scenes.Add<Object3DObserver>(root3D.gameObject, "Observer");
        });
        // Forces the viewport root to refresh on the next frames, instead of waiting for its own
        // trigger.
        viewPorts.refreshNow = true;
        Step(2);

        // The main viewport opens; its camera covers the left half of the screen's middle.
        Assert.True(ports[0].window.IsOpened);
        // Worked values on the 1280 by 800 screen: width 400/1280 = 0.3125 and height 300/800 =
        // 0.375. For x, the window's left edge at -400 from the centre lands at pixel 640 - 400 =
        // 240, so x is 0.1875.
        Rect rect = ports[0].cameras[0].rect;
        Assert.Equal(400f / 1280f, rect.width, 3);
        Assert.Equal(300f / 800f, rect.height, 3);
        Assert.Equal((640f - 400f) / 1280f, rect.x, 3);
        // Opening the second viewport closes the first, so at most one of them is open.
        ports[1].window.Open();
        Assert.False(ports[0].window.IsOpened);
        Assert.Same(ports[1], viewPorts.OpenedViewPort);

        // Over a UI widget outside the ignored layers the wheel leaves the camera alone.
        UICamera.hoveredObject = ports[1].window.gameObject;
        Input.SetAxis("Mouse ScrollWheel", 0.5f);
        Step();
        // z stays at -10, so the wheel was ignored while the pointer was over the window.
        Assert.Equal(-10f, controller.transform.position.z, 3);

        // A wheel notch moves the camera nearer its target; a right drag turns it.
        UICamera.hoveredObject = null;
        Input.SetAxis("Mouse ScrollWheel", 0.5f);
        Step();
        // With nothing hovered, a wheel value of 0.5 brings z from -10 to -5.
        Assert.Equal(-5f, controller.transform.position.z, 3);
        Input.mousePosition = new Vector3(100, 100, 0);
        // The right button is held across two frames while the pointer moves 50 pixels right,
        // which counts as a drag that turns the camera off its x = 0 line.
        Input.SetMouseButton(1, true);
        Step();
        Input.mousePosition = new Vector3(150, 100, 0);
        Step();
        Assert.True(System.Math.Abs(controller.transform.position.x) > 0.5f);
        Assert.True(observer.IsDragging);
    }

    [Fact]
    public void SkinsTakeTheirLibrarysStyleAndColorsGoByKey()
    {
        StartMain();
        UILabel heading = null;
        UISprite panel = null, second = null;
        ColorController color = null;
        ColorBroadcastController broadcast = null;
        Engine.LoadScene(() =>
        {
            GameObject libraries = Scenes.Go(UIRootObject, "Libraries");
            TextLibrary texts = libraries.AddComponent<TextLibrary>();
            UILabel titleStyle = Engine.MakePrefab(new GameObject("Title Style")).AddComponent<UILabel>();
            titleStyle.color = Color.red;
            titleStyle.effectStyle = UILabel.Effect.Outline;
            // The library style is a prefab label that carries a red colour and an outline; a skin
            // with the key "title" copies both onto its label.
            texts.styleDataList.Add(new StyleRef { nameKey = "title", buttonPrefab = titleStyle.gameObject });
            SpriteLibrary sprites = libraries.AddComponent<SpriteLibrary>();
            UISprite panelStyle = Engine.MakePrefab(new GameObject("Panel Style")).AddComponent<UISprite>();
            panelStyle.spriteName = "rounded";
            sprites.styleDataList.Add(new StyleRef { nameKey = "panel", buttonPrefab = panelStyle.gameObject });

            heading = Scenes.Label(UIRootObject, "Heading", "Hello");
            heading.gameObject.AddComponent<TextSkin>().styleName = "title";
            panel = Scenes.Sprite(UIRootObject, "Panel", "plain", 10, 10);
            panel.gameObject.AddComponent<SpriteSkin>().styleName = "panel";
            color = panel.gameObject.AddComponent<ColorController>();
            second = Scenes.Sprite(UIRootObject, "Second", "plain", 10, 10);
            broadcast = Scenes.Sprite(UIRootObject, "Leader", "plain", 10, 10).gameObject.AddComponent<ColorBroadcastController>();
            // The leader's broadcast list holds the second sprite's colour part, so setting a key
            // on the leader colours that sprite.
            broadcast.broadcastTargets.Add(second.gameObject.AddComponent<ColorController>());
        });
        // A skin entry named "skin" is added to the shared colour library after the scene load,
        // before SetSkinColor looks it up.
        ColorLibrary.Instance.colorSkins.Add(new ColorLibrary.ColorSkin { key = "skin", hover = "button hover01" });

        // The skins pick up their library style only when refreshed, which the next frame does.
        heading.GetComponent<TextSkin>().refeshNow = true;
        panel.GetComponent<SpriteSkin>().refeshNow = true;
        Step();
        Assert.Equal(Color.red, heading.color);
        Assert.Equal(UILabel.Effect.Outline, heading.effectStyle);
        Assert.Equal("rounded", panel.spriteName);

        // Colour keys resolve through the colour library. The test expects blue for this key, cyan
        // for slot 2 of the "skin" entry, and magenta for a key the library does not have.
        color.SetColorKey("button press01");
        Assert.Equal(Color.blue, panel.color);
        color.SetSkinColor("skin", 2);
        Assert.Equal(Color.cyan, panel.color);
        color.SetColorKey("no such key");
        Assert.Equal(Color.magenta, panel.color);
        broadcast.SetColorKey("button selectL01");
        Assert.Equal(Color.yellow, second.color);
    }

    [Fact]
    public void ObjectsReportToTheirObserverAndCamerasFollowTheMouse()
    {
        StartMain();
        Object3D object3D = null;
        Object3DObserver observer = null;
        RotateCamera rotate = null;
        MouseFollower follower = null;
        Engine.LoadScene(() =>
        {
            Root3D root3D = Scenes.Add<Root3D>(UIRootObject, "Root3D");
            root3D.bilboardWindowRoot = Scenes.Add<UI3DBilboardRoot>(root3D.gameObject, "Bilboards");
            root3D.camera3DController = Scenes.Add<Camera3DController>(root3D.gameObject, "3D Camera Controller");
            observer = Scenes.Add<Object3DObserver>(root3D.gameObject, "Observer");
            object3D = Scenes.Add<Object3D>(root3D.gameObject, "Robot");
            object3D.observer = observer;
            rotate = Scenes.Add<RotateCamera>(root3D.gameObject, "Rotating Camera");
            follower = Scenes.Add<MouseFollower>(root3D.gameObject, "Follower");
        });

        // OnPress is sent the way the UI would send it: a press focuses the object on its observer
        // and a release clears the focus.
        object3D.SendMessage("OnPress", true);
        Assert.Same(object3D.gameObject, observer.FocusedObject);
        object3D.SendMessage("OnPress", false);
        Assert.Null(observer.FocusedObject);

        // The drag starts at the screen centre (640, 400) with the right button held and moves 100
        // pixels up over the next frame.
        Input.mousePosition = new Vector3(640, 400, 0);
        Input.SetMouseButton(1, true);
        Step();
        Input.mousePosition = new Vector3(640, 500, 0);
        Step();
        Assert.NotEqual(Quaternion.identity, rotate.transform.rotation);
        // The follower is expected at the world point one unit in front of the camera under the
        // mouse, compared on y to four decimals.
        Assert.Equal(Camera.main.ScreenToWorldPoint(Input.mousePosition + Vector3.forward).y, follower.transform.position.y, 4);
        // The button is released so that no later step sees it still held.
        Input.SetMouseButton(1, false);
    }
}
