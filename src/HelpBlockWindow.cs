/*
 * Finds the help block entry whose name equals TSKCommon.platform and passes its text asset to
 * OnOpenExample, or passes null when no entry matches. The entry list comes from BlockDataHelper:
 * it is fetched on event registration and also fetched lazily if it is still null.
 */
using UnityEngine;

public class HelpBlockWindow : SubWindowBase
{
    public UIList3 exampleCategoryList;
    public UIList3 exampleTaskList;
    public UICommonButton confirmBtn;
	
    public System.Action<TextAsset> OnOpenExample;
    private BlockDataUnit[] _helpBlockList;

    #region Enums...
    enum CategoryItemColumn
    {
        Category,
    }

    enum ExampleItemColumn
    {
        Name,
        Path,
    }
    #endregion
    #region Unity Methods...
    public override void OnLoadData()
	{
		// In the editor outside play mode nothing is fetched here, but
		// ShowSelectedControllerHelpBlock still fetches the list if it is null.
		if (Application.isPlaying && _helpBlockList == null) {
			_helpBlockList = BlockDataHelper.Instance.getBlockDataUnit();
		}
		ShowSelectedControllerHelpBlock();
    }

    public override void OnRegisterEvent()
    {
		_helpBlockList = BlockDataHelper.Instance.getBlockDataUnit();
    }

    public override void Open()
    {
        base.Open();
		ShowSelectedControllerHelpBlock();
	}
    #endregion
    #region Custom Methods...
	private void ShowSelectedControllerHelpBlock(){
		bool found = false;
		if (_helpBlockList == null) {
			_helpBlockList = BlockDataHelper.Instance.getBlockDataUnit();
		}
		// Only the first matching entry is used, and the loop stops there.
		for(int i = 0; i < _helpBlockList.Length; i++){
			if(_helpBlockList[i].name.Equals(TSKCommon.platform)){
				TextAsset asset = _helpBlockList[i].asset;
				if(this.OnOpenExample != null){
					OnOpenExample(asset);
				}
				found = true;
				break;
			}
		}
		// Listeners always get a call, and null tells them no help exists for this platform.
		if(!found){
			if(this.OnOpenExample != null){
				OnOpenExample(null);
			}
		}
	}

    private void OnPickExampleItemList(UIItemBase itembase)
    {
        if (exampleTaskList.PickedItems.Count == 0) return;
    }
	#endregion
}
