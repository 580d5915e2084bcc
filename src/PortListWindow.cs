/*
 * Lists serial ports, sorted, from the platform plugin; each entry holds a display text and a port
 * name separated by a newline. The port saved in PlayerPrefs is picked if it is listed, and
 * otherwise the first row is picked. Auto search installs a commander chosen by controller version
 * and asks it to find the controller among the listed ports. A found port is picked and the window
 * closes, and CommunicationWindow reacts to that close.
 */
using UnityEngine;
using TaldeNex;

public class PortListWindow : SubWindowBase
{
    public UICommonButton searchPort;
    public UIList3 portList;

    public override void OnRegisterEvent()
    {
        searchPort.onClick = OnClickAutoSearchPort;
        // A double-click closes the window, which makes CommunicationWindow re-read the pick.
        portList.onDoublePick += (item) => { Close(); };
    }

    public override void OnLoadData()
    {
    }

    public override void Open()
    {
        base.Open();

        if (Application.isPlaying)
        {
            RefreshEnabledPort(true);
            portList.KeyFocus();
        }
    }

    public void RefreshEnabledPort(bool showMessage = true)
    {
        portList.Clear();
        try
        {
            int i = 0;
            string[] ports = PlatformPluginsManager.GetSerialPorts();
            System.Array.Sort(ports);
            foreach (string portName in ports)
            {
                // An entry without a newline throws on names[1]; the empty catch then keeps the
                // rows already added and skips UpdateItems.
                string[] names = portName.Split('\n');
                DataListItem item = new DataListItem(2);
                item.attributes[0] = names[0];
                item.attributes[1] = names[1];
                portList.AddItem();
                portList.Bind(i++, item);
            }
            portList.UpdateItems();
        }
        catch { }

        // Matched against column 1, the port name, not the display text.
        string selectPort = PlayerPrefs.GetString(BLOCK.PREFS.SELECTED_PORT_NAME, null);
        foreach (UIItemBase item in portList.items)
        {
            if (item.GetData<string>(1) == selectPort)
            {
                portList.Pick(item, SelectedState.Selected1, true);
                break;
            }
        }

        if (portList.PickedItems.Count == 0) //if no selected item
            portList.Pick(0, SelectedState.Selected1, true);
        if (showMessage) {
			if (portList.ItemCount == 0)
				GUIMainBase.Log(GUIMainBase.LogType.Error, Localization.Instance.Get("R.string.can_not_find_a_serial_port"));
			else if (portList.PickedItems.Count == 0)
				portList.Pick (0, SelectedState.Selected1, false);
		}
    }

    private void OnClickAutoSearchPort()
    {
        RefreshEnabledPort(false);

        // Searches the port names refreshed just now, without the error message for an empty list.
        string[] ports = portList.GetColumns<string>(1);
        CheckPort(ports);
    }

	private void CheckPort(string[] portNames)
	{
		if (string.IsNullOrEmpty (TSKCommon.platform)) {
			GUIMainBase.Log(GUIMainBase.LogType.Error, "Select the controller first.");
			return;
		}
		// "1.0" selects the string commander and "2.0" the packet commander; any other version
		// keeps whatever commander is already current.
		if (TSKCommon.cm_version.Equals ("1.0")) {
			TaskCommanderBase.Current = TaskStringCommander.Instance;
			TaskCommanderBase.Current.Initialize (TaskCommanderType.OldStyle_String, null);
		} 
		else if(TSKCommon.cm_version.Equals("2.0")){
			TaskCommanderBase.Current = TaskPacketCommander.Instance;
			TaskCommanderBase.Current.Initialize (TaskCommanderType.NewStyle_Packet, null);
		}
		TaskCommanderBase.Current.onSearchPort = OnSearchResult;
		TaskCommanderBase.Current.AutoSearchController (portNames);
	}

    private void OnSearchResult(string portName)
    {
        Debug.Log("Found port : " + portName);
        if (string.IsNullOrEmpty(portName))
        {
            GUIMainBase.Log(GUIMainBase.LogType.Error, Localization.Instance.Get("R.string.auto_search_failed"));
            return;
        }

        string[] ports = portList.GetColumns<string>(1);
        // Gives -1 if the found port is not in the list.
        int index = System.Array.IndexOf(ports, portName);

        portList.Pick(index, SelectedState.Selected1);
        GUIMainBase.Log(GUIMainBase.LogType.Notice, Localization.Instance.Get("R.string.auto_search") + " " + portName);

		Close ();
    }
}
