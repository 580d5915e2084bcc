/*
 * Builds project folder paths by appending "/" and a name to either the absolute Unity data folder
 * or the relative "Assets" root.
 */
using UnityEngine;

public static class SybeVelPath 
{
	#region Property

	public static string DataPath
	{
		get
		{
			return Application.dataPath;
		}
	}
	
	public static string LocalRoot
	{
		get
		{
			return "Assets";
		}
	}

	#endregion
	////////////////////////////////////////////////////////////////////////////////////////////////////////////////	
	#region Public Function
	
	public static string GetProjectPath(string projectName)
	{
		return DataPath + "/" + projectName;
	}
	
	/// <summary>
	/// For example, "Demo" gives "Assets/Demo".
	/// </summary>
	public static string GetProjectLocalPath(string projectName)
	{
		return LocalRoot + "/" + projectName;
	}
	#endregion
	
}
