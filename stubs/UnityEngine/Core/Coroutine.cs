// Stand-in for the Unity engine (UnityEngine.YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation): what a coroutine waits on, and its stepping.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Done at once, so yielding one resumes on the next frame, while Unity's loading
        /// operations stay unfinished over several frames with progress between 0 and 1.
        /// </summary>
        public virtual bool isDone => true;
        public virtual float progress => isDone ? 1f : 0f;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _root;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        object _wait;
        int _frame;
        bool _atEndOfFrame;
        double _resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _root = routine;
            _stack.Push(routine);
        }

        // Whether what it yielded lets it go on in this phase of the frame (the end-of-frame phase or the one after Update).
        internal bool Ready(bool endOfFrame)
        {
            if (_owner._destroyed) _done = true;
            if (_done) return false;
            if (_wait is WaitForEndOfFrame) return endOfFrame && (_frame < Time.frameCount || !_atEndOfFrame);
            if (endOfFrame || _frame >= Time.frameCount) return false;
            if (_wait is WaitForSeconds) return Time._time >= _resumeAt;
            if (_wait is Coroutine c) return c._done;
            if (_wait is AsyncOperation op) return op.isDone;
            return true;
        }

        internal void Step()
        {
            while (!_done && !_owner._destroyed)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { EngineHost.Report(e); _done = true; return; }
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) _done = true;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _wait = top.Current;
                _frame = Time.frameCount;
                _atEndOfFrame = EngineHost._atEndOfFrame;
                if (_wait is WaitForSeconds w) _resumeAt = Time._time + w._seconds;
                return;
            }
        }
    }
}
