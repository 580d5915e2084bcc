using UnityEngine;

/// <summary>
/// Root of the 3D view: its camera controller and the root of the windows shown beside 3D
/// objects.
/// </summary>
public class Root3D : SingletonBase<Root3D>
{
    public UI3DBilboardRoot bilboardWindowRoot;
    public Camera3DController camera3DController;

    /// <summary>
    /// A pinch is under way while more than one finger touches.
    /// </summary>
    public static bool IsMultiTouching
    {
        get { return Input.touchCount > 1; }
    }
}
