/*
 * Lets the user pick a firmware version from a radio-style group of toggles and a controller from
 * a list filled from HWProperty. Both choices are stored in PlayerPrefs and in TSKCommon.platform
 * and TSKCommon.cm_version. Changing the firmware redraws the list, and picking a controller saves
 * it, shows its texture and unchecks the connection toggle. ConfirmSelection, run by Open and OK,
 * raises OnChange with the confirmed choice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ControllerWindow : SubWindowBase
{
	public UIList3 controllerList;
	public UITexture preview;
	public UIToggleButton[] firmwareButtons;
	public ConnectionWindow connectionWindow;
	public ExampleListWindow exampleListWindow;
	public UICommonButton exampleListButton;
	private bool isDrawControllerList = false;
	
	/// <summary>
	/// Column indices for each list row; Count is the number of columns.
	/// </summary>
	public enum Controller
    {
		Name,
		Product,
		Count,
	}
	public System.Action OnChange; 
	
	public override void OnRegisterEvent() 
	{
		if(firmwareButtons.Length < 1) { }
		else
		{
			Debug.Log("OnRegisterEvent... : " + firmwareButtons.Length);
			for (int i = 0; i < firmwareButtons.Length; i++)
			{
				// The loop-local copy gives each lambda its own button; a click is ignored when
				// that toggle reports checked.
				UIToggleButton toggle = firmwareButtons[i];
				toggle.onClick += () => 
				{
				if(toggle.IsChecked) return;
				HandleToggleButtons(toggle);
				};
			}
		}


		controllerList.onPick += (item) => ShowSelectedControllerTexture();
		
		exampleListButton.onClick += exampleListWindow.Open;
	}


	public override void OnLoadData() 
	{
		Open();
	}

	public override void Open()
	{
		base.Open();
		if(Application.isPlaying) 
		{
			// Index 0 is the 1.0 firmware button. A stored "1.0" selects it, and any other value,
			// including a missing key, selects index 1.
			var firmware = "1.0" == PlayerPrefs.GetString(BLOCK.PREFS.FIRMWARE_VERSION, null) ? 0 : 1;
			if(firmwareButtons.Length < 1) { }
			else
			{
				HandleToggleButtons(firmwareButtons[firmware]);
				firmwareButtons[firmware].KeyFocus();
			}
			
			DrawControllerList();
			
			ConfirmSelection();
		}
	}

	protected override void OK()
	{
		ConfirmSelection();
		base.OK();
	}
	protected override void Cancel()
	{
		base.Cancel();
		// Cancelling without a platform or a version reopens the window, so it cannot be dismissed
		// before a choice exists.
		if(string.IsNullOrEmpty(TSKCommon.platform) || string.IsNullOrEmpty(TSKCommon.cm_version)) Open();
	}
	
	void DrawControllerList()
	{
		controllerList.Clear();
        List<HWProperty.ControllerListItem> controllers = null;
        
        if(firmwareButtons.Length < 1)
        {
            controllers = HWProperty.cm_2_0_list;
        }
        else
        {
            // A checked first toggle selects the 1.0 list; without toggles the 2.0 list is used.
            controllers = firmwareButtons[0].IsChecked ? HWProperty.cm_1_0_list : HWProperty.cm_2_0_list;
        }
		
        var forSelectIndex = 0;
        TSKCommon.platform = PlayerPrefs.GetString(BLOCK.PREFS.CONTROLLER_NAME, null);
		for (int i = 0; i < controllers.Count; i++)
		{
			var data = new DataListItem((int)Controller.Count);
			data.attributes[(int)Controller.Name] = controllers[i].name;
			data.attributes[(int)Controller.Product] = controllers[i].product;
			
			controllerList.AddItem();
            controllerList.Bind(i, data);

            // The saved controller name is preselected. With no match index 0 is picked, and with
            // several matches the last one wins.
            if(controllers[i].name == TSKCommon.platform)
            {
                forSelectIndex = i;
            }
		}
		
		controllerList.UpdateItems(forSelectIndex, UIItemsRootControl.AutoFocus.PickAndNotFocused);
		
		// Set only after the list is filled, so ShowSelectedControllerTexture ignores picks raised
		// during the first draw.
		isDrawControllerList = true;
	}
	
	void HandleToggleButtons(UIToggleButton onClickButton)
	{
		// The button's label text becomes the stored version, so Open matches it against "1.0"
		// later.
		PlayerPrefs.SetString(BLOCK.PREFS.FIRMWARE_VERSION, onClickButton.label.text);
		TSKCommon.cm_version = onClickButton.label.text;
		if(firmwareButtons.Length < 1) { }
		else
		{
			foreach (var btn in firmwareButtons)
			{
				if(btn.Equals(onClickButton) == true) btn.IsChecked = true;
				else btn.IsChecked = false;
			}
		}

		DrawControllerList();
	}
	
	void ShowSelectedControllerTexture()
	{
        // The connection toggle is unchecked on every pick, even one that is then ignored.
        connectionWindow.onDisconnect();
		if (this.controllerList.PickedItems.Count != 1 || !isDrawControllerList) return;

		var controllerName = this.controllerList.PickedItem.GetData<string>((int)Controller.Name);
		TSKCommon.platform = controllerName;
		PlayerPrefs.SetString(BLOCK.PREFS.CONTROLLER_NAME, controllerName);

		var texture = SingletonBase<TextureResources>.Instance.GetImage(controllerName);
		if (texture != null && preview != null) 
		{
			preview.mainTexture = texture;
		}
		
	}

	void ConfirmSelection()
	{
		if (this.controllerList.PickedItems.Count != 1) return;

		TSKCommon.platform = this.controllerList.PickedItem.GetData<string>((int)Controller.Name);
		if(firmwareButtons.Length < 1)
        {
            TSKCommon.cm_version = "2.0";
        }
        else
        {
            // Here the version comes from the first toggle's state, not from its label.
            TSKCommon.cm_version = firmwareButtons[0].IsChecked ? "1.0" : "2.0";
        }

		if(OnChange != null) OnChange();
	}
}
