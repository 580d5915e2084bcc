/*
 * Block view for a TaskDualElement that places an icon, a label, a second icon and a second label
 * in one box over two backgrounds. SetValue measures both labels, sizes the box and places the
 * four parts. Picking the parent line turns both labels white and hides the second background, and
 * depicking restores the colours saved in SetValue.
 */
using UnityEngine;

public class UITaskIconTextIconText : UITaskElement
{
    [SerializeField]
    UILabel _text;
    [SerializeField]
    UISprite _icon;

    [SerializeField]
    UILabel _text2;
    [SerializeField]
    UISprite _icon2;
    [SerializeField]
    UISprite _background2;

    Color _idleColor;
    Color _idleColor2;

    public void SetBackground2Active(bool active)
    {
        _background2.cachedGameObject.SetActive(active);
        _background2.enabled = active;
    }
    public void SetIconActive2(bool active)
    {
        _icon2.cachedGameObject.SetActive(active);
        _icon2.enabled = active;
    }
    public void SetTextActive2(bool active)
    {
        _text2.cachedGameObject.SetActive(active);
        _text2.enabled = active;
    }
    public override void SetBackgroundActive(bool active)
    {
        base.SetBackgroundActive(active);
        SetBackground2Active(active);
    }
    public override void SetTextActive(bool active)
    {
        _text.cachedGameObject.SetActive(active);
        _text.enabled = active;
    }
    public override void SetIconActive(bool active)
    {
        _icon.cachedGameObject.SetActive(active);
        _icon.enabled = active;
    }

    public override void SetValue(float xPos, TaskElement element)
    {
        // Requires a TaskDualElement. With any other element the as-cast gives null and the next
        // line throws.
        TaskDualElement dualElem = element as TaskDualElement;

        SetTextActive(string.IsNullOrEmpty(dualElem.text) == false);
        SetTextActive2(string.IsNullOrEmpty(dualElem.text2) == false);
        SetIconActive(null != dualElem.icon);
        SetIconActive2(null != dualElem.icon2);
        SetBackgroundActive(dualElem.clickable);

        _icon.SetSprite(dualElem.icon);
        _icon2.SetSprite(dualElem.icon2);
        _icon.color = dualElem.iconColor;
        _icon2.color = dualElem.iconColor2;
        GUIMainBase.RescaleSquare(_icon, UITaskElement.iconSize);
        GUIMainBase.RescaleSquare(_icon2, UITaskElement.iconSize);

        _text.text = dualElem.text;
        _text2.text = dualElem.text2;
        _text.color = dualElem.textColor;
        _text2.color = dualElem.textColor2;
        _idleColor = dualElem.textColor;
        _idleColor2 = dualElem.textColor2;

        float txtW = _text.relativeSize.x * _text.cachedTransform.localScale.y + UITaskElement.fontMargin;
        float txt2W = _text2.relativeSize.x * _text2.cachedTransform.localScale.y + UITaskElement.fontMargin;
        // For example, txtW 86 and txt2W 70 on a clickable element give a width of 86+70+40+8*2 =
        // 212. When the element is not clickable each margin is 4, which gives 204.
        Vector3 boxScale = new Vector3((txtW + txt2W + iconSize * 2) + (dualElem.clickable ? UITaskElement.clickMargin : UITaskElement.clickMargin / 2F) * 2, UITaskElement.height, 1);

        // Continuing with width 212: the icon is at x = -92, the text at -92 + (28+86-6)/2 = -38,
        // the second text at (212-70-6)/2 = 68 and the second icon at 68 - (28+70)/2 = 19.
        _icon.cachedTransform.localPosition = new Vector3((boxScale.x - UITaskElement.height) * -0.5F, 0, -3);
        _text.cachedTransform.localPosition = new Vector3(_icon.cachedTransform.localPosition.x - (height + txtW - fontMargin) * -0.5f, 0, -5);
        _text2.cachedTransform.localPosition = new Vector3((boxScale.x - txt2W - fontMargin) * 0.5f, 0, -5);
        _icon2.cachedTransform.localPosition = new Vector3(_text2.cachedTransform.localPosition.x - (height + txt2W) * 0.5f, 0, -3);

        // Both backgrounds and the collider share the same box size.
        background.cachedTransform.localScale = boxScale;
        _background2.cachedTransform.localScale = boxScale;

        BoxCollider collider = base.collider as BoxCollider;
        if (collider != null)
        {
            collider.size = boxScale;
            collider.enabled = dualElem.clickable;
        }
        CachedTransform.localPosition = new Vector3(xPos + background.cachedTransform.localScale.x * 0.5f, 0, -1);
    }

    public override void OnPickParentLine()
    {
        base.OnPickParentLine();
        _text.color = UITaskElement.hilightTextColor;
        _text2.color = UITaskElement.hilightTextColor;
        SetBackground2Active(false);
    }
    public override void OnDepickParentLine()
    {
        base.OnDepickParentLine();
        // Each label returns to its own text colour.
        _text.color = _idleColor;
        _text2.color = _idleColor2;
        SetBackground2Active(true);
    }
}
