/*
 * Tracks which direct children carry a UIItemsRootControl. Refresh rebuilds that list and logs an
 * error for each child that has a Window. Open activates every direct child and also sends "Open"
 * to those in the list, so Refresh must run after the children change. Runs in edit mode as well;
 * here refreshNow is only ever cleared, by Refresh.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UIControlGroup : MonoBehaviour
{
    [SerializeField]
    private List<Transform> _itemsRootTransformList = new List<Transform>();

    public bool refreshNow;

    void Update()
    {
    }

    public void Open()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform childTransform = transform.GetChild(i);
            
            if(_itemsRootTransformList.Contains(childTransform))
            {
                childTransform.gameObject.SetActive(true);
                childTransform.SendMessage("Open", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                childTransform.gameObject.SetActive(true);
            }
        }
    }

    public void Refresh()
    {
        refreshNow = false;
        _WatchChildWindow();
    }

    private void _WatchChildWindow()
    {
        _itemsRootTransformList.Clear();

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform childTransform = transform.GetChild(i);

            if (childTransform.GetComponent<Window>() != null)
                Debug.LogError("해당 그룹 하위에는 Window가 존재할 수 없습니다.");

            UIItemsRootControl itemsRoot = childTransform.GetComponent<UIItemsRootControl>();

            if (itemsRoot != null)
                _itemsRootTransformList.Add(itemsRoot.transform);
        }
    }
}
