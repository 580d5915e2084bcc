/*
 * A base window that shows and hides its children and sits under a WindowRoot, which layers
 * windows by z. Open activates inactive children, stacks the ok and cancel buttons, fires onOpen,
 * sets the dim and selects the window, so the root moves it to the top layer. It then opens linked
 * windows and cameras. Close sends "Close" to active children and deactivates them, fires onClose
 * and closes linked windows and cameras. The dim stack, the button stacks and the focused window
 * are static, so all windows share them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 배경화면, 타이틀, 여러 버튼을 가질 수 있는 기본 윈도우 클래스입니다.
/// </summary>
[ExecuteInEditMode]
public class Window : MonoBehaviour {

	public static DontOverlapStack<UISprite> dimStack = new DontOverlapStack<UISprite>();

	private static Stack<UICommonButton> _okButtonStack = new Stack<UICommonButton>();
	private static Stack<UICommonButton> _cancelButtonStack = new Stack<UICommonButton>();

	public bool fullScreen;
	public UISprite dim;
	public UISprite background;
	public UILabel titleText;
	public UICommonButton okButton;
	public UICommonButton cancelButton;
	public UIDragObject2[] uiDragObjects;
	public bool cancelListFocuser;
	//-------------------------------------
	public Window[] openWithWindows;
	public Window[] closeWithWindows;
	public Camera[] openWithCameras;
	public Camera[] closeWithCameras;

	// 이벤트 핸들러
	public Action onOK;
	public Action onCancel;
	public Action onOpen;
	public Action onClose;

	private WindowRoot _root;
	[SerializeField]
	private bool _isOpened;

	[SerializeField, HideInInspector]
	private bool _prevIsOpened;
	protected Transform _cachedTransform;

	public Transform CachedTransform {
		get {
			if (_cachedTransform == null)
			{
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}

	public bool IsOpened {
		get {
			return _isOpened;
		}
	}

	public bool IsFocused 
	{
		get
		{
			return _FocusedWindow == this;
		}
	}

	protected static Window _FocusedWindow {
		get;
		set;
	}

	/// <summary>
	/// Returns true when there is no current dim, when the dim is inactive, or when the control's
	/// world z is less than the dim's. For example, a control at z -20 against a dim at -10 counts
	/// as over it.
	/// </summary>
	public static bool IsOverTheDim(UIControlBase control)
	{
		if (dimStack.Current== null
			|| !dimStack.Current.gameObject.activeInHierarchy 
			|| (dimStack.Current.gameObject.activeInHierarchy && control.CachedTransform.position.z < dimStack.Current.cachedTransform.position.z)
			 )
		{
			return true;
		}
		else 
		{
			return false;
		}
	}

	/// <summary>
	/// Setting the button moves it to the top without duplicating it. Reading pops the top button,
	/// so each read removes one entry and reveals the previous one, and an empty stack gives null.
	/// </summary>
	public static UICommonButton FocusedOkButton
	{
		protected set
		{
			// The value is taken out wherever it lies in the stack, so it is listed once, on top.
			if (_okButtonStack.Contains(value))
			{
				// Enumerating runs top to bottom, and the Stack constructor pushes in sequence, so
				// Reverse keeps the order. For example, B over A, with C on top, and C removed,
				// rebuilds as B over A.
				_okButtonStack = new Stack<UICommonButton>(_okButtonStack.Where(b => b != value).Reverse());
			}
			_okButtonStack.Push(value);
		}
		get
		{
			if (_okButtonStack.Count > 0)
			{
				return _okButtonStack.Pop();
			}
			return null;
		}
	}

	public static UICommonButton FocusedCancelButton
	{
		protected set
		{
			if (_cancelButtonStack.Contains(value))
			{
				_cancelButtonStack = new Stack<UICommonButton>(_cancelButtonStack.Where(b => b != value).Reverse());
			}
			_cancelButtonStack.Push(value);
		}
		get
		{
			if (_cancelButtonStack.Count > 0)
			{
				return _cancelButtonStack.Pop();
			}
			return null;
		}
	}

	/// <summary>
	/// Only the direct parent is checked. While there is no parent, every access logs a warning and
	/// returns null.
	/// </summary>
	public WindowRoot Root {
		get
		{
			if (_root == null)
            {
				if (transform.parent == null)
				{
					Debug.LogWarning(" Parent is null");
				}
				else
				{
					_root = transform.parent.GetComponent<WindowRoot>();
				}
			}

			return _root;
		}
	}


	/// <summary>
	/// 초기화 메소드
	/// </summary>
	protected virtual void Awake()
	{
		if (okButton != null)
		{
			okButton.onClick += OK;
		}

		if (cancelButton != null)
		{
			cancelButton.onClick += Cancel;
		}

		// Registering adds the window to the root's layering list. Drag objects are confined to
		// the root's panel.
		if (Root != null)
		{
			Root.Register(this);

			if (uiDragObjects != null)
			{
			foreach (var drag in uiDragObjects)
			{
				drag.restrictPanel = Root.Panel;
			}
		}
		}
	}

    protected virtual void Start()
	{

	}

    protected virtual void Update()
	{

	}

	/// <summary>
	/// 해당 윈도우를 Focus합니다. WindowRoot의 OnSelect(Window window)를 호출합니다.
	/// </summary>
	public void Select()
	{
		if(Root != null)
		{
			Root.OnSelect(this);
		}
		_FocusedWindow = this;
	}

	/// <summary>
	/// okButton을 클릭했을 때 호출되는 함수.
	/// </summary>
	protected virtual void OK()
	{
		// The window closes before onOK runs, so the handler sees IsOpened as false.
		Close();
        
		if (onOK != null)
		{
			onOK();
		}
	}

	/// <summary>
	/// cancelButton을 클릭했을 때 호출되는 함수.
	/// </summary>
	protected virtual void Cancel()
	{
		Close();

		if (onCancel != null)
		{
			onCancel();
		}
	}

	/// <summary>
	/// 항상 화면의 중앙에서 창을 팝업합니다.
	/// </summary>
	public void OpenAtCenter()
	{
		OpenAt(Vector2.zero);
	}

	/// <summary>
	/// 특정 위치에서 창을 팝업합니다.
	/// </summary>
	/// <param name="screenPosition"></param>
	public virtual void OpenAt(Vector2 screenPosition)
	{
		// The Vector2 becomes a position with z 0. Select in Open then lets the root reset z if
		// this window is registered.
		transform.localPosition = screenPosition;
		Open();
	}

	public virtual void Open()
	{
		_isOpened = true;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			// Only inactive children are affected. A child window is opened only if it also has a
			// UITabButtonGroup; otherwise it is just activated.
			if (!child.gameObject.activeSelf)
			{
				child.gameObject.SetActive(true);

				var window = child.GetComponent<Window>();

                if (window != null)
                {
					var tabButtonGroup = child.GetComponent<UITabButtonGroup>();

					if(tabButtonGroup != null)
                    {
						window.Open();
						tabButtonGroup.Refresh();
                    }

                }
				else
				{
				    var rootControl = child.GetComponent<UIItemsRootControl>();
					if (rootControl != null)
					{
						rootControl.Open();
					}
					else
					{
					    var tree = child.GetComponent<UITree>();
						if (tree != null)
						{
							tree.Open();
						}
						else {
							var controlGroup = child.GetComponent<UIControlGroup>();
							if(controlGroup != null)
                            {
								controlGroup.Open();
							}
						}
					}
				}
			}
		}

		// 키입력을 초기화시킵니다.
		if (okButton != null)
		{
			// This puts this window's buttons on top of the shared stacks, above those of windows
			// opened earlier.
			FocusedOkButton = okButton;
			okButton.KeyLastFocus();

		}
		if (cancelButton != null)
		{
			FocusedCancelButton = cancelButton;
			cancelButton.KeyLastFocus();
		}

		if (onOpen != null)
		{
			onOpen();
		}

		// Dim Stack이 null이면 NullReferenceException이 발생할 수 있습니다.
		if (dim != null)
		{
			dimStack.Current = dim;
		}

		// Selecting sets the focused window and asks the root to restack z, putting this window at
		// the end of its list.
		Select();

		// 아래 것들 실행
		foreach (var window in openWithWindows)
		{
			window.Open();
		}

		foreach (var camera in openWithCameras)
		{
			camera.enabled = true;
		}

		// Open sets this static flag and Close clears it, for every window that has
		// cancelListFocuser.
		if (cancelListFocuser == true)
		{
			ItemsRootFocuser.focuserStop = true;
		}

	}

	public virtual void Close()
	{
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (child.gameObject.activeSelf)
			{
				if (child.GetComponent<UIItemsRootControl>() == null)
				{
                    child.SendMessage("Close", SendMessageOptions.DontRequireReceiver);
                    child.gameObject.SetActive(false);
				}
                else
                {
                    child.SendMessage("Close", SendMessageOptions.DontRequireReceiver);
                    child.gameObject.SetActive(false);
                }
			}
		}

		// Open이 실행되지 않았다면 실행되지 않습니다.
		if (IsOpened && onClose != null)
		{
			onClose();
		}

		// 아래 것들 실행
		foreach (var window in closeWithWindows)
		{
			window.Close();
		}

		foreach (var camera in closeWithCameras)
		{
			camera.enabled = false;
		}

		if (cancelListFocuser == true)
		{
			ItemsRootFocuser.focuserStop = false;
		}
		
		_isOpened = false;
	}

	public virtual void Toggle()
	{
		if (IsOpened)
		{
			Close();
		}
		else
		{
			Open();
		}
	}

    /// <summary>
    /// Walks up the parent chain and returns the first Window found, or null at the top of the
    /// hierarchy.
    /// </summary>
    public static Window FindWindow(Transform target)
    {
        var window = target.GetComponent<Window>();

        if (window == null && target.parent != null)
        {
            window = FindWindow(target.parent);
        }

        return window;
    }

    /// <summary>
    /// 직접 호출 금지.
    /// </summary>
    public void Refresh()
    {
		// Does nothing outside the editor. A full-screen window scales its background to the scene
		// size.
		if (!Application.isEditor)
		{
			return;
		}

        if (fullScreen)
        {
			if(background != null)
            {
				var size = ScreenResolution.SceneSize;

				background.transform.localScale = new Vector3(size.x, size.y, 1.0f);
            }

        }
    }
}
