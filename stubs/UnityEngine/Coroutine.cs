// Stand-in for the Unity engine's coroutines: Coroutine, YieldInstruction, WaitForSeconds(Realtime),
// WaitForEndOfFrame, CustomYieldInstruction and AsyncOperation. A coroutine runs
// at once up to its first yield, then is resumed by the frame loop: after Update for null and
// timed waits, at the end of the frame for WaitForEndOfFrame; a yielded IEnumerator runs nested.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIns;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> doneWhen = () => true;
        public bool isDone { get { return doneWhen(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        int resumeFrame;
        float until = -1f;
        bool endOfFrame;
        Func<bool> waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
            Engine.Coroutines.Add(this);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
            Engine.Coroutines.Remove(this);
        }

        // Whether the frame loop should resume it now (at the end of the frame or in the update phase).
        internal bool Ready(bool atEndOfFrame)
        {
            if (done) return false;
            if (endOfFrame) return atEndOfFrame;
            if (atEndOfFrame || Time.frameCount < resumeFrame) return false;
            if (until >= 0f && Time.time < until) return false;
            if (waitUntil != null && !waitUntil()) return false;
            return true;
        }

        internal void Step()
        {
            endOfFrame = false; until = -1f; waitUntil = null;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Engine.LogException(e); Stop(); return; }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                resumeFrame = Time.frameCount + 1;
                if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
                if (y is WaitForSeconds) until = Time.time + ((WaitForSeconds)y).seconds;
                else if (y is WaitForEndOfFrame) endOfFrame = true;
                else if (y is Coroutine) { var other = (Coroutine)y; waitUntil = () => other.done; }
                else if (y is AsyncOperation) { var op = (AsyncOperation)y; waitUntil = () => op.isDone; }
                return;
            }
        }
    }
}
