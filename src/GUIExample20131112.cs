/*
 * Sets the application name at awake. On start, it registers one dialog key set for txt files,
 * then opens the dialog under the "Open" key registered just before, and the callback logs the
 * chosen file name, directory and full path.
 */
using UnityEngine;

public class GUIExample20131112 : GUIMainBase 
{
	#region USER_METHOD
	
	protected override void OnAwakeData ()
	{
        applicationName = "R+ Sample GUI";
	}
	protected override void OnAwakeEvent ()
	{
	}
	protected override void OnLoadUI ()
	{
	}
	
	protected override void OnStartUI ()
	{
		base.OnStartUI();
		
		// 다이얼로그 기능 사용을 위해 추가
		this._InitializeDialogThread(new WinformThread.KeyExtensionPair[]
		{
			new WinformThread.KeyExtensionPair()
			{
				openKey = "Open",
				openScratchKey = "OpenScratch",
				saveKey = "Save",
				extensions = new string[]{"txt"}
			}
		});
		
		// 다이얼로그 열기
		this._OpenWinform("Open", () =>
		{
			Debug.Log("DIALOG TEST - " + _fileName + " : " + _fileDirectory + " : " + _fileFullPath);
		}, null);
	}

	#endregion
}
