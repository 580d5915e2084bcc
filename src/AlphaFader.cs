/*
 * Fades this object's alpha between a start and a goal value as a ToggleEffector, tweening toward
 * _startAlpha or _goalAlpha when a state begins. It also offers a lookup that walks up the parent
 * chain for the nearest UIPanelAlpha.
 */
using UnityEngine;

public class AlphaFader : ToggleEffector
{
    [SerializeField]
    protected float _goalAlpha;
    [SerializeField]
    protected float _startAlpha = 1;

    protected override void Awake()
    {
        base.Awake();
        // A UIPanelAlpha is added only when a UIPanel exists and none is present yet, so this adds
        // at most one.
        if ( GetComponent<UIPanel>() != null && GetComponent<UIPanelAlpha>() == null ) {
            gameObject.AddComponent<UIPanelAlpha>();
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void _BeginStartState()
    {
        TweenAlpha.Begin( gameObject, _duration, _startAlpha ).method = _method;
    }

    protected override void _BeginGoalState()
    {
        TweenAlpha.Begin( gameObject, _duration, _goalAlpha ).method = _method;
    }

    public static UIPanelAlpha FindUiPanelAlpha( Transform t )
    {
        UIPanelAlpha panelAlpha = null;
        // Checks t and then each parent in turn; once the walk passes the root, t is null and the
        // helper ends the loop with a null result.
        while ( !_FindUiPanelAlphaRecursively( t, ref panelAlpha ) ) {
            if ( t != t.parent )
                t = t.parent;
            else
                break;
        }
        return panelAlpha;
    }
    private static bool _FindUiPanelAlphaRecursively( Transform t, ref UIPanelAlpha panelAlpha)
    {
        if ( t == null ) {
            panelAlpha = null;
            return true;
        }

        panelAlpha = t.GetComponent<UIPanelAlpha>();
        if ( panelAlpha != null )
            return true;
        else
            return false;
    }
}
