/*
 * Fits every camera in cameras to the screen area covered by the background widget, so the 3D
 * views render inside that panel. While the window is open, OnLateUpdate calls Reset whenever the
 * background moves or changes scale, and ViewPortRoot calls it when the window opens.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UI3DViewPort : UIControlBase
{
    public Camera[] cameras;
    public ViewPortRoot viewPortRoot;

    Vector3 _prevScale;
    Vector3 _prevPosition;

    float _prevFullSize;


    protected override void OnAwake()
    {
    }
    protected override void OnStart()
    {

    }
    protected override void OnUpdate()
    {
        
    }

    protected override void OnLateUpdate()
    {

        if (!window.IsOpened)
            return;

        if (cameras != null && background != null)
        {

            if (background.transform.lossyScale != _prevScale)
            {
                _prevScale = background.transform.lossyScale;
                Reset();
            }

            if (background.transform.position != _prevPosition)
            {
                _prevPosition = background.transform.position;
                Reset();
            }


        }
    }

    public void Reset()
    {
        if (!window.IsOpened)
            return;

        if (Application.isPlaying)
        {
            // In play mode the background becomes fully transparent, keeping its RGB, so only the
            // camera image shows.
            background.color = new Color(background.color.r, background.color.g, background.color.b, 0);
        }

        var bgPos = background.transform.position;
        // Treats the background's world scale as its size around its position to find the corners.
        var halfScale = (Vector2)(background.transform.lossyScale * 0.5f);

        Vector3 topLeft = new Vector3(bgPos.x - halfScale.x, bgPos.y + halfScale.y, bgPos.z);
        Vector3 bottomRight = new Vector3(bgPos.x + halfScale.x, bgPos.y - halfScale.y, bgPos.z);

        Camera uicam = ScreenResolution.Instance.cameraUI.camera;

        var topLeftPoint = uicam.WorldToScreenPoint(topLeft);
        var bottomRightPoint = uicam.WorldToScreenPoint(bottomRight);
        // Builds a normalized viewport: on a 1000x500 screen with corners at (100,400) and
        // (600,100), this gives x 0.1, y 0.2, width 0.5 and height 0.6.
        var rect = new Rect(topLeftPoint.x / Screen.width, bottomRightPoint.y / Screen.height, ((bottomRightPoint.x - topLeftPoint.x) / Screen.width), (topLeftPoint.y - bottomRightPoint.y) / Screen.height);

        float height = (float)rect.height;
        foreach (Camera cam in cameras)
        {
            if (rect != cam.rect)
            {
                cam.rect = rect;
            }
            if (cam.orthographicSize != height)
            {
                // The orthographic size is set to the normalized height, here 0.6.
                cam.orthographicSize = height;
            }
        }
        // Sends Refresh to every component under the billboard window root after the cameras
        // change.
        Root3D.Instance.bilboardWindowRoot.BroadcastMessage("Refresh");
        
    }
}
