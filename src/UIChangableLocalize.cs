/*
 * Extends UILocalize so the current key is stored in key after each _ChangeKey. When
 * changeMonitoring is on, LateUpdate localizes again whenever the label's text differs from the
 * last localized text.
 */
using UnityEngine;

public class UIChangableLocalize : UILocalize
{
	public bool changeMonitoring;

	protected string _prevText;

	protected override void _ChangeKey(string text)
	{
		base._ChangeKey(text);
		key = text;
	}

	protected void LateUpdate()
	{
		if (gameObject.activeInHierarchy && changeMonitoring && _prevText != label.text)
		{
			Localize();
		}
	}

	public override void Localize()
	{
		base.Localize();

		if (label != null)
		{
			_prevText = label.text;
		}
	}
}
