// Stand-in for the Unity engine (UnityEngine.Events: UnityEvent, UnityAction): the calls set in a prefab, then the listeners added in code, run in order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A call set in a prefab: a method of a target object, with an argument or none.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public Object objectArgument;
        public string argument;

        // Runs target.methodName with the set argument, or with the event's own when none is set; without one, its method of no parameters.
        internal void Invoke(object[] eventArgs)
        {
            if (!Object.Alive(target)) return;
            MethodInfo m = EngineHost.FindMethod(target.GetType(), methodName, 1);
            Type p = m?.GetParameters()[0].ParameterType;
            object[] args = m == null ? null
                : objectArgument is GameObject go && typeof(Component).IsAssignableFrom(p) ? new object[] { go.GetComponent(p) }
                : objectArgument != null ? new object[] { objectArgument }
                : argument != null ? new[] { Convert.ChangeType(argument, p, CultureInfo.InvariantCulture) }
                : eventArgs.Length == 1 ? eventArgs : null;
            if (args == null) m = EngineHost.FindMethod(target.GetType(), methodName, 0);
            if (m != null) EngineHost.Call(target, m, args);
        }
    }

    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
    }

    public abstract class UnityEventBase<TAction> : UnityEventBase where TAction : Delegate
    {
        protected readonly List<TAction> _listeners = new List<TAction>();

        public void AddListener(TAction call) { _listeners.Add(call); }
        public void RemoveListener(TAction call) { _listeners.Remove(call); }

        // The prefab's calls first, then a copy of the listeners, so a listener may add or remove listeners while the event runs.
        protected TAction[] Calls(params object[] args)
        {
            foreach (PersistentCall call in persistentCalls.ToArray()) call.Invoke(args);
            return _listeners.ToArray();
        }
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var call in Calls()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var call in Calls(arg0)) call(arg0); }
    }
}
