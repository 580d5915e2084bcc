/*
 * Reads and writes the system clipboard through GUIUtility's non-public static systemCopyBuffer
 * property, which is looked up once by reflection and cached. GetFormat and GetContent split the
 * clipboard text into its first line and the rest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

public class ClipboardHelper
{
    static private PropertyInfo _systemCopyBuffer = null;
    static private PropertyInfo _SystemCopyBuffer
    {
        get
        {
            if (_systemCopyBuffer == null)
            {
                Type t = typeof(GUIUtility);
                // If the lookup fails, the first clipboard access throws here instead of failing
                // later inside GetValue or SetValue.
                _systemCopyBuffer = t.GetProperty("systemCopyBuffer", BindingFlags.NonPublic | BindingFlags.Static);

                if (_systemCopyBuffer == null)
                {
                    throw new System.Exception("Can't access internal member 'GUIUtility.systemCopyBuffer' it may have been removed / renamed");
                }
            }
            return _systemCopyBuffer;
        }
    }

    protected static string _Clipboard
    {
        get
        {

            PropertyInfo p = _SystemCopyBuffer;

            return (string)p.GetValue(null, null);
        }
        set
        {
            PropertyInfo p = _SystemCopyBuffer;
            p.SetValue(null, value, null);
        }
    }

    public static bool IsCopied
    {
        get { return !string.IsNullOrEmpty(_Clipboard); }
    }

    public static string GetFormat()
    {
        string copiedText = _Clipboard;
        int index = copiedText.IndexOf('\n');
        if (index > -1)
        {
            // Keeps everything before the first newline, so "fmt\nabc" gives "fmt"; text without a
            // newline gives an empty string.
            return copiedText.Remove(index, copiedText.Length - index);
        }
        return string.Empty;
    }
    public static string GetContent()
    {
        string copiedText = _Clipboard;
        int index = copiedText.IndexOf('\n');
        if (index > -1)
        {
            // Drops the first line and its newline, so "fmt\nabc" gives "abc".
            return copiedText.Remove(0, index+1);
        }
        return string.Empty;
    }

    public static string GetText()
    {
        return _Clipboard;
    }

    public static void SetText(string text)
    {
        _Clipboard = text;
    }
}
