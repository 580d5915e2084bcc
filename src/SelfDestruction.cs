using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class SelfDestruction : MonoBehaviour
{
    private IEnumerator Start()
    {
        Debug.Log( "D" );
        // Destruction waits for the end of the first frame while playing; in edit mode coroutines
        // do not resume, so it happens at once. DestroyImmediate is used because it also runs in
        // edit mode.
        if (Application.isPlaying)
            yield return new WaitForEndOfFrame();
        DestroyImmediate( gameObject );
    }
}
