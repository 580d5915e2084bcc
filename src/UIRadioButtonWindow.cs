/*
 * Window of toggle buttons that act as a radio group. In play mode Awake replaces each button's
 * onClick so that clicking an unchecked button checks it and SetValue then unchecks the rest.
 * GetValue returns the first checked index, or -1 when the window is closed or nothing is checked.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIRadioButtonWindow : Window
{
    public List<UIToggleButton> radioButtons;

    protected override void Awake()
    {
        base.Awake();

        if (Application.isPlaying)
            _RegisterBtnControl();
    }

    void _RegisterBtnControl()
    {
        for (int i = 0; i < radioButtons.Count; i++)
        {
            UIToggleButton bt = radioButtons[i];

            // The lambda captures this iteration's bt; clicking an already checked button does
            // nothing, so one stays selected.
            bt.onClick = () =>
            {
                if (!bt.IsChecked)
                {
                    bt.IsChecked = true;
                    SetValue(radioButtons.IndexOf(bt));
                }
            };
        }
    }

    public void SetValue(int idx)
    {
        for (int i = 0; i < radioButtons.Count; i++)
        {
            UIToggleButton btn = radioButtons[i];

            btn.IgnoreCallback = true;

            // An idx outside 0 to Count - 1 unchecks every button.
            btn.IsChecked = idx == i ? true : false;

            btn.IgnoreCallback = false;
        }
    }

    public int GetValue()
    {
        if (IsOpened == false)
            return -1;

        for (int i = 0; i < radioButtons.Count; i++)
        {
            UIToggleButton btn = radioButtons[i];

            if (btn.IsChecked)
                return i;

        }

        return -1;
    }
}
