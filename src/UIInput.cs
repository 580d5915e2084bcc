/*
 * Implements a text entry field on top of a state button. The edited string lives in _text. The
 * selection is held by mSelectionStart as the anchor and mSelectionEnd as the caret end. The
 * static current allows only one field to be active at a time. Selecting the field loads
 * defaultText and selects all of it. Typed characters arrive through OnInput, while editing and
 * navigation keys arrive through OnGUI and ProcessEvent. Most edits end in _UpdateLabel, which
 * truncates to maxChars, overlays the IME composition, masks passwords and redraws the label,
 * caret and highlight. Deselecting commits or cancels the edit and notifies onSubmit or onCancel
 * and eventReceiver. The label sits under root inside a hard-clipped panel, and
 * RepositeCaretAndHighlight slides root so the caret stays within the clip width.
 */
using System;
using UnityEngine;
using System.Text;

public class UIInput : UIStateButton
{
    /// <summary>
    /// Margin subtracted from the background's scale to give ClipWidth and ClipHeight, which set
    /// where Reposite places the label and when RepositeCaretAndHighlight starts scrolling.
    /// </summary>
    public float labelOffset = 3f;
    public enum KeyboardType
    {
        Default,
        ASCIICapable,
        NumbersAndPunctuation,
        URL,
        NumberPad,
        PhonePad,
        NamePhonePad,
        EmailAddress,
    }
    
    /// <summary>
    /// The one field being edited. The selected getter compares against it, so pointing it at
    /// another field makes this one report unselected.
    /// </summary>
    public static UIInput current;
    /// <summary>
    /// Panel whose clip rectangle Reposite sets to the background's position and scale, so text
    /// slid outside the field is cut off.
    /// </summary>
    public UIPanel panel;
    /// <summary>
    /// Parent moved along x by RepositeCaretAndHighlight to scroll long text; Reposite and
    /// deselection reset it to zero.
    /// </summary>
    public Transform root;
    /// <summary>
    /// Length limit applied to _text in _UpdateLabel; zero or a negative value means no limit.
    /// </summary>
    public int maxChars;
    /// <summary>
    /// Called for each typed character with the current text. Its return value replaces the
    /// character, and '\0' drops it.
    /// </summary>
    public Validator validator;
    public KeyboardType type;
    public bool isPassword;
    public bool useLabelTextAtStart;
    /// <summary>
    /// Receives a SendMessage of functionName with the final text on deselection; when unset it is
    /// set to this field's own GameObject.
    /// </summary>
    public GameObject eventReceiver;
    public string functionName = string.Empty;
    
    /// <summary>
    /// The edited value. While selected it can differ from the label, which may show asterisks or
    /// an uncommitted IME composition.
    /// </summary>
    protected string _text = string.Empty;    
    /// <summary>
    /// Value copied into _text on select and restored on cancel; a commit overwrites it with the
    /// submitted text.
    /// </summary>
    protected String _defaultText = String.Empty;
    /// <summary>
    /// Label pivot captured in _Initialize and put back by _RestoreLabel.
    /// </summary>
    protected UIWidget.Pivot _pivot = UIWidget.Pivot.Left;
    /// <summary>
    /// True until _Initialize has run. Entry points check it so the label is looked up before first
    /// use.
    /// </summary>
    protected bool _doInit = true;
    /// <summary>
    /// Label x position saved in OnSelect(true) so _RestoreLabel can return the label there.
    /// </summary>
    protected float _position;
    /// <summary>
    /// Composition string from the previous update, used to spot the frame in which the composition
    /// ends.
    /// </summary>
    protected string _lastIME = String.Empty;
    /// <summary>
    /// The anchor end. Arrow keys move mSelectionEnd, either end may be the larger one, and equal
    /// values mean a plain caret with nothing highlighted.
    /// </summary>
    protected int mSelectionStart;
    protected int mSelectionEnd;
    protected UITexture mHighlight;
    protected UITexture mCaret;
    protected Texture2D mBlankTex;
    /// <summary>
    /// Set on select and cleared by Escape at deselection; it decides whether OnSelect(false)
    /// commits or cancels.
    /// </summary>
    protected bool submitted;

    public string labelText
    {
        get 
        {
            return label.text;
        }
        set 
        {
            label.text = value;
        }
    }
        
