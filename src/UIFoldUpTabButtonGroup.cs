/*
 * Turns a tab group into a toggle: clicking the selected tab, when its window is open or it has
 * none, untabs it.
 */
using UnityEngine;

public class UIFoldUpTabButtonGroup : UITabButtonGroup {
	public override void Tab( UITabButton2 tab ) {
		if( tab == _currentTab && tab.SelectedState == SelectedState.Selected1 ) {
			if( _currentTab.targetWindow == null || _currentTab.targetWindow.IsOpened == true ) {
				Untab( _currentTab );
				return;
			}
		}
		base.Tab(tab);
	}
}
