/*
 * Colors the UIWidget on this object with the ColorLibrary entry named by a string key. The last
 * applied key is kept in _prevColorKey. In play mode ForceUpdate skips when the key is unchanged,
 * while in edit mode Update reapplies whenever the key differs, such as after an inspector edit.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class ColorController : MonoBehaviour
{
    UIWidget _widget;
    ColorLibrary _library;
    [SerializeField]
    protected string _colorKey = string.Empty;

    [HideInInspector]
    [SerializeField]
    protected string _prevColorKey = string.Empty;

    

    protected UIWidget _Widget
    {
        get
        {
            if (_widget == null) _widget = GetComponent<UIWidget>();
            return _widget;
        }
    }

    protected ColorLibrary _Library
    {
        get
        {
            if (_library == null) _library = ColorLibrary.Instance;
            return _library;
        }
    }


    /// <summary>
    /// Lets a BroadcastMessage("Refresh"), like the one UI3DViewPort.Reset sends, reapply the
    /// color.
    /// </summary>
    void Refresh()
    {
        ForceUpdate();
    }

    void Update()
    {
        if (Application.isPlaying)
            return;

        if (!_colorKey.Equals(_prevColorKey))
        {
            ForceUpdate();
        }
    }

    public void SetColorKey(string key)
    {
        _colorKey = key;
        ForceUpdate();
    }

    public void SetSkinColor(string key, int idx)
    {
        // Any exception from FindKey is swallowed, which leaves the current color in place.
        try
        {
            SetColorKey(_Library.FindKey(key, idx));
        }
        catch (Exception)
        {
        }
    }


    public virtual void ForceUpdate()
    {
        var widget = _Widget;
        if (Application.isPlaying)
        {
            if (_colorKey.Equals(_prevColorKey)) return;
        }


        widget.color = _Library.Find(_colorKey);
        var sprite = widget as UISprite;
        if (sprite != null) sprite.cachedTransform.hasChanged = true;


        _prevColorKey = _colorKey;
    }

    public string GetColorKey()
    {
        return _colorKey;
    }
    public void ResetColorKey()
    {
        // Forces the next play-mode ForceUpdate to reapply the key even if it is unchanged.
        _prevColorKey = string.Empty;
    }
}
