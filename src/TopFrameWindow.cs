/*
 * Top bar window that binds its open button to TaskEditor.OnClickOpen and uses that button's label
 * text to show and read the current file name.
 */
using UnityEngine;

public class TopFrameWindow : MainWindowBase
{
    public UICommonButton openButton;
	public UICommonButton saveButton;
	
	public override void OnRegisterEvent()
	{
		if (openButton != null)
		{
	    	openButton.onClick = GUIMain.OnClickOpen;
		}
    }
	
    public override void OnLoadData()
	{
	}
	
	/// <summary>
	/// Returns an empty string when the button has no label. openButton itself must be assigned.
	/// </summary>
	public string GetFileName()
    {
        if (openButton.label == null)
            return string.Empty;
			
        return openButton.label.text;
	}
	
	public void SetFileName(string fileName)
	{
		if (openButton.label != null)
			openButton.label.text = fileName;
	}
}
