/*
 * Busy-indicator window with a label and two spinning graphics. A coroutine started in Awake runs
 * every frame for the object's lifetime and rotates both spinners about z while _isSpinning is
 * set. The window's open and close events toggle that flag, so spinning follows the window's open
 * state.
 */
using UnityEngine;
using System.Collections;

public class UIProgressWindow : Window
{
    public UILabel contentLabel;

    public GameObject spinner;
    public GameObject spinner2; // center

    private Transform _spinnerTransform, _spinnerTransform2;
    private bool _isSpinning;

    public float speed = 5.0f;
    public float speed2 = -5.0f;

    protected override void Awake()
    {

        base.Awake();
        _spinnerTransform = spinner.transform;
        _spinnerTransform2 = spinner2.transform;

        onOpen += _StartProgress;
        onClose += _StopProgress;

        StartCoroutine(_Spin());
    }

    IEnumerator _Spin()
    {
        while (true)
        {
            if (_isSpinning)
            {
                // Rotation is per frame, not per second: speed 5 turns the first spinner -5
                // degrees each frame, and speed2 -5 turns the second +5 degrees, the other way.
                _spinnerTransform.localEulerAngles += Vector3.back * speed;

                if (_spinnerTransform2 != null)
                    _spinnerTransform2.localEulerAngles += Vector3.back * speed2;
            }

            yield return null;
        }
    }

    public override void Open()
    {
        // Reopening closes first so the open and close handlers run in order.
        if (IsOpened)
            Close();

        base.Open();
    }

    private void _StartProgress()
    {
        _isSpinning = true;
    }
    private void _StopProgress()
    {
        _isSpinning = false;
    }
}