    public string text
    {
        get 
        {
            if (_doInit) _Initialize();            
            return _text;
        }
        set
        {
            if (_doInit) _Initialize();

            // Null or empty input falls back to the default text rather than blanking the field.
            if (String.IsNullOrEmpty(value))
            {
                value = _defaultText;
            }

            label.supportEncoding = false;
            labelText = value;        
            _text = value;
            mSelectionStart = 0;
            // The whole new text becomes selected, so the next typed character replaces it.
            mSelectionEnd = labelText.Length;
            
            if (this.selected)
            {
                // The composition is placed with local copies, so the stored selection does not move.
                int starti = mSelectionStart, endi = mSelectionEnd;
                string ime = Input.compositionString;
                if (ime.Length > 0)
                {
                    labelText = _Insert(labelText, ime, ref starti, ref endi);
                }                
                ShowCaret(labelText);
                ShowHighlight(labelText);
                RepositeCaretAndHighlight(labelText, starti, endi);
            }
            else
            {                
                // Unselected: the widgets are still placed for the new text but then hidden.
                RepositeCaretAndHighlight(labelText, mSelectionStart, mSelectionEnd);
                HideCaret();
                HideHighlight();
            }
            
            // The last typed password character is revealed only while editing.
            label.showLastPasswordChar = selected;
        }
    }
    
    public bool selected
    {
        get 
        { 
            return (current == this); 
        }
        // Setting false clears UICamera.selectedObject and current only if they still refer to
        // this field, so another field's focus is untouched; the setter itself does not run
        // OnSelect.
        set
        {
            // remove default selected object
            if (!value && UICamera.selectedObject == this.gameObject)
            {
                UICamera.selectedObject = null;
            }
            // select me
            else if (value)
            {
                UICamera.selectedObject = this.gameObject;
            }

            // clear current UIInput
            if (!value && current == this) 
            {
                current = null;
            }
            // set current UIInput
            else if (value)
            {
                current = this;
            }
        }
    }

    /// <summary>
    /// Shown in the label when a commit leaves it empty.
    /// </summary>
    public string emptyText { get; set; }
    public string defaultText
    { 
        get
        {
            return _defaultText;
        }
    
        set 
        {
            // The label is replaced only while it still shows the old default; a label showing
            // other text keeps it.
            if (this.labelText == _defaultText)
            {
                this.labelText = value;
            }

            _defaultText = value;
        }
    }

    /// <summary>
    /// A validator receives the current text and the proposed character and returns the character
    /// to insert, or '\0' to reject it.
    /// </summary>
    public delegate char Validator(string currentText, char nextChar);
    public delegate void OnSubmit(string inputString);
    /// <summary>
    /// Called at the end of each redraw with the displayed label text, which may be masked or
    /// include the composition.
    /// </summary>
    public Action<String> onChange;
    /// <summary>
    /// onSubmit receives the committed text; onCancel receives the edited text just before it is
    /// reverted to the default.
    /// </summary>
    public OnSubmit onSubmit;
    public OnSubmit onCancel;
    
    #region UIBehaviour

