/*
 * A list control whose items are ordered by ID. AddItem registers each new item with the next ID,
 * hides it and places it. Insertion and deletion move item transforms and then re-sort by
 * position, which ends with Reorder and RepositeAll. Each item carries a DataListItem whose
 * attributes can be bound per row, read or written per column, and sorted as string, int or float.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UIList3 : UIItemsRootControl {
	// DataBind : Data와 Item 바인딩 (index와 ID는 같다.)
	// - 개수 고정 리스트 : Bind(index, data);
	// - 개수 유기적 리스트 : CreateItem(n); Bind(index, data);
	public void Bind( int itemIndex, DataListItem data ) {
		// Bind only fills an item that already exists. An index at or past ItemCount logs an error
		// and returns without creating one.
		if( itemIndex >= ItemCount ) {
			Debug.LogError( "UIListItem을 먼저 생성하세요. index : "+itemIndex+", itemsCount :"+ItemCount );
			return;
		}
		items[itemIndex].SetData( data );
	}

	// AddItem (뒤에 추가)
	public UIListItem3 AddItem() {
		UIListItem3 listItem = _AddItemBase() as UIListItem3;
		RegisterItem( listItem, true );
		return listItem;
	}
	public UIListItem3 RegisterItem( UIListItem3 item, bool repositeNow ) {
		// The ID is the count before the add. With 3 items, the new one gets ID 3, matching the
		// index it takes in items.
		item.ItemID = ItemCount;
		item.itemsRootControl = this;
		items.Add( item );
		item.SetActive( false );

		// _InitializeDataList passes false here, because its name sort repositions every item
		// afterwards.
		if( repositeNow ) _RepositeItem( item );
		RefreshScrollbar();
		return item;
	}

	// InsertItem (삽입 추가)
	public UIListItem3 InsertEmptyItem( int itemIndex ) {
		// Create Item
		UIListItem3 newItem = _AddItemBase() as UIListItem3;
		// Unlike AddItem, this skips RegisterItem, so no ItemID is assigned here.
		newItem.itemsRootControl = this;

		// caching position
		Vector3 cachePos = _CalcPos( itemIndex );

		// Nudging the new item one unit before the slot's position puts it just ahead of the item
		// already there, so the position sort places it at itemIndex and shifts the rest down.
		switch( direction ) {
		case Direction.Horizontal: cachePos += Vector3.left; break;
		case Direction.Vertical: cachePos += Vector3.up; break; }

		newItem.CachedTransform.localPosition = cachePos;
		items.Add( newItem );
		newItem.SetActive( false );

		_SortByPosition(null);
		RefreshScrollbar();
		return newItem;
	}

	// Delete (index) : index 항목 삭제
	public virtual void Delete( int itemIndex ) {
		// delete items
		UIItemBase item = FindItemByID( itemIndex );
		// The removed item is dropped from the picked set so the selection doesn't keep it.
		if( _pickedItems.Contains( item ) ) _pickedItems.Remove( item );
		
		items.Remove( item );
		// If the main GUI has a pool root, the item returns to the pool; otherwise its GameObject
		// is destroyed.
		if( SingletonBase<GUIMainBase>.Instance.poolRoot != null ) Pooler.ReleaseObject( item );
		else Object.Destroy( item.gameObject );

		// resort
		_SortByPosition(null);
	}
	/// <summary>
	/// Deletes every currently picked item.
	/// </summary>
	public void Delete() {
		Delete( PickedItems );
	}
	public void Delete( List<UIItemBase> removeList ) {
		// 안전하게 지우기 위해 Remove 리스트부터 작성
		List<int> removeIndexList = new List<int>();
		for( int i = 0, cnt = removeList.Count ; i < cnt ; i ++ ) {
			removeIndexList.Add( removeList[i].ItemID );
		}

		// IDs are collected first and deleted from highest to lowest. Each single Delete re-sorts
		// the list, and going downward keeps that re-sort above the IDs still waiting. For
		// example, picks with IDs {5, 2} delete 5, then 2.
		if( removeIndexList.Count > 1 ) removeIndexList.Sort();
		for( int i = removeIndexList.Count - 1 ; i >= 0 ; i -- ) {
			Delete( removeIndexList[i] );
		}
	}

	// Get Item
	public override UIItemBase FindItemByDirectionPosition(float directionPosition) {
		float itemHeight = _ItemGapsize;
		// Adding half a gap rounds to the nearest slot. With a gap of 40, position 70 gives
		// floor(90/40) = 2 and position 50 gives floor(70/40) = 1. A result outside 0..ItemCount-1
		// returns null.
		int itemIndex = Mathf.FloorToInt( ( directionPosition + itemHeight * 0.5f ) / itemHeight );
		return ( itemIndex < 0 || itemIndex >= ItemCount ) ? null : items[itemIndex];
	}
	
	// Sort
	protected override void _InitializeDataList() {
		// delete items
		items = new List<UIItemBase>();

		// Only children of itemsRoot that carry UIListItem3 are registered. Their IDs follow child
		// order until the name sort runs.
		for( int i = 0 ; i < itemsRoot.childCount ; i++ ) {
			UIListItem3 item = itemsRoot.GetChild(i).GetComponent<UIListItem3>();
			if( item != null ) {
				RegisterItem(item, false);
			}
		}

		// sort with name
		_SortByName();
	}
	protected void _SortByName() {
		Debug.Log("_SortByName");
		// string.CompareTo compares culturally, so "item10" sorts before "item2".
		items.Sort(
			delegate( UIItemBase item1, UIItemBase item2 ) { return item1.name.CompareTo(item2.name); }
		);
		Reorder();
		RepositeAll();
	}
	
	protected override void _SortByPosition( List<UIItemBase> dragItems ) {
		if( dragItems != null ) {
			// Dragged items are restacked from the down item's position, one unit apart along the
			// direction. The position sort then keeps them together, in drag order, at the drop
			// point.
			Vector3 pos = _DownItem.CachedTransform.localPosition;
			foreach( UIItemBase item in dragItems ) {
				item.CachedTransform.localPosition = pos;
				switch( direction ) {
				case Direction.Horizontal: pos += Vector3.right * 1; break;
				case Direction.Vertical: pos += Vector3.down * 1; break;
				}
			}
		}
		switch( direction ) {
		case Direction.Horizontal:

			// Horizontal order is ascending x. Equal x is broken by higher y first.
			items.Sort(
				delegate( UIItemBase item1, UIItemBase item2 ) {
					if( item1.CachedTransform.localPosition.x.CompareTo(item2.CachedTransform.localPosition.x) == 0 ) {
						return item2.CachedTransform.localPosition.y.CompareTo(item1.CachedTransform.localPosition.y);
					} else {
						return item1.CachedTransform.localPosition.x.CompareTo(item2.CachedTransform.localPosition.x);
					}
				}
			);
			break;


		case Direction.Vertical:

			// Vertical order is descending y (top first). Equal y is broken by ascending x.
			items.Sort(
				delegate( UIItemBase item1, UIItemBase item2 ) {
					if( item1.CachedTransform.localPosition.y.CompareTo(item2.CachedTransform.localPosition.y) == 0 ) {
						return item1.CachedTransform.localPosition.x.CompareTo(item2.CachedTransform.localPosition.x);
					} else {
						return item2.CachedTransform.localPosition.y.CompareTo(item1.CachedTransform.localPosition.y);
					}
				}
			);
			break;
		}
		Reorder();
		RepositeAll();
	}
	
	// Copy & Cut & Paste
	protected override void _PasteProcess() {
		List<DataListItem> newDataList = _GetCopiedData();
		if( newDataList.Count == 0 ) return;
		if( newDataList.Count == PickedItems.Count ) {
			// The picked items are copied first because ResetPickedItems clears the selection
			// before they are re-picked.
			List<UIItemBase> lpickedItems = new List<UIItemBase>();
			for( int i = 0 ; i < newDataList.Count ; i ++ ) {
				PickedItems[i].Paste( newDataList[i] );
				lpickedItems.Add( PickedItems[i] );
			}
			UpdateItems(0);

			ResetPickedItems();
			for( int i = 0 ; i < lpickedItems.Count ; i ++ ) {
				ForcePick( lpickedItems[i], SelectedState.Selected1 );
			}
		} else {
			// Counts differ, so pasting starts at the lowest picked ID and fills consecutive
			// items, stopping at the list end. With 10 items, lowest ID 7 and 5 copied entries,
			// lastIndex = min(10, 12) = 10, so entries 0..2 land on items 7..9.
			int startIndex = int.MaxValue;
			foreach( UIItemBase item in PickedItems ) {
				startIndex = item.ItemID < startIndex ? item.ItemID : startIndex;
			}

			int lastIndex = ( ItemCount < newDataList.Count + startIndex ) ? ItemCount : newDataList.Count + startIndex;
			for( int i = startIndex ; i < lastIndex ; i ++ ) {
				items[i].Paste( newDataList[i - startIndex] );
			}
			UpdateItems(0);

			ResetPickedItems();
			for( int i = startIndex ; i < lastIndex ; i ++ ) {
				ForcePick( items[i], SelectedState.Selected1 );
			}
		}
	}

	// column data interface
	public object[] GetColumns( int columnsIndex ) {
		// Gathers one attribute across all items, in list order.
		object[] arr = new object[ItemCount];
		for( int i = 0 ; i < ItemCount ; i ++ ) {
			arr[i] = items[i].GetData().attributes[ columnsIndex ];
		}
		return arr;
	}
	public T[] GetColumns<T>( int columnsIndex ) {
		T[] arr = new T[ItemCount];
		for( int i = 0 ; i < ItemCount ; i ++ ) {
			// The unboxing cast throws if the stored value isn't exactly T; for example, an int
			// attribute can't be read as float.
			arr[i] = (T)items[i].GetData().attributes[ columnsIndex ];
		}
		return arr;
	}

	public void SetColumns( int columnsIndex, object[] dataArray ) {
		try {
			// Disabled items are skipped but still use up their slot, so dataArray[i] always
			// belongs to items[i]. Any exception, such as a short dataArray, only logs the column
			// index. Items set before the failure keep their new values.
			for( int i = 0 ; i < ItemCount ; i ++ ) {
				if( items[i].IsEnabled ) items[i].SetData( columnsIndex, dataArray[i] );
			}
		} catch( System.Exception ) {
			Debug.LogError( columnsIndex );
		}
	}
	public void SetColumns<T>( int columnsIndex, T[] dataArray ) {
		try {
			for( int i = 0 ; i < ItemCount ; i ++ ) {
				if( items[i].IsEnabled ) items[i].SetData( columnsIndex, dataArray[i] );
			}
		} catch( System.Exception ) {
			Debug.LogError( columnsIndex );
		}
	}


	// sorting
	public void Sort( SortOrder sortOrder, int attributeIndex ) {
		Sort( sortOrder, attributeIndex, true );
	}
	public void Sort( SortOrder sortOrder, int attributeIndex, bool updateUI ) {
		switch( sortOrder ) {
		// The SortOrder decides the type each attribute is read as. A value not listed leaves the
		// order unchanged, but Reorder still runs.
		case SortOrder.AscendingString: this._AscendingSortBy<string>( attributeIndex ); break;
		case SortOrder.DesendingString: this._DescendingSortBy<string>( attributeIndex ); break;
		case SortOrder.AscendingInt: this._AscendingSortBy<System.Int32>( attributeIndex ); break;
		case SortOrder.DesendingInt: this._DescendingSortBy<System.Int32>( attributeIndex ); break;
		case SortOrder.AscendingFloat: this._AscendingSortBy<float>( attributeIndex ); break;
		case SortOrder.DesendingFloat: this._DescendingSortBy<float>( attributeIndex ); break;
		}

		// resync order
		Reorder();
		// With updateUI false, only the items order changes and _SortByItemID is skipped.
		if( updateUI ) _SortByItemID();
	}
	protected void _AscendingSortBy<T>( int attributeIndex ) where T : System.IComparable {
		items.Sort(
			delegate( UIItemBase a, UIItemBase b ) {
				// List.Sort is unstable, so rows with equal values may swap places.
				return a.GetData<T>( attributeIndex ).CompareTo( b.GetData<T>( attributeIndex ) );
			}
		);
	}
	protected void _DescendingSortBy<T>( int attributeIndex ) where T : System.IComparable {
		items.Sort(
			delegate( UIItemBase a, UIItemBase b ) {
				// Swapping a and b reverses the comparison, giving descending order.
				return b.GetData<T>( attributeIndex ).CompareTo( a.GetData<T>( attributeIndex ) );
			}
		);
	}
}
