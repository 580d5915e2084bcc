/*
 * Captures a UI widget's look from a template prefab and copies it onto other objects. Each
 * library is a singleton that lists name-to-prefab references. SetStyleByName calls FindStyle,
 * which gets the prefab through _FindPrefab and reads it with GetStyle into a StyleData. SetStyle
 * then writes that StyleData onto the target. A skin component holds a style name and, each time
 * its refeshNow flag is set, calls its library on its own object. The button and checkbox
 * libraries build their styles from the text, sprite and color-effect libraries, so those
 * singletons must exist as well.
 */
using System.Collections.Generic;

using UnityEngine;
using System;

public class StyleData
{
}

public class TextStyle : StyleData
{
    public Color color;
    public Color effectColor;
    public UILabel.Effect effectType;
    public Vector2 effectDistance;
    
    /// <summary>
    /// The label's local rotation counts as part of the text style and is copied along with the
    /// colors.
    /// </summary>
    public Quaternion rotation;
}

public class SpriteStyle : StyleData
{
	public string spriteName;
    public Color color;
}

public class ColorEffectStyle : StyleData
{
	public Color color;
	public Color hover;
	public Color pressed;
}

public class ButtonStyle : StyleData
{
	public TextStyle textStyle;
	public SpriteStyle backgroundStyle;
	public ColorEffectStyle colorEffectStyle;
}

public class CheckboxStyle : StyleData
{
	public TextStyle textStyle;
	public SpriteStyle backgroundStyle;
	public SpriteStyle checkmarkStyle;
}

/// <summary>
/// _FindPrefab matches nameKey by exact string equality. The prefab's components act as the
/// template that the style is read from.
/// </summary>
[Serializable]
public class StyleRef
{
    public string nameKey;
    public GameObject buttonPrefab;
}

[ExecuteInEditMode]
public abstract class LibraryBase<T> : SingletonBase<T> where T : SingletonBase<T>
{
    [SerializeField]
    public List<StyleRef> styleDataList;

    public bool sortNow;

    /// <summary>
    /// The flag is cleared before sorting, so setting sortNow to true sorts the list once and does
    /// not repeat every update.
    /// </summary>
    override protected void OnUpdate()
    {
        base.OnUpdate();

        if (sortNow)
        {
            sortNow = false;

            Sort();
        }
    }

    /// <summary>
    /// When this returns null because no prefab matched, SetStyleByName leaves the target
    /// untouched.
    /// </summary>
    protected abstract StyleData FindStyle(string styleName);

    public abstract StyleData GetStyle(Component widget);
    public abstract void SetStyle(StyleData style, GameObject targetObject);

    /// <summary>
    /// Returns the prefab of the first entry whose nameKey matches. It logs and returns null both
    /// when no entry matches and when the matching entry has no prefab assigned.
    /// </summary>
    protected GameObject _FindPrefab(string styleName)
    {
        var styleRef = styleDataList.Find(x => x.nameKey == styleName);

        if (styleRef == null || styleRef.buttonPrefab == null)
        {
            Debug.Log("해당 스타일의 Reference가 존재하지 않습니다. " + styleName);

            return null;
        }

        return styleRef.buttonPrefab;
    }

    public void SetStyleByName(string styleName, GameObject targetObject)
    {
        StyleData data = FindStyle(styleName);

        if (data == null)
        {
            return;
        }

        SetStyle(data, targetObject);
    }

    public void Sort()
    {
        // Sorting changes only the list order, not the lookups. With duplicate names, though,
        // List.Sort is not stable, so which duplicate _FindPrefab returns first may change.
        styleDataList.Sort(delegate (StyleRef a, StyleRef b)
        {
            return a.nameKey.CompareTo(b.nameKey);
        });
    }
}

public class TextLibrary : LibraryBase<TextLibrary>
{
    protected override StyleData FindStyle(string styleName)
    {
        GameObject prefab = _FindPrefab(styleName);

        if (prefab == null)
        {
            return null;
        }

        // The prefab must carry a UILabel on its root object, because GetStyle reads the component
        // directly.
        UILabel label = prefab.GetComponent<UILabel>();

        return GetStyle(label);
    }

