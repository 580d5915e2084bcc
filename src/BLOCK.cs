/*
 * Constants for block lines: one color, an image placeholder name, line-state and separator
 * keyword strings, and the PREFS key strings.
 */
using UnityEngine;

public static class BLOCK
{
    public static class COLOR
    {
        public static Color BLUE = Color.blue;
    }

    public static class IMG
    {
        public const string UNDEFINE = "undefine";
    }

    /// <summary>
    /// ENABLE and DISABLE are the same "o" and "x" that TSKCommand.getLineState compares as
    /// literals. BLANK is "-", which that method also maps to BLANK.
    /// </summary>
    public static class KEYWORD
    {
        public const string ENABLE = "o";
        public const string DISABLE = "x";
        public const string BLANK = "-";
        public const string SEPARATOR_STRING = "^";
        public const string SEPARATOR_PARAM = "::";
        public const string TXT = "txt";
        public const string IMG = "img";
        public const string LINK = "link";
    }

    public static class PREFS
    {
        public const string CONTROLLER_NAME = "controller_name";
        public const string FIRMWARE_VERSION = "firmware_version";
        public const string SELECTED_PORT_NAME = "selected_port_name";
        public const string PORT_TYPE = "port_type";
    }
}
