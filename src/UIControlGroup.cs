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

    /// <summary>
    /// Every child is activated. Only items-root children found by the last Refresh also receive
    /// Open.
    /// </summary>
    public void Open()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform childTranform = transform.GetChild(i);
            
            if(_itemsRootTransformList.Contains(childTranform))
            {
                childTranform.gameObject.SetActive(true);
                childTranform.SendMessage("Open", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                childTranform.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Rebuilds the item-root list; it must run after the children change, or Open uses a stale
    /// list.
    /// </summary>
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
            Transform childTranform = transform.GetChild(i);

            // Only logs the error; a Window child is still processed.
            if (childTranform.GetComponent<Window>() != null)
                Debug.LogError("해당 그룹 하위에는 Window가 존재할 수 없습니다.");

            UIItemsRootControl iirc = childTranform.GetComponent<UIItemsRootControl>();

            if (iirc != null)
                _itemsRootTransformList.Add(iirc.transform);
        }
    }
}
