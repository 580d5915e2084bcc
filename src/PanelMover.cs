/*
 * Extends Mover for a UIPanel by drawing a wire rectangle the size of its clip range. The
 * rectangle is offset by the goal transform's local position: yellow at +offset in the start
 * state, red at -offset in the goal state.
 */
using UnityEngine;
using SybeVel;

public class PanelMover : Mover
{
    #region 필드
    private UIPanel _panel;
    #endregion

    #region 프로퍼티
    private Vector3 _gizmoGoalPosition = Const.NAN_VECTOR3;
    protected Vector3 _GizmoGoalPosition {
        get {
            if ( _goalTransform == null ) {
                Debug.LogError( "목표지점을 지정해주세요." );
                return Vector3.zero;
            }
            // In play mode the goal position is cached on first use, so later moves of the goal
            // transform don't shift the gizmo; in edit mode it is re-read on each access.
            if ( Math.IsNanVector3( _gizmoGoalPosition ) ) {
                _gizmoGoalPosition = _goalTransform.localPosition;
            }
            if ( !Application.isPlaying ) {
                _gizmoGoalPosition = _goalTransform.localPosition;
            }
            return _gizmoGoalPosition;
        }
    }

    protected UIPanel _Panel {
        get {
            if ( _panel == null ) {
                _panel = GetComponent<UIPanel>();
            }
            return _panel;
        }
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();
    }
    
    protected override void Update()
    {
        base.Update();
    }

    private void OnDrawGizmos()
    {
        // Drawing in this transform's local space lets the clipRange offset and size be used as
        // they are.
        Gizmos.matrix = transform.localToWorldMatrix;
        switch ( State ) {
            case StateType.StartPoint:
                Gizmos.color = Color.yellow;
                Gizmos.DrawWireCube( new Vector2( _GizmoGoalPosition.x + _Panel.clipRange.x, _GizmoGoalPosition.y + _Panel.clipRange.y ), new Vector2( _Panel.clipRange.z, _Panel.clipRange.w ) );
                break;
            case StateType.GoalPoint:
                Gizmos.color = Color.red;
                Gizmos.DrawWireCube( new Vector2( -_GizmoGoalPosition.x + _Panel.clipRange.x, -_GizmoGoalPosition.y + _Panel.clipRange.y ), new Vector2( _Panel.clipRange.z, _Panel.clipRange.w ) );
                break;
        }
    }
}
