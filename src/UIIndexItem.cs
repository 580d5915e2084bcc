/*
 * Lets the user select a contiguous range of list items by holding the left mouse button and
 * dragging. A press starts a coroutine on the root control, which re-picks the range every frame
 * until the button is released. Drag events are overridden empty, so the base drag handling does
 * not run.
 */
using System.Collections;
using UnityEngine;

public class UIIndexItem : UIListItem3
{
    //-------------------------------------------------------------------------
    #region Event Methods
    protected override void OnPress(bool pressed)
    {
        if (pressed && Input.GetMouseButtonDown(0))
        {
            itemsRootControl.StartCoroutine(this._DragSelection());
        }
    }

    protected override void OnDrag(Vector2 delta)
    {
    }
    #endregion

    //-------------------------------------------------------------------------
    #region Private Methods
    private IEnumerator _DragSelection()
    {
        int startIndex = this.ItemIndex;
        Vector2 startPosition = UICamera.lastTouchPosition;

        while (Input.GetMouseButton(0))
        {
            RaycastHit hit = new RaycastHit();
            // Casts at the start x and the current y, so sideways drift stays in the list column:
            // start (120,300), pointer (400,180) casts at (120,180).
            if (UICamera.Raycast(new Vector2(startPosition.x, UICamera.lastTouchPosition.y), out hit))
            {
                UIIndexItem item = hit.collider.GetComponent<UIIndexItem>();
                if (item != null)
                {
                    int endIndex = item.ItemIndex;
                    // Clearing first lets a shrinking drag drop items it no longer covers.
                    itemsRootControl.ResetPickedItems();
                    if (endIndex > startIndex)
                    {
                        // Start 3, end 6 picks 3,4,5,6, so the end item is picked last.
                        for (int i = startIndex; i <= endIndex; i++)
                        {
                            itemsRootControl.ForcePick(i, SelectedState.Selected1);
                        }
                    }
                    else if (endIndex < startIndex)
                    {
                        for (int i = startIndex; i >= endIndex; i--)
                        {
                            itemsRootControl.ForcePick(i, SelectedState.Selected1);
                        }
                    }
                    else
                    {
                        itemsRootControl.ForcePick(startIndex, SelectedState.Selected1);
                    }

                    if (itemsRootControl.PickedItems.Count > 0)
                    {
                        UICamera.mHover = itemsRootControl.PickedItems[itemsRootControl.PickedItems.Count - 1].gameObject;
                    }
                }
            }

            // Waits one frame per pass.
            yield return null;
        }
    }
    #endregion
}
