/*
 * Builds the serial port list shown to the user, each entry being a localized device-type label
 * and a port name joined by a newline. The platform flags are static readonly fields set to fixed
 * values, with IsUnix false, so GetSerialPorts takes the Windows branch. That branch walks the
 * cached device tree for nodes in the "Port" device class and picks a label from each node's
 * enumerator and hardware ID. If that yields nothing, it falls back to the names from
 * SerialPort.GetPortNames.
 */
using UnityEngine;
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

public class PlatformPluginsManager : SingletonBase<PlatformPluginsManager>
{
    /// <summary>
    /// These strings are used as keys for Localization.Get, so the visible label is whatever the
    /// localization maps them to.
    /// </summary>
    public static class DEVICE
    {
        public const string USB_SERIAL_PORT = "USB Serial Port";
        public const string BLUETOOTH_SERIAL_PORT = "Bluetooth Serial Port";
        public const string MICRO_USB_PORT = "NORSALIO Virtual COM Port";
        public const string UNKNOWN_SERIAL_PORT = "Unknown Serial Port";
        public const string SERIAL_PORT = "Serial Port";
    }

    public bool debugNow = false;
    public bool bluetoothIndicator = false;

    public int syncReadTry = 0;
    public int syncReadError = 0;

    public TextAsset[] localizations;
	
    public Action<string> onFindDeviceAction;

    //// Platform Dependency
    public static readonly bool IsUnix = false;
    public static readonly bool IsApple = false;

    public static readonly bool IsMobile = false;
    public static readonly bool IsMobileEmulation = false;

    public static readonly bool IsComputer = true;
    public static readonly bool IsWindows = true;
    public static readonly bool IsOSX = false;

    public static readonly bool IsAndroid = false;
    public static readonly bool IsIOS = false;
    ////

    public static readonly string portPrefix = @"\\.\";

    /// <summary>
    /// Both branches return path as given, so the result equals the input on every platform.
    /// </summary>
    public static string ConvertNfdToNfc(string path)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.OSXDashboardPlayer)
        {
            return path;
        }

        return path;
    }

    /// <summary>
    /// Both branches produce the same plain concatenation, so the platform check does not change
    /// the result.
    /// </summary>
    public static string CombineStrings(string string1, string string2)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.OSXDashboardPlayer)
        {
            return string1 + string2;
        }

        return string1 + string2;
    }

    protected override void OnAwake()
    {
        base.OnAwake();

    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    
    }

    /// <summary>
    /// Prepends the Win32 device-namespace prefix, so "COM12" becomes \\.\COM12.
    /// </summary>
    public static string ConvertAddressPrefix(string address)
    {
        return portPrefix + address;
    }

    public static string[] GetSerialPorts()
    {
        List<string> result = new List<string>();

        // On Unix, names from GetPortNames are listed first, and the /dev scan runs only when none
        // were found.
        if (PlatformPluginsManager.IsUnix)
        {
            string[] tempPorts = SerialPort.GetPortNames();
            for (int i = 0; i < tempPorts.Length; i++)
            {
                // Replace strips the \\.\ prefix if a returned name carries it, leaving the bare
                // port name after the newline.
                result.Add(string.Format("{0}\n{1}", SingletonBase<Localization>.Instance.Get(DEVICE.SERIAL_PORT), tempPorts[i].Replace(portPrefix, string.Empty)));
            }

            if (result.Count == 0)
            {
                // Scans /dev/ for entries starting with /dev/tty, skipping any whose path contains
                // "Modem" or "Incoming", and lists each remaining one by its full path.
                string[] getFiles = Directory.GetFiles("/dev/");

                for (int i = 0; i < getFiles.Length; i++)
                {
                    if (!getFiles[i].StartsWith("/dev/tty"))
                    {
                        continue;
                    }

                    if (getFiles[i].Contains("Modem") || getFiles[i].Contains("Incoming"))
                    {
                        continue;
                    }

                    result.Add(string.Format("{0}\n{1}", SingletonBase<Localization>.Instance.Get(DEVICE.SERIAL_PORT), getFiles[i].Replace(portPrefix, string.Empty)));
                }
            }
        }
        else
        {
            // Only device nodes whose ClassGuid equals the GUID stored under "Port" are examined.
            Guid classGuid = Win32.DeviceClasses["Port"];

            foreach (DeviceNode node in DeviceTree.Cached.DeviceNodes.Where(d => d.ClassGuid == classGuid))
            {
                // A node not from the FtdiEnumeratorName enumerator is skipped when its HardwareID
                // ends in "0000", while nodes from that enumerator are kept whatever their ID.
                if (node.EnumeratorName != Win32.FtdiEnumeratorName && node.HardwareID.EndsWith("0000")) continue;

                // Each branch takes the text between the first pair of parentheses in
                // FriendlyName, so "USB Serial Port (COM3)" gives "COM3". A name with no '(' makes
                // index 1 out of range, and the empty catch then drops that node without adding an
                // entry.
                try
                {
                    if (node.EnumeratorName == Win32.FtdiEnumeratorName)
                    {
                        // Usb Serial Port
                        result.Add(string.Format("{0}\n{1}", SingletonBase<Localization>.Instance.Get(DEVICE.USB_SERIAL_PORT), node.FriendlyName.Split('(', ')')[1]));
                    }
                    else if (node.EnumeratorName == Win32.BtEnumeratorName)
                    {
                        // Bluetooth Serial Port
                        result.Add(string.Format("{0}\n{1}", SingletonBase<Localization>.Instance.Get(DEVICE.BLUETOOTH_SERIAL_PORT), node.FriendlyName.Split('(', ')')[1]));
                    }
                    else if (node.EnumeratorName == Win32.UsbEnumeratorName && node.HardwareID.Contains("VID_FFF1"))
                    {
                        // Nodes from UsbEnumeratorName are labelled this way only if their
                        // HardwareID contains "VID_FFF1", and any other USB node falls through to
                        // the unknown label.
                        result.Add(string.Format("{0}\n{1}", SingletonBase<Localization>.Instance.Get(DEVICE.MICRO_USB_PORT), node.FriendlyName.Split('(', ')')[1]));
                    }
                    else
                    {
                        Debug.LogWarning("UNKNOWN DEVICE : " + node.EnumeratorName + ":" + node.FriendlyName + ":" + node.HardwareID);
                        result.Add(string.Format("{0}\n{1}", SingletonBase<Localization>.Instance.Get(DEVICE.UNKNOWN_SERIAL_PORT), node.FriendlyName.Split('(', ')')[1]));
                    }
                }
                catch (Exception)
                {

                }
            }

            // This logs the count found in the device tree, before any fallback entries are added.
            Debug.Log("########## ports size : " + result.Count);

            // The fallback runs only when the device tree produced no entries. Its names are added
            // as returned, without stripping the prefix.
            if (result.Count == 0)
            {
                string[] tempPorts = SerialPort.GetPortNames();
                for (int i = 0; i < tempPorts.Length; i++)
                {
                    result.Add(string.Format("{0}\n{1}", SingletonBase<Localization>.Instance.Get(DEVICE.SERIAL_PORT), tempPorts[i]));
                }
            }
        }

        return result.ToArray();
    }
}
