// Stand-in for the Unity engine (UnityEngine.Events: UnityEvent, UnityAction): listeners kept in a list and run in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        protected readonly List<TAction> _listeners = new List<TAction>();

        public void AddListener(TAction call) { _listeners.Add(call); }
        public void RemoveListener(TAction call) { _listeners.Remove(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }

        // A copy, so a listener may add or remove listeners while the event runs.
        protected TAction[] Calls() { return _listeners.ToArray(); }
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var call in Calls()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var call in Calls()) call(arg0); }
    }
}
