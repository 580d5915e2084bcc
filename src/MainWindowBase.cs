/*
 * Base class for main windows. It caches GUIMainBase.Instance as a TaskEditor on first use and
 * makes subclasses implement event registration and data loading.
 */
using UnityEngine;

public abstract class MainWindowBase : Window 
{
    TaskEditor _guiMain;
    public TaskEditor GUIMain
    {
        get
        {
            if (_guiMain == null)
            {
                _guiMain = GUIMainBase.Instance as TaskEditor;
            }

			return _guiMain;
        }
    }

	public abstract void OnRegisterEvent();
	public abstract void OnLoadData();
}
