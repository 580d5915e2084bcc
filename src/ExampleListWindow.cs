using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 예제 목록에서 예제를 선택하는 GUI를 제어하는 SubWindowBase 클래스 파생 클래스
/// </summary>
public class ExampleListWindow : SubWindowBase
{
    /// <summary>
    /// Each item carries a Name and an Asset slot. These slots are filled by RefreshExample and
    /// read back by the double-pick handler.
    /// </summary>
    public UIList3 exampleList;

    public override void OnRegisterEvent()
    {

        // 예제 아이템 리스트 2번 클릭시 실행하는 내용 정의
        exampleList.onDoublePick += (item) =>
        {
            // 선택된 아이템의 이름과 에셋을 가져옴
            string name = exampleList.PickedItem.GetData<string>((int)ExampleItemEnum.Name);
            // These slot indices must match the ones written in RefreshExample.
            TextAsset asset = exampleList.PickedItem.GetData<TextAsset>((int)ExampleItemEnum.Asset);

            GUIMain.OnClickExampleScratch(name, asset);
            // The window closes only after the pick has been handed to GUIMain.
            this.Close();
        };
    }

    public override void OnLoadData()
    {
        
    }

    public override void Open()
    {
        base.Open();

        // The list is rebuilt only in play mode, not when Open runs in the editor.
        if (Application.isPlaying)
        {
            RefreshExample(true); // 아이템 목록 새로고침... 
            
            // List 경우 Layer에서 리스트 내 데이터를 체크하여 현재 Pointer의 위치를 갱신
            this.exampleList.KeyFocus();
        }
    }

    public void RefreshExample(bool showMessage = true)
    {
        // The list is cleared first, so reopening does not duplicate entries.
        this.exampleList.Clear();

        int index = 0;
        ExampleData[] examples = SingletonBase<ExampleDataHelper>.Instance.getExampleData();

        foreach (ExampleData exam in examples )
        {
            // Add item definition
            DataListItem item = new DataListItem( (int)ExampleItemEnum.END);
            item.attributes[(int)ExampleItemEnum.Name] = exam.name;
            item.attributes[(int)ExampleItemEnum.Asset] = exam.asset;
            
            // Bind targets the slot AddItem just created, so index must advance once per AddItem.
            this.exampleList.AddItem();
            this.exampleList.Bind(index++, item);
        }
           
        // 이 코드 추가 없으면, AddItem 해도 스크롤이 미출력 됨.
        this.exampleList.UpdateItems(0, UIItemsRootControl.AutoFocus.None);


    }
}
