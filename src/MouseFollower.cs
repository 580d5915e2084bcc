/*
 * Keeps the object at the mouse point one unit ahead of targetCamera, defaulting to Camera.main.
 */
using UnityEngine;

public class MouseFollower : MonoBehaviour
{
    public Camera targetCamera;
    void Start()
    {
        if ( targetCamera == null )
            targetCamera = Camera.main;
    }

    void Update()
    {
        transform.position = targetCamera.ScreenToWorldPoint( Input.mousePosition + Vector3.forward * 1f );
    }
}
