// Stand-in for NGUI 2.x, the engine's UI toolkit, which cannot be had here: widgets.
// Plain replacement written from the project's calls. Nothing is drawn; sizes are worked out as
// NGUI's own units do (a label's characters are half its font size wide and one size high).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour, IRendered
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mDepth;
    Transform mTrans;
    GameObject mGo;

    public Color color { get { return mColor; } set { mColor = value; } }
    public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; color = c; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Transform cachedTransform { get { return mTrans ?? (mTrans = transform); } }
    public GameObject cachedGameObject { get { return mGo ?? (mGo = gameObject); } }
    public virtual Material material { get; set; }
    public virtual Texture mainTexture { get { return material == null ? null : material.mainTexture; } set { } }
    public UIPanel panel { get { return GetComponentInParent<UIPanel>(); } }
    public bool isVisible { get { return enabled && gameObject.activeInHierarchy && mColor.a > 0.001f; } }

    /// <summary>The widget's size in its own units, before its transform's scale.</summary>
    public virtual Vector2 relativeSize { get { return Vector2.one; } }

    /// <summary>Where the pivot puts the widget's top-left corner, as a fraction of its size.</summary>
    public Vector2 pivotOffset
    {
        get
        {
            Vector2 v = Vector2.zero;
            if (mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom) v.x = -0.5f;
            else if (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) v.x = -1f;
            if (mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right) v.y = 0.5f;
            else if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) v.y = 1f;
            return v;
        }
    }

    public virtual void MarkAsChanged() { }
    public virtual void MakePixelPerfect()
    {
        Vector3 p = cachedTransform.localPosition;
        cachedTransform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
    }

    /// <summary>A widget scaled to nothing or fully transparent is not drawn.</summary>
    string IRendered.Shown
    {
        get
        {
            Vector3 s = cachedTransform.localScale;
            return Math.Abs(s.x) < 1e-3f || Math.Abs(s.y) < 1e-3f || mColor.a <= 0.001f ? null : Shown;
        }
    }
    internal virtual string Shown { get { return null; } }
}

public class UISprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled }
    [SerializeField] string mSpriteName = string.Empty;
    public UIAtlas atlas;
    public Type type = Type.Simple;
    public bool fillCenter = true;
    /// <summary>The sliced sprite's borders: left, bottom, right, top.</summary>
    public Vector4 border = Vector4.zero;
    public float fillAmount = 1f;

    public string spriteName { get { return mSpriteName; } set { if (mSpriteName != value) { mSpriteName = value ?? string.Empty; MarkAsChanged(); } } }
    /// <summary>The sprite's outer rectangle on its atlas, in UV units.</summary>
    public Rect outerUV { get; set; }
    public void SetSprite(string name) { spriteName = name; }
    internal override string Shown { get { return string.IsNullOrEmpty(mSpriteName) ? null : "sprite:" + mSpriteName; } }
}

public class UIAtlas : MonoBehaviour
{
    public Material spriteMaterial;
    public Texture texture { get { return spriteMaterial == null ? null : spriteMaterial.mainTexture; } }
}

public class UITexture : UIWidget
{
    Texture mTexture;
    public override Texture mainTexture { get { return mTexture; } set { mTexture = value; MarkAsChanged(); } }
    public Rect uvRect = new Rect(0, 0, 1, 1);
    internal override string Shown { get { return mTexture == null ? null : "texture:" + mTexture.name; } }

