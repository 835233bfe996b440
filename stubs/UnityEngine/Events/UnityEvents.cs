// Stand-in for the Unity engine's UnityEngine.Events (UnityAction, UnityEvent with 0 to 4 arguments), for running the game's code outside Unity.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    // The listeners are called in the order they were added; a listener added or removed during an
    // Invoke takes effect from the next Invoke.
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_listeners = new List<Delegate>();
        // The calls set in the inspector (a view's "field=path:Component.Method"): a method of a component, called with
        // the event's arguments (or none) before the listeners added in code; Instantiate points them at the copies.
        internal readonly List<KeyValuePair<Object, string>> m_persistent = new List<KeyValuePair<Object, string>>();

        protected void Add(Delegate listener)
        {
            m_listeners.Add(listener);
        }

        protected void Remove(Delegate listener)
        {
            m_listeners.Remove(listener);
        }

        public void RemoveAllListeners()
        {
            m_listeners.Clear();
        }

        protected void InvokeAll(params object[] args)
        {
            foreach (KeyValuePair<Object, string> call in m_persistent.ToArray())
            {
                MethodInfo method = call.Key.GetType().GetMethod(call.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                try
                {
                    method.Invoke(call.Key, method.GetParameters().Length == 0 ? null : args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            foreach (Delegate listener in m_listeners.ToArray())
            {
                try
                {
                    listener.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { InvokeAll(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { InvokeAll(arg0); }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(arg0, arg1); }
    }

    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokeAll(arg0, arg1, arg2); }
    }

    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { InvokeAll(arg0, arg1, arg2, arg3); }
    }
}
