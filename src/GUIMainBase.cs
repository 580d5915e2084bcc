/*
 * Abstract singleton base for the main UI, driven by Unity callbacks. OnAwake keeps the dynamic
 * font texture supplied, takes a file path from the command line and runs subclass data and event
 * setup; OnStart loads the UI; each OnUpdate polls mouse and modifier state into static
 * properties, then dispatches focus commands and Shortcut units. Return and Escape come through
 * OnGUI and go to the focused control or the focused window's OK or cancel button. File dialogs
 * run on a WinformThread whose callbacks only set flags and fields, which the main thread reads in
 * OnUpdateUI and _CheckAndAsyncAction. A quit is cancelled until confirmed, and Log writes to the
 * logger or, without one, to a toast.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Debug = UnityEngine.Debug;

public abstract class GUIMainBase : SingletonBase<GUIMainBase>
{
    /// <summary>
    /// OnAwake attaches the texture rebuild callback to its dynamicFont, and each language change
    /// requests every localized string through it.
    /// </summary>
    public UIFont uiFont;
    public Transform poolRoot;

    /// <summary>
    /// Opened by _OpenWinform and closed from OnUpdateUI after a dialog; while it or progressWindow
    /// is open, IgnoredKey blocks keyboard handling.
    /// </summary>
    public Window dimWindow;
    public UIProgressWindow progressWindow;
    public UIConfirmWindow confirmWindow;
    /// <summary>
    /// Same window type as confirmWindow; CheckForUpdates uses it for result text that needs no
    /// answer.
    /// </summary>
    public UIConfirmWindow messageWindow;
    public UIPromptWindow promptWindow;
    public UIContextMenuWindow contextMenuWindow;

    public UILogger3 logger;

    /// <summary>
    /// While false, OnApplicationQuit cancels the quit and asks first; the confirm handler sets it
    /// true before quitting.
    /// </summary>
    public bool allowQuitting;

    public string applicationName = "application name is null";

    /// <summary>
    /// Name without extension, passed by ref to every file dialog and set from the command line
    /// path in OnAwake.
    /// </summary>
    [SerializeField]
    protected string _fileName = string.Empty;

    /// <summary>
    /// Passed by ref as the directory of the open-scratch dialog and replaced by the chosen file's
    /// full path on success.
    /// </summary>
    protected string _openScratchPath = string.Empty;

    /// <summary>
    /// Directory shared by the dialogs; written to PlayerPrefs by OnUpdateUI after each dialog and
    /// restored by _ResetFileDialogPath when empty.
    /// </summary>
    [SerializeField]
    protected string _fileDirectory = string.Empty;

    [SerializeField]
    protected string _fileFullPath = string.Empty;

    protected string _prevFileFullPath = string.Empty;

    /// <summary>
    /// Set on KeyDown and cleared on KeyUp, so repeated KeyDown events from a held key call the
    /// handler once.
    /// </summary>
    private bool _isReturnKeyDown;
    private bool _isEscapeKeyDown;

    [SerializeField]
    protected string _selectedExtension = string.Empty;

    /// <summary>
    /// Written from dialog callbacks and read once in OnUpdateUI, which logs an error only for Fail
    /// and then resets it to None.
    /// </summary>
    protected LogState _openLog = LogState.None;

    protected LogState _saveLog = LogState.None;

    public enum LogState
    {
        None,
        Success,
        Fail,
        Cancel,
    }

    protected List<Texture2D> printImages;

    protected List<byte[]> imageStream;

    /// <summary>
    /// OnGUI and OnKey drop keyboard input while this is true.
    /// </summary>
    public bool IgnoredKey
    {
        get
        {
            return dimWindow.IsOpened || progressWindow.IsOpened;
        }
    }

    /// <summary>
    /// Modifier flags rebuilt in OnKey each frame; OnKey compares them with ==, so Ctrl+Shift never
    /// matches a Ctrl-only binding.
    /// </summary>
    public static KeyCombine CurrentKeyCombine
    {
        get;
        private set;
    }

    /// <summary>
    /// True only on the frame the left button goes down or up, not while it is held.
    /// </summary>
    public static bool IsDownOrUpMouseLeft
    {
        get
        {
            return Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0);
        }
    }

    public static bool IsDownOrUpMouseRight
    {
        get
        {
            return Input.GetMouseButtonDown(1) || Input.GetMouseButtonUp(1);
        }
    }

    /// <summary>
    /// Refreshed only when OnKey gets past its early return, so it keeps its last value while keys
    /// are ignored or an input has focus.
    /// </summary>
    public static bool IsPressMouseLeft
    {
        get;
        private set;
    }

    public static bool IsPressMouseRight
    {
        get;
        private set;
    }

    /// <summary>
    /// Tests the Ctrl bit alone, so it is also true with Shift or Alt held, unlike the == tests in
    /// OnKey.
    /// </summary>
    public static bool IsPressCtrl
    {
        get
        {
            return (CurrentKeyCombine & KeyCombine.Ctrl) == KeyCombine.Ctrl;
        }
    }

    public static bool IsPressShift
    {
        get
        {
            return (CurrentKeyCombine & KeyCombine.Shift) == KeyCombine.Shift;
        }
    }

    public static bool IsPressAlt
    {
        get
        {
            return (CurrentKeyCombine & KeyCombine.Alt) == KeyCombine.Alt;
        }
    }

    protected Shortcut[] _cachedShortcuts;

    protected Shortcut[] _Shortcuts
    {
        // Searches the children again whenever the cache is null or empty, so with no Shortcut
        // components present every call repeats the search.
        get
        {
            if (_cachedShortcuts == null || _cachedShortcuts.Length == 0)
            {
                _cachedShortcuts = GetComponentsInChildren<Shortcut>();
            }
            return _cachedShortcuts;
        }
    }

    protected sealed override void OnAwake()
    {
        // The flag flips on each call, so the request runs on every other invocation; a rebuild
        // caused by the request finds the flag false and does not request again.
        bool forcedFullTexture = true;
        Font.FontTextureRebuildCallback callback = new Font.FontTextureRebuildCallback(() =>
        {
            if (forcedFullTexture)
            {
                uiFont.dynamicFont.RequestCharactersInTexture("|", 2048);
            }
            forcedFullTexture = !forcedFullTexture;
        });

        // Run once before it is attached, so the glyph is requested at once and the flag is left
        // false.
        callback();
        // Setting null first drops any handler already attached, leaving this callback as the only
        // one.
        uiFont.dynamicFont.textureRebuildCallback = null;
        uiFont.dynamicFont.textureRebuildCallback += callback;

        base.OnAwake();

        // Index 0 is the program itself; a second argument is opened directly, so "docs/plan.txt"
        // gives name "plan", directory "docs" and a full path resolved against the working
        // directory.
        string[] args = System.Environment.GetCommandLineArgs();
        if (args.Length > 1)
        {
            string path = args[1];

            _fileName = Path.GetFileNameWithoutExtension(path);
            _fileDirectory = Path.GetDirectoryName(path);
            _fileFullPath = Path.GetFullPath(path);

            Debug.LogWarning("DIRECT LOAD : " + _fileFullPath);

            _directlyLoading = true;
        }

        // Runs after base.OnAwake and before subclass event wiring.
        OnAwakeData();
        OnAwakeEvent();
    }

    /// <summary>
    /// StartCoroutine runs OnLoadUIAsync up to its first yield, so the progress window is already
    /// open when OnStartUI runs.
    /// </summary>
    protected sealed override void OnStart()
    {
        base.OnStart();
        OnLoadUI();
        StartCoroutine(OnLoadUIAsync());
        OnStartUI();
    }

    protected sealed override void OnUpdate()
    {
        base.OnUpdate();
        OnUpdateUI();

        OnKey();

        // OnKey returns early while keys are ignored; this reset keeps a modifier combination from
        // a previous frame from staying set once every key is released.
        if (Input.anyKey == false && Input.anyKeyDown == false)
        {
            CurrentKeyCombine = KeyCombine.None;
        }
    }

    /// <summary>
    /// Unity can call OnGUI several times a frame, each with one event, so Return and Escape are
    /// detected here from key events rather than polled in OnKey.
    /// </summary>
    protected virtual void OnGUI()
    {
        if (IgnoredKey || UIInput.current != null)
        {
            // Latches are cleared while input is blocked, so a key released during that time
            // cannot stay marked as down.
            _isReturnKeyDown = false;
            _isEscapeKeyDown = false;
            return;
        }

        Event e = Event.current;

        // Layout, repaint and mouse events carry no key and are skipped.
        if (e == null || !e.isKey)
        {
            return;
        }

        if (e.keyCode == KeyCode.Return)
        {
            if (_isReturnKeyDown == false && e.type == EventType.KeyDown)
            {
                _isReturnKeyDown = true;
                OnKeyDownReturn();
            }

            if (e.type == EventType.KeyUp)
            {
                _isReturnKeyDown = false;
            }
        }

        if (e.keyCode == KeyCode.Escape)
        {
            if (_isEscapeKeyDown == false && e.type == EventType.KeyDown)
            {
                _isEscapeKeyDown = true;
                OnKeyDownEscape();
            }

            if (e.type == EventType.KeyUp)
            {
                _isEscapeKeyDown = false;
            }
        }
    }

    protected virtual void OnKey()
    {
        if (IgnoredKey || UICamera.inputHasFocus)
        {
            return;
        }

        if (!confirmWindow.IsOpened && !promptWindow.IsOpened)
        {
            // Pops increase/decrease controls that are no longer active until an active one is
            // found; only that one checks arrow keys, and an empty stack ends the loop.
            while (true)
            {
                RNguiIncreaseDecrease focused = RNguiIncreaseDecrease.keyFocusedStack.Current;

                if (focused == null)
                {
                    break;
                }

                if (!focused.gameObject.activeInHierarchy)
                {
                    RNguiIncreaseDecrease.keyFocusedStack.RemoveCurrent();
                }
                else
                {
                    focused.CheckPressArrowKey();
                    break;
                }
            }
        }

        IsPressMouseLeft = Input.GetMouseButton(0);
        IsPressMouseRight = Input.GetMouseButton(1);

        CurrentKeyCombine = KeyCombine.None;

        if (Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.LeftAlt))
        {
            CurrentKeyCombine |= KeyCombine.Alt;
        }

        if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
        {
            CurrentKeyCombine |= KeyCombine.Ctrl;
        }

        if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
        {
            CurrentKeyCombine |= KeyCombine.Shift;
        }

        // GetKeyDown is true only on the frame the key goes down, so holding Ctrl+C copies once.
        bool selectAllKeyPress = Input.GetKeyDown(KeyCode.A);
        bool copyKeyPress = Input.GetKeyDown(KeyCode.C);
        bool cutKeyPress = Input.GetKeyDown(KeyCode.X);
        bool pasteKeyPress = Input.GetKeyDown(KeyCode.V);
        bool undoKeyPress = Input.GetKeyDown(KeyCode.Z);

        // FindCurrentKeyFocus also prunes dead entries; each as-cast yields null when the focus is
        // not that type, which the checks below rely on.
        UIControlBase currentKeyFocus = FindCurrentKeyFocus();
        UIItemsRootBase currentKeyFocusAsItemsRoot = currentKeyFocus as UIItemsRootBase;
        UIItemsRootControl currentKeyFocusAsItemsRootControl = currentKeyFocus as UIItemsRootControl;

        if (currentKeyFocus != null)
        {
            if (!confirmWindow.IsOpened && !promptWindow.IsOpened)
            {
                currentKeyFocus.CheckPressTabKey();

                if (currentKeyFocusAsItemsRoot != null)
                {
                    currentKeyFocusAsItemsRoot.CheckPressArrowKey();
                    currentKeyFocusAsItemsRoot.CheckPressPageKey();

                    // Requires exactly Ctrl, so Ctrl+Shift+A or Ctrl+Alt+A does not pick all.
                    if (currentKeyFocusAsItemsRoot.useMultiPicker && CurrentKeyCombine == KeyCombine.Ctrl && selectAllKeyPress)
                    {
                        currentKeyFocusAsItemsRoot.PickAll();
                    }
                }

                if (currentKeyFocusAsItemsRootControl != null && currentKeyFocusAsItemsRootControl.useCopyPaste)
                {
                    if (CurrentKeyCombine == KeyCombine.Ctrl && copyKeyPress)
                    {
                        currentKeyFocusAsItemsRootControl.OnCopy();
                    }

                    if (CurrentKeyCombine == KeyCombine.Ctrl && undoKeyPress)
                    {
                        currentKeyFocusAsItemsRootControl.OnUndo();
                    }

                    // Ctrl+Z undoes and Ctrl+Shift+Z redoes; the exact match keeps one press from
                    // triggering both.
                    if (CurrentKeyCombine == KeyCombine.Ctrl_Shift && undoKeyPress)
                    {
                        currentKeyFocusAsItemsRootControl.OnRedo();
                    }
                }
            }
        }

        // Paste goes to UIItemsRootControl.CopiedFocus, not the current focus, and runs even with
        // a confirm or prompt window open or with no focus.
        if (CurrentKeyCombine == KeyCombine.Ctrl && pasteKeyPress && ClipboardHelper.IsCopied)
        {
            currentKeyFocusAsItemsRootControl = UIItemsRootControl.CopiedFocus;

            if (currentKeyFocusAsItemsRootControl != null)
            {
                currentKeyFocusAsItemsRootControl.OnPaste();
            }
        }

        // A unit fires when its modifiers equal CurrentKeyCombine and its key is in the chosen
        // phase; KeyOption.None never fires, and several units may fire in one frame.
        foreach (Shortcut iterShortcut in _Shortcuts)
        {
            foreach (Shortcut.Unit unit in iterShortcut.units)
            {
                if (unit.combineOption != CurrentKeyCombine)
                {
                    continue;
                }

                bool checkKey = false;

                switch (unit.keyOption)
                {
                    case KeyOption.None:
                        break;
                    case KeyOption.Down:
                        checkKey = Input.GetKeyDown(unit.key);
                        break;
                    case KeyOption.Press:
                        checkKey = Input.GetKey(unit.key);
                        break;
                    case KeyOption.Up:
                        checkKey = Input.GetKeyUp(unit.key);
                        break;
                    default:
                        // An unknown key option logs an error naming the shortcut and key, and the
                        // unit does not run.
                        Debug.LogError("미구현되었습니다. " + iterShortcut.shortcutName + ":" + unit.key);
                        break;
                }

                if (checkKey)
                {
                    unit.Run();
                }
            }
        }
    }

    protected void OnKeyDownEscape()
    {
        // Escape is left to a selected text input.
        if (UICamera.selectedObject != null && UICamera.selectedObject.GetComponent<UIInput>() != null)
        {
            return;
        }

        var cancelButton = Window.FocusedCancelButton;

        if (cancelButton != null)
        {
            if (cancelButton.window.IsOpened)
            {
                if (cancelButton.onClick != null)
                {
                    cancelButton.onClick();
                }
            }
            else
            {
                // When the focused cancel button's window is closed, the method calls itself and
                // reads Window.FocusedCancelButton again.
                OnKeyDownEscape();
            }
        }
    }

    protected void OnKeyDownReturn()
    {
        Event e = Event.current;

        // Shift+Return in a multiline editor returns early and leaves the key to the editor.
        if (UITextEditor.FocusedTextEditor != null && UITextEditor.FocusedTextEditor.multiline)
        {
            if (e != null && e.shift)
            {
                Debug.Log("MULTI LINE");
                return;
            }
        }

        if (UICamera.selectedObject != null && UICamera.selectedObject.GetComponent<UIInput>() != null)
        {
            return;
        }

        // focuserStop suspends key focus, sending Return to the OK button branch instead.
        UIControlBase currentKeyFocus = ItemsRootFocuser.focuserStop ? null : ItemsRootFocuser.keyFocused.Current;

        if (currentKeyFocus != null)
        {
            // Consumes the event so other OnGUI handlers this frame do not act on it.
            e.Use();
            if (currentKeyFocus is UIItemsRootControl)
            {
                UIItemsRootControl rootControl = (UIItemsRootControl)currentKeyFocus;
                UIItemBase picked = rootControl == null ? null : rootControl.PickedItem;

                // Return acts like a double click: the picked item is picked again as Selected1,
                // scrolled into view and its onDoubleClick runs; items without that handler ignore
                // Return.
                if (currentKeyFocus != null && picked != null && picked.onDoubleClick != null)
                {
                    Debug.Log("3. Return key Down ");
                    rootControl.Pick(picked, SelectedState.Selected1, true);
                    rootControl.AutoScroll();
                    picked.onDoubleClick();
                }
            }
            else if (currentKeyFocus is UIInput)
            {
                ((UIInput)currentKeyFocus).selected = true;
            }
            else
            {
                // DontRequireReceiver lets controls without an OnClick method ignore Return
                // without an error.
                currentKeyFocus.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                Debug.Log("4. Return key Down ");
            }
        }
        else
        {
            var okButton = Window.FocusedOkButton;

            if (okButton != null)
            {
                // Only an enabled OK button in an open window with a handler is clicked; otherwise
                // the method calls itself and reads Window.FocusedOkButton again.
                if (okButton.window.IsOpened && okButton.onClick != null && okButton.IsEnabled)
                {
                    Debug.Log("1. Return key Down ");
                    okButton.onClick();
                }
                else
                {
                    Debug.Log("2. Return key Down ");
                    OnKeyDownReturn();
                }
            }
        }
    }

    #region UI
    protected virtual void OnAwakeData()
    {
        int level = QualitySettings.GetQualityLevel();
        Debug.Log("Before Quality Level : " + level);
        // Quality level 0 is raised to 1; any other level is kept.
        if (level == 0)
        {
            QualitySettings.SetQualityLevel(1);
            level = QualitySettings.GetQualityLevel();
        }
        Debug.Log("After Quality Level : " + level);

        string lang = Configuration.GetValue("Language");
        // A stored ISO 639-1 code is converted to a system language name; with no setting, the
        // system language's enum name is used.
        string actualLang = string.IsNullOrEmpty(lang) ?
            Application.systemLanguage.ToString() :
            Localization.ConvertIso639_1ToSystemLanguage(lang);

        Debug.Log(actualLang);

        // Set before ChangeLanguage is called, so the handler is in place for the first language
        // switch and requests its strings into the font.
        SingletonBase<Localization>.Instance.onChangeLanguage = delegate(string changedLanguage)
        {
            foreach (string text in SingletonBase<Localization>.Instance.data)
            {
                uiFont.Request(text);
            }
        };

        SingletonBase<Localization>.Instance.ChangeLanguage(actualLang);
    }

    protected abstract void OnAwakeEvent();

    /// <summary>
    /// Keeps the progress window up for at least 0.1 seconds while UI loads.
    /// </summary>
    protected virtual IEnumerator OnLoadUIAsync()
    {
        progressWindow.titleText.text = "Loading UI...";
        progressWindow.Open();

        yield return new WaitForSeconds(0.1f);

        progressWindow.Close();
    }

    protected abstract void OnLoadUI();

    protected virtual void OnStartUI()
    {
        _ResetFileDialogPath();
    }

    /// <summary>
    /// Dialog callbacks only raise flags; the PlayerPrefs write and window close run here on the
    /// main thread, where Unity APIs are meant to be called.
    /// </summary>
    protected virtual void OnUpdateUI()
    {
        if (_doUpdateDialogPath)
        {
            _doUpdateDialogPath = false;
            PlayerPrefs.SetString("R+ScratchdialogPathKey", _fileDirectory);
        }

        if (_doCloseDim)
        {
            _doCloseDim = false;
            dimWindow.Close();
        }

        // Only Fail is logged; Success and Cancel just reset the state.
        if (_openLog != LogState.None)
        {
            switch (_openLog)
            {
                case LogState.Success:
                    break;
                case LogState.Fail:
                    Log(LogType.Error, "Failed to open file.");
                    break;
                case LogState.Cancel:
                    break;
            }

            _openLog = LogState.None;
        }

        if (_saveLog != LogState.None)
        {
            switch (_saveLog)
            {
                case LogState.Success:
                    break;
                case LogState.Fail:
                    Log(LogType.Error, "Failed to save file.");
                    break;
                case LogState.Cancel:
                    break;
            }

            _saveLog = LogState.None;
        }
    }

    protected sealed override void OnApplicationQuit()
    {
        base.OnApplicationQuit();

        if (!allowQuitting)
        {
            // CancelQuit stops this quit so the confirmation can decide; the confirmed path sets
            // allowQuitting and quits again.
            Application.CancelQuit();
            OnClickQuit();
        }
        else
        {
            // The HTTP service is stopped only when the quit goes ahead.
            ScratchHttp.stop();
            OnQuitUI();
        }
    }
    /// <summary>
    /// Stops the dialog thread, disposes the ProcessThread objects of the current process, then
    /// kills the process, so nothing queued after this call runs.
    /// </summary>
    protected virtual void OnQuitUI()
    {
        _KillWinformThread();

        ProcessThreadCollection currentThreads = System.Diagnostics.Process.GetCurrentProcess().Threads;
        foreach (ProcessThread thread in currentThreads)
        {
            thread.Dispose();
        }

       System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    /// <summary>
    /// Default finishes at once; an override runs first in the quit sequence.
    /// </summary>
    protected virtual IEnumerator _DisconnectAsync()
    {
        yield break;
    }

    protected virtual void OnClickQuit()
    {
        confirmWindow.textViewer.Text = string.Format("Quit {0} ?", applicationName);
        confirmWindow.onCancel = null;
        // PlayerPrefs is saved before the sequence because OnQuitUI kills the process. Steps are
        // queued as disconnect, 0.1 s, OnQuitUI, 0.1 s, Application.Quit.
        confirmWindow.onOK = delegate()
        {
            allowQuitting = true;
            PlayerPrefs.Save();

            new CoroutineRunner(this)
                .Add(_DisconnectAsync())
                .AddDelay(0.1f)
                .Add(OnQuitUI)
                .AddDelay(0.1f)
                .Add(Application.Quit)
                .RunCoroutine();
        };

        confirmWindow.Open();
    }

    /// <summary>
    /// Shows the progress window and loads the level after a 0.5 second delay.
    /// </summary>
    public virtual void LoadLevelAsync(int level)
    {
        progressWindow.titleText.text = "Loading UI...";
        progressWindow.Open();
        new CoroutineRunner(this)
            .AddDelay(0.5f)
            .AddLoadLevel(level)
            .RunCoroutine();
    }

    public virtual void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    public static void RescaleSquare(UISprite sprite, float height)
    {
        // Width over height of the outer UV, with zero height replaced by 0.0001 to avoid dividing
        // by zero.
        float rate = sprite.outerUV.width / (sprite.outerUV.height > 0f ? sprite.outerUV.height : 0.0001f);

        // The longer side gets the given size: UV 0.5 by 0.25 gives rate 2 and scale (height,
        // height/2); 0.25 by 0.5 gives rate 0.5 and scale (height/2, height). Z is kept.
        if (rate <= 1f)
        {
            sprite.cachedTransform.localScale = new Vector3(height * rate, height, sprite.cachedTransform.localScale.z);
        }
        else
        {
            sprite.cachedTransform.localScale = new Vector3(height, height / rate, sprite.cachedTransform.localScale.z);
        }
    }

    /// <summary>
    /// Returns the top of the key focus stack, removing disabled or closed controls on the way.
    /// With focuserStop it returns null without pruning; if RemoveCurrent returns false, the loop
    /// stops and that disabled or closed control is returned.
    /// </summary>
    public static UIControlBase FindCurrentKeyFocus()
    {
        DontOverlapStack<UIControlBase> focusStack = ItemsRootFocuser.keyFocused;
        UIControlBase current;

        while (true)
        {
            current = ItemsRootFocuser.focuserStop ? null : focusStack.Current;

            if (current != null)
            {
                if (current.enabled == false || current.IsOpened == false)
                {
                    if (focusStack.RemoveCurrent() == false)
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
            else
            {
                break;
            }
        }

        return current;
    }

    /// <summary>
    /// Checks at most once a day: a stored time parsed as 23 hours ago gives Days 0 and returns; 25
    /// hours gives Days 1 and checks. A missing or unparsable time always checks.
    /// </summary>
    protected void AutoCheckForUpdates()
	{
		string time = Configuration.GetValue ("LastUpdateCheckTime");
		DateTime lastCheckTime;
		DateTime currentTime = DateTime.Now;
		bool result = DateTime.TryParse (time, out lastCheckTime);
		if (result == true) {
			TimeSpan duration = currentTime - lastCheckTime;
			if (duration.Days < 1) {
				return;
			}
		}
		
		SingletonBase<UpdateCheck>.Instance.CheckUpdate();
		// Saved with DateTime.ToString, the format DateTime.TryParse reads back above under the
		// same culture.
		Configuration.SetValue("LastUpdateCheckTime", currentTime.ToString());

		if(SingletonBase<UpdateCheck>.Instance.UpdateState == UpdateCheck.UpdateCondition.UpdateAvailable) {
			confirmWindow.textViewer.Text = string.Format("A newer version of {0} is available. Would you like to update?", applicationName);
			confirmWindow.onOK = null;
			confirmWindow.onOK += ()=>{
				if(!Application.isEditor) {
					SingletonBase<UpdateCheck>.Instance.ExecuteUpdate();
				} else {
					Debug.Log("Start Update");
				}
			};
			confirmWindow.onCancel = null;
			// An open window keeps its place; its label is localized again to show the new text.
			if(!confirmWindow.IsOpened) {
				confirmWindow.Open();
			} else {
				confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();
			}
		}
	}

	/// <summary>
	/// Manual check that always reports back: a confirm window for an available update, the message
	/// window otherwise.
	/// </summary>
	protected void CheckForUpdates()
	{
		SingletonBase<UpdateCheck>.Instance.CheckUpdate();

		string message = string.Empty;
		
		switch (SingletonBase<UpdateCheck>.Instance.UpdateState) {
			case UpdateCheck.UpdateCondition.UpdateAvailable:
				message = SingletonBase<Localization>.Instance.Get("A newer version of R+ Scratch is available. Would you like to update?");
				confirmWindow.textViewer.Text = message;
				confirmWindow.onOK = null;
				confirmWindow.onOK += ()=>{
					if(!Application.isEditor) {
						SingletonBase<UpdateCheck>.Instance.ExecuteUpdate();
					} else {
						Debug.Log("Start Update");
					}
				};
				if(!confirmWindow.IsOpened) {
					confirmWindow.Open();
				}
				return;
			case UpdateCheck.UpdateCondition.NoUpdate:
				message = SingletonBase<Localization>.Instance.Get("You already have the latest version.");
				break;
			// A missing updater and any other state show the same failure text.
			case UpdateCheck.UpdateCondition.NotExistUpdator:
				message = SingletonBase<Localization>.Instance.Get("Failed to check for updates.");
				break;
			default:
				message = SingletonBase<Localization>.Instance.Get("Failed to check for updates.");
				break;
		}

		messageWindow.titleText.text = "Message";
		messageWindow.textViewer.Text = message;
		messageWindow.Open();
	}

    /// <summary>
    /// Created by _InitializeDialogThread, which _OpenWinform needs to have run first.
    /// </summary>
    private WinformThread _winformThread;
    private bool _doUpdateDialogPath;
    private bool _doCloseDim;
    /// <summary>
    /// Each dialog callback sets one of these three flags; _CheckAndAsyncAction waits for them and
    /// clears them.
    /// </summary>
    private bool _doStartAsyncMethod;
    private bool _doCancelAsyncMethod;
    private bool _doFailAsyncMethod;

    protected bool _directlyLoading = false;

    /// <summary>
    /// Registers three dialog tasks per pair, under its open, open-scratch and save keys, then
    /// starts the thread. Every pair needs at least one extension, since the save dialog uses only
    /// the first.
    /// </summary>
    protected void _InitializeDialogThread(params WinformThread.KeyExtensionPair[] keps)
    {
        _winformThread = new WinformThread();

        foreach (WinformThread.KeyExtensionPair iterKep in keps)
        {
            string[] extensions = iterKep.extensions;

            _winformThread.taskList.Add
            (
                iterKep.openKey,
                new WinformThread.Task()
                {
                    onOpenDialog = () =>
                    {
                        // Success, cancel and fail callbacks only set fields and flags, which the
                        // main thread reads later.
                        DialogHelper.OpenOpenFileDialog
                        (
                            ref _fileDirectory,
                            ref _fileName,
                            ref _selectedExtension,
                            (filePath) =>
                            {
                                _fileFullPath = filePath;
                                _doStartAsyncMethod = true;
                                _openLog = LogState.Success;
                            },
                            (filePath) =>
                            {
                                _doCancelAsyncMethod = true;
                                _openLog = LogState.Cancel;
                            },
                            () =>
                            {
                                _doFailAsyncMethod = true;
                                _openLog = LogState.Fail;
                            },
                            extensions
                        );

                        // Set after the dialog call returns, so OnUpdateUI closes the dim window
                        // and stores the directory on a later frame.
                        _doCloseDim = true;
                        _doUpdateDialogPath = true;
                    }
                }
            );

            _winformThread.taskList.Add
            (
                iterKep.openScratchKey,
                new WinformThread.Task()
                {
                    onOpenDialog = () =>
                    {
                        // Same as the open task, but the directory and result go through
                        // _openScratchPath, leaving _fileDirectory and _fileFullPath unchanged.
                        DialogHelper.OpenOpenFileDialog
                        (
                            ref _openScratchPath,
                            ref _fileName,
                            ref _selectedExtension,
                            (filePath) =>
                            {
                                _openScratchPath = filePath;
                                _doStartAsyncMethod = true;
                                _openLog = LogState.Success;
                            },
                            (filePath) =>
                            {
                                _doCancelAsyncMethod = true;
                                _openLog = LogState.Cancel;
                            },
                            () =>
                            {
                                _doFailAsyncMethod = true;
                                _openLog = LogState.Fail;
                            },
                            extensions
                        );

                        _doCloseDim = true;
                        _doUpdateDialogPath = true;
                    }
                }
            );

            _winformThread.taskList.Add
            (
                iterKep.saveKey,
                new WinformThread.Task()
                {
                    onOpenDialog = () =>
                    {
                        // Results go to _saveLog, and only the first extension is offered.
                        DialogHelper.OpenSaveFileDialog
                        (
                            ref _fileDirectory,
                            ref _fileName,
                            ref _selectedExtension,
                            (filePath) =>
                            {
                                _fileFullPath = filePath;
                                _doStartAsyncMethod = true;
                                _saveLog = LogState.Success;
                            },
                            (filePath) =>
                            {
                                _doCancelAsyncMethod = true;
                                _saveLog = LogState.Cancel;
                            },
                            () =>
                            {
                                _doFailAsyncMethod = true;
                                _saveLog = LogState.Fail;
                            },
                            new string[] { extensions[0] }
                        );

                        _doCloseDim = true;
                        _doUpdateDialogPath = true;
                    }
                }
            );
        }

        _winformThread.StartDialogThread();
    }

    protected void _KillWinformThread()
    {
        if (_winformThread != null)
        {
            _winformThread.Kill();
            _winformThread = null;
        }
    }

    /// <summary>
    /// Dims the screen, shows the dialog for the key and waits for its result without blocking the
    /// frame; the key must be one registered by _InitializeDialogThread.
    /// </summary>
    protected void _OpenWinform(string key, System.Action okAction, System.Action cancelAction)
    {
        dimWindow.Open();

        _winformThread.taskList[key].OpenDialog();

        StartCoroutine(_CheckAndAsyncAction(okAction, cancelAction));
    }

    private IEnumerator _CheckAndAsyncAction(System.Action okAction, System.Action cancelAction)
    {
        // Polls once a frame until a dialog callback raises a flag.
        while (!_doStartAsyncMethod && !_doCancelAsyncMethod && !_doFailAsyncMethod)
        {
            yield return null;
        }

        if (_doStartAsyncMethod)
        {
            _doStartAsyncMethod = false;

            if (okAction != null)
            {
                okAction();
            }
        }

        if (_doCancelAsyncMethod)
        {
            _doCancelAsyncMethod = false;

            if (cancelAction != null)
            {
                cancelAction();
            }
        }

        // A fail runs neither action; OnUpdateUI reports it through _openLog or _saveLog.
        if (_doFailAsyncMethod)
        {
            _doFailAsyncMethod = false;
        }
    }

    private void _ResetFileDialogPath()
    {
        // An empty directory falls back to the one stored by OnUpdateUI after the last dialog.
        if (string.IsNullOrEmpty(_fileDirectory))
        {
            _fileDirectory = PlayerPrefs.GetString("R+ScratchdialogPathKey");
        }
    }
    #endregion
    #region LOG

    public enum LogType
    {
        Notice,
        Error,
    }

    private const string _noticeTag = "Notice";
    private static readonly Color32 _noticeLogColor = new Color32(0, 255, 55, 255);

    private const string _errorTag = "Error";
    private static readonly Color32 _errorLogColor = new Color32(255, 55, 0, 255);

    public static void Log(LogType type, string message)
    {
        // With a logger, messages go to it; without one, each becomes a one-second toast. Both
        // paths play the Notice sound for Notice and the Warning sound for Error.
        UILogger3 logger = SingletonBase<GUIMainBase>.Instance.logger;

        if (logger == null)
        {
            switch (type)
            {
                case LogType.Notice:
                    UIToastWindow.MakeToast(_noticeLogColor, _noticeTag, message, 1f); 
                    UIAudioManager.PlaySound(UIAudioManager.SoundType.Notice);
                    break;
                case LogType.Error:
                    UIToastWindow.MakeToast(_errorLogColor, _errorTag, message, 1f);              
                    UIAudioManager.PlaySound(UIAudioManager.SoundType.Warning);
                    break;
            }
        }
        else
        {
            switch (type)
            {
                case LogType.Notice:
                    logger.Log(_noticeLogColor, _noticeTag, message);
                    UIAudioManager.PlaySound(UIAudioManager.SoundType.Notice);
                    break;
                case LogType.Error:
                    logger.Log(_errorLogColor, _errorTag, message);
                    UIAudioManager.PlaySound(UIAudioManager.SoundType.Warning);
                    break;
            }
        }
    }

    /// <summary>
    /// Empties the logger's list only; toasts already shown are not touched.
    /// </summary>
    public static void ClearLog()
    {
        UILogger3 logger = SingletonBase<GUIMainBase>.Instance.logger;

        if (logger != null)
        {
            logger.list.Clear();
        }
    }
    #endregion
}
