/*
 * On hover, shows a preview popup at the mouse position when preview data exists, and otherwise
 * shows the plain tooltip text. SetPreview creates the preview data on first use and overwrites
 * its fields after that.
 */
using UnityEngine;

public class UIExampleListItem : UIListItem3
{
    public PreviewItem preview = null;

    protected override void OnTooltip(bool show)
    {
        if (preview != null)
        {
            if (show)
            {
                PreviewProcess(preview);
            }
            else
            {
                // Passing null hides the preview when the hover ends.
                PreviewProcess(null);
            }
        }
        else //preview data가 존재하지 않는 경우 툴팁으로 표시
        {
            if (show)
                TooltipProcess(tooltipText);
            else
                TooltipProcess(null);
        }
    }

    /// <summary>
    /// Virtual, so a subclass can change how or where the preview is shown; the one-argument
    /// overload always passes the current mouse position.
    /// </summary>
    protected virtual void PreviewProcess(PreviewItem item, Vector2 mousePos)
    {
        UIPreview.ShowText(gameObject, item, mousePos);
    }

    protected void PreviewProcess(PreviewItem item)
    {
        PreviewProcess(item, Input.mousePosition);
    }
    
    public void SetPreview(string title, string subTitle, string previewText)
    {
        if (preview == null)
        {
            preview = new PreviewItem();
        }
        preview.title = title;
        preview.subTitle = subTitle;
        preview.previewText = previewText;
    }
}
