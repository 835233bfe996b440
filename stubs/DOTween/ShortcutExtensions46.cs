// Stand-in for DOTween's UI shortcuts (DG.Tweening.ShortcutExtensions46): tweens of CanvasGroup, Image, Text, Slider and LayoutElement.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.alpha, a => target.alpha = a, endValue, duration, DOTween.LerpF);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, DOTween.LerpF);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return DOTween.To(target, () => target.color, c => target.color = c, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, DOTween.LerpF);
        }

        // The new text replaces the old one character by character from the left; what is left of a
        // longer old text shrinks at the same pace.
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            // There is no richTextEnabled or scramble argument here, so rich-text tags are cut
            // like any other characters. DOTween's DOText takes both, and by default it keeps tags
            // whole while the text grows.
            return DOTween.To(target, () => target.text ?? "", s => target.text = s, endValue, duration, (a, b, t) =>
            {
                int n = Mathf.Clamp((int)System.MathF.Round(b.Length * t), 0, b.Length);
                if (n >= b.Length || n >= a.Length)
                {
                    return b.Substring(0, n);
                }
                int keep = a.Length > b.Length ? a.Length - (int)(a.Length * ((float)n / b.Length)) : a.Length - n;
                return b.Substring(0, n) + a.Substring(n, keep);
            });
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.value, v => target.value = v, endValue, duration, (a, b, t) => snapping ? System.MathF.Round(a + (b - a) * t) : a + (b - a) * t);
        }

        public static Tweener DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration)
        {
            return DOTween.To(target, () => new Vector2(target.preferredWidth, target.preferredHeight), v =>
            {
                target.preferredWidth = v.x;
                target.preferredHeight = v.y;
            }, endValue, duration, (a, b, t) => a + (b - a) * t);
        }
    }
}
