/*
 * Shows and hides this object's direct children by whether each child's position lies inside the
 * rectangle spanned by topLeft and bottomRight. LateUpdate watches this object's own position and
 * scale and calls Reposition when either changes. Reposition fills the child list through _Init,
 * then activates children that are inside and deactivates those outside.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoDisableManager : MonoBehaviour
{
    public Transform topLeft;
    public Transform bottomRight;

    Vector3 prevPosition;
    Vector3 prevScale;

    /// <summary>
    /// With this many children or fewer, _Init collects none and Reposition does nothing; for
    /// example, minCount 5 with 5 children leaves all of them untouched.
    /// </summary>
    public int minCount = 5;

    Transform _transform;
    List<Transform> _childs = new List<Transform>();
    private Transform _Transform
    {
        get 
        {
            if(_transform == null) _transform = transform;
            return _transform;
        }
    }

    /// <summary>
    /// prevScale starts at zero, so the first frame with any nonzero scale runs Reposition; a child
    /// moving by itself does not trigger a pass.
    /// </summary>
    void LateUpdate()
    {
        if (_Transform.position != prevPosition || _Transform.lossyScale != prevScale)
        {
            prevPosition = _Transform.position;
            prevScale = _Transform.lossyScale;
            Reposition();
        }
    }
    public void Reposition()
    {
        
        // The list is built once, so children added later are not picked up, while an empty list
        // retries _Init on every call.
        if (_childs.Count == 0)
        {
            _Init();
        }

        if (_childs.Count == 0) return;

        foreach (var transform in _childs)
        {
            if (!transform.gameObject.activeInHierarchy)
            {
                if (_IsContains(transform.position))
                {
                    transform.gameObject.SetActive(true);
                }
            }
            else
            {
                if (!_IsContains(transform.position))
                {
                    transform.gameObject.SetActive(false);
                }
            }
        }
    }

    void _Init()
    {
        if (_Transform.childCount <= minCount) return;

        for (int i = 0, imax = _Transform.childCount; i < imax; i++)
        {
            _childs.Add(_Transform.GetChild(i));
        }
    }

    /// <summary>
    /// A point counts as contained when both its x and its y lie inside the box.
    /// </summary>
    bool _IsContains(Vector3 position)
    {
        // Edges count as inside: with topLeft x 0 and bottomRight x 10, a point at x 10 passes. Z
        // is ignored.
        bool greater = position.x < topLeft.position.x || position.x > bottomRight.position.x;
        if (greater) return false;

        bool less = position.y > topLeft.position.y || position.y < bottomRight.position.y;
        if (less) return false;
        
        return true;
    }
}
