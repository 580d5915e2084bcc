/*
 * Base for components that must lay themselves out again after a resolution change:
 * OnChangeResolution stores the shared change time, then a coroutine waits for the end of the
 * frame before calling the subclass's _Reposition.
 */
using UnityEngine;
using System.Collections;

public abstract class OnChangeResolutionBase : MonoBehaviour
{
	private float _changingResolutionTime = -1;

	protected void OnEnable()
	{
	}

	protected virtual void OnChangeResolution()
	{
		_changingResolutionTime = SybeVel.Const.changingResolutionTime;
		
		StartCoroutine(_DelayAndReposition());
	}

	protected abstract void _Reposition();
	

	
	
	/// <summary>
	/// 끝 프레임까지 시간을 기다려줍니다.
	/// </summary>
	protected virtual IEnumerator _DelayAndReposition()
	{
		// Waiting until the frame ends lets other layout changes from this frame settle before
		// repositioning.
		yield return new WaitForEndOfFrame();
		
		_Reposition();
	}
}