    protected override void OnEnable()
    {
        base.OnEnable();

        // A field enabled while UICamera reports it highlighted goes straight into edit mode.
        if (UICamera.IsHighlighted(gameObject))
        {
            OnSelect(true);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Edit mode is left first. The caret and highlight objects are then destroyed, and
        // ShowCaret and ShowHighlight create new ones on the next select.
        if (UICamera.IsHighlighted(gameObject))
        {
            OnSelect(false);
        }

        if (mCaret != null)
        {
            Destroy(mCaret.gameObject);
            mCaret = null;
        }

        if (mHighlight != null)
        {
            Destroy(mHighlight.gameObject);
            mHighlight = null;
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        // Sets the clip area and label placement at wake-up. This reads label, background, panel
        // and root, so they must already be assigned.
        this.Reposite();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }
        
    protected override void OnUpdate() 
    {
        base.OnUpdate();

        string ime = Input.compositionString;
                
        // Keeps UICamera's selected object on this field for as long as it is the current one.
        if (this.selected && UICamera.selectedObject != this.gameObject)
        {
            UICamera.selectedObject = this.gameObject;
        }
        
        // When only the composition changed this frame and nothing was typed, the label is redrawn
        // so the composition shows inline.
        if (this.selected && !String.IsNullOrEmpty(ime) && String.IsNullOrEmpty(Input.inputString))
        {
            this._UpdateLabel();
        }
        
        // The composition has just become empty. A lone backspace adds nothing in OnInput because
        // code 8 is skipped, but it reaches _UpdateLabel, which redraws without the composition;
        // on iPhone and Android, or when unselected, OnInput returns first.
        if (this._lastIME != ime && ime.Length == 0)
        {
            this.OnInput("\b");
        }
        
        this._lastIME = ime;
    }
    protected override void OnLateUpdate()
    {
        base.OnLateUpdate();
    }

    protected override void OnPress(bool pressed)
    {
        base.OnPress(pressed);
        if (pressed)
        {
            // Only when the caret is visible on the active field is the touch converted to world
            // space, and the result is only logged.
            var upOn = mCaret != null && mCaret.enabled && selected;
            if (upOn)
            {
                var camera = UICamera.current.cachedCamera;
                var touch = UICamera.lastTouchPosition;
                var p = (Vector2)camera.ScreenToWorldPoint(touch);
                Debug.Log(touch + ":" + p);
            }
        }
    }
    #endregion
    
    #region By Event
    
    /// <summary>
    /// Selecting copies defaultText into _text and selects all of it. Deselecting commits or
    /// cancels: submitted is set on select, so losing focus commits unless Escape is down this
    /// frame.
    /// </summary>
    protected void OnSelect(bool isSelected)
    {
        Debug.Log("OnSelect " + isSelected);
        
        // Initialization runs before the null check so that a label found among the children
        // counts.
        if (_doInit) _Initialize();        
        if (label == null || !enabled || !NGUITools.GetActive(gameObject)) return;
        
        if (isSelected)
        {
            _position = this.label.cachedTransform.localPosition.x;
            _lastIME = String.Empty;
            current = this;

            // Set up front so any later deselection commits unless Escape clears it.
            submitted = true;
            // Editing always starts from defaultText, not from whatever the label currently shows.
            _text = defaultText;
                        
            if (isPassword)
                label.password = true;
            
            // Except on iPhone and Android, IME composition is switched on. Its cursor is placed
            // at the label's pivot offset raised by the label's relative height, converted through
            // world space to screen coordinates.
            if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
            {
                    Input.imeCompositionMode = IMECompositionMode.On;                    
                    
                    var trans = label.cachedTransform;
                    Vector3 o = label.pivotOffset;
                    o.y += label.relativeSize.y;
                    o = trans.TransformPoint(o);
                    Input.compositionCursorPos =  UICamera.currentCamera.WorldToScreenPoint(o);
            }
            
            // All of the text starts selected, so the first keystroke replaces it.
            mSelectionStart = 0;
            mSelectionEnd = _text.Length;
            
            _UpdateLabel();
        }
        else
        {
            // Escape held down in this frame turns the deselection into a cancel.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                submitted = false;
            }
            
            this.label.showLastPasswordChar = false;
            Input.imeCompositionMode = IMECompositionMode.Auto;
            
            _RestoreLabel();
            
            if (this.eventReceiver == null)
            {
                this.eventReceiver = this.gameObject;
            }
            
            
            if (submitted)
            {
                submitted = false;
                // A committed empty label shows emptyText, and _text then takes that text too.
                if (String.IsNullOrEmpty(this.labelText))
                {
                    this.labelText = this.emptyText;
                }
                else if (isPassword)
                {
                    // The label shows asterisks while selected; the typed password is in _text.
                    this.labelText = this._text;
                }
                
                // The committed value becomes the new default, so the next select starts from it
                // and a later cancel returns to it.
                this._text = this.labelText;
                this.defaultText = this._text;

                if (this.onSubmit != null)
                {
                    this.onSubmit(this._text);
                }
            }
            else 
            {
                // onCancel sees the abandoned edit; label and _text are then reverted to the
                // default.
                if (this.onCancel != null)
                {
                    this.onCancel(this._text);
                }
                
                this.labelText = this.defaultText;
                this._text = this.defaultText;
            }
            
            if (this.eventReceiver != null)
            {
                // DontRequireReceiver means a receiver without a matching method is not an error.
                this.eventReceiver.SendMessage(this.functionName, this._text, SendMessageOptions.DontRequireReceiver);
            }

            // The selection collapses to 0 and the scroll offset in root is reset before the
            // widgets are placed and hidden.
            this.mSelectionStart = 0;
            this.mSelectionEnd = 0;

            this.root.localPosition = Vector3.zero;
            this.RepositeCaretAndHighlight(this.labelText, this.mSelectionStart, this.mSelectionEnd);
            this.HideCaret();
            this.HideHighlight();

            current = null;
        }
    }
    
    protected virtual void OnInput(string input)
    {
        if (_doInit) _Initialize();
        
        // Characters are ignored unless this field is current, enabled and active.
        if (!selected || !enabled || !NGUITools.GetActive(gameObject))
        {
            return;
        }
        
        // android player is crash
        if (Application.platform == RuntimePlatform.Android)
        {
            return;
        }
        
        // iphone player is crash
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return;
        }
        
        if (UICamera.selectedObject != this.gameObject)
        {
            UICamera.selectedObject = this.gameObject;
        }
        
        // Backspace (code 8) adds nothing here; deleting is done by DoBackspace through
        // ProcessEvent.
        for (int i = 0, imax = input.Length; i < imax; ++i)
        {
            char c = input[i];
            
            if (c == 8) // backspace
            {
                continue;
            }

            if (c == '\r' || c == '\n') // return
            {
                // Return or newline ends the whole call unless the label is multi-line and a
                // Control key is held. Later characters in the same input are then dropped, and
                // the label is not redrawn.
                if (!this.label.multiLine || !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl))
                {
                    return;
                }
                
                if (validator != null)
                {
                    c = validator(_text, c);
                }
                
                // Validation failure
                if (c == '\0') continue;
                
                // A line break itself is never inserted, only a different character substituted by
                // the validator; OnInputChanged is sent either way.
                if (c != '\n' && c != '\r')
                {
                    _text = _Insert(_text, c.ToString(), ref mSelectionStart, ref mSelectionEnd);
                }
                
                SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
            }
            else if (c >= ' ')
            {
                if (validator != null)
                {
                    c = validator(_text, c);
                }
                
                // Validation failure
                if (c == '\0') continue;
                
                _text = _Insert(_text, c.ToString(), ref mSelectionStart, ref mSelectionEnd);
                
                SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
            }
        }
        
