/*
 * Declares two callback signatures, each handing one float to its listeners.
 */
using UnityEngine;

public delegate void AngleSliderEvent(float angle);

public delegate void ControlValueEvent(float value);
