/*
 * Window holding a text editor for input and a text viewer for display; all behaviour comes from
 * Window.
 */
using UnityEngine;

public class UIPromptWindow : Window
{
    public UITextEditor textEditor;

    public UITextViewer textViewer;
}
