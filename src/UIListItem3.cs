/*
 * A list row whose widgets in _attributes display its DataListItem, one widget per attribute slot.
 * Setting the whole record redraws every widget; setting one attribute redraws only its widget.
 */
using UnityEngine;

public class UIListItem3 : UIItemBase {
	protected override void OnAwake() {
		base.OnAwake();

		// The data gets one attribute slot per widget.
		_InitData( new DataListItem(_attributes.Length) );
	}

	// UI Update
	protected virtual void _UpdateUI( int attributeIndex ) {
		// Attribute indexes beyond the widget count have no widget and are ignored.
		if( _attributes.Length <= attributeIndex ) return;
		bool isEmpty = _data.attributes[attributeIndex] == null;
		if( _attributes[attributeIndex] is UILabel ) {
			((UILabel)_attributes[attributeIndex]).text = isEmpty ? defaultText : _data.attributes[attributeIndex].ToString();
		} else if( _attributes[attributeIndex] is UITexture ) {
			// The texture is assigned only while the item has a parent.
			if( transform.parent != null )
				((UITexture)_attributes[attributeIndex]).mainTexture = isEmpty ? null : (Texture)_data.attributes[attributeIndex];
		} else if( _attributes[attributeIndex] is UISprite ) {
			string spriteName = _data.attributes[attributeIndex] as string;
			// For sprites, a string value names the sprite. Any other value is cast to Color, and
			// null gives white.
			if( spriteName == null ) {
				((UISprite)_attributes[attributeIndex]).color = isEmpty ? Color.white : (Color)_data.attributes[attributeIndex];
			} else {
				UISprite sprite = ((UISprite)_attributes[attributeIndex]);
				sprite.SetSprite( isEmpty ? string.Empty : spriteName );
				GUIMainBase.RescaleSquare( sprite, sprite.cachedTransform.localScale.y );
			}
		}
	}

	public override void SetData(DataListItem data) {
		base.SetData ( data );
		for( int i = 0 ; i < _attributes.Length ; i ++ ) _UpdateUI( i );
	}

	public override void SetData(int attributeIndex, object attributeData) {
		base.SetData ( attributeIndex, attributeData );
		_UpdateUI( attributeIndex );
	}
}
