/*
 * Turns one V01 command path into register writes or reads on the controller and returns the
 * status of the last transfer. The path is split twice. The unescaped copy drives branch matching
 * and argument parsing, and the raw segments become the keys under which read results go into the
 * caller's hashtable. For most commands, the command or sensor name is mapped through jsonDict's
 * itemidx table to an id, and that id's XML node supplies the address and byte length. An
 * unmatched command, or a node lookup that returns null, leaves the result at TX_ERROR.
 */
using System;
using System.IO.Ports;
using System.Xml;
using System.Windows.Forms;
using System.Collections;
using UnityEngine;

public static class Carcont
{
    /// <summary>
    /// Write branches leave the hashtable untouched. Read branches add or overwrite entries in it,
    /// so callers can keep one table across polls.
    /// </summary>
    public static COMM_RESULT doCommand(string header, ref Hashtable hashtable)
    {
        // Stays TX_ERROR unless a branch reaches a write or read call, so an unknown id reports a
        // transmit error.
        COMM_RESULT ret = COMM_RESULT.TX_ERROR;

        // headers keeps the segments still percent-escaped; they serve only as hashtable keys, so
        // results are stored under the exact text the caller sent.
        string[] headers = header.Split('/');
        string[] parameters = Uri.UnescapeDataString(header).Split('/');
        string[] command = parameters[ScratchHttp.LAS_ID].Split('.');

        string hwLang = string.Empty;
        string itemidLang = string.Empty;

        // If the command id has too few dot-separated parts, both keys stay empty and the error is
        // swallowed here. The V01 check below then indexes command again and throws on its own.
        try
        {
            // hwLang joins the language segment, the platform and the version segment, selecting
            // the jsonDict entry that holds both the menus and the itemidx tables used below.
            hwLang = command[ScratchHttp.COMMAND_LANG] + "." + TSKCommon.platform + "." + command[ScratchHttp.COMMAND_VER];
            itemidLang = command[ScratchHttp.COMMAND_LANG] + "." + command[ScratchHttp.COMMAND_VER] + "." + command[ScratchHttp.COMMAND_ID];
        }
        catch (Exception) { }

        if (command[ScratchHttp.COMMAND_VER].Equals("V01"))
        {
            if (command[ScratchHttp.COMMAND_RW].ToLower().Equals("w"))
            {
                if (parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.led"))
                {
                    // Each LED argument is a menu label, and its index in the ko.V01.onoff menu is
                    // what gets used, not the label text.
                    int led0 = Convert.ToInt16(HomeWindow.jsonDict[hwLang]["menus"]["ko.V01.onoff"][parameters[ScratchHttp.LAS_PARAM_WRITE]].Index());
                    int led1 = Convert.ToInt16(HomeWindow.jsonDict[hwLang]["menus"]["ko.V01.onoff"][parameters[ScratchHttp.LAS_PARAM_WRITE + 1]].Index());
                    long ledData = 0;
                    // Both indices 1 gives 9, only the first gives 8, only the second gives 1, and
                    // any other pair leaves 0.
                    if (led0 == 1 && led1 == 1)
                    {
                        ledData = 9;
                    }
                    else if (led0 == 1 && led1 == 0)
                    {
                        ledData = 8;
                    }
                    else if (led0 == 0 && led1 == 1)
                    {
                        ledData = 1;
                    }

                    // itemidx is keyed by the full command id, including its w prefix segment.
                    string itemId = HomeWindow.jsonDict[hwLang]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();
                    XmlNode node = HWProperty.getCMSingleNode("itemidx", itemId);
                    if (node != null)
                    {
                        // int.Parse throws if either attribute does not hold a number; length
                        // becomes the byte width of the write.
                        int length = int.Parse(node.Attributes.GetNamedItem("length").InnerText);
                        int startAddr = int.Parse(node.Attributes.GetNamedItem("address").InnerText);
                        ret = ScratchHttp.writeDynamixel(length, startAddr, ledData);
                    }
                }
                else if (parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.soundCount"))
                {
                    long value = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);
                    string itemId = HomeWindow.jsonDict[hwLang]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();
                    XmlNode node = HWProperty.getCMSingleNode("itemidx", itemId);
                    if (node != null)
                    {
                        int length = int.Parse(node.Attributes.GetNamedItem("length").InnerText);
                        int startAddr = int.Parse(node.Attributes.GetNamedItem("address").InnerText);
                        ret = ScratchHttp.writeDynamixel(length, startAddr, value);
                    }
                }
                else if (parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.calibration"))
                {
                    long mode = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE + 1]);
                    int mIdx = Convert.ToInt16(HomeWindow.jsonDict[hwLang]["menus"]["ko.V01.position"][parameters[ScratchHttp.LAS_PARAM_WRITE]].Index());
                    string itemId = HomeWindow.jsonDict[hwLang]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();
                    XmlNode node = HWProperty.getCMSingleNode("itemidx", itemId);
                    if (node != null)
                    {
                        int length = int.Parse(node.Attributes.GetNamedItem("length").InnerText);
                        int startAddr = int.Parse(node.Attributes.GetNamedItem("address").InnerText);
                        // The position menu index picks one of several equal-width slots after the
                        // base, e.g. index 2 with length 2 at base 30 writes to 34.
                        startAddr += mIdx * length;
                        ret = ScratchHttp.writeDynamixel(length, startAddr, mode);
                    }
                }
                else if (parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.motorSpeed"))
                {
                    int joint = Convert.ToInt16(HomeWindow.jsonDict[hwLang]["menus"]["ko.V01.position"][parameters[ScratchHttp.LAS_PARAM_WRITE]].Index());
                    int mDirection = Convert.ToInt16(HomeWindow.jsonDict[hwLang]["menus"]["ko.V01.motorDirection"][parameters[ScratchHttp.LAS_PARAM_WRITE + 1]].Index());
                    long value = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE + 2]);
                    // Direction index 0 shifts the speed into 1024..2047, capped at 2047; other
                    // directions cap it at 1023. For example 500 becomes 1524 with index 0 and
                    // stays 500 otherwise, while 1500 becomes 2047 or 1023.
                    if (mDirection == 0)
                    {
                        value += 1024;
                        if (value > 2047) value = 2047;
                    }
                    else
                    {
                        if (value > 1023) value = 1023;
                    }
                    string itemId = HomeWindow.jsonDict[hwLang]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();
                    XmlNode node = HWProperty.getCMSingleNode("itemidx", itemId);
                    if (node != null)
                    {
                        int length = int.Parse(node.Attributes.GetNamedItem("length").InnerText);
                        int startAddr = int.Parse(node.Attributes.GetNamedItem("address").InnerText);
                        startAddr += joint * length;
                        ret = ScratchHttp.writeDynamixel(length, startAddr, value);
                    }
                }
            }
            else if (command[ScratchHttp.COMMAND_RW].ToLower().Equals("r"))
            {
                if (parameters[ScratchHttp.LAS_ID].Equals("r.ko.V01.controller"))
                {
                    // The sensor name argument, not the command id, is looked up in itemidx, so
                    // this one branch reads any register listed there.
                    string itemId = HomeWindow.jsonDict[hwLang]["itemidx"][parameters[ScratchHttp.LAS_PARAM_READ]].ToString();
                    XmlNode node = HWProperty.getCMSingleNode("itemidx", itemId);
                    if (node != null)
                    {
                        long result = -1;
                        int length = int.Parse(node.Attributes.GetNamedItem("length").InnerText);
                        int startAddr = int.Parse(node.Attributes.GetNamedItem("address").InnerText);
                        ret = ScratchHttp.readDynamixel(length, startAddr, ref result);
                        // Hashtable.Add throws on an existing key, so the key is checked first and
                        // repeated polls overwrite the stored value; the value is stored whatever
                        // status the read returned.
                        if (hashtable.ContainsKey(headers[ScratchHttp.LAS_PARAM_READ + 1]) == true)
                            hashtable[headers[ScratchHttp.LAS_PARAM_READ + 1]] = result;
                        else
                            hashtable.Add(headers[ScratchHttp.LAS_PARAM_READ + 1], result);
                    }
                }
                else if (parameters[ScratchHttp.LAS_ID].Equals("r.ko.V01.controllerIrSensor"))
                {
                    byte[] ret_read = new byte[4];
                    // Reads four bytes from the fixed address 91 with no XML lookup; makeWord
                    // joins each byte pair, bytes 0–1 going under the first key and bytes 2–3
                    // under the next.
                    ret = ScratchHttp.readDynamixel(ret_read.Length, 91, ref ret_read);
                    int[] ret_int = new int[2];

                    ret_int[0] = DynamixelCTRL.makeWord(ret_read[0], ret_read[1]);
                    ret_int[1] = DynamixelCTRL.makeWord(ret_read[2], ret_read[3]);

                    for (int i = 0; i < ret_int.Length; i++)
                    {
                        if (hashtable.ContainsKey(headers[ScratchHttp.LAS_PARAM_READ + i]) == true)
                            hashtable[headers[ScratchHttp.LAS_PARAM_READ + i]] = ret_int[i];
                        else
                            hashtable.Add(headers[ScratchHttp.LAS_PARAM_READ + i], ret_int[i]);
                    }
                }
                else if (parameters[ScratchHttp.LAS_ID].Equals("r.ko.V01.controllerTouchSensor"))
                {
                    byte[] ret_read = new byte[2];
                    // Two bytes from the fixed address 69, stored in reverse: byte 1 under the
                    // first key, byte 0 under the second.
                    ret = ScratchHttp.readDynamixel(ret_read.Length, 69, ref ret_read);
                    int[] ret_int = new int[2];

                    ret_int[0] = ret_read[1];
                    ret_int[1] = ret_read[0];

                    for (int i = 0; i < ret_int.Length; i++)
                    {
                        if (hashtable.ContainsKey(headers[ScratchHttp.LAS_PARAM_READ + i]) == true)
                            hashtable[headers[ScratchHttp.LAS_PARAM_READ + i]] = ret_int[i];
                        else
                            hashtable.Add(headers[ScratchHttp.LAS_PARAM_READ + i], ret_int[i]);
                    }
                }
            }
        }
        
        return ret;
    }
}
