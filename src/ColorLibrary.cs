/*
 * Stores named colors and skins, where a skin maps one key to six color key names, one for each
 * control state. Find turns a color key into a color, and FindKey turns a skin key plus a state
 * index into a color key. ForceUpdateAll refreshes every ColorController. Instance finds the
 * library in the scene on first use and caches it.
 */
using System.Collections.Generic;

using UnityEngine;

[ExecuteInEditMode]
public class ColorLibrary : MonoBehaviour
{
	[System.Serializable]
	public class ColorItem
    {
		public string key;
		public Color color;
    }

	[System.Serializable]
	public class ColorSkin
	{
		public string key;
		public string disable;
		public string enable;
		public string hover;
		public string press;
		public string selectL;
		public string selectR;
	}

	public bool updateNow;

	public List<ColorSkin> colorSkins;
	public List<ColorItem> colorItems;

	private static ColorLibrary _instance = null;
	public static ColorLibrary Instance
	{
		get
		{
			// If the scene has no ColorLibrary, this logs a warning, returns null and searches
			// again on every later access.
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(ColorLibrary)) as ColorLibrary;
				if (_instance == null)
				{
					Debug.LogWarning("Problem during the creation of " + typeof(ColorLibrary).ToString());
				}
			}
			return _instance;
		}
	}

	private void _Sort()
	{
		colorItems.Sort((ColorItem c1, ColorItem c2) =>
		{
			return c1.key.CompareTo(c2.key);
		});

		colorSkins.Sort((ColorSkin c1, ColorSkin c2) =>
		{
			return c1.key.CompareTo(c2.key);
		});
	}

	public Color Find(string key)
	{
		// This is a linear search, so with duplicate keys the first entry in list order wins. An
		// unknown key gives magenta.
		ColorItem colorItem = colorItems.Find((ColorItem c) =>
		{
			return c.key == key;
		});

		if(colorItem == null)
        {
			return Color.magenta;
        } 

		return colorItem.color;
	}

	public string FindKey(string skinKey, int idx)
	{
		ColorSkin colorSkin = colorSkins.Find((ColorSkin c) =>
		{
			return c.key == skinKey;
		});

		if (colorSkin == null)
		{
			return string.Empty;
		}

		// The index order is disable 0, enable 1, hover 2, press 3, selectL 4 and selectR 5. Any
		// other index gives an empty string, the same as an unknown skin.
		switch (idx)
		{
			case 0:
				return colorSkin.disable;
			case 1:
				return colorSkin.enable;
			case 2:
				return colorSkin.hover;
			case 3:
				return colorSkin.press;
			case 4:
				return colorSkin.selectL;
			case 5:
				return colorSkin.selectR;


			default:
				return string.Empty;
		}
	}

	public void ForceUpdateAll()
	{
		var colorControllers = Resources.FindObjectsOfTypeAll(typeof(ColorController));

		foreach(ColorController colorController in colorControllers)
        {
			colorController.ForceUpdate();	
        }

	}
}
