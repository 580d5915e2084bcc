/*
 * Keeps a clamped, rounded float in ControlValue and mirrors it into a numeric input field.
 * Scrolling, the step buttons and submitted text change the value. Update rewrites the field, with
 * format and unit, whenever the value differs from the one last shown or a submit forced it.
 * LateUpdate sizes the box collider to the background once, and again after each resolution
 * change.
 */
using UnityEngine;
using System;
using SybeVel;

/// <summary>
/// 에디터 환경에서 마우스드래그 또는 휠을 이용하여 값을 변경할 수있는 컨트롤러
/// 위돌이 및 아래돌이 버튼을 눌러 변경할 수도 있다.
/// </summary>
[ExecuteInEditMode]
public class UIValueController : RNguiIncreaseDecrease
{
    [Serializable]
    public class ControlValue
    {
        public float PrevValue { get; private set; }
        [SerializeField]private float value;
        public float stepSize;
        public string format = "0.00";
        public string measure = string.Empty;
        public float min;
        public float max;
        public bool ignoreCallback;

        public ControlValueEvent onChangeValue;

        public float Value
        {
            get { return this.value; }
            set 
            {
                // Rounding digits are the format length minus two, so "0.00" keeps 2 and "0.000"
                // keeps 3; "0" skips rounding, and the result is then clamped to [min, max].
                if ( format != "0" && format != string.Empty )
                    value = (float)System.Math.Round( value, format.Length - 2 );

                if ( value < min )
                    value = min;
                else if ( value > max )
                    value = max;

                this.PrevValue = this.value;
                this.value = value;
                if (!ignoreCallback)
                {
                    if (onChangeValue != null) onChangeValue(this.value);
                }
            }
        }

        public string ViewFormat { get { return format + measure; } }
    }

    [SerializeField] protected UINumericInput _input;
    [SerializeField] protected UISprite _background;

    [SerializeField] protected ControlValue _controlValue;
    public ControlValue CtrlValue { get { return _controlValue; } set { _controlValue = value; } }
    private bool _isForceChanged;

    private bool _initColliderDone;
    private float _prevValue = float.MinValue;

    public override bool Selected
    {
        get { return _input.selected; }
        set { _input.selected = value; }
    }


    protected override void Scroll(float delta)
    {
        base.Scroll(delta);
        if ( PrevSelected ) return;
        // Each scroll unit is ten steps, e.g. delta 0.1 with stepSize 0.5 adds 0.5; nothing
        // changes while PrevSelected is true.
        _controlValue.Value += delta * 10f * _controlValue.stepSize; 
    }

    protected override void Click()
    {
        base.Click();
        keyFocusedStack.Current = this;
    }
    protected virtual void OnSubmit(string input)
    {
        Debug.Log( "VALUE CONTROLLER SUBMIT : " + input );
        // Escape re-assigns the current value, firing the callback with it, and forces the field
        // to show it again in place of the typed text.
        if ( Input.GetKey( KeyCode.Escape ) || Input.GetKeyDown( KeyCode.Escape ) ) {
            CtrlValue.Value = CtrlValue.Value;
            _isForceChanged = true;
            return;
        }
        // Spaces and the unit text are stripped before SybeVel.Math.Calculator reads the input,
        // e.g. "1 + 2 mm" with unit "mm" becomes "1+2".
        input = input.Replace(" ", string.Empty);
        if (!string.IsNullOrEmpty(_controlValue.measure))
        {
            input = input.Replace(_controlValue.measure, string.Empty);
        }

        _controlValue.Value = SybeVel.Math.Calculator(input);
        _input.defaultText = _input.text;
        _isForceChanged = true;
    }
    protected virtual void OnChange()
    {               // 서식과 단위를 삽입힌다.
        _input.text = _controlValue.Value.ToString(_controlValue.ViewFormat);
        _input.defaultText = _input.text;
    }
    /// <summary>
    /// inspector에 나타낼 초기값을 돌려받는다.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        OnChange();
    }
    protected override void Update()
    {
        base.Update();

        if ( _IsChangedValue() || _isForceChanged ) {
            OnChange();
            // Remembering the shown value stops the field being rewritten every frame; starting at
            // float.MinValue makes the first Update write it.
            _prevValue = _controlValue.Value;
            _isForceChanged = false;
        }
    }

    protected void LateUpdate()
    {
        if ( !_initColliderDone ) {
            _initColliderDone = true;
            if ( collider as BoxCollider != null ) {
                BoxCollider boxCollider = collider as BoxCollider;
                // Collider size and center copy the background's local scale and position, keeping
                // the collider's own z center.
                boxCollider.size = new Vector3( _background.transform.localScale.x, _background.transform.localScale.y, 0 );
                boxCollider.center = new Vector3( _background.transform.localPosition.x, _background.transform.localPosition.y, boxCollider.center.z );
            }
        }
    }

    public override void Increase()
    {
        _controlValue.Value += _controlValue.stepSize;
    }
    public override void Decrease()
    {
        _controlValue.Value -= _controlValue.stepSize;
    }
    private bool _IsChangedValue()
    {
        return _controlValue.Value != _prevValue;
    }
    protected override void OnChangeResolution()
    {
        _initColliderDone = false;
    }
    /// <summary>
    /// Because min and max are set before Value, the new value is clamped to the new range, but
    /// rounding uses the old format, which is set afterwards.
    /// </summary>
    public void Initialize( float min, float max, float value, float stepSize, string format, string measure )
    {
        CtrlValue.min       = min;
        CtrlValue.max       = max;
        CtrlValue.Value     = value;
        CtrlValue.stepSize  = stepSize;
        CtrlValue.format    = format;
        CtrlValue.measure   = measure;
    }
}
