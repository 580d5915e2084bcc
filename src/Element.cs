using UnityEngine;
using System.Collections.Generic;
using TaldeNex;

/// <summary>
/// One command line parsed from a "^"-separated string: a line state first, then its parameters.
/// </summary>
public class Element
{
    public List<string> paramList = new List<string>();

    public TSKCommand.COMMAND command;
    public TSKCommand.LINESTATE lineState = TSKCommand.LINESTATE.BLANK;

    // Blockly 또는 Scratch에서 해당 Element(명령어)가 몇번째 명령어에 해당하는지 저장하기 위한 행번 저장.
    public int lineNumber = -1;
    private int _level;

    public int PrevLevel { get; private set; }
    public int Level
    {
        get
        {
			return _level;
        }
        // Each set keeps the old level in PrevLevel, so setting the same value twice makes both
        // equal.
        set
        {
			PrevLevel = _level;
            _level = value;

        }
    }

    public Element()
    {

    }

    public Element(int lineNum, string str)
    {
        lineNumber = lineNum;
        fromString(str);
    }

    public Element(string str)
    {
        fromString(str);
    }

    public void fromString(string str)
    {
        // Split always gives at least one item, so fields[0] is never null; an empty string
        // gives one empty field and no params.
        string[] fields = str.Split(new string[] { "^" }, System.StringSplitOptions.None);

        if (fields[0] != null)
            lineState = TSKCommand.getLineState(fields[0]);

        if (fields.Length > 1)
        {
            for (int ix = 1; ix < fields.Length; ix++)
            {
                // Params are appended, so calling fromString again adds to the old list rather
                // than replacing it.
                paramList.Add(fields[ix]);
            }
        }
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
