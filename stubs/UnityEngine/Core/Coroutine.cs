// Stands in for the Unity engine: coroutines and the yield instructions the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each Coroutine keeps a stack of enumerators. Step pushes a yielded enumerator and pops a
    /// finished one, stopping the coroutine when the last one is popped. It returns at the first
    /// other yield, which then waits for a later frame, for the end of the frame, or for another
    /// coroutine to finish. An exception is logged and ends the coroutine.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Waited on as a nested enumerator: the coroutine waits a frame while keepWaiting holds.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float waitTime;
        float until = -1f;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                return Time.realtimeSinceStartup < until;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, atEndOfFrame;
        internal int waitFrame;
        Coroutine waitingFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
            World.coroutines.Add(this);
        }

        internal bool ReadyInFrame { get { return !done && !atEndOfFrame && waitFrame < World.frame && (waitingFor == null || waitingFor.done); } }

        /// <summary>Runs the routine until it yields something that must be waited for.</summary>
        internal void Step()
        {
            atEndOfFrame = false;
            waitingFor = null;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, owner); Stop(); return; }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) Stop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested) { stack.Push(nested); continue; }
                if (yielded is Coroutine other)
                {
                    if (other.done) continue;
                    waitingFor = other;
                }
                else if (yielded is WaitForEndOfFrame) atEndOfFrame = true;
                waitFrame = World.frame;
                return;
            }
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
            World.coroutines.Remove(this);
        }
    }
}
