/*
 * Serializable display data for one block in a task line, plus a two-icon, two-text variant whose
 * UIText joins both texts.
 */
using UnityEngine;
using System;

[System.Serializable]
public class TaskElement
{
    public string icon;
    public string text;
    public string etc;
    public Color textColor;
    public bool clickable;
    public bool pickedParent = false; // color indication

    public Color iconColor = Color.white;

    public virtual string UIText { get { return text; } }
}
[System.Serializable]
public class TaskDualElement : TaskElement
{
    public string icon2;
    public string text2;

    public Color textColor2;
    public Color iconColor2 = Color.white;

    public override string UIText
    {
        // Returns null only when both texts are null; otherwise it joins them with one space, for
        // example "turn" and "left" give "turn left".
        get
        {
            if (text == null && text2 == null)
                return null;
            else if (text == null)
                return text2;
            else if (text2 == null)
                return text;
            else
                return string.Format("{0} {1}", text, text2);
        }
    }
}