    /// <summary>Scales the widget to its texture's width and height in pixels.</summary>
    public override void MakePixelPerfect()
    {
        if (mTexture != null) cachedTransform.localScale = new Vector3(mTexture.width, mTexture.height, 1f);
        base.MakePixelPerfect();
    }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline }

    [SerializeField] string mText = string.Empty;
    [SerializeField] UIFont mFont;
    public int lineWidth;
    public int lineHeight;
    public int maxLineCount;
    public bool password;
    public bool showLastPasswordChar = true;
    public bool supportEncoding = true;
    public UIFont.SymbolStyle symbolStyle = UIFont.SymbolStyle.Uncolored;
    public bool shrinkToFit;
    public Effect effectStyle = Effect.None;
    public Color effectColor = Color.black;
    public Vector2 effectDistance = Vector2.one;

    public string text { get { return mText; } set { string v = value ?? string.Empty; if (mText != v) { mText = v; MarkAsChanged(); } } }
    public UIFont font { get { return mFont; } set { mFont = value; MarkAsChanged(); } }
    public bool multiLine { get { return maxLineCount != 1; } set { maxLineCount = value ? 0 : 1; } }

    /// <summary>The text as printed: hidden for a password, wrapped to the line width.</summary>
    public string processedText
    {
        get
        {
            string t = mText;
            if (password)
            {
                string hidden = new string('*', Math.Max(0, t.Length - 1));
                t = t.Length == 0 ? t : hidden + (showLastPasswordChar ? t.Substring(t.Length - 1) : "*");
            }
            if (mFont == null) return t;
            float scale = Math.Max(cachedTransform.localScale.x, 1e-6f);
            string wrapped;
            if (lineWidth > 0 || maxLineCount > 0)
            {
                mFont.WrapText(t, out wrapped, lineWidth > 0 ? lineWidth / scale : 1e6f, lineHeight > 0 ? lineHeight / scale : 1e6f, maxLineCount, supportEncoding, symbolStyle);
                return wrapped;
            }
            return t;
        }
    }

    public override Vector2 relativeSize
    {
        get
        {
            Vector2 size = mFont == null ? new Vector2(processedText.Length * 0.5f, 1f) : mFont.CalculatePrintedSize(processedText, supportEncoding, symbolStyle);
            return new Vector2(Math.Max(size.x, 0.5f), Math.Max(size.y, 1f));
        }
    }

    internal override string Shown { get { return "label:\"" + mText.Replace("\n", "\\n") + "\""; } }
}

public class UIFont : MonoBehaviour
{
    public enum SymbolStyle { None, Uncolored, Colored }

    public Font dynamicFont;
    public int dynamicFontSize = 16;
    public int horizontalSpacing, verticalSpacing;
    public Material material;
    public int size { get { return dynamicFontSize; } }

    public void Request(string text)
    {
        if (dynamicFont != null) dynamicFont.RequestCharactersInTexture(text, dynamicFontSize);
    }

    static string Strip(string text, bool encoding)
    {
        if (!encoding || text == null) return text ?? string.Empty;
        return NGUITools.StripSymbols(text);
    }

    /// <summary>Printed size in font units: each character half a unit wide, each line one unit
    /// high.</summary>
    public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
    {
        string[] lines = Strip(text, encoding).Split('\n');
        int longest = 0;
        foreach (string l in lines) longest = Math.Max(longest, l.Length);
        return new Vector2(longest * 0.5f, lines.Length);
    }

    /// <summary>The end of the text that fits on one line of the given width.</summary>
    public string GetEndOfLineThatFits(string text, float lineWidth, bool encoding, SymbolStyle symbolStyle)
    {
        int fit = Math.Max(0, (int)(lineWidth / 0.5f));
        return text.Length <= fit ? text : text.Substring(text.Length - fit);
    }

    /// <summary>Wraps text to the width, at spaces where it can; false if it had to be cut to
    /// fit the height or the line count.</summary>
    public bool WrapText(string text, out string finalText, float width, float height, int lines, bool encoding, SymbolStyle symbolStyle)
    {
        int perLine = Math.Max(1, (int)(width / 0.5f));
        int maxLines = Math.Max(1, (int)height);
        if (lines > 0) maxLines = Math.Min(maxLines, lines);
        List<string> result = new List<string>();
        bool fits = true;
        foreach (string source in (text ?? string.Empty).Split('\n'))
        {
            string rest = source;
            do
            {
                string line = rest;
                if (rest.Length > perLine)
                {
                    int cut = rest.LastIndexOf(' ', perLine);
                    if (cut <= 0) cut = perLine;
                    line = rest.Substring(0, cut);
                    rest = rest.Substring(cut).TrimStart(' ');
                }
                else rest = string.Empty;
                if (result.Count >= maxLines) { fits = false; break; }
                result.Add(line);
            } while (rest.Length > 0);
            if (!fits) break;
        }
        finalText = string.Join("\n", result.ToArray());
        return fits;
    }
    public bool WrapText(string text, out string finalText, float width, float height, int lines)
    {
        return WrapText(text, out finalText, width, height, lines, true, SymbolStyle.None);
    }
}
