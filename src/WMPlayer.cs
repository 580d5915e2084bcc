/*
 * Plays an audio file through an external Windows Media Player process and stops it again.
 * Quitting the application stops playback too.
 */
using UnityEngine;
using System.Diagnostics;

public class WMPlayer : SingletonBase<WMPlayer>
{
	/// <summary>
	/// 해당 스크립트의 오브젝트가 파괴되거나 게임이 종료될 때 호출되는 함수입니다.
	/// </summary>
	protected override void OnApplicationQuit()
	{
		base.OnApplicationQuit();
		StopExternalAudio();
	}

	private Process _wmPlayerProcess;

	public void PlayExternalAudio(string filePath)
	{
		// Any earlier playback is stopped first. An empty path only stops and starts nothing.
		StopExternalAudio();

		if(_wmPlayerProcess == null)
		{
			_wmPlayerProcess = new Process();
			_wmPlayerProcess.StartInfo.FileName = "wmplayer.exe";
		}

		if(!string.IsNullOrEmpty(filePath))
		{
			// Quoting keeps a path that contains spaces as one argument.
			string argument = '\"' + filePath + '\"';

			_wmPlayerProcess.StartInfo.Arguments = argument;
			_wmPlayerProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			_wmPlayerProcess.Start();
		}
	}

	public void StopExternalAudio()
	{
		if(_wmPlayerProcess == null)
		{
			// When no process is owned here, every running process named wmplayer is killed, and
			// those that cannot be queried are skipped.
			foreach(Process proc in Process.GetProcesses())
			{
				try
				{
					if (!proc.HasExited && proc.ProcessName == "wmplayer")
					{
						proc.Kill();
					}
				}
				catch (System.Exception e)
				{
					System.Console.WriteLine(e);
					continue;
				}
			}
		}

		if(_wmPlayerProcess != null)
		{
			// An owned process that has already exited is kept, and PlayExternalAudio starts it
			// again with new arguments.
			if(!_wmPlayerProcess.HasExited)
			{
				_wmPlayerProcess.Kill();
				_wmPlayerProcess.Dispose();
				_wmPlayerProcess = null;
			}
		}
	}
}
