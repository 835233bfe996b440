// Stand-in for DOTween (DG.Tweening): tweens, sequences and their settings, advanced on the engine's frame loop.
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InExpo, OutExpo, InBack, OutBack, OutElastic
    }

    public enum LoopType
    {
        Restart, Yoyo, Incremental
    }

    public enum RotateMode
    {
        Fast, WorldAxisAdd
    }

    public enum AxisConstraint
    {
        None
    }

    public abstract class Tween
    {
        internal object target, id;
        internal float duration, delay, elapsedDelay, position, overshoot = 1.70158f, period;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool independent, autoKill = true, playing = true, backwards, started, complete, active = true, sequenced;
        internal TweenCallback onStart, onUpdate, onStepComplete, onComplete;

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        internal abstract void Startup();

        // t is the eased share of one loop; loop counts the loops done, for Incremental.
        internal abstract void Apply(float t, int loop);

        internal void Step(float dt)
        {
            if (!backwards && elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay)
                {
                    return;
                }
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            Goto(position + (backwards ? -dt : dt));
        }

        internal void Goto(float to)
        {
            float full = FullDuration;
            to = Mathf.Max(0f, Mathf.Min(to, full));
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
            }
            position = to;
            int loop = to >= full ? loops - 1 : duration > 0f ? (int)(to / duration) : 0;
            float t = duration > 0f ? (to - loop * duration) / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1f - t;
            }
            Apply(EaseManager.Evaluate(ease, t * duration, duration, overshoot, period), loopType == LoopType.Incremental ? loop : 0);
            onUpdate?.Invoke();
            int done = to >= full ? loops : loop;
            if (done < completedLoops)
            {
                completedLoops = done;
                complete = false;
            }
            while (completedLoops < done)
            {
                completedLoops++;
                onStepComplete?.Invoke();
            }
            if (to >= full && !complete && !backwards)
            {
                complete = true;
                playing = false;
                onComplete?.Invoke();
                if (autoKill && !sequenced)
                {
                    DoKill(false);
                }
            }
            else if (to <= 0f && backwards)
            {
                playing = false;
            }
        }

        internal void DoKill(bool toEnd)
        {
            if (!active)
            {
                return;
            }
            if (toEnd && loops >= 0)
            {
                Goto(FullDuration);
            }
            active = false;
            DOTween.s_tweens.Remove(this);
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void SetFrom();
    }

    // A tween of one value through its getter and setter; lerp is unclamped (eases overshoot).
    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> m_getter;
        private readonly DOSetter<T> m_setter;
        private readonly System.Func<T, T, float, T> m_lerp;
        private T m_start, m_end;
        private bool m_fromSet;
        internal System.Func<T, T> endAtStartup;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, System.Func<T, T, float, T> lerp)
        {
            m_getter = getter;
            m_setter = setter;
            m_end = end;
            m_lerp = lerp;
            this.duration = duration;
            DOTween.Add(this);
        }

        internal override void SetFrom()
        {
            m_start = m_end;
            m_end = m_getter();
            m_fromSet = true;
            m_setter(m_start);
        }

        internal override void Startup()
        {
            if (!m_fromSet)
            {
                m_start = m_getter();
            }
            if (endAtStartup != null)
            {
                m_end = endAtStartup(m_start);
            }
        }

        internal override void Apply(float t, int loop)
        {
            m_setter(m_lerp(m_start, m_end, loop + t));
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> m_children = new List<KeyValuePair<float, Tween>>();

        internal Sequence()
        {
            ease = Ease.Linear;
            DOTween.Add(this);
        }

        // A nested tween's delay becomes part of its place; it then runs only inside the sequence.
        internal Sequence DoInsert(float at, Tween t)
        {
            // This stub does not stop an insert into a sequence that has already started. In
            // DOTween, Append and Insert have no effect once the sequence has started.
            DOTween.s_tweens.Remove(t);
            t.sequenced = true;
            t.autoKill = false;
            at += t.delay;
            t.delay = t.elapsedDelay = 0f;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            m_children.Add(new KeyValuePair<float, Tween>(at, t));
            duration = Mathf.Max(duration, at + t.FullDuration);
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void Apply(float t, int loop)
        {
            float at = t * duration;
            foreach (KeyValuePair<float, Tween> child in m_children)
            {
                if (at >= child.Key || child.Value.started)
                {
                    child.Value.Goto(at - child.Key);
                }
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> s_tweens = new List<Tween>();
        private static GameObject s_driver;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return To(null, getter, setter, endValue, duration, LerpF);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return To(null, getter, setter, endValue, duration, (a, b, t) => (int)System.Math.Round(a + (b - a) * t));
        }

        public static Tweener To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
        {
            return To(null, getter, setter, endValue, duration, (a, b, t) => (long)System.Math.Round(a + (b - a) * (double)t));
        }

        internal static TweenerCore<T> To<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, System.Func<T, T, float, T> lerp)
        {
            return new TweenerCore<T>(getter, setter, endValue, duration, lerp) { target = target };
        }

        internal static float LerpF(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        // Kills the tweens whose target or id is the given object; returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in targetOrId == null ? new Tween[0] : s_tweens.ToArray())
            {
                if (t.active && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)))
                {
                    t.DoKill(complete);
                    count++;
                }
            }
            return count;
        }

        internal static void Add(Tween t)
        {
            if (!s_driver)
            {
                s_tweens.Clear();
                s_driver = new GameObject("[DOTween]");
                // HideAndDontSave keeps the driver object out of the hierarchy in this stub. In
                // DOTween, the [DOTween] object shows in the hierarchy under DontDestroyOnLoad
                // while playing.
                s_driver.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(s_driver);
                s_driver.AddComponent<DOTweenComponent>();
            }
            s_tweens.Add(t);
        }

        internal static int Restart(object target, bool includeDelay)
        {
            int count = 0;
            foreach (Tween t in s_tweens.ToArray())
            {
                if (Equals(t.target, target) || Equals(t.id, target))
                {
                    t.Restart(includeDelay);
                    count++;
                }
            }
            return count;
        }

        // Each frame: a tween on a destroyed object dies with it; one that throws is killed and, as in DOTween's safe
        // mode (its default), the error is given as a warning.
        internal static void Update()
        {
            foreach (Tween t in s_tweens.ToArray())
            {
                if (!t.active || !t.playing)
                {
                    continue;
                }
                if (t.target is Object obj && !obj)
                {
                    t.DoKill(false);
                    continue;
                }
                try
                {
                    t.Step(t.independent ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("DOTween safe mode: " + e);
                    t.DoKill(false);
                }
            }
        }
    }

    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update();
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence();
            s.duration = delay;
            s.independent = ignoreTimeScale;
            s.onComplete = callback;
            return s;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.ease = ease;
            t.overshoot = overshoot;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            t.ease = ease;
            t.overshoot = amplitude;
            t.period = period;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            // This stub changes the loop count even on a tween that has already started. In
            // DOTween, SetLoops has no effect once the tween has started.
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started)
            {
                t.delay = delay;
            }
            return t;
        }

        // True: the tween runs on unscaled time (ignores Time.timeScale).
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.independent = isIndependentUpdate;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        // The target jumps to the given end value now and tweens back to where it was.
        public static T From<T>(this T t) where T : Tweener
        {
            t.SetFrom();
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStepComplete = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            return s.DoInsert(s.duration, t);
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            return s.DoInsert(atPosition, t);
        }
    }

    // Like DOTween, a call on a null or killed tween does nothing.
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            t?.DoKill(complete);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.playing = false;
            }
            return t;
        }

        public static void PlayForward(this Tween t)
        {
            if (t != null && t.active)
            {
                t.backwards = false;
                t.playing = !t.complete;
            }
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t != null && t.active)
            {
                t.backwards = true;
                t.complete = false;
                t.playing = t.position > 0f;
            }
        }

        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active)
            {
                return;
            }
            if (t.started)
            {
                t.Goto(0f);
            }
            t.complete = t.backwards = false;
            t.elapsedDelay = includeDelay ? 0f : t.delay;
            t.playing = true;
        }
    }

    // Robert Penner's easing equations, as DOTween evaluates them (time and duration in seconds).
    internal static class EaseManager
    {
        internal static float Evaluate(Ease ease, float time, float duration, float overshoot, float period)
        {
            if (duration <= 0f)
            {
                return 1f;
            }
            float t = time / duration;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -0.5f * ((2f * t - 1f) * (2f * t - 3f) - 1f);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 0.5f * ((2f * t - 2f) * (2f * t - 2f) * (2f * t - 2f) + 2f);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return -((t - 1f) * (t - 1f) * (t - 1f) * (t - 1f) - 1f);
                case Ease.InExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case Ease.InBack: return t * t * ((overshoot + 1f) * t - overshoot);
                case Ease.OutBack: return (t - 1f) * (t - 1f) * ((overshoot + 1f) * (t - 1f) + overshoot) + 1f;
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f)
                    {
                        return t <= 0f ? 0f : 1f;
                    }
                    if (period == 0f)
                    {
                        period = duration * 0.3f;
                    }
                    float s = overshoot < 1f ? period / 4f : period / (2f * Mathf.PI) * Mathf.Asin(1f / overshoot);
                    return Mathf.Max(overshoot, 1f) * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * duration - s) * 2f * Mathf.PI / period) + 1f;
            }
            return t;
        }
    }
}
