/*
 * Asks for an integer. Initialize fills in the text, and Open selects the input and starts a
 * coroutine. The coroutine waits while the input stays selected or the main confirm window is
 * open, then clears the text and closes the window.
 */
using System.Collections;

using UnityEngine;

public class UIValueInputWindow : Window {

	public UINumericInput numericInput;

	public int defaultValue = int.MinValue;

	public GUIMainBase Main {
		get {
			return GUIMainBase.Instance;
		}
	}

	public int Value
	{
		get
		{
			int value;
			if (int.TryParse(numericInput.text, out value))
			{
				return value;
			}

			// This also covers empty text, so after the coroutine clears the input, Value returns
			// int.MinValue.
			return defaultValue;
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	public override void Open()
	{
		base.Open();
		StartCoroutine(_PollInputFocused());
	}

	public void Initialize(int value)
	{
		string strValue = value.ToString();

		numericInput.defaultText = strValue;
		numericInput.text = strValue;
	}

	private IEnumerator _PollInputFocused()
	{
		numericInput.selected = true;

		while (numericInput.selected || Main.confirmWindow.IsOpened)
		{
			yield return null;
		}

		numericInput.defaultText = string.Empty;
		numericInput.text = string.Empty;
		
		Close();
	}

}