    public override StyleData GetStyle(Component widget)
    {
        // The widget must be a UILabel. GetStyle copies five values, including the transform's
        // local rotation.
        UILabel label = widget as UILabel;

        TextStyle style = new TextStyle
        {
            color = label.color,
            effectColor = label.effectColor,
            effectType = label.effectStyle,
            effectDistance = label.effectDistance,
            rotation = label.transform.localRotation
        };

        return style;
    }
    public override void SetStyle(StyleData style, GameObject targetObject)
    {
        // The target needs a UILabel and the style must be a TextStyle. All five captured values
        // are overwritten, including the rotation.
        UILabel label = targetObject.GetComponent<UILabel>();
        TextStyle textStyle = style as TextStyle;

        label.color = textStyle.color;
        label.effectColor = textStyle.effectColor;
        label.effectStyle = textStyle.effectType;
        label.effectDistance = textStyle.effectDistance;
        label.transform.localRotation = textStyle.rotation;
    }
}

public class TextSkin : StyleBase<TextSkin>
{
	public override void Refresh()
	{
		TextLibrary.Instance.SetStyleByName(styleName, this.gameObject);
	}
}

/// <summary>
/// Update checks refeshNow every frame, so setting it from the inspector applies the named style
/// once. With ExecuteInEditMode this also works outside play mode.
/// </summary>
[ExecuteInEditMode]
abstract public class StyleBase<T> : MonoBehaviour where T : StyleBase<T>
{
	public bool refeshNow;
	/// <summary>
	/// Awake and Start only forward to the virtual hooks, so subclasses can extend them without
	/// redeclaring the Unity message methods.
	/// </summary>
	protected void Awake()
	{
		OnAwake();
	}

	protected void Start()
	{
		OnStart();
	}

	protected void Update()
	{
		if (refeshNow)
		{
			refeshNow = false;
			Refresh();
		}
	}

	virtual protected void OnAwake()
	{

	}

	virtual protected void OnStart()
	{

    }

    public string styleName;
    public abstract void Refresh();
}

public class SpriteLibrary : LibraryBase<SpriteLibrary>
{
	protected override StyleData FindStyle(string styleName)
	{
		GameObject prefab = _FindPrefab(styleName);

		if (prefab == null)
		{
			return null;
		}

		UISprite sprite = prefab.GetComponent<UISprite>();

		return GetStyle(sprite);
	}

	public override StyleData GetStyle(Component widget)
	{
		// The widget must be a UISprite. Only the sprite name and color make up its style.
		UISprite sprite = widget as UISprite;

		SpriteStyle style = new SpriteStyle
		{
			spriteName = sprite.spriteName,
            color = sprite.color
		};

        return style;
	}
	public override void SetStyle(StyleData style, GameObject targetObject)
	{
		UISprite sprite = targetObject.GetComponent<UISprite>();
		SpriteStyle spriteData = style as SpriteStyle;

		sprite.spriteName = spriteData.spriteName;
        sprite.color = spriteData.color;


    }
}

/// <summary>
/// The generic argument is ButtonSkin rather than SpriteSkin. StyleBase never uses T, so the
/// behavior is unchanged.
/// </summary>
public class SpriteSkin : StyleBase<ButtonSkin>
{
	public override void Refresh()
	{
		SpriteLibrary.Instance.SetStyleByName(styleName, this.gameObject);
	}
}

public class ButtonLibrary : LibraryBase<ButtonLibrary>
{
	/// <summary>
	/// The prefab's transform is passed in as the Component, so GetStyle can look up the button
	/// component and the child objects from it.
	/// </summary>
	protected override StyleData FindStyle(string styleName)
	{
		GameObject prefab = _FindPrefab(styleName);

		if (prefab == null)
		{
			return null;
		}

		return GetStyle(prefab.transform);
	}

	public override StyleData GetStyle(Component widget)
	{
		// The template needs a UIButtonColor whose tweenTarget has a UISprite, plus a direct child
		// named "Label" that has a UILabel.
		UIButtonColor button = widget.GetComponent<UIButtonColor>();

		UISprite sprite = button.tweenTarget.GetComponent<UISprite>();
		UILabel label = widget.transform.FindChild("Label").GetComponent<UILabel>();

		// Each part comes from the matching library's GetStyle, so a ButtonStyle holds three
		// independent sub-styles.
		ButtonStyle buttonDataClass = new ButtonStyle
		{
			colorEffectStyle = ColorEffectLibrary.Instance.GetStyle(button) as ColorEffectStyle,
			backgroundStyle = SpriteLibrary.Instance.GetStyle(sprite) as SpriteStyle,
			textStyle = TextLibrary.Instance.GetStyle(label) as TextStyle
		};

		return buttonDataClass;
	}
	public override void SetStyle(StyleData style, GameObject targetObject)
	{
		UIButtonColor button = targetObject.GetComponent<UIButtonColor>();

		UISprite sprite = button.tweenTarget.GetComponent<UISprite>();
		// Applying looks for the label with GetComponentInChildren, which takes the first UILabel
		// at any depth. Reading used the child named "Label".
		UILabel label = targetObject.GetComponentInChildren<UILabel>();

		ButtonStyle buttonStyle = style as ButtonStyle;

		// Each sub-style goes to the object it was read from: the label, the tweenTarget sprite
		// and the button itself.
		TextLibrary.Instance.SetStyle(buttonStyle.textStyle, label.gameObject);
		SpriteLibrary.Instance.SetStyle(buttonStyle.backgroundStyle, sprite.gameObject);
		ColorEffectLibrary.Instance.SetStyle(buttonStyle.colorEffectStyle, button.gameObject);
	}
}

