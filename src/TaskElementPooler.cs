/*
 * Pools UITaskElement items; on release each one is deselected and its text, background and icon
 * are hidden, so a reused element shows nothing until it is set up again.
 */
using UnityEngine;

public class TaskElementPooler : ItemPooler<UITaskElement>
{
    protected override void OnAwake()
    {
        base.OnAwake();

        onReleaseObject += item =>
        {
            item.SelectedState = SelectedState.Deselected;

            item.SetTextActive(false);
            item.SetBackgroundActive(false);
            item.SetIconActive(false);
        };
    }
}
