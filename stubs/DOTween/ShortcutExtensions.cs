// Stands in for DOTween's shortcut tweens on Unity objects (DOMove, DORotate, DOScale, the blendable
// moves and rotation, DOShakeRotation, DOAnchorPos, DOSizeDelta, DOFieldOfView, DOColor, DOFade).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored in this stub, unlike DOTween, where true rounds the tweened values
        /// to whole numbers; DOAnchorPos and DOSizeDelta ignore it in the same way.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 a = Vector3.zero;
            return new Tweener(target, duration, () => a = target.position, (f, _) => target.position = a + (endValue - a) * f);
        }

        // Takes the shortest way to the end angles on each axis.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 a = Vector3.zero, d = Vector3.zero;
            return new Tweener(target, duration, () =>
            {
                a = target.eulerAngles;
                d = endValue - a;
                d = new Vector3(Shortest(d.x), Shortest(d.y), Shortest(d.z));
            }, (f, _) => target.rotation = Quaternion.Euler(a + d * f));
        }

        static float Shortest(float angle)
        {
            angle %= 360f;
            return angle > 180f ? angle - 360f : angle < -180f ? angle + 360f : angle;
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 a = Vector3.zero;
            return new Tweener(target, duration, () => a = target.localScale, (f, _) => target.localScale = a + (endValue - a) * f);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Blendable tweens add their change since the last update, so several combine on one target.
        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            return new Tweener(target, duration, null, (f, p) => target.position += byValue * (f - p));
        }

        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            return new Tweener(target, duration, null, (f, p) => target.localPosition += byValue * (f - p));
        }

        // Turns by the given angles in world space, full turns included.
        public static Tweener DOBlendableRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new Tweener(target, duration, null, (f, p) =>
                target.rotation = Quaternion.Euler(byValue * f) * Quaternion.Inverse(Quaternion.Euler(byValue * p)) * target.rotation);
        }

        // Random back-and-forth turns around the start rotation, vibrato per second, fading out and
        // ending at the start rotation. randomness is not modelled.
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f)
        {
            Quaternion a = Quaternion.identity;
            int n = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[n + 1];
            var t = new Tweener(target, duration, () =>
            {
                a = target.localRotation;
                for (int i = 1; i < n; i++)
                {
                    float k = (i % 2 == 0 ? 1f : -1f) * (1f - (float)i / n);
                    points[i] = Vector3.Scale(strength, new Vector3(Rnd(), Rnd(), Rnd())) * k;
                }
            }, (f, _) =>
            {
                float x = f * n;
                int i = Math.Min((int)x, n - 1);
                target.localRotation = a * Quaternion.Euler(points[i] + (points[i + 1] - points[i]) * (x - i));
            });
            return t.SetEase(Ease.Linear);
        }

        static float Rnd()
        {
            return UnityEngine.Random.Range(0.3f, 1f);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 a = Vector2.zero;
            return new Tweener(target, duration, () => a = target.anchoredPosition, (f, _) => target.anchoredPosition = a + (endValue - a) * f);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 a = Vector2.zero;
            return new Tweener(target, duration, () => a = target.sizeDelta, (f, _) => target.sizeDelta = a + (endValue - a) * f);
        }

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            float a = 0f;
            return new Tweener(target, duration, () => a = target.fieldOfView, (f, _) => target.fieldOfView = a + (endValue - a) * f);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Color a = default(Color);
            return new Tweener(target, duration, () => a = target.color, (f, _) => target.color = new Color(
                a.r + (endValue.r - a.r) * f, a.g + (endValue.g - a.g) * f, a.b + (endValue.b - a.b) * f, a.a + (endValue.a - a.a) * f));
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float a = 0f;
            return new Tweener(target, duration, () => a = target.color.a, (f, _) =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, a + (endValue - a) * f);
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float a = 0f;
            return new Tweener(target, duration, () => a = target.alpha, (f, _) => target.alpha = a + (endValue - a) * f);
        }
    }
}
