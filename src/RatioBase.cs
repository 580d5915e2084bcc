/*
 * Reruns the overridable OnChangeResolution when _ratio changes, checked every Update, or on
 * enable when the shared resolution stamp differs from the one last recorded.
 */
using UnityEngine;

public abstract class RatioBase : MonoBehaviour
{
	protected float _prevRatio;
	bool _doUpdate;

	[SerializeField]
	protected float _ratio = 1f;
	float _changingResolutionTime = -1f;

	public virtual void OnChangeResolution()
	{
		_changingResolutionTime = SybeVel.Const.changingResolutionTime;
		_doUpdate = false;
	}

	protected void OnEnable()
	{
		if(SybeVel.Const.changingResolutionTime != _changingResolutionTime)
			OnChangeResolution();
	}

	protected virtual void Update()
	{
		if(!enabled) return;

		_PollRatioValue();
		if(_doUpdate)
			OnChangeResolution();
	}

	void _PollRatioValue()
	{
		// NaN ratios are skipped and trigger nothing.
		if(float.IsNaN(_ratio)) return;

		if(_ratio != _prevRatio)
		{
			_prevRatio = _ratio;
			_doUpdate = true;
		}
	}
}
