/*
 * Fills a list with 100 rows at awake and, when a row is picked, writes that row's two attributes
 * into a text viewer; the other lifecycle hooks do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIExample : GUIMainBase 
{
	#region PUBLIC

	public UIList3 			list1;
	public UITextViewer		textViewer1;

	#endregion

	#region USER_METHOD

	protected override void OnAwakeData ()
	{
		textViewer1.Text = string.Empty;

		// Clearing first keeps each row index i equal to the slot that AddItem has just created,
		// which Bind relies on.
		list1.Clear();

		for(int i = 0; i < 100; ++i)
		{
			var item = new DataListItem(2);
			item.attributes[0] = i + 1;
			item.attributes[1] = "테스트";

			list1.AddItem();
			list1.Bind(i, item);
		}

		list1.UpdateItems(0, UIItemsRootControl.AutoFocus.None);
	}
	
	protected override void OnAwakeEvent ()
	{
		// Resetting to null before adding keeps repeated awake calls from stacking handlers.
		list1.onPick = null;
		list1.onPick += (item) =>
		{
			if(list1.PickedItems.Count == 0)
			{
				return;
			}

			var data = list1.PickedItems[0].GetData();
			textViewer1.Text = string.Format("{0}  :  {1}",data.attributes[0],data.attributes[1]);
		};
	}
	
	protected override void OnLoadUI ()
	{
	}

	protected override IEnumerator OnLoadUIAsync()
	{
		yield return null;
	}
	
	protected override void OnStartUI ()
	{
	}
	
	protected override void OnUpdateUI ()
	{
	}
	
	protected override void OnClickQuit ()
	{
	}
	
	protected override void OnQuitUI ()
	{
	}

	#endregion
}
