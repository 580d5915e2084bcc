using UnityEngine;

/// <summary>
/// The workspace page: the source view of the loaded task.
/// </summary>
public class WorkspaceWindow : Window
{
    public UITaskSource source;

    /// <summary>
    /// Shows TSKCommon.srcList in the source view.
    /// </summary>
    public void LoadTaskSource()
    {
        source.RedrawUI();
    }
}
