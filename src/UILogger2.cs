/*
 * Shows accumulated log text in an immediate-mode GUI text area placed over an NGUI background
 * sprite, while its window is open. LateUpdate rebuilds the screen rectangle when the cached size
 * or position differs from the current one. OnGUI draws the scrollable, editable text inside that
 * rectangle. The static Log appends a line to the singleton's text and pushes the scroll position
 * to the end.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UILogger2 : SingletonBase<UILogger2>
{
	public UISprite background;
	public Font font;
	public bool wordWrap = false;
	[HideInInspector]
	public string cacheText = string.Empty;
	public int fontSize = 30;
	public Color fontColor = Color.black;
	public Window window;
	public Camera uiCamera;

	/// <summary>
	/// These cache the last size and position; _rect is recomputed only when they differ.
	/// </summary>
	private Vector2 _cacheSize;
	private Vector3 _cachePosition;
	private Rect _rect;
	private GUIStyle _style = new GUIStyle();

	private Vector2 scrollPos = Vector2.zero;
	private Vector2 prevCursorPos = Vector2.zero;

	protected Vector2 _Size {
		get { return background.transform.localScale; }
	}
	protected TextEditor _TextEditor {
		get {
			return (TextEditor) GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
		}
	}

	protected override void OnAwake () {
		base.OnAwake ();

		_style.clipping = TextClipping.Clip;
		_style.padding.left = 10;
		_style.padding.right = 10;
		_style.padding.top = 10;
		_style.padding.bottom = 10;
	}
	protected virtual void LateUpdate() {
		if( !window.IsOpened ) return; 

		if( _cacheSize != _Size || _cachePosition != transform.position ) {
			// * Convert NGUI position to screen position (GUI Popup)
			// ( 0, 0, y ) => ( x, sceenHeight - y, 0 )
			// 1. convert position
			float sceneHeight = ScreenResolution.SceneSize.y;
			float screenHeight = ScreenResolution.ScreenSize.y;
			Vector2 actualSize = _Size * ScreenResolution.HeightScale;

			Vector2 actualPosition = uiCamera.WorldToScreenPoint( transform.position );
			// GUI y grows downward from the top. The expression reduces to screenHeight minus the
			// camera's y, so with a screen height of 720 and y = 600 the result is 120.
			Vector2 scaledPosition = new Vector2( actualPosition.x, sceneHeight - actualPosition.y - ( sceneHeight - screenHeight ) );

			// The rectangle is centred on the transform, so its corner is half the scaled size
			// back from the centre.
			Vector2 actualLeftDownPosition = scaledPosition - actualSize * .5f;
			_rect = new Rect( actualLeftDownPosition.x, actualLeftDownPosition.y, actualSize.x, actualSize.y );

			_cacheSize = actualSize;
			_cachePosition = transform.position;
		}
	}

	protected void OnGUI() {
		if( !window.IsOpened ) return;
		
		_style.wordWrap = wordWrap;
		_style.fontSize = fontSize;
		_style.normal.textColor = fontColor;
		GUI.skin.settings.cursorColor = fontColor;
		
		// The measured text size is the area's minimum size, so long text grows the area and the
		// scroll view can scroll.
		Vector2 textSize = _style.CalcSize( new GUIContent( cacheText ) );

		GUILayout.BeginArea( _rect );
		scrollPos = GUILayout.BeginScrollView( scrollPos, false, false );
		
		string changedText = GUILayout.TextArea( cacheText, 
		                                        _style, 
		                                        GUILayout.ExpandHeight(true), 
		                                        GUILayout.ExpandWidth(true), 
		                                        GUILayout.MinWidth(textSize.x),
		                                        GUILayout.MinHeight(textSize.y)
		);
		if( cacheText != changedText ) {
			cacheText = changedText;
		}

		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}
	protected void OnDrawGizmos() {
		if( !window.IsOpened ) return;

		if( ScreenResolution.Instance.rootUI != null )
			Gizmos.DrawWireCube( transform.position, _Size * ScreenResolution.Instance.rootUI.transform.localScale.y );
	}
	
	public static void Log( object content ) {
		UILogger2.Instance.cacheText += content.ToString () + '\n';
		// An oversized y asks the scroll view to show the end of the text.
		UILogger2.Instance.scrollPos.y = float.MaxValue;
	}
}
