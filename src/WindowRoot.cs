using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 최상위 윈도우. 모든 윈도우는 WindowRoot의 자식 객체로 존재해야 합니다.
/// ZOrder는 사용하지 않으며, ZOrder 대신 Z값을 조절하여 윈도우의 겹침을 구현합니다.
/// </summary>
[RequireComponent(typeof(UIPanel)), ExecuteInEditMode]
public class WindowRoot : MonoBehaviour {
	public bool refreshNow;
	public bool fullScreenClipMode = true;

	[SerializeField]
	public Vector3 cachePosition;

	[SerializeField]
	protected UIPanel _panel;

	protected List<Window> _windowList = new List<Window>();

	protected Window _selectedWindow;

	public float zStep = -10.0f;

	public UIPanel Panel {
		get
		{
			if (_panel == null)
			{
				_panel = GetComponent<UIPanel>();
			}

			return _panel;
		}
	}

	public Window SelectedWindow {
		get
		{
			return _selectedWindow;
		}
	}

	protected void Awake()
	{
	}
	protected void Start()
	{
		Refresh();
	}
	protected void Update()
	{
	}

	private void _FullScreenClipMode()
	{
		Panel.clipRange = new Vector4(0, 0, ScreenResolution.SceneSize.x, ScreenResolution.SceneSize.y);
	}

	/// <summary>
	/// window의 Z값을 갱신합니다.
	/// </summary>
	public void Refresh()
    {
		for (int i = 0, length = _windowList.Count; i < length; ++i)
		{
			// Z is assigned in list order, the order windows were selected in while playing. With
			// zStep -10, index 2 gets z -20.
			Transform trans = _windowList[i].transform;
			trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y, i * zStep);

        }

		if (!Application.isPlaying)
		{
			// In edit mode the next Refresh layers windows by name.
			_windowList.Sort((w1, w2) =>
			{
				return w1.name.CompareTo(w2.name);
			});

			if (fullScreenClipMode)
			{
				_FullScreenClipMode();
			}

			// The position cache is updated only in edit mode.
			if (cachePosition != transform.localPosition)
			{
				cachePosition = transform.localPosition;
			}
		}
	}
	
	public void Register(Window window)
	{
		// Removing the window and adding it again moves it to the end of the list, so a window is
		// never listed twice.
		if (_windowList.Contains(window))
		{
			_windowList.Remove(window);
		}
		_windowList.Add(window);
    }
	
	public void OnSelect(Window window)
	{
		// Register must come before Refresh so that the selected window's new index is the one
		// that gets its z.
		Register(window);
		Refresh();
		_selectedWindow = window;
	}

	void _SetCenterPosition(float x, float y)
	{
		transform.localPosition = new Vector3(x, y, transform.localPosition.z);
	}

}
