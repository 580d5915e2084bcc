using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// J3, J4, J5: ports, auto-search, connecting and monitoring, against the controller stand-in.
/// </summary>
public class ConnectionTests : MainSceneTest
{
    ControllerStandIn _controller;

    void StartWithController(string platform = "CM-150")
    {
        Directory.SetCurrentDirectory(tempDir);
        _controller = new ControllerStandIn(tempDir);
        StartMain();
        PickController(platform);
    }

    /// <summary>The polls the controller has answered so far.</summary>
    int Polls { get { return _controller.Log.Split('\n').Count(l => l == "read address=0 length=1"); } }

    [Fact]
    public void AutoSearchFindsTheControllersPort()
    {
        StartWithController();
        // Emptied after start, so the search, not a saved port, has to supply COM7.
        PlayerPrefs.SetString("selected_port_name", string.Empty);
        Type("click UI Root/Windows/Connection/Port");

        Type("click UI Root/Windows/Ports/Search");

        Assert.True(StepUntil(() => !Editor.portWindow.IsOpened));
        Assert.Contains("Found the controller on COM7", LoggerText);
        Assert.Equal("COM7", ConnectionWindow.SelectedPortName);
        Assert.Contains("UI Root/Windows/Connection/Port/Label  label:\"COM7\"", Screen);
    }

    [Fact]
    public void AutoSearchAsksForAControllerFirst()
    {
        StartWithController();
        Type("click UI Root/Windows/Connection/Port");
        // Cleared after the port window opens, so the search finds no controller picked; the
        // window is expected to stay open.
        TSKCommon.platform = string.Empty;

        Type("click UI Root/Windows/Ports/Search");

        Assert.Contains("Select the controller first.", LoggerText);
        Assert.True(Editor.portWindow.IsOpened);
    }

    [Fact]
    public void TheToggleConnectsPollsAndDisconnects()
    {
        PlayerPrefs.SetString("selected_port_name", "COM7");
        StartWithController();
        UIToggleButton toggle = Editor.homeWindow.connectionWindow.connectionButton;

        Type("click UI Root/Windows/Connection/Connect");

        // Two answered polls show that polling keeps going, not just one read on opening.
        Assert.True(StepUntil(() => SerialPortCTRL.IsOpen && Polls >= 2));
        Assert.True(toggle.IsChecked);
        Assert.Equal(57600, SerialPortCTRL._port.BaudRate);
        Assert.True(StepUntil(() => ScratchHttp.isConnected()));

        Type("click UI Root/Windows/Connection/Connect");
        Assert.True(StepUntil(() => !SerialPortCTRL.IsOpen));
        Assert.False(ScratchHttp.isConnected());
    }

    [Fact]
    public void TheLinkStaysUpOverTabChangesAndACancelledQuit()
    {
        PlayerPrefs.SetString("selected_port_name", "COM7");
        StartWithController();
        Assert.Contains("UI Root/Windows/Connection/Connect", Screen);
        Type("click UI Root/Windows/Connection/Connect");
        Assert.True(StepUntil(() => ScratchHttp.isConnected() && !Editor.progressWindow.IsOpened));

        Type("click UI Root/Windows/Top/Tabs/Workspace");
        Type("click UI Root/Windows/Top/Tabs/Home");

        // Counted after the tab changes, so two more polls prove that polling went on past them.
        int polls = Polls;
        Assert.True(StepUntil(() => Polls >= polls + 2));
        Assert.DoesNotContain("UI Root/Windows/Progress/", Screen);
        Assert.NotNull(BridgeTests.Get("poll"));

        // quit brings up the confirm window; Cancel must leave the bridge answering.
        Type("quit");
        Type("click UI Root/Windows/Confirm/Cancel");
        Assert.NotNull(BridgeTests.Get("poll"));
    }

    [Fact]
    public void ALostControllerDropsTheLink()
    {
        PlayerPrefs.SetString("selected_port_name", "COM7");
        StartWithController();
        UIToggleButton toggle = Editor.homeWindow.connectionWindow.connectionButton;
        Type("click UI Root/Windows/Connection/Connect");
        Assert.True(StepUntil(() => _controller.Log.Contains("read address=0 length=1")));

        _controller.Dispose();

        Assert.True(StepUntil(() => !toggle.IsChecked, 20));
        Assert.Contains("Disconnected.", LoggerText);
    }

    [Fact]
    public void ConnectingWithNoPortAsksForOne()
    {
        PlayerPrefs.SetString("selected_port_name", string.Empty);
        StartWithController();

        Type("click UI Root/Windows/Connection/Connect");

        Assert.Contains("Select a serial port first.", LoggerText);
        Assert.False(Editor.homeWindow.connectionWindow.connectionButton.IsChecked);
    }

    public override void Dispose()
    {
        ScratchHttp.stop();
        SerialPortCTRL.ClosePort();
        if (_controller != null) _controller.Dispose();
        base.Dispose();
    }
}
