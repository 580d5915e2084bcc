/*
 * Tracks the current tab in tabList, opening its target window and closing the previous tab's. Tab
 * untabs the previous tab before selecting the new one and reports the new tab's index through
 * onTab. Untab reports -1 when it deselects a selected tab. Refresh, run on Awake in play mode,
 * binds every tab to this group, deselects them all, and then selects defaultTabIndex.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UITabButtonGroup : MonoBehaviour {
		public Window window;
		public List<UITabButton2> tabList;
		/// <summary>
		/// The current tab is serialized, so it survives editor reloads.
		/// </summary>
		[SerializeField, HideInInspector] protected UITabButton2 _currentTab;
		public System.Action<int> onTab = null;
		public int defaultTabIndex = -1;

		protected void Awake() {
			if( Application.isPlaying ) Refresh();
		}
		
		public void Refresh() {
			// auto fit
			if( window == null ) window = GetComponent<Window>();
			
			// init tab
			foreach( UITabButton2 tabButton in tabList ) {
				tabButton.tabGroup = this;
				// Untab clears _currentTab when it matches, so after this loop the current tab is
				// null if it was in tabList.
				Untab( tabButton );
			}

			// select default tab
			if( defaultTabIndex > -1 && defaultTabIndex < tabList.Count ) {
				if( _currentTab == null ) Tab( defaultTabIndex );
				else if( tabList[defaultTabIndex] != _currentTab ) Tab( defaultTabIndex );
				else Tab( _currentTab );
			} else {
				// An out-of-range default is reset to -1, and no tab is selected.
				defaultTabIndex = -1;
				_currentTab = null;
			}
		}
		public void RefreshTab() {
			if( _currentTab == null ) return;
			Tab( _currentTab );
		}

		// Tab / UnTab
		public virtual void Tab( int idx ) {
			Tab( tabList[idx] );
		}
		public virtual void Tab( UITabButton2 tab ) {
			// Reselecting the current selected tab does nothing while its window is open or it has
			// none. If its window is closed, the call falls through and opens it again.
			if( tab == _currentTab && tab.SelectedState == SelectedState.Selected1 ) {
				if( _currentTab.targetWindow == null || _currentTab.targetWindow.IsOpened == true ) {
					return;
				}
			}
			if( _currentTab != null )
				Untab( _currentTab );
			
			tab.SelectedState = SelectedState.Selected1;
			_currentTab = tab;
			if( onTab != null ) onTab( tabList.IndexOf( tab ) );
			
			if( tab.targetWindow != null ) {
				if( !tab.targetWindow.gameObject.activeSelf ) tab.targetWindow.gameObject.SetActive( true );
				tab.targetWindow.Open();
			}
		}
		
		public virtual void Untab( int idx ) {
			Untab( tabList[idx] );
		}
		public virtual void Untab( UITabButton2 tab ) {
			SelectedState prevState = tab.SelectedState;
			tab.SelectedState = SelectedState.Deselected;
			
			// Only untabbing the current tab leaves the group without one.
			if( tab == _currentTab ) _currentTab = null;
			
			if( tab.targetWindow != null ) tab.targetWindow.Close();
			// -1 is reported only when the tab was actually selected, so untabbing tabs that are
			// already deselected stays silent.
			if( prevState != SelectedState.Deselected && onTab != null ) onTab(-1);
		}

		public int GetCurrentTabIndex() {
			if( _currentTab != null ) {
				// A current tab whose window is closed counts as no tab, giving -1.
				if( _currentTab.targetWindow == null || ( _currentTab.targetWindow != null && _currentTab.targetWindow.IsOpened == true ) )
					return tabList.IndexOf(_currentTab);
			}
			return -1;
		}

		public UITabButton2 GetCurrentTab() {
			return _currentTab;
		}
}
