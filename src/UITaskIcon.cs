/*
 * Block view that shows only an icon, sized from its texture, with an optional clickable
 * background.
 */
using UnityEngine;

public class UITaskIcon : UITaskElement
{
    [SerializeField]
    UISprite _icon;

    public override void SetIconActive(bool active)
    {
        _icon.cachedGameObject.SetActive(active);
        _icon.enabled = active;
    }

    public override void SetTextActive(bool active)
    {
        // nop
    }
    
    public override void SetValue(float xPos, TaskElement element)
    {
        // w is the larger side of the texture, so 64x48 gives 64. It stays 0 when no image is
        // found, and it is passed to RescaleSquare.
        int w = 0;
        bool iconExist = null != element.icon;

        SetIconActive(iconExist);
        SetBackgroundActive(element.clickable);

        _icon.SetSprite(element.icon);
        Texture2D icon = SingletonBase<TextureResources>.Instance.GetImage(element.icon);

        if (icon != null)
        {
            w = icon.width > icon.height ? icon.width : icon.height;
        }

        GUIMainBase.RescaleSquare(_icon, w);

        // The background and collider take the icon's resulting scale so the box matches the icon.
        // Clicks are enabled only for clickable elements.
        Vector3 boxScale = new Vector3(_icon.transform.localScale.x, _icon.transform.localScale.y, 1);
        _icon.transform.localPosition = new Vector3(0, 0, -3);
        background.cachedTransform.localScale = boxScale;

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
    }
    public override void OnDepickParentLine()
    {
        base.OnDepickParentLine();
    }
}
