/*
 * Shows a percentage as a vertical gauge with an overflow section. SetPercentGauge clamps the
 * value, writes the label text, sets IsOutOfMemory and scales two foreground sprites against the
 * background's height. Values above 100, up to 100 plus _maxOver, fill the over sprite rather than
 * the main bar.
 */
using UnityEngine;

public class UIPercentGaugeBar : UIControlBase 
{
	#region PUBLIC

	public UISprite barBackground;
	public UISprite barForeground;
	public UISprite barForegroundOver;
	public UILabel valueLabel;

	#endregion

	#region PRIVATE

	[SerializeField]
	float		_cachedValue = 0.0f;
	[SerializeField]
	int			_cachedFloatingPoint = 0;
	[SerializeField]
	string		_measure = string.Empty;
	[SerializeField]
	float		_maxOver = 10.0f;
	
	#endregion

	#region PUBLIC_PROPERTIES

	public bool IsOutOfMemory
	{
		get;
		private set;
	}
	
	#endregion


	#region PRIVATE_PROPERTIES

	/// <summary>
	/// This is the divisor for both bars. With _maxOver at 10 it is 110, and it falls back to 0.001
	/// when _maxOver is -100 or less, so no division by zero occurs.
	/// </summary>
	private float _FullSize
	{
		get
		{
			var size = 100 + _maxOver;
			return size > 0 ? size : 0.001f;
		}
	}
	
	#endregion

	#region PUBLIC_METHOD

	public void SetPercentGauge(float percent)
	{
		_cachedValue = Mathf.Clamp(percent, 0.0f, 100.0f + _maxOver);

		if (_cachedValue > 100.0f)
		{
			valueLabel.text = "Out of***Memory";
			IsOutOfMemory = true;
		}
		else
		{
			var formatted = "{0:f" + _cachedFloatingPoint + "}{1}";
			valueLabel.text = string.Format(formatted,_cachedValue, _measure);
			IsOutOfMemory = false;
		}

		// For example, with _maxOver at 10 and percent at 105, the main bar gets the background
		// height × 100/110 ≈ 0.91, and the over bar gets 5/110 ≈ 0.045.
		barForeground.transform.localScale = new Vector3(
			barBackground.transform.localScale.x,
			barBackground.transform.localScale.y * (Mathf.Min(_cachedValue, 100.0f) / _FullSize),
			barBackground.transform.localScale.z);

		var overValue = _cachedValue - 100.0f;
		overValue = overValue < 0.0f ? 0.0f : overValue;
		barForegroundOver.transform.localScale = new Vector3(
			barBackground.transform.localScale.x,
			barBackground.transform.localScale.y * (overValue / _FullSize),
			barBackground.transform.localScale.z);
	}
	
	#endregion

	#region USER_FUNC
	
	protected override void OnAwake()
	{
	}
	
	protected override void OnStart()
	{
	}

	protected override void OnUpdate()
	{
	}

	protected override void OnLateUpdate ()
	{
	}
	

	#endregion
}
