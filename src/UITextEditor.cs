/*
 * A text field placed through NGUI and drawn with immediate-mode GUI. LateUpdate maps the
 * control's world position and size to a GUI rectangle, and OnGUI draws a text area there and
 * stores its text. Only the editor held in the static FocusedTextEditor, set by KeyFocus, gets GUI
 * keyboard focus, Tab and Shift+Tab moves to next or prev, select-all on first focus, and
 * scrolling that keeps the cursor in view. Single-line mode strips line breaks from the edited
 * text.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UITextEditor : UIControlBase {
	public Font font;
	public int fontSize = 30;
	public Color fontColor = Color.black;
	public bool multiline = true;
	public bool wordWrap = false;
	public int maxLength = 20;
	[SerializeField] private string _cacheText = string.Empty;
	public Camera uiCamera;

	/// <summary>
	/// These are static, so the Tab repeat threshold is shared by all editors. A single press
	/// therefore moves focus once, even after focus has passed to another editor.
	/// </summary>
	private static float _prevTime;
	private static float _currentTime;

	private string _guiControlName;
	private Rect _rect;
	private Vector2 _cacheSize;
	private Vector3 _cachePosition;
	private GUIStyle _style = new GUIStyle();

	private Vector2 _scrollPos = Vector2.zero;
	private Vector2 _prevCursorPos = Vector2.zero;
	private bool _prevFocused = false;

	public static UITextEditor FocusedTextEditor {
		get; protected set;
	}
	public string Text {
		get { return _cacheText; }
		private set { _cacheText = value; }
	}
	protected TextEditor _TextEditor {
		get {
			return (TextEditor) GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
		}
	}

	protected override void OnAwake () {
		_style.clipping = TextClipping.Clip;
		_style.padding.left = 10;
		_style.padding.right = 10;
		_style.padding.top = 10;
		_style.padding.bottom = 10;
		
		// The GameObject's instance ID gives each editor its own control name, so GUI.FocusControl
		// targets only this text area.
		_guiControlName = gameObject.GetInstanceID().ToString();
		_style.wordWrap = wordWrap;
	}

	protected override void OnStart () {
	}

	protected override void OnUpdate () {
	}

	protected override void OnDisable () {
		base.OnDisable ();
		_prevFocused = false;
	}

	protected override void OnLateUpdate() {
		if( !IsOpened ) return;

		if( _cacheSize != Size || _cachePosition != transform.position ) {
			// * Convert NGUI position to screen position (GUI Popup)
			// ( 0, 0, y ) => ( x, sceenHeight - y, 0 )
			// 1. convert position
			float sceneHeight = ScreenResolution.SceneSize.y;
			float screenHeight = ScreenResolution.ScreenSize.y;
			Vector2 actualSize = Size * ScreenResolution.HeightScale;

			Vector2 actualPosition = uiCamera.WorldToScreenPoint( transform.position );
			// As in the logger, this reduces to screenHeight minus the camera's y, turning
			// bottom-up screen y into top-down GUI y.
			Vector2 scaledPosition = new Vector2( actualPosition.x, sceneHeight - actualPosition.y - ( sceneHeight - screenHeight ) );

			Vector2 actualLeftDownPosition = scaledPosition - actualSize * .5f;
			_rect = new Rect( actualLeftDownPosition.x, actualLeftDownPosition.y, actualSize.x, actualSize.y );

			_cacheSize = actualSize;
			_cachePosition = transform.position;
		}
	}

	protected void OnGUI() {
		if( !IsOpened ) return;

		// The font scales with the screen; fontSize 30 at HeightScale 1.5 becomes 45.
		_style.fontSize = Mathf.FloorToInt( fontSize * ScreenResolution.HeightScale );
		_style.normal.textColor = fontColor;
		GUI.skin.settings.cursorColor = fontColor;

		bool isFirstFocus = false;
		bool isFocused = FocusedTextEditor == this;

		Vector2 textSize = _style.CalcSize( new GUIContent( Text ) );

		GUILayout.BeginArea( _rect );
		_scrollPos = GUILayout.BeginScrollView( _scrollPos, false, false );

		if( isFocused ) {
			// SetNextControlName names the TextArea drawn below, so focus moves to it.
			// isFirstFocus skips the scroll adjustment on that pass.
			if( GUI.GetNameOfFocusedControl () != _guiControlName ) {
				isFirstFocus = true;
				GUI.SetNextControlName( _guiControlName );
				GUI.FocusControl( _guiControlName );
			}

			Event e = Event.current;
			bool isDirty = e != null && e.keyCode == KeyCode.Tab;

			// Tab Move
			if( isDirty ) {
				_currentTime = Time.timeSinceLevelLoad;
				// Tab events that arrive within PressingThresholdTab of the last accepted one are
				// ignored. With a threshold of 0.2, a second Tab event 0.1 s later does nothing.
				if( _currentTime - _prevTime > PressingThresholdTab ) {
					_prevTime = _currentTime;
					
					if( UnityEngine.Event.current.shift ) {
						if( prev != null ) prev.KeyFocus();
					} else {
						if( next != null ) next.KeyFocus();
					}
				}
			}
		}

		string changedText = GUILayout.TextArea( Text, maxLength,
		                                        _style, 
		                                        GUILayout.ExpandHeight(true), 
		                                        GUILayout.ExpandWidth(true), 
		                                        GUILayout.MinWidth(textSize.x), GUILayout.MinHeight(textSize.y)
		);
		// In single-line mode, both \n and \r are removed, so pasted line breaks vanish.
		if( multiline ) Text = changedText;
		else Text = changedText.Replace( "\n", string.Empty ).Replace( "\r", string.Empty );

		// Everything is selected on the first focused GUI pass after enabling; OnDisable clears the
		// flag so this happens again on re-enable.
		if( isFocused && !_prevFocused ) {
			_TextEditor.SelectAll();
			_prevFocused = true;
		}

		// scroll 처리
		if( isFocused && !isFirstFocus ) {
			Vector2 cursorPos = _TextEditor.graphicalCursorPos;
			Vector2 scrollPos = _scrollPos;
			if( cursorPos != _prevCursorPos ) {
				// The cursor is kept one font size from the left and right edges and two from the
				// bottom; topBound is the lowest y allowed before scrolling down. With width 300,
				// scroll x 0 and fontSize 30, rightBound is 270, so a cursor at x = 290 scrolls x
				// to 20.
				float rightBound = _rect.width + scrollPos.x - fontSize;
				float leftBound = scrollPos.x + fontSize;
				float topBound = _rect.height + scrollPos.y - fontSize * 2;
				float bottomBound = scrollPos.y;

				if( cursorPos.x > rightBound ) {
					scrollPos.x += cursorPos.x - rightBound;
				} else if( cursorPos.x < leftBound ) {
					scrollPos.x -= leftBound - cursorPos.x;
				}

				if( cursorPos.y > topBound ) {
					scrollPos.y += cursorPos.y - topBound;
				} else if( cursorPos.y < bottomBound ) {
					scrollPos.y -= bottomBound - cursorPos.y;
				}

				if( scrollPos != _scrollPos ) _scrollPos = scrollPos;

				// Scrolling is recalculated only when the cursor moves, so a manual scroll is not
				// undone while the cursor stays put.
				_prevCursorPos = cursorPos;
			}
		}

		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}

	protected override void OnDrawGizmos () {
		base.OnDrawGizmos ();
		if( !IsOpened ) return;
		
		if( ScreenResolution.Instance.rootUI != null )
			Gizmos.DrawWireCube( transform.position, Size * ScreenResolution.Instance.rootUI.transform.localScale.y );
	}

	public void SetText( string text ) {
		Text = text;
	}
	public void ResetText () {
		Text = string.Empty;
	}
	public override void KeyFocus () {
		base.KeyFocus ();
		if( this.window != null ) {
			this.window.Select();
		}
		// The editor that called KeyFocus last holds focus; the previous one loses it.
		FocusedTextEditor = this;
	}
	
	public void Unfocus() {
		// Unfocus clears the focus only when this editor holds it, so it never removes another
		// editor's focus.
		if( FocusedTextEditor == this ) {
			FocusedTextEditor = null;
		}
	}
}
