using UnityEngine;

/// <summary>
/// Root of the windows shown beside 3D objects; they are hidden while the camera is pinched.
/// </summary>
public class UI3DBilboardRoot : SingletonBase<UI3DBilboardRoot>
{
    public void SetEnable(bool enable)
    {
        NGUITools.SetActiveChildren(gameObject, enable);
    }
}
