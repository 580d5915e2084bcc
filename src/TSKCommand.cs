/*
 * Maps a line-state string to LINESTATE: "o" gives ENABLE, "x" gives DISABLE, and any other
 * string, including empty or null, gives BLANK.
 */
using UnityEngine;

public class TSKCommand
{
    public enum COMMAND { DUMMY };

    public static LINESTATE getLineState(string strState)
    {
        if (strState == "o")
        {
            return LINESTATE.ENABLE;
        }
        else if (strState == "x")
        {
            return LINESTATE.DISABLE;
        }
        else
        {
            return LINESTATE.BLANK;
        }
    }

    public enum LINESTATE { ENABLE = 0, DISABLE = 1, BLANK = 2};


}
