/*
 * Turns one V01 command path into controller register writes or reads and returns the status of
 * the last transfer made. Most branches map the command id, or a name given as an argument,
 * through jsonDict's itemidx table to an XML node giving a base address and byte length. Numbered
 * joints or ports then offset that base by (number − 1) × length. The buzzer commands perform two
 * dependent writes with a pause between them, and the controllerAddress commands skip the tables
 * so any address can be reached directly. Read results are upserted into the caller's hashtable
 * under the raw, still-escaped path segments.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Xml;
using System.Windows.Forms;
using System.Collections;
using UnityEngine;

public static class Cm150
{
    /// <summary>
    /// Numeric arguments go through Convert, which throws on non-numeric or out-of-range text;
    /// nothing in this method catches those exceptions.
    /// </summary>
    public static COMM_RESULT doCommand(string header, ref Hashtable hashtable)
    {
        // Left unchanged when no branch matches or a node lookup returns null, so unknown ids come
        // back as TX_ERROR.
        COMM_RESULT ret = COMM_RESULT.TX_ERROR;

        // The escaped segments are kept only for hashtable keys; all matching and parsing uses the
        // unescaped ones.
        string[] headers = header.Split('/');
        string[] parameters = Uri.UnescapeDataString(header).Split('/');
        string[] command = parameters[ScratchHttp.LAS_ID].Split('.');

        string hwLang = string.Empty;
        string itemidLang = string.Empty;

        // A command id with too few dot-separated parts throws inside this block. The exception is
        // swallowed and the keys stay empty; itemidLang here also names the menu used by
        // buzzerIndex, servoDriveMode and LEDModule.
        try
        {
            hwLang = command[ScratchHttp.COMMAND_LANG] + "." + TSKCommon.platform + "." + command[ScratchHttp.COMMAND_VER];
            itemidLang = command[ScratchHttp.COMMAND_LANG] + "." + command[ScratchHttp.COMMAND_VER] + "." + command[ScratchHttp.COMMAND_ID];
        }
        catch (Exception) { }

        if (command[ScratchHttp.COMMAND_VER].Equals("V01"))
        {
            if (command[ScratchHttp.COMMAND_RW].ToLower().Equals("w"))
            {
                if (parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.buzzerIndex"))
                {
                    // The second argument is scaled by ten and truncated, e.g. 1.25 becomes 12.
                    // The first is a menu label replaced by its index in the itemidLang menu.
                    int value = (int)(Convert.ToDouble(parameters[ScratchHttp.LAS_PARAM_WRITE + 1]) * 10);
                    long tmp = Convert.ToInt16(HomeWindow.jsonDict[hwLang]["menus"][itemidLang][parameters[ScratchHttp.LAS_PARAM_WRITE]].Index());

                    // The itemidx entry holds two node ids joined by a dot. The first names the
                    // register for the scaled value, and the second names the register for the
                    // menu index; an entry with no dot throws at the second Split.
                    string itemId = HomeWindow.jsonDict[hwLang]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString().Split('.')[0];
                    XmlNode node = HWProperty.getCMSingleNode("itemidx", itemId);
                    if (node != null)
                    {
                        int length = int.Parse(node.Attributes.GetNamedItem("length").InnerText);
                        int startAddr = int.Parse(node.Attributes.GetNamedItem("address").InnerText);
                        ret = ScratchHttp.writeDynamixel(length, startAddr, value);

                        itemId = HomeWindow.jsonDict[hwLang]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString().Split('.')[1];
                        node = HWProperty.getCMSingleNode("itemidx", itemId);
                        if (node != null)
                        {
                            // Waits 50 ms between the two writes. ret ends up as the second
                            // write's status, or the first's if the second node is missing.
                            System.Threading.Thread.Sleep(50);
                            length = int.Parse(node.Attributes.GetNamedItem("length").InnerText);
                            startAddr = int.Parse(node.Attributes.GetNamedItem("address").InnerText);
                            ret = ScratchHttp.writeDynamixel(length, startAddr, tmp);
                        }
                    }
                }
                else if (parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.buzzerMelody"))
                {
                    // Writes the fixed value 255 to the first register, then the melody number to
                    // the second, using the same dot-split lookup and pause as buzzerIndex.
                    int value = 255;
                    long tmp = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);

                    string itemId = HomeWindow.jsonDict[hwLang]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString().Split('.')[0];
                    XmlNode node = HWProperty.getCMSingleNode("itemidx", itemId);
                    if (node != null)
                    {
                        int length = int.Parse(node.Attributes.GetNamedItem("length").InnerText);
                        int startAddr = int.Parse(node.Attributes.GetNamedItem("address").InnerText);
                        ret = ScratchHttp.writeDynamixel(length, startAddr, value);

                        itemId = HomeWindow.jsonDict[hwLang]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString().Split('.')[1];
                        node = HWProperty.getCMSingleNode("itemidx", itemId);
                        if (node != null)
                        {
                            System.Threading.Thread.Sleep(50);
                            length = int.Parse(node.Attributes.GetNamedItem("length").InnerText);
                            startAddr = int.Parse(node.Attributes.GetNamedItem("address").InnerText);
                            ret = ScratchHttp.writeDynamixel(length, startAddr, tmp);
                        }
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
                else if (parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.motorSpeed"))
                {
                    // The joint comes as a number in the text, not a menu label. Direction index 0
                    // adds 1024 and caps at 2047, and other directions cap at 1023; e.g. 300
                    // becomes 1324 or stays 300.
                    int joint = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);
                    int mDirection = Convert.ToInt16(HomeWindow.jsonDict[hwLang]["menus"]["ko.V01.motorDirection"][parameters[ScratchHttp.LAS_PARAM_WRITE + 1]].Index());
                    long value = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE + 2]);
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
                        // Joints start at 1: joint 1 writes the base address, and joint 3 with
                        // length 2 at base 32 writes to 36.
                        startAddr += (joint - 1) * length;
                        ret = ScratchHttp.writeDynamixel(length, startAddr, value);
                    }
                }
                else if (parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.servoDriveMode"))
                {
                    int joint = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);
                    // The drive mode label is replaced by its index in the itemidLang menu, and
                    // that index is the value written.
                    long value = Convert.ToInt16(HomeWindow.jsonDict[hwLang]["menus"][itemidLang][parameters[ScratchHttp.LAS_PARAM_WRITE + 1]].Index());
                    string itemId = HomeWindow.jsonDict[hwLang]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();
                    XmlNode node = HWProperty.getCMSingleNode("itemidx", itemId);
                    if (node != null)
                    {
                        int length = int.Parse(node.Attributes.GetNamedItem("length").InnerText);
                        int startAddr = int.Parse(node.Attributes.GetNamedItem("address").InnerText);
                        startAddr += (joint - 1) * length;
                        ret = ScratchHttp.writeDynamixel(length, startAddr, value);
                    }
                }
                else if (parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.servoSpeed"))
                {

                    // Same direction encoding and joint offset as motorSpeed; only the itemidx
                    // entry differs, so the register comes from this command's own node.
                    int joint = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);
                    int mDirection = Convert.ToInt16(HomeWindow.jsonDict[hwLang]["menus"]["ko.V01.motorDirection"][parameters[ScratchHttp.LAS_PARAM_WRITE + 1]].Index());
                    long value = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE + 2]);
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
                        startAddr += (joint - 1) * length;
                        ret = ScratchHttp.writeDynamixel(length, startAddr, value);
                    }
                }
                else if (parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.servoPosition"))
                {

                    int joint = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);
                    long value = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE + 1]);
                    // Only the upper bound is enforced, so a negative position reaches the write
                    // unchanged.
                    if (value > 1023) value = 1023;

                    string itemId = HomeWindow.jsonDict[hwLang]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();
                    XmlNode node = HWProperty.getCMSingleNode("itemidx", itemId);
                    if (node != null)
                    {
                        int length = int.Parse(node.Attributes.GetNamedItem("length").InnerText);
                        int startAddr = int.Parse(node.Attributes.GetNamedItem("address").InnerText);
                        startAddr += (joint - 1) * length;
                        ret = ScratchHttp.writeDynamixel(length, startAddr, value);
                    }
                }
                else if (parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.LEDModule"))
                {

                    int joint = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);
                    // The LED choice is replaced by its index in the itemidLang menu, and the port
                    // number offsets the address as the joints do above.
                    long value = Convert.ToInt16(HomeWindow.jsonDict[hwLang]["menus"][itemidLang][parameters[ScratchHttp.LAS_PARAM_WRITE + 1]].Index());
                    string itemId = HomeWindow.jsonDict[hwLang]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();
                    XmlNode node = HWProperty.getCMSingleNode("itemidx", itemId);
                    if (node != null)
                    {
                        int length = int.Parse(node.Attributes.GetNamedItem("length").InnerText);
                        int startAddr = int.Parse(node.Attributes.GetNamedItem("address").InnerText);
                        startAddr += (joint - 1) * length;
                        ret = ScratchHttp.writeDynamixel(length, startAddr, value);
                    }
                }
                else if (parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.userDevice"))
                {

                    int joint = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);
                    // The value is sent as given, bounded only by Int16 parsing to -32768..32767.
                    long value = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE + 1]);

                    string itemId = HomeWindow.jsonDict[hwLang]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();
                    XmlNode node = HWProperty.getCMSingleNode("itemidx", itemId);
                    if (node != null)
                    {
                        int length = int.Parse(node.Attributes.GetNamedItem("length").InnerText);
                        int startAddr = int.Parse(node.Attributes.GetNamedItem("address").InnerText);
                        startAddr += (joint - 1) * length;
                        ret = ScratchHttp.writeDynamixel(length, startAddr, value);
                    }
                }
                else if (parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.controllerAddress"))
                {

                    // Raw register write. The address and value come directly from the command;
                    // the address is parsed as Int16 and the value as Int64.
                    int startAddr = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);
                    long rw_data = Convert.ToInt64(parameters[ScratchHttp.LAS_PARAM_WRITE+1]);
                    int length =1;

                    // The write width is picked from the magnitude: over 0xFFFF uses 4 bytes, over
                    // 0xFF uses 2, and anything else, including negatives, uses 1.
                    if(rw_data>0xffff) length = 4;
                    else if(rw_data>0xff) length = 2;
                    else length = 1;
                    // For example 200 is written as 1 byte, 300 as 2 and 70000 as 4; no node
                    // lookup happens, so ret reflects only this write.
                    ret = ScratchHttp.writeDynamixel(length, startAddr, rw_data);
                }
            }
            else if (command[ScratchHttp.COMMAND_RW].ToLower().Equals("r"))
            {
                if (parameters[ScratchHttp.LAS_ID].Equals("r.ko.V01.controller"))
                {
                    // The sensor name argument, not the command id, is looked up in itemidx, and
                    // the result goes under the raw segment after it.
                    string itemId = HomeWindow.jsonDict[hwLang]["itemidx"][parameters[ScratchHttp.LAS_PARAM_READ]].ToString();
                    XmlNode node = HWProperty.getCMSingleNode("itemidx", itemId);
                    if (node != null)
                    {
                        long result = -1;
                        int length = int.Parse(node.Attributes.GetNamedItem("length").InnerText);
                        int startAddr = int.Parse(node.Attributes.GetNamedItem("address").InnerText);
                        ret = ScratchHttp.readDynamixel(length, startAddr, ref result);
                        // Hashtable.Add throws on an existing key, so the check lets repeated
                        // polls overwrite the earlier value.
                        if (hashtable.ContainsKey(headers[ScratchHttp.LAS_PARAM_READ + 1]) == true)
                            hashtable[headers[ScratchHttp.LAS_PARAM_READ + 1]] = result;
                        else
                            hashtable.Add(headers[ScratchHttp.LAS_PARAM_READ + 1], result);
                    }
                }
                else if (parameters[ScratchHttp.LAS_ID].Equals("r.ko.V01.aux34"))
                {
                    // Port number from the first argument, register name from the second. The port
                    // offsets the base by (port − 1) × length, and the value is stored under the
                    // third segment.
                    int joint = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_READ]);
                    string itemId = HomeWindow.jsonDict[hwLang]["itemidx"][parameters[ScratchHttp.LAS_PARAM_READ + 1]].ToString();
                    XmlNode node = HWProperty.getCMSingleNode("itemidx", itemId);
                    if (node != null)
                    {
                        long ret_aux = -1;
                        int length = int.Parse(node.Attributes.GetNamedItem("length").InnerText);
                        int startAddr = int.Parse(node.Attributes.GetNamedItem("address").InnerText);
                        startAddr += (joint - 1) * length;
                        ret = ScratchHttp.readDynamixel(length, startAddr, ref ret_aux);
                        if (hashtable.ContainsKey(headers[ScratchHttp.LAS_PARAM_READ + 2]) == true)
                            hashtable[headers[ScratchHttp.LAS_PARAM_READ + 2]] = ret_aux;
                        else
                            hashtable.Add(headers[ScratchHttp.LAS_PARAM_READ + 2], ret_aux);
                    }
                }
                else if (parameters[ScratchHttp.LAS_ID].Equals("r.ko.V01.controllerAddress"))
                {
                    
                    long ret_cAddr = -1;
                    int startAddr = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_READ]);
                    string length_string = parameters[ScratchHttp.LAS_PARAM_READ+1];
                    int length = 1;
                    // Width names match case-sensitively, so word, or anything other than WORD and
                    // DWORD, reads one byte.
                    if (length_string.Equals("WORD")) length = 2;
                    else if (length_string.Equals("DWORD")) length = 4;
                    else length = 1;

                    // The table entry is updated whatever status the read returns.
                    ret = ScratchHttp.readDynamixel(length, startAddr, ref ret_cAddr);
                    if (hashtable.ContainsKey(headers[ScratchHttp.LAS_PARAM_READ + 2]) == true)
                            hashtable[headers[ScratchHttp.LAS_PARAM_READ + 2]] = ret_cAddr;
                        else
                            hashtable.Add(headers[ScratchHttp.LAS_PARAM_READ + 2], ret_cAddr);
                }
                else if (parameters[ScratchHttp.LAS_ID].Equals("r.ko.V01.controllerIrSensor"))
                {
                    byte[] ret_read = new byte[4];
                    // Four bytes from the fixed address 91. The word from bytes 2–3 goes under the
                    // first key and the word from bytes 0–1 under the second.
                    ret = ScratchHttp.readDynamixel(ret_read.Length, 91, ref ret_read);
                    int[] ret_int = new int[2];

                    ret_int[1] = DynamixelCTRL.makeWord(ret_read[0], ret_read[1]);
                    ret_int[0] = DynamixelCTRL.makeWord(ret_read[2], ret_read[3]);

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
