/*
 * Turns the object by right-drag mouse motion, scaled by rotateRatio.
 */
using UnityEngine;

public class RotateCamera : MonoBehaviour
{
    public float rotateRatio = 0.1f;
    private Vector2 _prevMouse;
    void Start()
    {
    }

    void Update()
    {
        if ( Input.GetMouseButtonDown( 1 ) ) {
            _prevMouse = Input.mousePosition;
        }
        if ( Input.GetMouseButton( 1 ) ) {
            Vector2 mousePos = Input.mousePosition;
            Vector2 subDif = mousePos - _prevMouse;
            // Vertical motion rotates about x and horizontal motion about y, e.g. 10 pixels right
            // at ratio 0.1 gives 1 degree about y.
            transform.Rotate( new Vector2( -subDif.y, subDif.x ) * rotateRatio );
            _prevMouse = Input.mousePosition;
        }
    }
}
