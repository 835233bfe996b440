// Stand-in for the Unity engine's coroutines and yield instructions, for running the game's code outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_until;

        public WaitForSecondsRealtime(float time)
        {
            m_until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < m_until; }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// A handler added after Complete has run is never called in this stub, whereas Unity calls
        /// a handler added after completion at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }

    // A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator m_routine;
        private readonly MonoBehaviour m_owner;
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        private object m_waitFor;
        private float m_resumeTime;
        private int m_resumeFrame;
        internal bool m_finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_routine = routine;
            m_stack.Push(routine);
            EngineLoop.s_coroutines.Add(this);
        }

        internal bool WaitsForEndOfFrame
        {
            get { return m_waitFor is WaitForEndOfFrame; }
        }

        internal bool Ready
        {
            get
            {
                switch (m_waitFor)
                {
                    case WaitForSeconds _:
                        return Time.time >= m_resumeTime;
                    case Coroutine other:
                        return other.m_finished;
                    case AsyncOperation operation:
                        return operation.isDone;
                    case WaitForEndOfFrame _:
                        return false;
                    // WaitForFixedUpdate also falls here, so it resumes on the next frame like a
                    // null yield, whereas Unity resumes it after the next physics step.
                    default:
                        return Time.frameCount >= m_resumeFrame;
                }
            }
        }

        internal void Stop()
        {
            m_finished = true;
            EngineLoop.s_coroutines.Remove(this);
        }

        internal void Step()
        {
            while (!m_finished)
            {
                if (!m_owner || !m_owner.gameObject.activeInHierarchy)
                {
                    m_owner.StopCoroutine(this);
                    return;
                }
                IEnumerator top = m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (!moved)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0)
                    {
                        Finish();
                        return;
                    }
                    continue;
                }
                object yielded = top is CustomYieldInstruction ? null : top.Current;
                if (yielded is IEnumerator nested)
                {
                    m_stack.Push(nested);
                    continue;
                }
                m_waitFor = yielded;
                m_resumeFrame = Time.frameCount + 1;
                if (yielded is WaitForSeconds wait)
                {
                    m_resumeTime = Time.time + wait.m_seconds;
                }
                return;
            }
        }

        private void Finish()
        {
            m_finished = true;
            EngineLoop.s_coroutines.Remove(this);
            m_owner.CoroutineFinished(this);
        }
    }
}
