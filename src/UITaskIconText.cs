/*
 * Block view with one icon and one label drawn over two backgrounds. SetValue sizes the box from
 * the label width. Picking the parent line turns the text white and hides the second background;
 * depicking restores both.
 */
using UnityEngine;

public class UITaskIconText : UITaskElement
{
    [SerializeField]
    UILabel _text;
    [SerializeField]
    UISprite _icon;
    [SerializeField]
    UISprite _background2;
    
    Color _idleTextColor;

    public override void SetBackgroundActive(bool active)
    {
        base.SetBackgroundActive(active);
        SetBackground2Active(active);
    }
    public void SetBackground2Active(bool active)
    {
        _background2.cachedGameObject.SetActive(active);
        _background2.enabled = active;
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
        // The text is shown only when it is non-empty, and the icon whenever its name is non-null.
        bool txtExist = string.IsNullOrEmpty(element.text) == false;
        bool iconExist = null != element.icon;
        
        SetTextActive(txtExist);
        SetIconActive(iconExist);
        SetBackgroundActive(element.clickable);
        

        _icon.SetSprite(element.icon);
        _icon.color = element.iconColor;
        GUIMainBase.RescaleSquare(_icon, UITaskElement.iconSize);
        _text.text = element.text;
        _text.color = element.textColor;
        // The element's colour is kept so that OnDepickParentLine can restore it after a
        // highlight.
        _idleTextColor = element.textColor;

        // For example, relativeSize.x 5 at scale 16 gives txtW = 5*16+6 = 86. The box is then
        // 86+20+8 = 114 wide when clickable or 86+20+4 = 110 otherwise, and always 28 high.
        float txtW = _text.relativeSize.x * _text.cachedTransform.localScale.y + UITaskElement.fontMargin;
        Vector3 boxScale = new Vector3((txtW + iconSize) + (element.clickable ? UITaskElement.clickMargin : UITaskElement.clickMargin / 2F), UITaskElement.height, 1);

        // The icon sits at the left inside the box; a width of 114 gives x = (114-28) * -0.5 =
        // -43.
        _icon.cachedTransform.localPosition = new Vector3((boxScale.x - UITaskElement.height) * -0.5F, 0, -3);
        _text.cachedTransform.localPosition = new Vector3(10, 0, -5);
        background.cachedTransform.localScale = boxScale;
        _background2.cachedTransform.localScale = boxScale;

        BoxCollider collider = base.collider as BoxCollider;
        if (collider != null)
        {
            collider.size = boxScale;
            collider.enabled = element.clickable;
        }
        CachedTransform.localPosition = new Vector3(xPos + background.cachedTransform.localScale.x * 0.5f, 0, -1);
    }

    public override void OnPickParentLine()
    {	
        base.OnPickParentLine();
        _text.color = UITaskElement.hilightTextColor;

        SetBackground2Active(false);
    }
    public override void OnDepickParentLine()
    {
        base.OnDepickParentLine();
        _text.color = _idleTextColor;
        SetBackground2Active(true);
    }
}
