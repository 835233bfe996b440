// Stand-in for DOTween's shortcuts (DG.Tweening.ShortcutExtensions): tweens of a Transform, and the kill/restart of a component's tweens.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static Tweener Move(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, bool snapping)
        {
            return DOTween.To(target, getter, setter, endValue, duration, (a, b, t) => Snap(a + (b - a) * t, snapping));
        }

        private static Tweener MoveAxis(Transform target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration, bool snapping)
        {
            return DOTween.To(target, getter, setter, endValue, duration, (a, b, t) => snapping ? System.MathF.Round(a + (b - a) * t) : a + (b - a) * t);
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(System.MathF.Round(v.x), System.MathF.Round(v.y), System.MathF.Round(v.z)) : v;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Move(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MoveAxis(target, () => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MoveAxis(target, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Move(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MoveAxis(target, () => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MoveAxis(target, () => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration, snapping);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Move(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // Only WorldAxisAdd adds to the rotation here, and FastBeyond360 and LocalAxisAdd both
            // take the shortest-way tween of Fast. In DOTween, FastBeyond360 turns through the
            // full given angles and LocalAxisAdd adds about the local axes.
            return Rotate(target, false, s => endValue, mode == RotateMode.WorldAxisAdd, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, true, s => endValue, mode == RotateMode.WorldAxisAdd, duration);
        }

        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
        {
            // The axisConstraint argument is ignored here, so every axis turns toward the point,
            // whereas DOTween keeps the rotation to the constrained axis.
            return Rotate(target, false, s => Quaternion.LookRotation(towards - target.position, up ?? Vector3.up).eulerAngles, false, duration);
        }

        // Tweens Euler angles: by the shortest way to the end found at the start, or (add) by the given
        // angles about the world axes on top of the rotation at the start.
        private static Tweener Rotate(Transform target, bool local, System.Func<Vector3, Vector3> end, bool add, float duration)
        {
            Quaternion baseRotation = Quaternion.identity;
            DOSetter<Quaternion> set = q =>
            {
                if (local)
                {
                    target.localRotation = q;
                }
                else
                {
                    target.rotation = q;
                }
            };
            TweenerCore<Vector3> t = DOTween.To(target, () => add ? Vector3.zero : local ? target.localEulerAngles : target.eulerAngles,
                v => set(add ? Quaternion.Euler(v) * baseRotation : Quaternion.Euler(v)), Vector3.zero, duration, (a, b, k) => a + (b - a) * k);
            t.endAtStartup = start =>
            {
                Vector3 e = end(start);
                if (add)
                {
                    baseRotation = local ? target.localRotation : target.rotation;
                    return e;
                }
                return start + new Vector3(Shortest(e.x - start.x), Shortest(e.y - start.y), Shortest(e.z - start.z));
            };
            return t;
        }

        private static float Shortest(float angle)
        {
            return angle - 360f * Mathf.Floor((angle + 180f) / 360f);
        }

        // The local position jumps between random points, each about opposite the last, that shrink
        // to nothing (fadeOut), and comes back to where it started.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            int n = Mathf.Max(2, (int)(vibrato * duration));
            var points = new Vector3[n + 1];
            Vector3 dir = Random.insideUnitSphere.normalized;
            for (int i = 1; i < n; i++)
            {
                dir = Quaternion.Euler(Random.Range(-randomness, randomness), Random.Range(-randomness, randomness), Random.Range(-randomness, randomness)) * -dir;
                points[i] = dir * strength * (fadeOut ? 1f - (float)i / n : 1f);
            }
            Vector3 origin = Vector3.zero;
            TweenerCore<float> t = DOTween.To(target, () => 0f, x =>
            {
                int i = Mathf.Min((int)x, n - 1);
                target.localPosition = Snap(origin + points[i] + (points[i + 1] - points[i]) * (x - i), snapping);
            }, n, duration, DOTween.LerpF);
            t.endAtStartup = s =>
            {
                origin = target.localPosition;
                return n;
            };
            return t.SetEase(Ease.Linear);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DORestart(this Component target, bool includeDelay = true)
        {
            return DOTween.Restart(target, includeDelay);
        }
    }
}
