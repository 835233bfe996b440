// Stand-in for the Unity player's frame loop and the Time class: runs the scripts' lifecycle one frame at a
// time, for running the game's code outside Unity. EngineLoop itself is the stand-in's own; Unity has no such class.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal sealed class Timer
        {
            public Object Owner;
            public float Due;
            public Action Action;
        }

        private static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        private static readonly List<Timer> s_timers = new List<Timer>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();
        private static float s_fixedTime;

        public const float FixedDeltaTime = 0.02f;

        // The thread that runs the frames; work from other threads (the network) is posted to it.
        public static int MainThreadId { get; private set; } = Thread.CurrentThread.ManagedThreadId;

        // Runs an action on the frame loop, from any thread, after the scripts' Update.
        public static void Post(Action action)
        {
            s_posted.Enqueue(action);
        }

        internal static void Register(Behaviour behaviour)
        {
            s_behaviours.Add(behaviour);
        }

        internal static void Unregister(Behaviour behaviour)
        {
            s_behaviours.Remove(behaviour);
        }

        internal static Timer AddTimer(Object owner, float delay, Action action)
        {
            var timer = new Timer { Owner = owner, Due = Time.time + delay, Action = action };
            s_timers.Add(timer);
            return timer;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            AddTimer(null, delay, () =>
            {
                if (obj)
                {
                    obj.DestroyNow();
                }
            });
        }

        // One frame of the Unity player: scene load, FixedUpdate and the physics step's trigger contacts, Start, Update, timers and
        // coroutines (the destroys that fell due among them), posted work, LateUpdate, end-of-frame coroutines.
        public static void RunFrame(float deltaTime)
        {
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            // A command typed between frames acts as in the frame before: what fell due then (its destroys) goes
            // before this frame loads a scene, as Unity destroys at the end of the frame.
            RunDueTimers();
            Time.Advance(deltaTime);
            SceneManager.LoadPendingScene();
            while (s_fixedTime + FixedDeltaTime <= Time.time)
            {
                s_fixedTime += FixedDeltaTime;
                CallAll("FixedUpdate");
                Physics.Step();
            }
            foreach (Behaviour behaviour in s_behaviours.ToArray())
            {
                if (behaviour is MonoBehaviour mono && !mono.m_started && IsRunning(mono))
                {
                    mono.m_started = true;
                    mono.Call("Start");
                }
            }
            CallAll("Update");
            RunDueTimers();
            StepCoroutines(false);
            // Posted work runs where Unity runs its synchronization context's: after the Updates, before LateUpdate.
            while (s_posted.TryDequeue(out Action action))
            {
                Run(action);
            }
            // What the posted work destroyed (a network answer's scene load) is gone before LateUpdate, as after an Update.
            RunDueTimers();
            CallAll("LateUpdate");
            StepCoroutines(true);
        }

        private static void RunDueTimers()
        {
            foreach (Timer timer in s_timers.ToArray())
            {
                if (timer.Due <= Time.time && s_timers.Remove(timer) && (timer.Owner == null || timer.Owner))
                {
                    Run(timer.Action);
                }
            }
        }

        // Runs frames of the given step until the given time has passed.
        public static void Run(float seconds, float step)
        {
            for (float t = 0f; t < seconds; t += step)
            {
                RunFrame(step);
            }
        }

        // Counts the player's ends (Reset): work begun before one (a network retry) belongs to an ended player.
        public static int Generation { get; private set; }

        // Ends the player: every object destroyed, time back to zero; a test starts the game anew after it.
        public static void Reset()
        {
            Generation++;
            // What an OnDestroy makes anew (a singleton's object asked for) is ended in the next pass.
            for (int pass = 0; pass < 3 && GameObject.s_all.Exists(go => go && go.transform.parent == null); pass++)
            {
                foreach (GameObject go in GameObject.s_all.ToArray())
                {
                    if (go && go.transform.parent == null)
                    {
                        go.DestroyNow();
                    }
                }
            }
            GameObject.s_all.Clear();
            s_behaviours.Clear();
            s_timers.Clear();
            s_coroutines.Clear();
            while (s_posted.TryDequeue(out Action _))
            {
            }
            s_fixedTime = 0f;
            Physics.Reset();
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
            Time.ResetClock();
            SceneManager.Reset();
        }

        private static bool IsRunning(Behaviour behaviour)
        {
            return behaviour && behaviour.m_onEnableCalled;
        }

        private static void CallAll(string message)
        {
            foreach (Behaviour behaviour in s_behaviours.ToArray())
            {
                if (behaviour is MonoBehaviour mono && IsRunning(mono) && mono.m_started)
                {
                    mono.Call(message);
                }
            }
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in s_coroutines.ToArray())
            {
                if (!coroutine.m_finished && (endOfFrame ? coroutine.WaitsForEndOfFrame : coroutine.Ready))
                {
                    coroutine.Step();
                }
            }
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float unscaled)
        {
            frameCount++;
            unscaledDeltaTime = unscaled;
            deltaTime = unscaled * timeScale;
            smoothDeltaTime = deltaTime;
            time += deltaTime;
            realtimeSinceStartup += unscaled;
        }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledDeltaTime = smoothDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
