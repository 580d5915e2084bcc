/*
 * Runs an external updater program located beside the application, first to check for updates and
 * then to install them. CheckUpdate stores the updater's exit code as UpdateState, and
 * ExecuteUpdate acts only once that state reads UpdateAvailable, so a check must come first.
 */
using UnityEngine;
using System.IO;
using System;
using System.Diagnostics;

public class UpdateCheck : SingletonBase<UpdateCheck>
{
	public static string _updatorName = "wyUpdate.exe";
	
	private UpdateCondition _updateState;
	
	public UpdateCondition UpdateState
	{
		get { return _updateState; }
	}

	#region PathProperty
	public static string FullPath
	{
		// Resolves against the Windows Forms startup folder, not Unity's data path.
		get { return Path.Combine(System.Windows.Forms.Application.StartupPath, _updatorName);}
	}
	#endregion
	
	#region Public Function
	public void CheckUpdate()
	{
		if(!File.Exists(FullPath))
		{
			UnityEngine.Debug.LogWarning("Update file is missing.");
			_updateState = UpdateCondition.NotExistUpdator;
			return;
		}

		try
		{
			Process proc = new Process();
			proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			proc.StartInfo.CreateNoWindow = true;
			// The runas verb requests elevation and works only with UseShellExecute set.
			proc.StartInfo.Verb = "runas";
			proc.StartInfo.UseShellExecute = true;
			proc.StartInfo.FileName = FullPath;
			proc.StartInfo.Arguments = "/quickcheck /justcheck /noerr";
			proc.EnableRaisingEvents = true;
			proc.Start();
			// Blocks the calling thread until the updater exits.
			proc.WaitForExit();
			int result = proc.ExitCode;
			proc.Dispose();
			UnityEngine.Debug.Log("ExitCode : " + result);	
			// Exit code 0 maps to NoUpdate, 1 to Error and 2 to UpdateAvailable; on an exception
			// the previous state is kept.
			_updateState = (UpdateCondition) result;
		}catch(System.Exception ex)
		{
			UnityEngine.Debug.Log(ex);
		}
	}
	
	public void ExecuteUpdate()
	{
		if(!File.Exists(FullPath))
		{
			UnityEngine.Debug.Log("Update file is missing.");
			_updateState = UpdateCondition.NotExistUpdator;
			return;
		}
		
		if( this._updateState == UpdateCondition.UpdateAvailable )
		{
			try
			{
				Process proc = new Process();
				proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
				proc.StartInfo.CreateNoWindow = true;
				proc.StartInfo.UseShellExecute = true;
				proc.StartInfo.FileName = FullPath;
				
				proc.EnableRaisingEvents = true;
				proc.Start();
				
				// Quitting is allowed and requested right after launch, without waiting for the
				// updater.
				SingletonBase<GUIMainBase>.Instance.allowQuitting = true;
				UnityEngine.Application.Quit();
			}catch(System.Exception ex)
			{
				UnityEngine.Debug.LogError(ex);
			}
		}
	}
	#endregion
	
	#region public
	public enum UpdateCondition
	{
		NoUpdate,
		Error,
		UpdateAvailable,
		NotExistUpdator
	}
	#endregion
}
