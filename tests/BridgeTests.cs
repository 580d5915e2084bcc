using System.IO;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// J6, J7, J8: the block editor's HTTP requests on 127.0.0.1:8099 turned into packets to the
/// controller stand-in, for each controller chosen in the controller window.
/// </summary>
public class BridgeTests : MainSceneTest
{
    ControllerStandIn _controller;

    void Connect(string platform, params string[] memory)
    {
        Directory.SetCurrentDirectory(tempDir);
        string[] options = new string[memory.Length * 2];
        for (int i = 0; i < memory.Length; i++)
        {
            options[2 * i] = "--set";
            options[2 * i + 1] = memory[i];
        }
        _controller = new ControllerStandIn(tempDir, "COM7", options);
        PlayerPrefs.SetString("selected_port_name", "COM7");
        StartMain();
        PickController(platform);
        Type("click UI Root/Windows/Connection/Connect");
        // Waits both for the bridge to report the link and for the HTTP server to answer a poll,
        // since Get returns null until something listens on 8099.
        Assert.True(StepUntil(() => ScratchHttp.isConnected() && Get("poll") != null));
    }

    /// <summary>A GET as the block editor sends it; the answer, or null with no server.</summary>
    internal static string Get(string path)
    {
        try
        {
            using (TcpClient client = new TcpClient("127.0.0.1", 8099))
            using (NetworkStream stream = client.GetStream())
            {
                // A raw HTTP/1.1 request with the Host header that version requires; what comes
                // back is the whole response, status line and headers included.
                byte[] request = Encoding.ASCII.GetBytes("GET /" + path + " HTTP/1.1\r\nHost: 127.0.0.1:8099\r\n\r\n");
                stream.Write(request, 0, request.Length);
                // ReadToEnd returns only once the server closes the connection.
                return new StreamReader(stream).ReadToEnd();
            }
        }
        catch (SocketException)
        {
            return null;
        }
    }

    void AssertWritten(params string[] writes)
    {
        // Only presence is checked, so the order of the expected writes does not matter.
        string log = _controller.Log;
        foreach (string write in writes)
            Assert.Contains("write " + write + "\n", log);
    }

    [Fact]
    public void Cm150CommandsReachTheController()
    {
        Connect("CM-150", "26=1:1", "366=777:2", "500=4660:2", "91=131073:4");

        Get("w.ko.V01.motorSpeed/1/1/CW/500");
        Get("w.ko.V01.motorSpeed/2/2/CCW/500");
        Get("w.ko.V01.buzzerIndex/3/mi/1.5");
        Get("w.ko.V01.buzzerMelody/4/3");
        Get("w.ko.V01.soundCount/5/2");
        Get("w.ko.V01.servoDriveMode/6/2/joint");
        Get("w.ko.V01.servoSpeed/7/1/CCW/100");
        Get("w.ko.V01.servoPosition/8/3/512");
        Get("w.ko.V01.LEDModule/9/1/both");
        Get("w.ko.V01.userDevice/10/2/7");
        // The same block is sent with 1000 and then with 1000000; the expectations have the first
        // written as 2 bytes at 300 and the second as 4 bytes at 310.
        Get("w.ko.V01.controllerAddress/11/300/1000");
        Get("w.ko.V01.controllerAddress/17/310/1000000");
        // The expected values bear out a direction rule: CW 500 is written as 500 and CCW 500 as
        // 1524, which is 1024 + 500; servoSpeed CCW 100 likewise gives 1124.
        AssertWritten("address=310 length=4 value=1000000", "address=136 length=2 value=500", "address=138 length=2 value=1524", "address=84 length=1 value=15",
            "address=85 length=1 value=2", "address=84 length=1 value=255", "address=85 length=1 value=3",
            "address=86 length=1 value=2", "address=127 length=1 value=1", "address=140 length=2 value=1124",
            "address=160 length=2 value=512", "address=210 length=1 value=3", "address=221 length=1 value=7",
            "address=300 length=2 value=1000");

        // Nothing from these requests is checked directly; the values are looked for in the next
        // poll answer, under the names given in the last path segments.
        Get("r.ko.V01.controller/12/ko.V01.button/button");
        Get("r.ko.V01.aux34/13/4/ko.V01.irSensor/ir4");
        Get("r.ko.V01.controllerAddress/14/500/WORD/address500");
        Get("r.ko.V01.controllerIrSensor/15/left/right");
        string poll = Get("poll");
        foreach (string value in new[] { "button 1", "ir4 777", "address500 4660", "left 2", "right 1" })
            Assert.Contains("r.value/" + value + "\n", poll);

        // This servo write must stay the last log entry containing value=100, because the
        // LastIndexOf below searches for that text and it also matches inside value=1000 and
        // value=1000000; reset_all is then expected to zero address 140 after it.
        Get("w.ko.V01.servoSpeed/16/1/CW/100");
        Get("reset_all");
        Assert.Contains("write address=140 length=2 value=0\n", _controller.Log.Substring(_controller.Log.LastIndexOf("value=100")));
        // After reset_all, the registered reads are expected to be gone from the poll answer.
        Assert.DoesNotContain("r.value/button", Get("poll"));

        // Control-table nodes are kept apart per controller; a value that breaks the XPath finds none.
        Assert.NotNull(HWProperty.getCMSingleNode("2.0", "CM-150", "itemidx", "10"));
        Assert.Null(HWProperty.getCMSingleNode("2.0", "CAR_CONT", "itemidx", "10"));
        Assert.Null(HWProperty.getCMSingleNode("2.0", "CM-150", "itemidx", "1'0"));
    }

