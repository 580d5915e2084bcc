using UnityEngine;

/// <summary>
/// A value part that the arrow keys, the wheel and clicks raise or lower. The arrow keys go to the
/// part on top of keyFocusedStack; up and right increase, down and left decrease.
/// </summary>
public abstract class RNguiIncreaseDecrease : RNguiBase
{
    const float PressingThresholdArrow = 0.1f;

    public static DontOverlapStack<RNguiIncreaseDecrease> keyFocusedStack = new DontOverlapStack<RNguiIncreaseDecrease>();

    float _increasePressingTime;
    float _decreasePressingTime;
    bool _selected;

    public virtual bool Selected
    {
        get { return _selected; }
        set { _selected = value; }
    }

    /// <summary>
    /// Selected as it was at the end of the last frame.
    /// </summary>
    public bool PrevSelected { get; private set; }

    public abstract void Increase();
    public abstract void Decrease();

    protected virtual void Scroll(float delta)
    {
    }

    protected virtual void Click()
    {
    }

    protected virtual void OnScroll(float delta)
    {
        Scroll(delta);
    }

    protected virtual void OnClick()
    {
        Click();
    }

    protected override void Update()
    {
        base.Update();
        PrevSelected = Selected;
    }

    public void CheckPressArrowKey()
    {
        bool increase = Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.RightArrow);
        bool decrease = Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.LeftArrow);

        // A held key repeats every PressingThresholdArrow seconds.
        if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.RightArrow)) _increasePressingTime += Time.deltaTime;
        if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.LeftArrow)) _decreasePressingTime += Time.deltaTime;

        if (increase || _increasePressingTime > PressingThresholdArrow)
        {
            _increasePressingTime = 0;
            Increase();
        }
        if (decrease || _decreasePressingTime > PressingThresholdArrow)
        {
            _decreasePressingTime = 0;
            Decrease();
        }
    }
}
