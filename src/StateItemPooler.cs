/*
 * Pools UIStateButton items and resets each released button to Deselected, so reused buttons start
 * unselected.
 */
using UnityEngine;

public class StateItemPooler : ItemPooler<UIStateButton>
{
    protected override void OnAwake()
    {
        base.OnAwake();

        onReleaseObject += item =>
        {
            UIStateButton btn = item as UIStateButton;
            if (btn != null) btn.SelectedState = SelectedState.Deselected;
        };
    }
}