    [Fact]
    public void CarContCommandsReachTheController()
    {
        Connect("CAR_CONT", "26=1:1", "91=131073:4", "69=772:2");

        Get("w.ko.V01.led/1/on/off");
        Get("w.ko.V01.soundCount/2/3");
        Get("w.ko.V01.calibration/3/right/5");
        Get("w.ko.V01.motorSpeed/4/right/CCW/300");
        // motorSpeed right CCW 300 is expected as 1324, which is 1024 + 300, the same direction
        // rule as on CM-150.
        AssertWritten("address=40 length=1 value=8", "address=86 length=1 value=3", "address=61 length=1 value=5",
            "address=138 length=2 value=1324");

        Get("r.ko.V01.controller/5/ko.V01.button/button");
        Get("r.ko.V01.controllerIrSensor/6/left/right");
        Get("r.ko.V01.controllerTouchSensor/7/touch0/touch1");
        string poll = Get("poll");
        foreach (string value in new[] { "button 1", "left 1", "right 2", "touch0 3", "touch1 4" })
            Assert.Contains("r.value/" + value + "\n", poll);

        Get("reset_all");
        Assert.Contains("write address=138 length=2 value=0\n", _controller.Log.Substring(_controller.Log.LastIndexOf("value=1324")));
    }

    [Fact]
    public void OpenCm70CommandsReachTheController()
    {
        Connect("OpenCM7.0", "87=1:1", "91=131073:4", "362=9:2");

        Get("w.ko.V01.ledColor/1/green/ON");
        Get("w.ko.V01.ledColor/2/all/ON");
        Get("w.ko.V01.playMotion/3/5");
        Get("w.ko.V01.buzzerIndex/4/sol/0.5");
        Get("w.ko.V01.buzzerMelody/5/8");
        Get("w.ko.V01.soundCount/6/1");
        Get("w.ko.V01.motorSpeed/7/2/CW/2000");
        Get("w.ko.V01.servoDriveMode/8/1/wheel");
        Get("w.ko.V01.servoSpeed/9/2/CCW/1500");
        Get("w.ko.V01.servoPosition/10/1/2000");
        Get("w.ko.V01.LEDModule/11/2/left");
        Get("w.ko.V01.userDevice/12/1/9");
        Get("w.ko.V01.controllerAddress/13/400/30000");
        Get("w.ko.V01.controllerAddress/18/410/1000000");
        // Values past the range are expected to be held: motorSpeed CW 2000 and servoPosition 2000
        // both become 1023, and servoSpeed CCW 1500 becomes 2047, which is 1024 + 1023.
        AssertWritten("address=410 length=4 value=1000000", "address=80 length=1 value=1", "address=79 length=1 value=1", "address=81 length=1 value=1",
            "address=66 length=2 value=5", "address=84 length=1 value=5", "address=85 length=1 value=4",
            "address=85 length=1 value=8", "address=86 length=1 value=1", "address=138 length=2 value=1023",
            "address=126 length=1 value=0", "address=142 length=2 value=2047", "address=156 length=2 value=1023",
            "address=211 length=1 value=2", "address=220 length=1 value=9", "address=400 length=2 value=30000");

        Get("r.ko.V01.controller/14/ko.V01.soundDetected/sound");
        Get("r.ko.V01.aux34/15/2/ko.V01.irSensor/ir2");
        // DWORD is asked for at 400 although 30000 was written there as 2 bytes; the expected
        // answer is still address400 30000.
        Get("r.ko.V01.controllerAddress/16/400/DWORD/address400");
        Get("r.ko.V01.controllerIrSensor/17/left/right");
        string poll = Get("poll");
        foreach (string value in new[] { "sound 1", "ir2 9", "address400 30000", "left 2", "right 1" })
            Assert.Contains("r.value/" + value + "\n", poll);

        Get("reset_all");
        string afterReset = _controller.Log.Substring(_controller.Log.LastIndexOf("value=30000"));
        foreach (string write in new[] { "address=140 length=2 value=0", "address=146 length=2 value=0", "address=81 length=1 value=0" })
            Assert.Contains("write " + write + "\n", afterReset);
    }

    public override void Dispose()
    {
        ScratchHttp.stop();
        SerialPortCTRL.ClosePort();
        if (_controller != null) _controller.Dispose();
        base.Dispose();
    }
}
