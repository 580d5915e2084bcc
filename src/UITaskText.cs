/*
 * A single-label task element that shows the text, sizes its background and collider around it,
 * and switches between the highlight color and a stored idle color when its parent line is picked
 * or released.
 */
using UnityEngine;

public class UITaskText : UITaskElement
{
	[SerializeField]
	private UILabel _text;

	/// <summary>
	/// The color given by the last SetValue, restored when the parent line is depicked.
	/// </summary>
	private Color _idleColor;

	public override void SetIconActive(bool active)
	{
	}

	public override void SetTextActive(bool active)
	{
		if (this._text.cachedGameObject.activeSelf != active)
		{
			this._text.cachedGameObject.SetActive(active);
		}
		this._text.enabled = active;
	}

	/// <summary>
	/// Width is the label width times its y scale plus 6, plus 8 if clickable or 4 if not, and
	/// height is 28; e.g. width 10 at scale 20 gives 214. Shifting by half the width puts the left
	/// edge at xPos.
	/// </summary>
	public override void SetValue(float xPos, TaskElement element)
	{
		bool hasText = string.IsNullOrEmpty(element.text) == false;

		SetTextActive(hasText);
		SetBackgroundActive(element.clickable);

		this._text.text = element.text;
		this._text.color = element.textColor;
		this._idleColor = element.textColor;

		Vector3 size = new Vector3(this._text.relativeSize.x * this._text.transform.localScale.y + 6.0f + (element.clickable ? 8.0f : 4.0f),
									28.0f, 1);

		this._text.transform.localPosition = new Vector3(0, 0, -5);
		this.background.transform.localScale = size;

		BoxCollider coll = this.collider as BoxCollider;

		if (coll != null)
		{
			coll.size = size;
			coll.enabled = element.clickable;
		}

		this.CachedTransform.localPosition = new Vector3(xPos + this.background.transform.localScale.x * 0.5f, 0, -1);
	}

	public override void OnPickParentLine()
	{
		base.OnPickParentLine();

		this._text.color = hilightTextColor;
	}

	public override void OnDepickParentLine()
	{
		base.OnDepickParentLine();

		this._text.color = _idleColor;
	}
}
