/*
 * Pools UIItemBase items and resets them on release and reuse: a released item is enabled,
 * deselected and loses its collider, and any localize key on its label rows is reset; an item
 * handed out gets its collider back.
 */
using UnityEngine;

public class ItemBasePooler : ItemPooler<UIItemBase>
{
    protected override void OnAwake()
    {
        base.OnAwake();

        onReleaseObject += (UIItemBase item) =>
        {
            item.IsEnabled = true;
            item.SelectedState = SelectedState.Deselected;
            item.collider.enabled = false;

            if (item != null)
            {
                // Rows that are not UILabel or have no UIChangableLocalize are skipped.
                for (int i = 0; i < item.AttributeCount; ++i)
                {
                    UILabel label = item.GetRowWidget(i) as UILabel;

                    if (label != null)
                    {
                        UIChangableLocalize localize = label.GetComponent<UIChangableLocalize>();

                        if (localize != null)
                        {
                            localize.ResetKey();
                        }
                    }
                }
            }
        };

        onGetObject += (UIItemBase item) =>
        {
            item.collider.enabled = true;
        };
    }
}
