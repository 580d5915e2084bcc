/*
 * Most tests here start the main scene, then build one small UI component in a second
 * Engine.LoadScene callback using the Scenes helpers under UI Root. They wire the component's
 * fields directly or through Scenes.Serialize, call its methods, and check labels, scales, active
 * flags, the screen description or the engine log. The clipboard and undo-redo tests need no
 * scene, and the self-destruction test loads only its own object. The media player test puts the
 * repository's stubs/host directory first on PATH and reads the file named by WMPLAYER_LOG to see
 * what the player passed on.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J34: the small parts of the UI library, attached as a scene would.</summary>
public class SmallPartsTests : MainSceneTest
{
    /// <summary>
    /// Looked up by name on each access, so it returns the root of whichever scene is loaded at
    /// that moment, including the one StartMain built.
    /// </summary>
    static GameObject UIRootObject { get { return GameObject.Find("UI Root"); } }

    [Fact]
    public void TutorialOpensThePageNamed()
    {
        // StartMain must run first, because the tutorial window is placed under UI Root/Windows,
        // which exists only once the main scene is built.
        StartMain();
        UITutorial tutorial = null;
        Engine.LoadScene(() =>
        {
            Window window = Scenes.Window<Window>(GameObject.Find("UI Root/Windows"), "Tutorial", null, 400, 300);
            // Two pages, Intro and Connect, are made under the window so that opening one by name
            // can be told apart from opening the other.
            Scenes.Go(window.gameObject, "Intro");
            Scenes.Go(window.gameObject, "Connect");
            tutorial = Scenes.Add<UITutorial>(UIRootObject, "Tutorials");
            tutorial.window = window;
            tutorial.standBy = Scenes.Go(UIRootObject, "Stand By").transform;
            // The window is serialized as open, yet the check after the load expects IsOpened to
            // be false until OpenByName runs.
            Scenes.Serialize(window, "_isOpened", true);
        });
        Assert.False(tutorial.window.IsOpened);

        tutorial.OpenByName("Connect");

        Assert.True(tutorial.window.IsOpened);
        Assert.NotNull(GameObject.Find("UI Root/Windows/Tutorial/Connect"));
        // GameObject.Find returns only active objects, so this check passes whether Intro was
        // hidden or removed.
        Assert.Null(GameObject.Find("UI Root/Windows/Tutorial/Intro"));
    }

    [Fact]
    public void GaugeFillsToThePercentAndShowsTheOverflowAbove100()
    {
        StartMain();
        UIPercentGaugeBar gauge = null;
        Engine.LoadScene(() =>
        {
            gauge = Scenes.Add<UIPercentGaugeBar>(UIRootObject, "Gauge");
            gauge.barBackground = Scenes.Sprite(gauge.gameObject, "Back", "bar", 20, 110);
            gauge.barForeground = Scenes.Sprite(gauge.gameObject, "Fore", "bar", 20, 0);
            gauge.barForegroundOver = Scenes.Sprite(gauge.gameObject, "Over", "bar", 20, 0);
            gauge.valueLabel = Scenes.Label(gauge.gameObject, "Value", string.Empty);
            // _measure is the unit written after the number in the label, as the 55% check shows.
            Scenes.Serialize(gauge, "_measure", "%");
        });

        gauge.SetPercentGauge(55);
        Assert.Equal("55%", gauge.valueLabel.text);
        // The third argument of Assert.Equal is the decimal precision, so the scale is compared to
        // three places.
        Assert.Equal(55f, gauge.barForeground.transform.localScale.y, 3);
        // At 55 nothing exceeds 100, so the overflow bar stays at exactly zero.
        Assert.Equal(0f, gauge.barForegroundOver.transform.localScale.y);

        // Worked example for 105: the main bar stops at 100, the overflow bar takes the remaining
        // 5, and the label shows the out-of-memory text instead of 105%.
        gauge.SetPercentGauge(105);
        Assert.True(gauge.IsOutOfMemory);
        Assert.Equal("Out of***Memory", gauge.valueLabel.text);
        Assert.Equal(100f, gauge.barForeground.transform.localScale.y, 3);
        Assert.Equal(5f, gauge.barForegroundOver.transform.localScale.y, 3);
    }

    [Fact]
    public void SlaveListFollowsItsMaster()
    {
        StartMain();
        UIList3 master = null;
        UISlaveList slave = null;
        Engine.LoadScene(() =>
        {
            Window window = Scenes.Window<Window>(GameObject.Find("UI Root/Windows"), "Pair", null, 600, 300);
            master = Scenes.List(window.gameObject, "Master", window, 200, 90, 1, -150, 0);
            slave = Scenes.List<UISlaveList>(window.gameObject, "Slave", window, 200, 90, Scenes.Row<UIListItem3>("Slave Row", 200, 30, 1), 150, 0);
            // This link is what makes the pick, the focus and the clearing done on the slave below
            // show up on the master.
            slave.master = master;
            Scenes.Serialize(window, "_isOpened", true);
        });
        // Both lists get the same six rows, each with one attribute holding its index 0 to 5, so
        // any index used on the slave also exists in the master.
        foreach (UIList3 list in new[] { master, slave })
            for (int i = 0; i < 6; i++)
            {
                DataListItem data = new DataListItem(1);
                data.attributes[0] = i;
                // Each row is added before it is bound, so index i always names the row just
                // created.
                list.AddItem();
                list.Bind(i, data);
            }

        // Picking slave row 4 must move the master's pick to index 4, focusing slave index 2 must
        // set the master's focused float index to 2, and clearing the slave must empty the master.
        slave.Pick(slave.items[4], SelectedState.Selected1, false);
        Assert.Equal(4, master.PickedItem.ItemIndex);
        slave.FocusByFloatIndex(2);
        Assert.Equal(2f, master.FocusedFloatIndex);
        slave.Clear();
        Assert.Equal(0, master.ItemCount);
    }

    [Fact]
    public void AutoDisableManagerTurnsOffChildrenOutsideItsBox()
    {
        StartMain();
        AutoDisableManager manager = null;
        Engine.LoadScene(() =>
        {
            manager = Scenes.Add<AutoDisableManager>(UIRootObject, "Cells");
            // The box runs from (-120, 120) at the top left to (120, -120) at the bottom right;
            // both corners hang under UI Root, not under the manager, so they stay put when the
            // manager moves.
            manager.topLeft = Scenes.Go(UIRootObject, "Box Top Left", -120, 120).transform;
            manager.bottomRight = Scenes.Go(UIRootObject, "Box Bottom Right", 120, -120).transform;
            // Seven cells as x, y pairs: the first three lie inside the box, and the other four
            // lie outside it on at least one axis.
            int[,] cells = { { 0, 0 }, { 50, -50 }, { -60, 60 }, { 300, 300 }, { -300, -250 }, { 300, 0 }, { 0, -300 } };
            for (int i = 0; i < 7; i++)
                Scenes.Go(manager.gameObject, "Cell " + i, cells[i, 0], cells[i, 1]);
        });
        // Reads activeSelf of the seven children in creation order, which matches the order of the
        // cells array.
        System.Func<bool[]> active = () => Enumerable.Range(0, 7).Select(i => manager.transform.GetChild(i).gameObject.activeSelf).ToArray();

        // Two frames are stepped before each check so the manager has run its update after each
        // change.
        Step(2);
        Assert.Equal(new[] { true, true, true, false, false, false, false }, active());

        // Worked example: moving the manager to x -300 shifts every cell by -300, so only cell 5
        // at (300, 0) lands at (0, 0) inside the box, and cell 0 moves out to (-300, 0).
        manager.transform.localPosition = new Vector3(-300, 0, 0);
        Step(2);
        Assert.Equal(new[] { false, false, false, false, false, true, false }, active());

        // Moving back restores the first result, so cells turned off are turned on again once they
        // are back inside the box.
        manager.transform.localPosition = Vector3.zero;
        Step(2);
        Assert.Equal(new[] { true, true, true, false, false, false, false }, active());
    }

    [Fact]
    public void PicturesTexturesAndLogLinesShow()
    {
        StartMain();
        UIPictureSprite picture = null;
        UITexturePoller poller = null;
        UILogger2 logger = null;
        Engine.LoadScene(() =>
        {
            ResourceManager resources = Scenes.Add<ResourceManager>(UIRootObject, "Resources");
            // The resource manager reads textures from R+Scratch/Textures under
            // Application.dataPath, with one key mapped to a png file; the picture sprite asks for
            // that same key.
            Scenes.Serialize(resources, "_rootPath", Path.Combine(Application.dataPath, "R+Scratch/Textures"));
            Scenes.Serialize(resources, "_texturePathes", new System.Collections.Generic.List<ResourceManager.ResourcePath>
            {
                new ResourceManager.ResourcePath { key = "controller", path = "CM-150.png" },
            });
            picture = Scenes.Add<UIPictureSprite>(UIRootObject, "Picture");
            Scenes.Serialize(picture, "_key", "controller");
            // With pixel-perfect set, the sprite's scale follows the texture size, which the
            // checks expect to be 20 by 20 with z kept at 1.
            Scenes.Serialize(picture, "_makedPixelPerfect", true);
            poller = Scenes.Add<UITexturePoller>(UIRootObject, "Poller");
            Scenes.Serialize(poller, "_textureControl", poller.gameObject.AddComponent<UITexture>());
            Window window = Scenes.Window<Window>(GameObject.Find("UI Root/Windows"), "Log 2", null, 300, 200);
            logger = Scenes.Add<UILogger2>(window.gameObject, "Logger 2");
            logger.window = window;
            logger.background = window.background;
            logger.uiCamera = Camera.main;
            Scenes.Serialize(window, "_isOpened", true);
        });

        // Five frames give the picture time to get its texture through the resource manager before
        // its size is read.
        Step(5);
        Assert.Equal(20, picture.GetComponent<UITexture>().mainTexture.width);
        Assert.Equal(new Vector3(20, 20, 1), picture.transform.localScale);
        Texture2D texture = new Texture2D(4, 4) { name = "polled" };
        poller.SetTexture(texture);
        // Screen is the engine's text description of the scene; the poller's line must name the
        // texture set just before.
        Assert.Contains("Poller  texture:polled", Screen);

        // UILogger2.Log is called statically, yet the lines land in the logger built in this
        // scene, each followed by a newline in cacheText.
        UILogger2.Log("first line");
        UILogger2.Log("second line");
        Assert.Equal("first line\nsecond line\n", logger.cacheText);
    }

    [Fact]
    public void MediaPlayerStartsOnAFile()
    {
        string log = Path.Combine(tempDir, "wmplayer.log");
        // The variables are set before StartMain so that the player and any process it starts see
        // the log path, with the host directory searched first on PATH using the Unix ':'
        // separator.
        System.Environment.SetEnvironmentVariable("WMPLAYER_LOG", log);
        string hosts = Path.Combine(ControllerStandIn.FindRepository(), "stubs", "host");
        System.Environment.SetEnvironmentVariable("PATH", hosts + ":" + System.Environment.GetEnvironmentVariable("PATH"));
        StartMain();
        WMPlayer player = null;
        Engine.LoadScene(() => player = Scenes.Add<WMPlayer>(UIRootObject, "Player"));

        player.PlayExternalAudio("/music/song one.mp3");
        // The player's process runs apart from the test, so the test polls for the log file for up
        // to five seconds: 50 tries, 100 ms apart.
        for (int i = 0; i < 50 && !File.Exists(log); i++) System.Threading.Thread.Sleep(100);

        // Trim drops the line ending around the logged path before it is compared.
        Assert.Equal("/music/song one.mp3", File.ReadAllText(log).Trim());
        player.StopExternalAudio();
    }

    [Fact]
    public void ClipboardTextCarriesAFormatLine()
    {
        // The first line of the clipboard text is read as the format and the rest as the content;
        // a single line gives an empty format, as the plain case below shows.
        ClipboardHelper.SetText("rows\nfirst\nsecond");

        Assert.True(ClipboardHelper.IsCopied);
        Assert.Equal("rows", ClipboardHelper.GetFormat());
        Assert.Equal("first\nsecond", ClipboardHelper.GetContent());
        ClipboardHelper.SetText("plain");
        Assert.Equal(string.Empty, ClipboardHelper.GetFormat());
    }

    [Fact]
    public void SelfDestructionRemovesItsObjectAfterTheFirstFrame()
    {
        GameObject go = null;
        // Only this object is loaded, with no main scene, and it is still found before any frame
        // has run.
        Engine.LoadScene(() => { go = new GameObject("Temp"); go.AddComponent<SelfDestruction>(); });
        Assert.NotNull(GameObject.Find("Temp"));
        Step();
        // go == null uses Unity's overloaded equality, which is true for a destroyed object, while
        // Assert.Null would only test the plain reference.
        Assert.True(go == null);
        Assert.Null(GameObject.Find("Temp"));
    }

    [Fact]
    public void UndoRedoBufferWalksBackAndForth()
    {
        // Trace: after a, b and c the current entry is c; Undo goes back to b and then to a, with
        // nothing earlier left; Redo returns b; adding d after b drops the redo side, and Undo
        // from d returns b.
        UndoRedoBuffer buffer = new UndoRedoBuffer();
        buffer.Add("a");
        buffer.Add("b");
        buffer.Add("c");
        Assert.True(buffer.CanUndo);
        Assert.Equal("b", buffer.Undo());
        Assert.Equal("a", buffer.Undo());
        Assert.False(buffer.CanUndo);
        Assert.Equal("b", buffer.Redo());
        buffer.Add("d");
        Assert.False(buffer.CanRedo);
        Assert.Equal("b", buffer.Undo());
    }
}
