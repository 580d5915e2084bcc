using UnityEngine;

/// <summary>
/// Turns the 3D camera around its target: a drag turns it, the wheel or a pinch moves it nearer or
/// farther, and the up-down motion moves the target up or down.
/// </summary>
public class Camera3DController : MonoBehaviour
{
    public Transform target;
    public float rotateRatio = 0.2f;
    public float zoomRatio = 10f;
    public float upDownRatio = 10f;
    public float minDistance = 1f;
    public float maxDistance = 100f;

    Vector3 TargetPosition
    {
        get { return target == null ? Vector3.zero : target.position; }
    }

    /// <summary>
    /// A horizontal drag turns around the up axis, a vertical drag tilts.
    /// </summary>
    public void OnDrag(Vector3 delta)
    {
        Vector3 pivot = TargetPosition;
        transform.RotateAround(pivot, Vector3.up, delta.x * rotateRatio);
        transform.RotateAround(pivot, transform.right, -delta.y * rotateRatio);
        transform.LookAt(pivot);
    }

    /// <summary>
    /// A positive amount moves nearer, within minDistance and maxDistance of the target.
    /// </summary>
    public void OnScroll(float amount)
    {
        Vector3 pivot = TargetPosition;
        Vector3 offset = transform.position - pivot;
        float distance = Mathf.Clamp(offset.magnitude - amount * zoomRatio, minDistance, maxDistance);
        transform.position = pivot + offset.normalized * distance;
    }

    public void OnUpDownKey(float amount)
    {
        Vector3 move = Vector3.up * amount * upDownRatio;
        transform.position += move;
        if (target != null)
            target.position += move;
    }
}
