// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (the script lifecycle), for running the game's code outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_gameObject.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return m_gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_gameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_gameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            m_gameObject.SendMessage(methodName, value, options);
        }

        internal override void DestroyNow()
        {
            if (m_gameObject != null)
            {
                m_gameObject.m_components.Remove(this);
            }
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;
        [NonSerialized] internal bool m_awake;
        [NonSerialized] internal bool m_onEnableCalled;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                if (m_gameObject != null && m_gameObject.activeInHierarchy)
                {
                    SetRunning(value);
                }
            }
        }

        // Called when the GameObject becomes active or inactive in the hierarchy.
        internal void OnActiveChanged(bool active)
        {
            if (active && !m_awake)
            {
                m_awake = true;
                EngineLoop.Register(this);
                Call("Awake");
                if (!m_gameObject.activeInHierarchy || m_destroyed)
                {
                    return;
                }
            }
            if (m_enabled)
            {
                SetRunning(active);
            }
        }

        private void SetRunning(bool running)
        {
            if (running == m_onEnableCalled)
            {
                return;
            }
            m_onEnableCalled = running;
            if (!running && this is MonoBehaviour mono)
            {
                mono.StopCoroutinesOnDisable();
            }
            Call(running ? "OnEnable" : "OnDisable");
        }

        internal override void DestroyNow()
        {
            if (m_destroyed)
            {
                return;
            }
            SetRunning(false);
            if (m_awake)
            {
                Call("OnDestroy");
            }
            EngineLoop.Unregister(this);
            base.DestroyNow();
        }

        private static readonly Dictionary<Tuple<Type, string>, MethodInfo> s_methods = new Dictionary<Tuple<Type, string>, MethodInfo>();

        // Unity finds the lifecycle messages by name, private ones and those of base classes included.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = Tuple.Create(type, name);
            if (!s_methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract)
                        {
                            method = m;
                            break;
                        }
                    }
                }
                s_methods[key] = method;
            }
            return method;
        }

        internal bool Call(string name, object argument = null)
        {
            MethodInfo method = FindMethod(GetType(), name);
            if (method == null)
            {
                return false;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new[] { argument };
            object result;
            try
            {
                result = method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return true;
            }
            if (result is IEnumerator routine && this is MonoBehaviour mono)
            {
                mono.StartCoroutine(routine);
            }
            return true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_started;
        [NonSerialized] private readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            m_coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
                m_coroutines.Remove(routine);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            StopCoroutine(m_coroutines.Find(c => c.m_routine == routine));
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in m_coroutines.ToArray())
            {
                StopCoroutine(coroutine);
            }
        }

        internal void StopCoroutinesOnDisable()
        {
            if (!gameObject.activeInHierarchy || m_destroyed)
            {
                StopAllCoroutines();
            }
        }

        internal void CoroutineFinished(Coroutine coroutine)
        {
            m_coroutines.Remove(coroutine);
        }

        public void Invoke(string methodName, float time)
        {
            // A name with no matching method is skipped here without a word, whereas Unity logs an
            // error that the method couldn't be called.
            EngineLoop.AddTimer(this, time, () => Call(methodName));
        }

        internal bool CallByName(string methodName, object value)
        {
            return Call(methodName, value);
        }
    }
}
