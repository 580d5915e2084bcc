/*
 * Base for two-state effects. Subclasses supply what happens when the start or goal state begins.
 * This class holds the state, notifies onChangeState and calls the matching begin method whenever
 * State actually changes, and it re-applies the current state 0.1 seconds after each enable. The
 * static IntegrationState pushes a state onto the enabled effectors in the scene: goal reaches all
 * of them, start only Mover ones.
 */
using UnityEngine;
using System.Collections;

public abstract class ToggleEffector : MonoBehaviour
{
    public enum StateType
    {
        StartPoint,         // 시작지점
        GoalPoint           // 종료지점
    }

    public delegate void OnChangeState( StateType state );  // 상태가 변할때마다 호출되는 대리자

    [SerializeField]
    private StateType _state;

    public OnChangeState onChangeState;
    
    /// <summary>
    /// Shared by all effectors, it records only the last value set and does not track each
    /// effector's own state.
    /// </summary>
    private static StateType _integrationState = StateType.StartPoint;
    public  static StateType IntegrationState   // 씬에 있는 모든 이펙터의 상태를 세팅함.
    {
        get
        {
            return _integrationState;
        }
        set
        {
            _integrationState = value;
            switch (_integrationState)
            {
                case StateType.GoalPoint:
                    ToggleEffector[] effectors = FindObjectsOfType(typeof(ToggleEffector)) as ToggleEffector[];
                    foreach (ToggleEffector effector in effectors)
                    {
                        // Assignment goes through the State setter, so effectors already at the
                        // goal do nothing.
                        if (effector.enabled)
                            effector.State = StateType.GoalPoint;
                    }
                    break;
                default:
                    ToggleEffector[] effectors2 = FindObjectsOfType(typeof(ToggleEffector)) as ToggleEffector[];
                    foreach (ToggleEffector effector in effectors2)
                    {
                        if (effector is Mover && effector.enabled) effector.State = StateType.StartPoint;
                    }
                    break;
            }
        }
    }

    #region 프로퍼티
    public StateType State      // 상태를 변경시키는 프로퍼티
    {
        get
        {
            return _state;
        }
        set
        {
            // Equal assignments are ignored, so neither the callback nor the begin method runs
            // again; the callback sees the new state before the effect starts.
            if ( _state != value ) {
                _state = value;
                if ( onChangeState != null )
                    onChangeState( _state );

                _RefreshState();
            }
        }
    }
    public float Duration { get { return _duration; } }
    #endregion
    
    [SerializeField]
    protected float _duration = 0.25f;

    [SerializeField]
    protected UITweener.Method _method = UITweener.Method.EaseOut;
    protected virtual void Awake()
    {
    }
    protected abstract void _BeginStartState();
    protected abstract void _BeginGoalState();
    protected virtual void Update()
    {
    }

    protected virtual void OnEnable()
    {
        // Each enable re-applies the current state, even an unchanged one, 0.1 seconds later; this
        // is the only way an effect starts without a state change.
        StartCoroutine( _DelayAndRefreshState() );
    }

    /// <summary>
    /// 이펙터의 시작 지점으로 상태를 변경.
    /// </summary>
    public void GoStartState()
    {
        State = StateType.StartPoint;
        // Only the start path refreshes child UICheckbox colors, 0.1 seconds later, and does so
        // even when the state was already start.
        StartCoroutine( _DelayAndForceUpdate() );
        
    }
    /// <summary>
    /// 이펙터의 끝 지점으로 상태를 변경.
    /// </summary>
    public void GoGoalState()
    {
        State = StateType.GoalPoint;
    }
    /// <summary>
    /// 이펙터의 끝 지점과 시작 지점의 상태를 토글함.
    /// </summary>
    public void ToggleState()
    {
        switch ( State ) {
            case StateType.StartPoint: 
                GoGoalState(); 
                break;
            case StateType.GoalPoint: 
                GoStartState(); 
                break;
        }
    }
    /// <summary>
    /// 이펙터의 상태를 bool형으로 변경
    /// </summary>
    /// <param name="startOrGoal">true : 시작지점, false : 끝지점</param>
    public void BoolState( bool startOrGoal )
    {
        if ( startOrGoal ) {
            GoStartState();
        } else {
            GoGoalState();
        }
    }
    private IEnumerator _DelayAndRefreshState()
    {
        yield return new WaitForSeconds( 0.1f );
        _RefreshState();
    }
    private void _RefreshState()
    {
        switch ( _state ) {
            case StateType.StartPoint:
                _BeginStartState();
                break;
            case StateType.GoalPoint:
                _BeginGoalState();
                break;
        }
    }

    private IEnumerator _DelayAndForceUpdate()
    {
        yield return new WaitForSeconds( 0.1f );
        UICheckbox[] compArray = GetComponentsInChildren<UICheckbox>();
        foreach ( UICheckbox checkbox in compArray ) {
            checkbox.ForceUpdateColor();
        }
    }
}
