using UnityEngine;
using SybeVel;

/// <summary>
/// 목표지점을 지정하면 이동 애니메이션을 하는 RNGUI 컴포넌트
/// 두 모드가 있는데 첫 번째 모드는 시작포인트에서 목표포인트의 위치로 이동하는 방식,
/// 두 번째 모드는 목표포인트의 이미지에서 자신의 위치로 빨려들어오는 방식.
/// </summary>
public class Mover : ToggleEffector
{
    /// <summary>
    /// 인스펙터를 통해 목표지점을 받아온다. 이 이동체는 해당 목표지점까지 이동한다.
    /// </summary>
    [SerializeField]
    protected Transform _goalTransform;

    private bool _doneInit = false;      // 현재 이 오브젝트의 상태값이 초기화 되었는지 확인함.

    protected Vector3 _startLocalPosition = Const.NAN_VECTOR3;      // 자신의 시작상태 위치
    protected Vector3 _goalLocalPosition = Const.NAN_VECTOR3;       // 목표지점의 상태 위치

    protected override void Awake()
    {
        base.Awake();
        _InitializeStatePosition();
    }
    private void _InitializeStatePosition() {
        _doneInit = true;
        // Whichever position the object starts at is taken as its current state, and the other end
        // is worked out from _goalTransform.
        switch ( State ) {
            case StateType.StartPoint:      // 현재 상태가 시작지점상태이면
                _startLocalPosition = transform.localPosition;
                // The goal is converted into parent-local space, because the tween moves
                // localPosition.
                _goalLocalPosition = (Vector3)(transform.parent.worldToLocalMatrix * new Vector4( _goalTransform.position.x, _goalTransform.position.y, _goalTransform.position.z, 1 ));
                break;
            case StateType.GoalPoint:       // 현재 상태가 목표지점상태이면
                // In the goal state the start is the goal mirrored through the current position,
                // e.g. object at 0 and goal at 5 give a start at -5.
                Vector3 subPosition = _goalTransform.position - transform.position;
                Vector3 startWorldPosition = transform.position - subPosition;
                _goalLocalPosition = transform.localPosition;
                _startLocalPosition = (Vector3)(transform.parent.worldToLocalMatrix * new Vector4( startWorldPosition.x, startWorldPosition.y, startWorldPosition.z, 1 ));
                break;
        }
    }
    protected void LateUpdate()
    {
        // A resolution change clears _doneInit, so both end points are computed again next
        // LateUpdate from the current layout.
        if ( !_doneInit ) {
            _InitializeStatePosition();
        }
    }
    protected override void Update()
    {
        base.Update();
    }

    public void OnChangeResolution()
    {
        _doneInit = false;
    }

    protected override void _BeginStartState()
    {
        TweenPosition.Begin( gameObject, _duration, _startLocalPosition ).method = _method;
    }

    protected override void _BeginGoalState()
    {
        TweenPosition.Begin( gameObject, _duration, _goalLocalPosition ).method = _method;
    }
}
