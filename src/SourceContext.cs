/*
 * Two plain data holders: a source position with its line list, and a background sprite's depth
 * and start.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class SourceContext
{
    public int focusedColumn;
    public int line;
    public List<string> srcList;
}

public class BackgroundInfo
{
    public int depth;
    public int start;
    public UISprite background;
}
