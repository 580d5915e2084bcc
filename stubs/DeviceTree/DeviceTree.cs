// Stand-in for the Windows device tree (Windows' own device manager), which cannot be had here.
// It reports one node per serial port of the emulated device namespace: every link named
// \\.\COMn in the working directory is an FTDI "USB Serial Port (COMn)" of the "Port" class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

public static class Win32
{
    public const string FtdiEnumeratorName = "FTDIBUS";
    public const string BtEnumeratorName = "BTHENUM";
    public const string UsbEnumeratorName = "USB";

    public static readonly Dictionary<string, Guid> DeviceClasses = new Dictionary<string, Guid>
    {
        { "Port", new Guid("4d36e978-e325-11ce-bfc1-08002be10318") },
    };
}

public class DeviceNode
{
    public Guid ClassGuid { get; set; }
    public string EnumeratorName { get; set; }
    public string FriendlyName { get; set; }
    public string HardwareID { get; set; }
}

public class DeviceTree
{
    public List<DeviceNode> DeviceNodes { get; private set; }

    /// <summary>The tree as it is now.</summary>
    public static DeviceTree Cached
    {
        get { return new DeviceTree(); }
    }

    DeviceTree()
    {
        DeviceNodes = new List<DeviceNode>();
        Regex name = new Regex(@"^\\\\\.\\(COM\d+)$");
        foreach (string path in Directory.GetFileSystemEntries(Directory.GetCurrentDirectory()))
        {
            Match m = name.Match(Path.GetFileName(path));
            if (!m.Success) continue;
            DeviceNodes.Add(new DeviceNode
            {
                ClassGuid = Win32.DeviceClasses["Port"],
                EnumeratorName = Win32.FtdiEnumeratorName,
                FriendlyName = "USB Serial Port (" + m.Groups[1].Value + ")",
                HardwareID = @"FTDIBUS\VID_0403+PID_6001+" + m.Groups[1].Value + @"\0000",
            });
        }
        DeviceNodes.Sort((a, b) => string.CompareOrdinal(a.FriendlyName, b.FriendlyName));
    }
}
