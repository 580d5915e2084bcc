/*
 * Activates the children at the start state and deactivates them at the goal state.
 */
using UnityEngine;

public class PanelOnOff : ToggleEffector
{
    protected override void _BeginStartState()
    {
        NGUITools.SetActiveChildren( gameObject, true );
    }

    protected override void _BeginGoalState()
    {
        NGUITools.SetActiveChildren( gameObject, false );
    }
}
