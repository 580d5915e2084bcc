/*
 * Writes log lines as rows of a UIList3 holding tag, time and message, with the tag label tinted.
 * After each add, the oldest row is deleted once maxLineCount is exceeded. The list is then
 * refreshed, focused near its end and its last row picked.
 */
using UnityEngine;

public class UILogger3 : SingletonBase<UILogger3> {
	public UIList3 list;
	public int maxLineCount = 20;

	public static void Debug( object message ) {
		// Debug does nothing when no instance exists.
		if( UILogger3.Instance != null )
			UILogger3.Instance.Log( new Color32( 200, 200, 255, 255 ), "ASSERT", message.ToString() );
	}

	public void Log( Color color, string tag, string message ) {
		// Line breaks become spaces so each message fits one row; a null or empty message shows as
		// "-".
		if( !string.IsNullOrEmpty(message) ) message = message.Replace('\n', ' ');
		else message = "-";

		DataListItem data = new DataListItem(3);
		data.attributes[0] = tag;
		data.attributes[1] = System.DateTime.Now.ToLongTimeString();
		data.attributes[2] = message;
		
		UIListItem3 item = list.AddItem();
		UILabel tagWidget = item.GetRowWidget(0) as UILabel;
		tagWidget.color = color;
		
		list.Bind( list.ItemCount-1, data );
		if( list.ItemCount > maxLineCount ) list.Delete(0);
		
		list.Refresh();
		list.FocusByFloatIndex( list.ItemCount - 3 );
		list.PickLastItem( SelectedState.Selected1 );
	}

	protected override void OnAwake() {
		base.OnAwake ();
	}
	
	protected override void OnStart() {
		base.OnStart ();
	}
	
	protected override void OnUpdate() {
		base.OnUpdate ();
	}
}
