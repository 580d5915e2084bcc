/*
 * Switches the mouse cursor between the system default and the Image texture, drawn with its
 * hotspot at the top-left corner.
 */
using UnityEngine;

public static class TaskCursor
{
    public enum CursorType
    {
        Default,
        Invalid,
    }
    
    
    private static Vector2 _cursorOffset = Vector2.zero;
    
    public static Texture2D Image { get; set; }
    
    public static void SetMouseCursor(CursorType cursorType)
    {
        switch(cursorType)
        {
            case CursorType.Default : 
                // A null texture restores the system cursor.
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto); 
                break;
            case CursorType.Invalid : 
                Cursor.SetCursor(Image, _cursorOffset, CursorMode.Auto); 
                break;
        }
    }
    
}
