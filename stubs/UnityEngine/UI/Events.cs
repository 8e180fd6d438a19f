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

        // Runs target.methodName with the set argument, or with the event's own when none is set.
        internal void Invoke(object[] eventArgs)
        {
            if (!Object.Alive(target)) return;
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (m.Name != methodName || ps.Length > 1) continue;
                object[] args = ps.Length == 0 ? null
                    : objectArgument is GameObject go && typeof(Component).IsAssignableFrom(ps[0].ParameterType) ? new object[] { go.GetComponent(ps[0].ParameterType) }
                    : objectArgument != null ? new object[] { objectArgument }
                    : argument != null ? new[] { Convert.ChangeType(argument, ps[0].ParameterType, CultureInfo.InvariantCulture) }
                    : eventArgs;
                if ((args?.Length ?? 0) != ps.Length) continue;
                try { m.Invoke(target, args); }
                catch (TargetInvocationException e) { EngineHost.Report(e.InnerException); }
                return;
            }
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
        public void RemoveAllListeners() { _listeners.Clear(); }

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