        // this text
        _UpdateLabel();
    }
    
    #endregion    
    
    #region Internal
    
    protected void _Initialize()
    {
        if (_doInit)
        {
            // Cleared first, so initialization runs only once even when no label is found.
            _doInit = false;
            
            if (label == null)
                label = GetComponentInChildren<UILabel>();
            
            if (label != null)
            {
                if (useLabelTextAtStart)
                {
                    // The label's starting text seeds both the default and the edited value.
                    this._defaultText = labelText;
                    this._text = labelText;    
                }
                
                label.supportEncoding = false;
                _pivot = label.pivot;
            }
            else 
            {
                // Without a label the component disables itself, and OnSelect and OnInput then
                // return early.
                enabled = false;
            }
        }
    }
    
    protected string _FitText(string processed)
    {
        this.label.supportEncoding = false;

        // Line width and height are divided by the label's scale to convert them into the font's
        // own units. Multi-line text is wrapped to that box, and single-line text is replaced by
        // what GetEndOfLineThatFits returns; unchanged single-line text instead restores pivot and
        // position.
        if (!this.label.shrinkToFit) 
        {                    
            Vector3 scale = this.label.cachedTransform.localScale;
            if (label.multiLine)
            {                
                this.label.font.WrapText(processed, out processed, label.lineWidth / scale.x, label.lineHeight / scale.y, 0, false, UIFont.SymbolStyle.None);
            }
            else
            {
                var lo = label.font.GetEndOfLineThatFits(processed, label.lineWidth / scale.x, false, UIFont.SymbolStyle.None);
                Debug.Log(lo);
                if (lo != processed)
                {
                    processed = lo;
                }
                else
                {
                    // Don't let the UI auto-shrink the pivot
                    _RestoreLabel();
                }                
            } 
        }        
        
        return processed;
    }
    
    protected void _UpdateLabel()
    {
        if (_doInit) _Initialize();
                
        // Truncation also clamps both selection ends. Example: maxChars 5 with "abcdefg" and the
        // caret at 7,7 gives "abcde" with the caret at 5,5.
        if (maxChars > 0 && _text.Length > maxChars) 
        {
            _text = _text.Substring(0, maxChars);
            
            if (mSelectionStart > maxChars)
            {
                 mSelectionStart = maxChars;
            }
            
            if (mSelectionEnd > maxChars)
            {
                 mSelectionEnd = maxChars;
            }
        }
        
        // Nothing is redrawn, and onChange is not called, when the label has no font.
        if (this.label.font != null)
        {            
            string composition = Input.compositionString;
            string processed;
            
            // composition
            int starti = this.mSelectionStart;
            int endi = this.mSelectionEnd;
                        
            
            // Password mode shows one asterisk per character of _text, and the composition is
            // inserted unmasked at the selection.
            if (isPassword && selected)
            {
                processed = "";
                for(int i = 0, max = _text.Length; i < max; ++i)
                {
                    processed += "*";
                }

                if (composition.Length > 0)
                {
                    processed = _Insert(processed, composition, ref starti, ref endi);
                }

                this.ShowCaret(processed);
                this.ShowHighlight(processed);
                this.RepositeCaretAndHighlight(processed, starti, endi);
            }
            else if (this.selected)
            {
                processed = this._text;
                if (composition.Length > 0)
                {
                    processed = _Insert(processed, composition, ref starti, ref endi);
                }

                this.ShowCaret(processed);
                this.ShowHighlight(processed);
                this.RepositeCaretAndHighlight(processed, starti, endi);
            }
            else
            {
                // Unselected: the plain text is shown, and the widgets are placed but hidden.
                processed = this._text;
                this.RepositeCaretAndHighlight(processed, starti, endi);
                this.HideCaret();
                this.HideHighlight();
            }

            // this label
            labelText = processed;
            label.showLastPasswordChar = selected;
            
            if (onChange != null) onChange(labelText);
        }
    }
    
    protected void _RestoreLabel()
    {
        if (label != null)
        {
            // Restores the pivot saved in _Initialize and the x saved in OnSelect(true).
            label.pivot = _pivot;
            Vector3 v = this.label.cachedTransform.localPosition;
            v.x = this._position;
            this.label.cachedTransform.localPosition = v;
        }
    }
    
    
    #endregion
    
    #region Clipped Pivot
        
    public void Reposite()
    {
        // Background and root are reset to the origin, so the clip rectangle is centred at zero
        // and sized by the background's scale.
        this.background.cachedTransform.localPosition = Vector3.zero;
        this.root.localPosition = Vector3.zero;
        
        var p = (Vector2)background.cachedTransform.localPosition;
        var s = (Vector2)this.background.cachedTransform.localScale;
        panel.clipRange = new Vector4(p.x, p.y, s.x, s.y);
        panel.clipping = UIDrawCall.Clipping.HardClip;
        
        // By pivot, the label goes to the left edge, the centre or the right edge of ClipWidth at
        // z = -1. Example: background width 200 and labelOffset 3 give ClipWidth 197, so a
        // left-pivot label sits at x = -98.5.
        switch (label.pivot)
        {    
        case UIWidget.Pivot.TopLeft:
        case UIWidget.Pivot.Left:
        case UIWidget.Pivot.BottomLeft:        
            this.label.cachedTransform.localPosition = new Vector3(this.ClipWidth * -0.5f, 0f, -1f);
            break;
        case UIWidget.Pivot.Top:
        case UIWidget.Pivot.Center:
        case UIWidget.Pivot.Bottom:
            this.label.cachedTransform.localPosition = new Vector3(0f, 0f, -1f);
            break;
        case UIWidget.Pivot.TopRight:
        case UIWidget.Pivot.Right:
        case UIWidget.Pivot.BottomRight:
            this.label.cachedTransform.localPosition = new Vector3(this.ClipWidth * 0.5f, 0f, -1f);
            break;
        }
    }
    
    public float ClipWidth
    {
        get
        {
            return this.background.cachedTransform.localScale.x - this.labelOffset;
        }
    }
    
    public float ClipHeight
    {
        get 
        { 
            return this.background.cachedTransform.localScale.y - this.labelOffset; 
        }
    }
    
    #endregion
    
    #region Highlight And Caret

    public void ShowCaret(string text)
    {
        if (!Application.isPlaying) return;
        
        this._InitializeBlankTexture();
        
        if (this.mCaret == null)
        {
            // Created under the label's parent with the shared white texture; later calls reuse
            // and re-enable it.
            this.mCaret = NGUITools.AddWidget<UITexture>(this.label.cachedTransform.parent.gameObject);
            this.mCaret.name = "Input Caret";
            this.mCaret.mainTexture = this.mBlankTex;
            this.mCaret.pivot = label.pivot;
        }
        else 
        {
            this.mCaret.pivot = label.pivot;
            this.mCaret.mainTexture = this.mBlankTex;
            this.mCaret.MarkAsChanged();
            this.mCaret.enabled = true;
        }

        // Tinted with the label's colour at alpha 0.9; the highlight uses 0.4.
        this.mCaret.color = new Color(label.color.r, label.color.g, label.color.b, 0.9f);
    }
    
    public void ShowHighlight(string text)
    {
        if (!Application.isPlaying) return;
        
        this._InitializeBlankTexture();
        
        if (this.mHighlight == null)
        {
            this.mHighlight = NGUITools.AddWidget<UITexture>(this.label.cachedTransform.parent.gameObject);
            this.mHighlight.name = "Input Highlight";
            this.mHighlight.mainTexture = this.mBlankTex;
            this.mHighlight.pivot = label.pivot;
        }
        else 
        {
            this.mHighlight.pivot = label.pivot;
            this.mHighlight.mainTexture = this.mBlankTex;
            this.mHighlight.MarkAsChanged();
            this.mHighlight.enabled = true;
        }

        this.mHighlight.color = new Color(label.color.r, label.color.g, label.color.b, 0.4f);
    }

    public void HideCaret()
    {
        if (this.mCaret == null) return;
        this.mCaret.enabled = false;
    }

    public void HideHighlight()
    {
        if (this.mHighlight == null) return;
        this.mHighlight.enabled = false;
    }
    
    /// <summary>
    /// The text left of, right of and inside the selection is measured with the label's font and
    /// multiplied by the label's y scale as the font size. These widths size the highlight and
    /// place both widgets for the label's pivot, which the widgets share.
    /// </summary>
    public void RepositeCaretAndHighlight(string text, int selectionStart, int selectionEnd)
    {
        // Does nothing until both widgets exist, that is until ShowCaret and ShowHighlight have
        // each run once.
        if (this.mCaret == null || this.mHighlight == null) return;

        Transform lt = this.label.cachedTransform;
        Transform ct = this.mCaret.cachedTransform;
        Transform ht = this.mHighlight.cachedTransform;

        // left
        string left = GetLeft(text, selectionStart, selectionEnd);
        float calclen1 = this.label.font.CalculatePrintedSize(left, this.label.supportEncoding, this.label.symbolStyle).x * lt.localScale.y;

        // right
        string right = GetRight(text, selectionStart, selectionEnd);
        float calclen2 = this.label.font.CalculatePrintedSize(right, this.label.supportEncoding, this.label.symbolStyle).x * lt.localScale.y;

        // highlight
        string highlight = GetHighlight(text, selectionStart, selectionEnd);
        // The highlight is scaled to the printed size of the selected text, so an empty selection
        // gives it zero width.
        Vector2 size = this.label.font.CalculatePrintedSize(highlight, this.label.supportEncoding, this.label.symbolStyle) * lt.localScale.y;
        ht.localScale = new Vector3(size.x, size.y, 1f);

        // caret
        ct.localScale = new Vector3(2f, lt.localScale.y, 1f);
        
        // With the shared pivot, a widget's position is its left edge, centre or right edge. In
        // each branch the caret goes to the highlight's end when end > start and to its start
        // otherwise, so it always marks selectionEnd.
        switch (this.label.pivot)
        {       
        case UIWidget.Pivot.Top:
        case UIWidget.Pivot.Center:
        case UIWidget.Pivot.Bottom:
            ht.localPosition = new Vector3(lt.localPosition.x + (calclen1 - calclen2) * 0.5f, ht.localPosition.y, lt.localPosition.z - 1f);
            if (selectionEnd > selectionStart)
            {
                ct.localPosition = new Vector3(ht.localPosition.x + ht.localScale.x * 0.5f, ht.localPosition.y, lt.localPosition.z - 1f);
            }
            else
            {
                ct.localPosition = new Vector3(ht.localPosition.x - ht.localScale.x * 0.5f, ht.localPosition.y, lt.localPosition.z - 1f);
            }
            break;
        case UIWidget.Pivot.TopLeft:
        case UIWidget.Pivot.Left:
        case UIWidget.Pivot.BottomLeft:
            ht.localPosition = new Vector3(lt.localPosition.x + calclen1, ht.localPosition.y, lt.localPosition.z - 1f);
            if (selectionEnd > selectionStart)
            {
                ct.localPosition = new Vector3(ht.localPosition.x + ht.localScale.x, ht.localPosition.y, lt.localPosition.z - 1f);
            }
            else
            {
                ct.localPosition = new Vector3(ht.localPosition.x, ht.localPosition.y, lt.localPosition.z - 1f);
            }
            break;
        case UIWidget.Pivot.TopRight:
        case UIWidget.Pivot.Right:
        case UIWidget.Pivot.BottomRight:
            ht.localPosition = new Vector3(lt.localPosition.x - calclen2, ht.localPosition.y, lt.localPosition.z - 1f);
            if (selectionEnd > selectionStart)
            {
                ct.localPosition = new Vector3(ht.localPosition.x, ht.localPosition.y, lt.localPosition.z - 1f);
            }
            else
            {
                ct.localPosition = new Vector3(ht.localPosition.x - ht.localScale.x, ht.localPosition.y, lt.localPosition.z - 1f);
            }
            break;
        }
        
        // Text that fits resets the scroll. Otherwise root shifts just enough to keep the caret
        // within ±ClipWidth/2. Example: ClipWidth 197 and caret at x 120 with root at 0 gives 120
        // > 98.5, so root moves to -21.5.
        if (calclen1 + calclen2 + size.x < this.ClipWidth)
        {
            this.root.localPosition = Vector3.zero;
        }
        else
        {
            float localx = ct.localPosition.x + this.root.localPosition.x;
            float widthx = ClipWidth * 0.5f; 
            if (localx > widthx)
            {
                float backx = widthx - localx;
                this.root.localPosition = new Vector3(this.root.localPosition.x + backx, 0f, 0f);
            }
            else if (localx < -widthx)
            {
                float backx = -widthx - localx;
                this.root.localPosition = new Vector3(this.root.localPosition.x + backx, 0f, 0f);
            }
        }
    }

    private void _InitializeBlankTexture()
    {
        if (this.mBlankTex == null)
        {
            // A 2x2 white texture made once and shared by caret and highlight; their colour comes
            // from the widget tint.
            var width = 2;
            var height = 2;
            this.mBlankTex = new Texture2D(width, height, TextureFormat.ARGB32, false);
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    this.mBlankTex.SetPixel(x, y, Color.white);
                }
            }
            this.mBlankTex.Apply();
        }
    }

    /// <summary>
    /// Releases the texture of the caret and highlight with the field.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (this.mBlankTex != null)
        {
            // The texture is created in code, so it is released explicitly.
            Destroy(this.mBlankTex);
        }
    }

    protected static string GetLeft(string text, int selectionStart, int selectionEnd)
    {
        // Order-independent split. Example: "hello" with start 4 and end 1 gives left "h", right
        // "o" and highlight "ell".
        int start = Mathf.Min(selectionStart, selectionEnd);
        return text.Substring(0, start);
    }
    
    protected static string GetRight(string text, int selectionStart, int selectionEnd)
    {
        int end = Mathf.Max(selectionStart, selectionEnd);
        return text.Substring(end);
    }
    
    protected static string GetHighlight(string text, int selectionStart, int selectionEnd)
    {
        if (selectionStart > selectionEnd)
        {
            return text.Substring(selectionEnd, selectionStart - selectionEnd);
        }
        else
        {
            return text.Substring(selectionStart, selectionEnd - selectionStart);
        }
    }
    
    public void Insert(string inserted)
    {
        _text = _Insert(_text, inserted, ref mSelectionStart, ref mSelectionEnd);
        _UpdateLabel();
    }
    
    protected static string _Insert(string text, string inserted, ref int selectionStart, ref int selectionEnd)
    {
        // Replaces the range between the two indices and collapses the selection to just after the
        // inserted text. Example: "hello" with (1,4) and "X" gives "hXo" with both ends at 2.
        string left = GetLeft(text, selectionStart, selectionEnd);    
        string right = GetRight(text, selectionStart, selectionEnd);
        
        if (selectionStart == selectionEnd)
        {
            selectionStart += inserted.Length;
        }
        else
        {
            int start = Mathf.Min(selectionStart, selectionEnd);
            selectionStart = start + inserted.Length;
        }
        selectionEnd = selectionStart;
                       
        return new StringBuilder().Append(left).Append(inserted).Append(right).ToString();
    }
    
    #endregion
    
    #region Key Event
    
    protected void OnGUI()
    {
        // Only raw KeyDown events reach ProcessEvent, and only while this field is current.
        if (selected && Event.current.rawType == EventType.KeyDown)
        {
            ProcessEvent(Event.current);
        }
    }
    
    protected bool ProcessEvent(Event ev)
    {
        if (label == null)
            return false;
        
        RuntimePlatform rp = Application.platform;
        bool isMac = rp == RuntimePlatform.OSXPlayer || rp == RuntimePlatform.OSXWebPlayer || rp == RuntimePlatform.OSXEditor;

        // The shortcut modifier is Command on macOS players and editor and Control elsewhere; any
        // Alt press disables shortcuts.
        bool ctrl = isMac ? (ev.modifiers & EventModifiers.Command) != 0 : (ev.modifiers & EventModifiers.Control) != 0;
        if ((ev.modifiers & EventModifiers.Alt) != 0)
            ctrl = false;

        bool shift = (ev.modifiers & EventModifiers.Shift) != 0;
        switch (ev.keyCode)
        {  
        case KeyCode.Backspace:
            ev.Use();
            DoBackspace();
            return true;
        case KeyCode.Delete:
            ev.Use();
            DoDelete();
            return true;
        case KeyCode.LeftArrow:
            ev.Use();
            DoMoveLeft(shift);
            return true;
        case KeyCode.RightArrow:
            ev.Use();
            DoMoveRight(shift);
            return true;
        case KeyCode.UpArrow:
            ev.Use();
            DoMoveUp(shift);
            return true;
        case KeyCode.DownArrow:
            ev.Use();
            DoMoveDown(shift);
            return true;
        case KeyCode.Home:
            ev.Use();
            DoMoveHome(shift);
            return true;
        case KeyCode.End:
            ev.Use();
            DoMoveEnd(shift);
            return true;
        // These letters return true even without the modifier, but the event is consumed and acted
        // on only when it is held.
        case KeyCode.A:
            if (ctrl)
            {
                ev.Use();
                DoSelectAll();
            }
            return true;
        case KeyCode.C:
            if (ctrl)
            {
                ev.Use();
                DoCopy();
            }
            return true;
        case KeyCode.V:
            if (ctrl)
            {
                ev.Use();
                DoPaste();
            }
            return true;
        case KeyCode.X:
            if (ctrl)
            {
                ev.Use();
                DoCut();
            }
            return true;
        case KeyCode.KeypadEnter:
        case KeyCode.Return:
            ev.Use();
            DoReturn();
            return true;
        }
        
        // Any other key returns false and is left unconsumed.
        return false;
    }
   
    protected virtual void DoBackspace()
    {
        if (!String.IsNullOrEmpty(_text))
        {
            // A plain caret is widened one character to the left and then deleted through Insert.
            // Example: "abc" with the caret at 2 becomes "ac" with the caret at 1; a caret at 0
            // does nothing.
            if (mSelectionStart == mSelectionEnd)
            {
                if (mSelectionStart < 1)
                {
                    return;
                }
                mSelectionEnd--;
            }
            
            Insert(String.Empty);
        }
    }
    
    protected virtual void DoDelete()
    {
        Debug.Log("DoDelete");
        if (!String.IsNullOrEmpty(_text))
        {
            if (mSelectionStart == mSelectionEnd)
            {
                // Widened one character to the right instead. Example: "abc" with the caret at 1
                // becomes "ac" with the caret still at 1; a caret at the end does nothing.
                if (mSelectionStart >= _text.Length)
                {
                    return;
                }
                mSelectionEnd++;
            }
            
            Insert(String.Empty);
        }
    }
    
    protected virtual void DoMoveLeft(bool shift)
    {
        if (!String.IsNullOrEmpty(_text))
        {
            // Only the caret end moves, and the anchor follows it unless Shift extends the
            // selection.
            mSelectionEnd = Mathf.Max(mSelectionEnd - 1, 0);
            if (!shift) mSelectionStart = mSelectionEnd;
            _UpdateLabel();
        }
    }
    
    protected virtual void DoMoveRight(bool shift)
    {
        if (!String.IsNullOrEmpty(_text))
        {
            mSelectionEnd = Mathf.Min(mSelectionEnd + 1, _text.Length);
            if (!shift) mSelectionStart = mSelectionEnd;
            _UpdateLabel();
        }
    }
    
    protected virtual void DoMoveHome(bool shift)
    {
        if (!String.IsNullOrEmpty(_text))
        {
            mSelectionEnd = 0;
            if (!shift) mSelectionStart = mSelectionEnd;
            _UpdateLabel();
        }
    }
    
    protected virtual void DoMoveEnd(bool shift)
    {
        if (!String.IsNullOrEmpty(_text))
        {
            mSelectionEnd = _text.Length;
            if (!shift) mSelectionStart = mSelectionEnd;
            _UpdateLabel();
        }
    }
    
    protected virtual void DoMoveUp(bool shift)
    {
        if (!String.IsNullOrEmpty(_text))
        {
            // Up and Down behave as Home and End, jumping to the start or end of the whole text.
            mSelectionEnd = 0;
            if (!shift) mSelectionStart = mSelectionEnd;
            _UpdateLabel();
        }
    }
    
    protected virtual void DoMoveDown(bool shift)
    {
        if (!String.IsNullOrEmpty(_text))
        {
            mSelectionEnd = _text.Length;
            if (!shift) mSelectionStart = mSelectionEnd;
            _UpdateLabel();
        }
    }
    
    protected virtual void DoSelectAll()
    {
        Debug.Log("DoSelectAll");
        mSelectionStart = 0;
        // The length comes from labelText, which while selected is the displayed text and may
        // include the composition.
        mSelectionEnd = labelText.Length;
        _UpdateLabel();
    }
    
    protected virtual void DoCopy()
    {
        Debug.Log("DoCopy");
        // Copies the selected range of the displayed label text, so a password field copies its
        // asterisks.
        ClipboardHelper.SetText(GetHighlight(labelText, mSelectionStart, mSelectionEnd));
    }
    
    protected virtual void DoPaste()
    {
        Debug.Log("DoPaste");
        string text = ClipboardHelper.GetText();
        // Pasted text replaces the selection without going through the validator; maxChars is
        // still applied by _UpdateLabel.
        Insert(text);
    }
    
    protected virtual void DoCut()
    {
        Debug.Log("DoCut");
        ClipboardHelper.SetText(GetHighlight(labelText, mSelectionStart, mSelectionEnd));
        Insert(String.Empty);
    }
    
    /// <summary>
    /// Deselecting with submitted set makes OnSelect(false) commit and call onSubmit.
    /// </summary>
    protected virtual void DoReturn()
    {
        submitted = true;
        selected = false;
        // current no longer points here, so this redraw takes the unselected branch and hides the
        // caret and highlight.
        this._UpdateLabel();
    }
    
    #endregion
}
