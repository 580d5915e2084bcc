/*
 * Home screen window that passes event registration and data loading on to its child windows and
 * binds the project and example buttons to TaskEditor handlers. OnLoadData also parses every JSON
 * text asset held by JsonDataHelper into the static jsonDict. Each entry is keyed by language
 * code, a dot and the asset name.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class PreviewItem
{
	public string title;
	public string subTitle;
	public string previewText;
}

public class HomeWindow : MainWindowBase
{
	public HelpControllerWindow helpControllerWindow;
	public HelpBlockWindow helpBlockWindow;
    public RecentProjectWindow recentProjectWindow;
	public UISettingWindow settingWindow;
	
    public UICommonButton newProjectButton;
    public UICommonButton openProjectButton;
    public UICommonButton saveProjectButton;
    public UICommonButton saveAsProjectButton;
	
	public ConnectionWindow connectionWindow;
	public ControllerWindow controllerWindow;

	/// <summary>
	/// Static, so every HomeWindow shares one dictionary. An asset called name in the "ko" set is
	/// stored under "ko.name".
	/// </summary>
	public static Dictionary<string, JSONNode> jsonDict = new Dictionary<string, JSONNode>();

    /// <summary>
    /// Only the buttons and the connection and controller windows are checked for null here. The
    /// help, recent-project and setting windows must be assigned.
    /// </summary>
    public override void OnRegisterEvent()
	{
		helpControllerWindow.OnRegisterEvent();
		helpBlockWindow.OnRegisterEvent();
        recentProjectWindow.OnRegisterEvent();
		settingWindow.OnRegisterEvent();

		if (newProjectButton != null)
		{
			newProjectButton.onClick = GUIMain.OnClickNewFile;
		}
		if (openProjectButton != null)
		{
			openProjectButton.onClick = GUIMain.OnClickOpen;
		}
		// Both help windows open their chosen example through the same GUIMain.OpenTSK handler.
		helpControllerWindow.OnOpenExample = GUIMain.OpenTSK;
		helpBlockWindow.OnOpenExample = GUIMain.OpenTSK;
			
		if (connectionWindow != null)
		{
			connectionWindow.OnRegisterEvent();
		}
		if (controllerWindow != null)
		{
			controllerWindow.OnRegisterEvent();
		}
    }
    /// <summary>
    /// All six child windows must be assigned before this runs, because each one is called
    /// directly.
    /// </summary>
    public override void OnLoadData()
	{
		helpControllerWindow.OnLoadData();
		helpBlockWindow.OnLoadData();
		recentProjectWindow.OnLoadData();
		settingWindow.OnLoadData();
		connectionWindow.OnLoadData();
		controllerWindow.OnLoadData();

		// Reads the live list held by JsonDataHelper, so it only sees the data built by that
		// helper's last refresh.
		List<JsonDataSet> dataSets = JsonDataHelper.Instance.getJsonDataSet();
		for (int i = 0; i < dataSets.Count; ++i)
		{
			for (int j = 0; j < dataSets[i].data.Length; ++j)
			{
				// A second call replaces the data sets of the first. A language whose data is null
				// throws here.
				jsonDict[dataSets[i].languageCode+"."+dataSets[i].data[j].asset.name] = JSONNode.Parse(dataSets[i].data[j].asset.text);
			}
		}
    }

    public void OnClickOpenHomepage()
    {
        GUIMain.OpenURL("http://www.vendor.example");
    }

    public void OnClickOpenSupport()
    {
        GUIMain.OpenURL("http://support.vendor.example");
    }
}
