/*
 * A state button that belongs to a UITabButtonGroup. Clicking asks the group to select it, and the
 * group's first tab takes key focus when enabled.
 */
using UnityEngine;

public class UITabButton2 : UIStateButton {
	public Window targetWindow;
	public UITabButtonGroup tabGroup;

	protected override void OnEnable() {
		base.OnEnable();
		if( tabGroup.tabList.IndexOf(this) == 0 ) {
			KeyFocus();
		}
	}

	protected override void OnClick() {
		base.OnClick();
		// No tab switch happens during multi-touch, while disabled, or while a long tooltip is
		// showing.
		if( Root3D.IsMultiTouching == false && IsEnabled && isLongTooltip == false ) tabGroup.Tab(this);
	}
}