public class ButtonSkin : StyleBase<ButtonSkin>
{
	public override void Refresh()
	{
		ButtonLibrary.Instance.SetStyleByName(styleName, this.gameObject);
	}
}


public class CheckboxLibrary : LibraryBase<CheckboxLibrary>
{
	protected override StyleData FindStyle(string styleName)
	{
		GameObject prefab = _FindPrefab(styleName);

		if (prefab == null)
		{
			return null;
		}

		return GetStyle(prefab.transform);
	}

	public override StyleData GetStyle(Component widget)
	{
		// The background and the label are found as direct children named "Background" and
		// "Label". The checkmark comes from the checkbox's own checkSprite reference.
		UICheckbox checkbox = widget.GetComponent<UICheckbox>();

		UISprite backgroundSprite = widget.transform.FindChild("Background").GetComponent<UISprite>();
		UISprite checkmarkSprite = checkbox.checkSprite;
		UILabel label = widget.transform.FindChild("Label").GetComponent<UILabel>();

		CheckboxStyle checkboxStyle = new CheckboxStyle
		{
			backgroundStyle = SpriteLibrary.Instance.GetStyle(backgroundSprite) as SpriteStyle,
			checkmarkStyle = SpriteLibrary.Instance.GetStyle(checkmarkSprite) as SpriteStyle,
			textStyle = TextLibrary.Instance.GetStyle(label) as TextStyle
		};

		return checkboxStyle;
	}
	public override void SetStyle(StyleData style, GameObject targetObject)
	{
		var checkbox = targetObject.GetComponent<UICheckbox>();

		var backgroundSprite = targetObject.transform.FindChild("Background").GetComponent<UISprite>();
		var checkmarkSprite = checkbox.checkSprite;
		var label = targetObject.transform.FindChild("Label").GetComponent<UILabel>();

		var checkboxStyle = style as CheckboxStyle;

		// The checkmark and the background both use SpriteLibrary, so each one receives its own
		// sprite name and color.
		TextLibrary.Instance.SetStyle(checkboxStyle.textStyle, label.gameObject);
		SpriteLibrary.Instance.SetStyle(checkboxStyle.backgroundStyle, backgroundSprite.gameObject);
		SpriteLibrary.Instance.SetStyle(checkboxStyle.checkmarkStyle, checkmarkSprite.gameObject);
	}
}

public class CheckboxSkin : StyleBase<CheckboxSkin>
{
	public override void Refresh()
	{
		CheckboxLibrary.Instance.SetStyleByName(styleName, this.gameObject);
	}
}

public class ColorEffectLibrary : LibraryBase<ColorEffectLibrary>
{
	protected override StyleData FindStyle(string styleName)
	{
		GameObject prefab = _FindPrefab(styleName);

		if (prefab == null)
		{
			return null;
		}

		UIButtonColor button = prefab.GetComponent<UIButtonColor>();

		return GetStyle(button);
	}

	public override StyleData GetStyle(Component widget)
	{
		// Captures the button's default, hover and pressed colors. The widget must be a
		// UIButtonColor.
		UIButtonColor button = widget as UIButtonColor;

		ColorEffectStyle colorEffectDataClass = new ColorEffectStyle
		{
			color = button.defaultColor,
			pressed = button.pressed,
			hover = button.hover
		};

		return colorEffectDataClass;
	}
	public override void SetStyle(StyleData style, GameObject targetObject)
	{
		UIButtonColor button = targetObject.GetComponent<UIButtonColor>();
		ColorEffectStyle colorEffectData = style as ColorEffectStyle;

		button.defaultColor = colorEffectData.color;
		button.pressed = colorEffectData.pressed;
		button.hover = colorEffectData.hover;
	}
}

public class ColorEffectSkin : StyleBase<ButtonSkin>
{
	public override void Refresh()
	{
		// The skin's own object must have a UIButtonColor for the color-effect style to land on.
		ColorEffectLibrary.Instance.SetStyleByName(styleName, this.gameObject);
	}
}
