/*
 * Sets the frame rate to 60 and logs the command-line arguments on wake. On the first update in
 * play mode, each ToggleEffector in the scene that is listed in _goalStateAtStart goes to its goal
 * state. Every update while not ignored polls the screen size against the default resolution. In
 * the editor, a button shows the frame rate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SybeVelNGUI : SingletonBase<SybeVelNGUI>
{
	[SerializeField]
	private List<ToggleEffector> _goalStateAtStart;

	private bool init = false;

	[SerializeField]
	private Vector2 _defaultResolution = Vector2.zero;
	public Vector2 DefaultResolution
	{
		get
		{
			// Zero means the value is unset; the error is logged, but zero is still returned.
			if(_defaultResolution == Vector2.zero)
			{
				Debug.LogError("_defaultResolution 값을 입력해주세요.");
			}

			return _defaultResolution;
		}
	}

	private bool _isIgnored = false;

	protected override void OnAwake()
	{
		base.OnAwake();

		Application.targetFrameRate = 60;

		string[] args = System.Environment.GetCommandLineArgs();
		for (int i = 0; i < args.Length; i++)
		{
			Debug.Log(args[i]);
		}
	}

	/// <summary>
	/// 끝 프레임까지 시간을 기다려줍니다.
	/// </summary>
	private IEnumerator _DelayAndChangeIgnoreState()
	{
		// Clears the ignore flag at the end of the frame, so screen polling resumes on the next
		// update.
		yield return new WaitForEndOfFrame();
		_isIgnored = false;
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// The component also runs in edit mode, so the start-state pass waits for play mode and
		// then runs only once.
		if(!init && Application.isPlaying)
		{
			init = true;
			ToggleEffector[] toggleEffectors = (ToggleEffector[])FindObjectsOfType(typeof(ToggleEffector));

			foreach(ToggleEffector toggleEffector in toggleEffectors)
			{
				foreach(ToggleEffector compareToggleEffect in _goalStateAtStart)
				{
					if(toggleEffector == compareToggleEffect)
					{
						toggleEffector.GoGoalState();
						break;
					}
				}
			}
		}

		if(!_isIgnored)
		{
			SybeVel.Const.PollScreenSize(_defaultResolution);
		}
	}

	private void OnGUI()
	{
		if(Application.isEditor)
		{
			// Frames per second from the last frame's time; for example, a deltaTime of 0.02 shows
			// 50.
			float fps = 1 / Time.deltaTime;
			GUI.Button(new Rect(0,0,100, 30), fps.ToString());
		}
	}
}
