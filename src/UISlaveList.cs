/*
 * Mirrors focus, picks, force-picks and clearing onto a master list: each override forwards the
 * call to the master, then applies it locally. _ignoreEvent is set during forwarding, so a call
 * that comes back to this list meanwhile is dropped instead of recursing.
 */
using UnityEngine;

public class UISlaveList : UIList3 {
	public UIList3 master;

	private bool _ignoreEvent = false;

	public override void FocusByFloatIndex(float floatIndex) {
		if( !_ignoreEvent ) {
			_ignoreEvent = true;
			master.FocusByFloatIndex( floatIndex );
			_ignoreEvent = false;
			
			base.FocusByFloatIndex (floatIndex);
		}
	}
	public override void Pick(UIItemBase item, SelectedState state, bool changeCursor) {
		if( !_ignoreEvent ) {
			_ignoreEvent = true;
			// The master's item is found by the same ItemIndex, so both lists must match row for
			// row.
			master.Pick( master.items[item.ItemIndex], state, changeCursor );
			_ignoreEvent = false;
			
			base.Pick (item, state, changeCursor);
		}
	}

	public override void ForcePick( UIItemBase item, SelectedState state ) {
		if( !_ignoreEvent ) {
			_ignoreEvent = true;
			master.ForcePick( master.items[item.ItemIndex], state );
			_ignoreEvent = false;
			
			base.ForcePick(item, state);
		}
	}
	public override void Clear() {
		if( !_ignoreEvent ) {
			_ignoreEvent = true;
			master.Clear();
			_ignoreEvent = false;
			
			base.Clear();
		}
	}
}
