using UnityEngine;

/// <summary>
/// Drags its target (a window) with the pointer, kept inside restrictPanel's clipped area.
/// </summary>
public class UIDragObject2 : MonoBehaviour
{
    public Transform target;
    public UIPanel restrictPanel;

    void OnDrag(Vector2 delta)
    {
        if (target == null || !enabled)
            return;

        // The pointer delta is in screen pixels, and pixelSizeAdjustment turns it into UI units.
        // With no UIRoot the factor is 1.
        float adjust = UIRoot.list.Count > 0 ? UIRoot.list[0].pixelSizeAdjustment : 1f;
        Vector3 position = target.localPosition + new Vector3(delta.x, delta.y, 0f) * adjust;

        // Only the target's origin is clamped, not its edges. A clip range of (0, 0, 1280, 720)
        // keeps x within -640..640.
        if (restrictPanel != null && restrictPanel.clipping != UIDrawCall.Clipping.None)
        {
            Vector4 clip = restrictPanel.clipRange;
            position.x = Mathf.Clamp(position.x, clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f);
            position.y = Mathf.Clamp(position.y, clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f);
        }

        target.localPosition = position;
    }
}
