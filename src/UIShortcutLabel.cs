/*
 * Hides or restores every UIShortcutLabel in the scene at once by switching each label's scale
 * between its recorded original and the shared hidden size.
 */
using UnityEngine;

/// <summary>
/// UI system's hot shortcut label.
/// </summary>
public class UIShortcutLabel : MonoBehaviour
{
	public UILabel CachedLabel
	{
		get
		{
			if (_cachedLabel == null)
			{
				_cachedLabel = GetComponent<UILabel>();
				// The scale is recorded only on first access, before any hide changes it.
				_cachedSize = CachedLabel.transform.localScale;
			}
			return _cachedLabel;
		}
	}
	
	private Vector3 _cachedSize;
	private UILabel _cachedLabel;

	public static void SetActive(bool active)
	{
		var labels = SybeVel.Helper.FindObjectsInScene<UIShortcutLabel>();

		if(active == true)
		{		
			foreach (var label in labels)
			{
				label.CachedLabel.transform.localScale = label._cachedSize;
			}
		}
		else
		{
			foreach (var label in labels)
			{
				label.CachedLabel.transform.localScale = UIControlBase.hideSizeVector;
			}
		}
	}
}
