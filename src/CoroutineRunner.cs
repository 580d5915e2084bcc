/*
 * Queues coroutine steps through chained Add calls, wrapping actions, log lines, delays and level
 * loads as IEnumerators. RunCoroutine starts one driver on the MonoBehaviour given to the
 * constructor. The driver starts each step on that worker in insertion order and waits for it to
 * finish before starting the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 코루틴 빌더.
/// 해당 객체가 들어갈 스크립트의 인스턴스를 받아 실행시킨다.
/// </summary>
public class CoroutineRunner
{
    protected List<IEnumerator> _coroutines;
    protected MonoBehaviour _worker;

    public CoroutineRunner( MonoBehaviour worker )
    {
        _worker = worker;
        _coroutines = new List<IEnumerator>();
    }
    /// <summary>
    /// 코루틴을 실행시킨다.
    /// </summary>
    public void RunCoroutine()
    {
        _worker.StartCoroutine( _Run() );
    }
    /// <summary>
    /// 코루틴을 추가시킨다. 실행순서는 추가되는 순서대로 한다.
    /// </summary>
    /// <param name="enumerator">추가될 코루틴</param>
    public CoroutineRunner Add( IEnumerator enumerator )
    {
        _coroutines.Add( enumerator );
        // Returning the runner lets calls chain, e.g. new
        // CoroutineRunner(this).AddDelay(1).AddLog("done").RunCoroutine().
        return this;
    }
    public CoroutineRunner Add( Action action )
    {
        _coroutines.Add( _Action( action ) );
        return this;
    }

    public CoroutineRunner AddLog( object message )
    {
        _coroutines.Add( _Log( message ) );
        return this;
    }

    /// <summary>
    /// 정해진 초만큼 기다려준다.
    /// </summary>
    /// <param name="seconds">초단위</param>
    /// <returns>CoroturnBuilder 이 객체</returns>
    public CoroutineRunner AddDelay( float seconds )
    {
        _coroutines.Add( _Delay( seconds ) );
        return this;
    }

    public CoroutineRunner AddLoadLevel( int level )
    {
        _coroutines.Add( _LoadLevel( level ) );
        return this;
    }

    private IEnumerator _LoadLevel( int level )
    {
        yield return Application.LoadLevelAsync( level );
    }

    private IEnumerator _Log( object message )
    {
        Debug.Log( DateTime.Now + ":" + message.ToString() );
        yield break;
    }
    private IEnumerator _Delay( float seconds )
    {
        // Zero or negative seconds skip the WaitForSeconds and end the step right away.
        if ( seconds > 0 ) {
            yield return new WaitForSeconds( seconds );
        } else {
            yield break;
        }
    }
    private IEnumerator _Action( Action action )
    {
        // The action runs when its turn comes during the run, not when Add is called.
        action.Invoke();
        yield break;
    }
    private IEnumerator _Run()
    {
        if ( _coroutines.Count == 0 ) {
            yield break;
        }
        // Count is read on every pass, so steps added during a run are still reached; yielding the
        // started Coroutine makes the driver wait for that step.
        for ( int ix = 0; ix < _coroutines.Count; ++ix ) {
            yield return _worker.StartCoroutine( _coroutines[ ix ] );
        }
    }
}
