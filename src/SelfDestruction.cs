using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class SelfDestruction : MonoBehaviour
{
    private IEnumerator Start()
    {
        Debug.Log( "D" );
        // Destruction waits for the end of the first frame; DestroyImmediate is used because it
        // also runs in edit mode.
        yield return new WaitForEndOfFrame();
        DestroyImmediate( gameObject );
    }
}
