/*
 * Measures real time between calls to UpdateRealTimeDelta, rounded to whole milliseconds and
 * capped at one second, unaffected by Time.timeScale. The first call only starts the clock and
 * returns 0.
 */
using UnityEngine;

public class RealDeltaTime : MonoBehaviour
{
    float _timeStart;
	bool _timeStarted;

    float _actual;
    float _timeDelta;


	protected virtual void Awake()
	{
		_timeStarted = false;
		_timeStart = Time.realtimeSinceStartup;
	}
	protected virtual void Start() {}
	protected virtual void Update() {}
	protected virtual void LateUpdate() {}

	public float UpdateRealTimeDelta() 
    {
		if (_timeStarted) {
            float currentTime       = Time.realtimeSinceStartup;
            float delta             = currentTime - _timeStart;
			_actual                 += Mathf.Max(0f, delta);
            // The rounding remainder carries over: 0.0167 s yields 0.017 and leaves -0.0003 for
            // the next call. A 5 s pause returns 1, and the extra 4 s is dropped.
            _timeDelta              = 0.001f * Mathf.Round(_actual * 1000f);
			_actual                 -= _timeDelta;
			if (_timeDelta > 1f) _timeDelta = 1f;
			_timeStart              = currentTime;
		}
		else {
			_timeStarted            = true;
			_timeStart              = Time.realtimeSinceStartup;
			_timeDelta              = 0f;
		}

        

        return _timeDelta;
	}
}
