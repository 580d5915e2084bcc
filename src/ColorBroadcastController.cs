/*
 * After applying its own key, it pushes the same color key to every target, and each target then
 * recolors its own widget.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorBroadcastController : ColorController
{
    public List<ColorController> broadcastTargets;

    public override void ForceUpdate()
    {
        base.ForceUpdate();

        foreach (ColorController controller in broadcastTargets)
        {
            controller.SetColorKey(_colorKey);
        }
    }
}
