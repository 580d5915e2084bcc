/*
 * Confirmation window with a text viewer; Open closes an already open window first, so every Open
 * starts from the closed state.
 */
using UnityEngine;

public class UIConfirmWindow : Window
{
    public UITextViewer textViewer;

    public override void Open()
    {
        if (IsOpened)
            Close();

        base.Open();
    }
}
