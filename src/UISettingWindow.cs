/*
 * Connects the hotkeys toggle to shortcut label visibility, saves its state to Configuration, and
 * restores that state on registration.
 */
using System;
using UnityEngine;

public class UISettingWindow : SubWindowBase
{
    public UIToggleButton hotkeys;

   

    public UISettingWindow()
    {
    }

    public override void OnRegisterEvent()
    {
        if (this.hotkeys != null)
        {
            // Assigned with =, which replaces any earlier handlers; the save handler is added
            // after it.
            this.hotkeys.onCheck = new Action<bool>(UIShortcutLabel.SetActive);
            this.hotkeys.onCheck += delegate(bool isChecked)
            {
                Configuration.SetValue("hotkeys", isChecked.ToString());
            };
            this.hotkeys.IsChecked = Configuration.GetBool("hotkeys");
        }
    }

    public override void OnLoadData()
    {
    }
}
