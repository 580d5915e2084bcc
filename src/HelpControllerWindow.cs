/*
 * Shows a detail image for the current platform in the preview texture, looked up by the platform
 * name followed by " detail". It also builds a category list from scratch data and, when
 * categories are picked, an example list from the picked rows. A language change reloads the
 * scratch data and reinitializes HWProperty.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelpControllerWindow : SubWindowBase
{
    public UIList3 exampleCategoryList;
    public UIList3 exampleTaskList;
    public UICommonButton confirmBtn;
	
    public System.Action<TextAsset> OnOpenExample;
	private List<ScratchData> _tskExamples;
    private bool _refreshList;

    public UITexture preview;

    #region Unity Methods...
    public override void OnRegisterEvent()
    {
        // Reloads scratch data on every language switch, so later list builds use the new
        // language's data.
        Localization.Instance.onChangeLanguage += (string lang) => {
            _tskExamples = ScratchDataHelper.Instance.getScratchData();
			HWProperty.initialize();		
        };
    }

    public override void OnLoadData()
    {
		// Loads the data only while playing and only once; the language handler replaces it
		// afterwards.
		if (Application.isPlaying && _tskExamples == null) {
			_tskExamples = ScratchDataHelper.Instance.getScratchData();
		}
		ShowSelectedControllerTexture ();
    }

    public override void Open()
    {
        base.Open();

        if (_refreshList)
            _refreshList = false;
		ShowSelectedControllerTexture ();
	}
    #endregion
    #region Custom Methods...
	private void ShowSelectedControllerTexture(){
		// For example, platform "X" looks up the image "X detail".
		Texture2D detail = TextureResources.Instance.GetImage(TSKCommon.platform +" detail");

		this.preview.mainTexture = detail;
	}
	
    private void LoadCategoryList()
    {
		// Returns without clearing the list while no data is loaded.
		if (_tskExamples == null)
			return;
        exampleCategoryList.Clear();
		for( int index = 0; index < _tskExamples.Count; index++ )
		{
			// A level of 0 gives an empty label, and any other level becomes "# " followed by the
			// number, so level 3 shows "# 3".
			string level = _tskExamples[index].level.ToString().Equals("0")? string.Empty : "# " + _tskExamples[index].level.ToString();
			DataListItem item = new DataListItem( 3 );
			item.attributes[0] = _tskExamples[index].image;
			item.attributes[1] = level;
			// Column 2 holds the entry's unit array, which LoadExampleItemList reads back.
			item.attributes[2] = _tskExamples[index].unit;
			exampleCategoryList.AddItem();
			exampleCategoryList.Bind( index , item );
		}
		exampleCategoryList.UpdateItems(0, UIItemsRootControl.AutoFocus.PickAndFocused);
    }

    private void OnPickCategoryList(UIItemBase itembase)
    {
        if (exampleCategoryList.PickedItems.Count == 0) return;

        LoadExampleItemList();
    }

    private void LoadExampleItemList() 
    {
        if ( exampleTaskList == null ) return;

        exampleTaskList.Clear();
        int index = 0; 
        foreach (UIItemBase item in exampleCategoryList.PickedItems)
		{
			// The index runs on across all picked categories, so picks holding 2 and 3 units fill
			// rows 0 to 4.
			ScratchDataUnit[] inner = item.GetData<ScratchDataUnit[]>(2);
            for (int innerIndex = 0; innerIndex < inner.Length; innerIndex++)
            {
	            DataListItem exampleItem = new DataListItem(2);
				exampleItem.attributes[0] = inner[innerIndex].name;
				exampleItem.attributes[1] = inner[innerIndex].asset;
                exampleTaskList.Bind(index++, exampleItem);
            }
        }
        exampleTaskList.UpdateItems(0, UIItemsRootControl.AutoFocus.PickAndNotFocused);
    }

    private void OnPickExampleItemList(UIItemBase itembase)
    {
        if (exampleTaskList.PickedItems.Count == 0) return;
    }
	#endregion
}
