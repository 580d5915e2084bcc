/*
 * Base view for one block in a task line. It holds fixed layout constants and a back reference to
 * its UITaskLine, and it forwards every scroll, drag, hover, press, click and double-click to that
 * line through SendMessage. Subclasses lay out icons and text in SetValue, while this class
 * handles centring, focus colouring and restoring the normal shape.
 */
using UnityEngine;

/// <summary>
/// Task Element 들의 부모 클래스로 폰트의 종류에따라 다른 Element를 사용할 수 있을 것이다
/// </summary>
public abstract class UITaskElement : UICommonButton
{
    public const float fontMargin = 6;
    public const float clickMargin = 8;
    public const float iconSize = 20;
    public const float height = 28;
    public readonly static Color hilightTextColor = Color.white;
    public readonly static Color focusedBoxColor = Color.green;

    public UITaskLine ParentLine { get; protected set; }
    public int columnIndex = -1;
    

    /// <summary>
    /// 해당 요소가 몇번재 BlockIndex에 위치하고 있는지
    /// 생성된 BlockIndex가 연속적으로 있지 않기 때문에 0~N에대한 블록 위치를
    /// 찾기위해 해당 함수를 이용한다.
    /// </summary>
    public int BlockIndex
    {
        // Counts the non-null items before this one; for example, items [A, null, B] give B the
        // index 1. An element that is not in the list gets the total number of non-null items.
        get
        {
            int count = 0;
            for (int i = 0; i < ParentLine.items.Count; i++)
            {
                if (ParentLine.items[i] == this)
                    break;

                if (ParentLine.items[i] != null)
                    ++count;
            }

            return count;
        }
    }

    public virtual void SetBackgroundActive(bool active)
    {
        background.cachedGameObject.SetActive(active);
        background.enabled = active;
    }
    public void SetReposition(float xPos)
    {
        // xPos is the block's left edge, and adding half the background width centres the block;
        // for example, xPos 10 and width 40 give 30.
        CachedTransform.localPosition = new Vector3(xPos + background.cachedTransform.localScale.x * 0.5f, 0, -1);
    }
    public void RegisterLine(UITaskLine taskLine)
    {
        ParentLine = taskLine;
    }
    public abstract void SetTextActive(bool active);
    public abstract void SetIconActive(bool active);
    public abstract void SetValue(float xPos, TaskElement element);
    

    protected override void OnScroll(float mount)
    {
        base.OnScroll(mount);
        // DontRequireReceiver means no error is raised when the line has no matching method.
        ParentLine.SendMessage("OnScroll", mount, SendMessageOptions.DontRequireReceiver);
    }
    protected override void OnDrag(Vector2 dragMount)
    {
        base.OnDrag(dragMount);
        ParentLine.SendMessage("OnDrag", dragMount, SendMessageOptions.DontRequireReceiver);
    }

    protected override void OnHover(bool isHover)
    {
        base.OnHover(isHover);
        ParentLine.SendMessage("OnHover", isHover, SendMessageOptions.DontRequireReceiver);
    }

    protected override void OnPress(bool pressed)
    {
        base.OnPress(pressed);
        ParentLine.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
        // 다중으로 선택하는 것이 Enable 되어있지 않는 상태인데, 키보드 입력이 아닌 다른 방법으로 중복으로
        // Block들이 선택될 수 있는 경우를 차단한다.
        if (ParentLine.itemsRootControl.useDualPicker || GUIMainBase.IsDownOrUpMouseLeft)
        {
            // Focus moves when the button is released, not when it is pressed.
            if (pressed == false)
            {
                UITaskSource.MoveFocus(this, true);
            }
        }
    }

    protected override void OnClick()
    {
        base.OnClick();
        ParentLine.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }
    
    protected override void OnDoubleClick()
    {
        base.OnDoubleClick();
        ParentLine.SendMessage("OnDoubleClick", SendMessageOptions.DontRequireReceiver);
    }

    public override void UpdateShape()
    {
        // Skipped while this block holds focus, so the green set by FocusShape is not painted
        // over.
        if (UITaskSource.FocusedBlock != this)
            base.UpdateShape();
    }
    public virtual void OnPickParentLine()
    {
        /* nop */
    }
    public virtual void OnDepickParentLine()
    {
        /* nop */
    }

    public void RecoveryShape()
    {
        // forcely update color
        colorController.enabled = true;
        // UpdateShape only acts when the block is not focused. Resetting the colour key and then
        // setting the same key again forces the controller to reapply it.
        UpdateShape();
        string color = colorController.GetColorKey();
        colorController.ResetColorKey();
        colorController.SetColorKey(color);
        
        background.cachedTransform.hasChanged = true; // for editor
    }

    public void FocusShape()
    {
        // The controller is disabled first so that it does not repaint over the green focus box.
        colorController.enabled = false;
        background.color = focusedBoxColor;

        background.cachedTransform.hasChanged = true; // for editor
    }
}
