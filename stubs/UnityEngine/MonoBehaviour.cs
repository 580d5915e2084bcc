// Stand-in for the Unity 4 engine (UnityEngine): scripts and coroutines.
// Coroutines really wait: yield null resumes next frame, WaitForSeconds after the time has
// passed, WaitForEndOfFrame after LateUpdate, a yielded Coroutine or IEnumerator when it ends.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Runs coroutines one step at a time. StartCoroutine steps the routine to its first yield at
    /// once. After that, Tick for each phase asks Ready whether the last yielded value is
    /// satisfied. Nested enumerators run on a per-coroutine stack until the stack empties or Stop
    /// clears it.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal bool awoken, started;

        public bool useGUILayout = true;

        /// <summary>
        /// This overload does not check for an inactive object, unlike Unity, which logs an error
        /// and does not start a coroutine on an inactive game object.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = Engine.Call(this, methodName, value);
            return result is IEnumerator ? StartCoroutine((IEnumerator)result) : null;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in coroutines.ToArray()) if (c.Holds(routine)) c.Stop(); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(string methodName) { foreach (Coroutine c in coroutines.ToArray()) if (c.methodName == methodName) c.Stop(); }
        public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) c.Stop(); }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { StartCoroutine(Invoker(methodName, time, repeatRate)); }
        IEnumerator Invoker(string methodName, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            do
            {
                Engine.Call(this, methodName, null);
                if (repeatRate >= 0f) yield return new WaitForSeconds(repeatRate);
            } while (repeatRate >= 0f);
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Frame, EndOfFrame }

        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly string methodName;
        object waitingFor;
        int yieldFrame;
        float resumeTime;
        internal bool done { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
            methodName = Engine.MethodNameOf(routine);
        }

        internal bool Holds(IEnumerator routine) { return stack.Contains(routine); }

        internal void Stop()
        {
            done = true;
            stack.Clear();
            owner.coroutines.Remove(this);
        }

        bool Ready(Phase phase)
        {
            if (waitingFor is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Frame || Time.frameCount <= yieldFrame) return false;
            if (waitingFor is WaitForSeconds) return Time.time >= resumeTime;
            if (waitingFor is Coroutine) return ((Coroutine)waitingFor).done;
            if (waitingFor is AsyncOperation) return ((AsyncOperation)waitingFor).isDone;
            if (waitingFor is WWW) return ((WWW)waitingFor).isDone;
            return true;
        }

        internal void Tick(Phase phase)
        {
            if (!done && Ready(phase)) Step();
        }

        // Runs the routine to its next yield; nested routines run in place of their caller.
        internal void Step()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator) { stack.Push((IEnumerator)current); continue; }
                waitingFor = current;
                yieldFrame = Time.frameCount;
                if (current is WaitForSeconds) resumeTime = Time.time + ((WaitForSeconds)current).seconds;
                return;
            }
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress jumps straight from 0 to 1 in this stub, unlike Unity, which reports values in
        /// between while the operation loads.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; }
    }
}
