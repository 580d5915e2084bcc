/*
 * Works as a dropdown: the button toggles a list window, and each opening rebuilds the rows from
 * items and re-picks the current selection. Setting the selection property is the single path that
 * updates the label and notifies listeners, through the delegate and through SendMessage to
 * eventReceiver. When the up or down key is pressed while focusTarget holds key focus, the
 * selection steps through items and wraps at both ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PopupListWindow : SubWindowBase
{
	public UICommonButton popupButton;
	public Window listWindow;
	public UIList3 popupList;
	public delegate void OnSelectionChange(string item);

    [HideInInspector]
    [SerializeField] private string mSelectedItem;
    /// <summary>
    /// Non-null only while the selection setter runs its callbacks, so a handler can tell which
    /// popup fired.
    /// </summary>
    public static PopupListWindow current;

    public UILabel textLabel;
    public bool isLocalized;
    public GameObject eventReceiver;
    public OnSelectionChange onSelectionChange;

    public bool useUpDownKeyEvent;
    public UIControlBase focusTarget;
    public UILabel focusTargetLabel;

    [HideInInspector]
    public List<string> items = new List<string>();
    [HideInInspector]
    public List<string> showItems = new List<string>();

    public string functionName = "OnSelectionChange";


	public string selection
    {
        get
        {
            return mSelectedItem;
        }
        set
        {
            // Values not in items and repeats of the current value are ignored, so no callbacks
            // fire for them.
            if (items.Contains(value) && mSelectedItem != value)
            {
                mSelectedItem = value;

                string textToDisplay = value; //default

                //show another text
                if (textLabel != null)
                {
                    if (showItems != null && showItems.Count == items.Count)
                    {
                        int selectedIndex = items.IndexOf(value);
                        // For example, with items ["a","b"] and showItems ["A","B"], selecting "b"
                        // shows "B", localized when isLocalized is set and the game is playing.
                        textToDisplay = showItems[selectedIndex];
                    }

                    textLabel.text = (isLocalized && Application.isPlaying) ? Localization.Localize(textToDisplay) : textToDisplay;
                }

                current = this;

                if (onSelectionChange != null)
                    onSelectionChange(mSelectedItem);

                if (eventReceiver != null && !string.IsNullOrEmpty(functionName) && Application.isPlaying)
                {
                    eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
                }

                current = null;
            }
        }
    }

    public bool IsEnabled
    {
        get
        {
            return popupButton.IsEnabled;
        }
        set
        {
            popupButton.IsEnabled = value;
        }
    }

	public override void OnLoadData()
	{
	}

	public override void OnRegisterEvent()
	{
		// Assigned with =, so the button and open handlers replace earlier ones, while the pick
		// handlers are added.
		popupButton.onClick = listWindow.Toggle;
		popupList.onPick += OnPickItem;
		popupList.onDoublePick += (item) => { listWindow.Close(); };
		listWindow.onOpen = RefreshPopupList;
	}

	protected void OnGUI()
    {
        if (!useUpDownKeyEvent || !IsEnabled) return;

        if (focusTarget != null && ItemsRootFocuser.keyFocused.Current == focusTarget)
        {
            // While the target is a selected text input, arrow keys are left to the input.
            if (focusTarget is UIInput && ((focusTarget as UIInput).selected))
                return;
            
            if (Event.current.rawType == EventType.KeyDown)
            {
                ProcessEvent(Event.current);
            }
        }
    }

    public override void Open()
	{
		base.Open();
	}

	public void RefreshPopupList()
	{
		popupList.Clear ();

		for (int i=0; i<items.Count ; i++)
		{
			DataListItem item = new DataListItem(1);
			item.attributes[0] = items[i];
			popupList.AddItem();
			popupList.Bind(i, item);
			// A row click closes the list only when the left mouse button was released this frame.
			popupList.items[i].onClick = (() =>
			                          {
				if(Input.GetMouseButtonUp(0))
					listWindow.Close();
			});
		}

		popupList.UpdateItems ();
		popupList.KeyFocus ();
		SelectCurrent ();
	}

	private void SelectCurrent()
	{
		// Gives -1 when the current selection is not among items, and that value goes straight to
		// Pick.
		int selectedIndex = items.IndexOf(selection);
		popupList.Pick(selectedIndex, SelectedState.Selected1);
		popupList.AutoScroll();
	}

	private void OnPickItem(UIItemBase item)
	{
		if (popupList.PickedItems.Count != 1)
			return;

		// The assignment inside the log runs the selection setter, so picking a row changes the
		// selection and fires the notifications.
		Debug.Log ("Pick ? : "+ (selection = popupList.PickedItem.GetData<string> (0)));
	}

#region  PublicMethod
    /// <summary>
    /// If item is already the selection, the setter sees no change and nothing is notified or
    /// relabeled.
    /// </summary>
    public void SetDisableItem(string item)
    {
        items.Clear();
        items.Add(item);
        selection = item;
    }

    /// <summary>
    /// Returns true even when the setter did nothing because the value was already selected.
    /// </summary>
    public bool SelectItem(int index)
    {
        if (items == null || items.Count == 0)  return false;
        if (index < 0 || index >= items.Count)  return false;

        selection = items[index];
        return true;
    }

    /// <summary>
    /// Wraps to the end: index 0 goes to the last item, and -1 (an unknown label) gives -2, which
    /// also becomes the last item.
    /// </summary>
    public void SelectMoveUp(int index)
    {
        int selectedIndex = index - 1;
        if (selectedIndex < 0)
        {
            selectedIndex = items.Count - 1;
        }
        else if (selectedIndex >= items.Count)
        {
            selectedIndex = 0;
        }

        SelectItem(selectedIndex);
    }

    /// <summary>
    /// Wraps to the start: the last index goes to 0, and -1 becomes 0.
    /// </summary>
    public void SelectMoveDown(int index)
    {
        int selectedIndex = index + 1;
        if (selectedIndex < 0)
        {
            selectedIndex = items.Count - 1;
        }
        else if (selectedIndex >= items.Count)
        {
            selectedIndex = 0;
        }

        SelectItem(selectedIndex);
    }
#endregion
#region Private
    private bool ProcessEvent(Event ev)
    {
        switch (ev.keyCode)
        {
            case KeyCode.UpArrow:
                // Marks the key event as used, so other GUI handlers see it as consumed.
                ev.Use();
                ProcessUpDownKeyEvent(true);
                return true;
            case KeyCode.DownArrow:
                ev.Use();
                ProcessUpDownKeyEvent(false);
                return true;
        }
        return false;
    }

    private void ProcessUpDownKeyEvent(bool isUp=true)
    {
        // Matches the label against items first and then against showItems. A showItems index is
        // used as an items index, which depends on the two lists being parallel.
        string currentValue = focusTargetLabel.text;
        int index = items.IndexOf(currentValue);
        if(index == -1) index = showItems.IndexOf(currentValue);

        if (isUp) SelectMoveUp(index);
        else      SelectMoveDown(index);
    }
#endregion
}
