using UnityEngine;

/// <summary>
/// Base of the resolution-aware NGUI parts: Initialize runs once before the first Update, and
/// OnChangeResolution when the screen size changes.
/// </summary>
public abstract class RNguiBase : MonoBehaviour
{
    protected void Start()
    {
        Initialize();
    }

    protected virtual void Initialize()
    {
    }

    protected virtual void Update()
    {
    }

    protected virtual void OnChangeResolution()
    {
    }
}
