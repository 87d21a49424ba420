// Replaces DOTween's shortcuts: the tweens the game starts on transforms, images and canvas groups.
// Each tween's default target is the object the shortcut was called on.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static float Lerp(float a, float b, float p)
        {
            return p == 1 ? b : a + (b - a) * p;
        }

        static Vector3 Lerp(Vector3 a, Vector3 b, float p)
        {
            return p == 1 ? b : a + (b - a) * p;
        }

        static float Snap(float value, bool snapping)
        {
            return snapping ? MathF.Round(value) : value;
        }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return new Vector3(Snap(v.x, snapping), Snap(v.y, snapping), Snap(v.z, snapping));
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 from = default(Vector3);
            return new Tweener(t, duration, () => from = t.localScale, p => t.localScale = Lerp(from, endValue, p));
        }

        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(t, duration, () => from = t.localScale.x,
                p => t.localScale = new Vector3(Lerp(from, endValue, p), t.localScale.y, t.localScale.z));
        }

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(t, duration, () => from = t.localScale.y,
                p => t.localScale = new Vector3(t.localScale.x, Lerp(from, endValue, p), t.localScale.z));
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = default(Vector3);
            return new Tweener(t, duration, () => from = t.localPosition, p =>
            {
                Vector3 v = Lerp(from, endValue, p);
                t.localPosition = Snap(v, snapping);
            });
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        {
            float from = 0;
            return new Tweener(t, duration, () => from = t.localPosition.x,
                p => t.localPosition = new Vector3(Snap(Lerp(from, endValue, p), snapping), t.localPosition.y, t.localPosition.z));
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        {
            float from = 0;
            return new Tweener(t, duration, () => from = t.localPosition.y,
                p => t.localPosition = new Vector3(t.localPosition.x, Snap(Lerp(from, endValue, p), snapping), t.localPosition.z));
        }

        /// <summary>
        /// Lerps each Euler angle, read back in 0 to 360, on its own, so 350 to 10 turns back
        /// through 180; DOTween's default mode takes the shortest way, and this stub takes no
        /// rotate mode.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 from = default(Vector3);
            return new Tweener(t, duration, () => from = t.localRotation.eulerAngles, p =>
            {
                Vector3 v = Lerp(from, endValue, p);
                t.localRotation = Quaternion.Euler(v.x, v.y, v.z);
            });
        }

        /// <summary>Moves to the end value in numJumps hops of jumpPower height.</summary>
        public static Tweener DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 from = default(Vector3);
            // Returns a Tweener with a linear ease, where DOTween's DOLocalJump returns a
            // Sequence.
            return new Tweener(t, duration, () => from = t.localPosition, p =>
            {
                float hop = p * numJumps % 1;
                if (p >= 1)
                    hop = 0;
                Vector3 v = Lerp(from, endValue, p) + Vector3.up * (jumpPower * 4 * hop * (1 - hop));
                t.localPosition = Snap(v, snapping);
            }).SetEase(Ease.Linear);
        }

        /// <summary>Random offsets within the strength that fade out; it ends where it started.</summary>
        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 from = default(Vector3);
            var offsets = new Vector3[vibrato + 1];
            // The randomness argument is ignored here; DOTween uses it to vary the direction of
            // each shake.
            return new Tweener(t, duration, () =>
            {
                from = t.localPosition;
                for (int i = 1; i < vibrato; i++)
                {
                    float fade = fadeOut ? 1 - (float)i / vibrato : 1;
                    offsets[i] = Vector3.Scale(strength, new Vector3(UnityEngine.Random.Range(-1f, 1f),
                        UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))) * fade;
                }
            }, p =>
            {
                float step = p * vibrato;
                int i = Math.Min((int)step, vibrato - 1);
                Vector3 v = from + Lerp(offsets[i], offsets[i + 1], step - i);
                t.localPosition = Snap(v, snapping);
            }).SetEase(Ease.Linear);
        }

        /// <summary>Swings the scale by punch and back, dying out; it ends where it started.</summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 from = default(Vector3);
            // The elasticity argument is ignored here; in DOTween it sets how far the scale swings
            // back past its start.
            return new Tweener(t, duration, () => from = t.localScale,
                p => t.localScale = from + punch * (MathF.Sin(p * MathF.PI * (vibrato + 1)) * (1 - p))).SetEase(Ease.Linear);
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            float from = 0;
            return new Tweener(t, duration, () => from = t.anchoredPosition.x,
                p => t.anchoredPosition = new Vector2(Snap(Lerp(from, endValue, p), snapping), t.anchoredPosition.y));
        }

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            float from = 0;
            return new Tweener(t, duration, () => from = t.anchoredPosition.y,
                p => t.anchoredPosition = new Vector2(t.anchoredPosition.x, Snap(Lerp(from, endValue, p), snapping)));
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = target.color.a, p =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, ShortcutExtensions.Lerp(from, endValue, p));
            });
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Color from = default(Color);
            return new Tweener(target, duration, () => from = target.color, p => target.color = new Color(
                ShortcutExtensions.Lerp(from.r, endValue.r, p), ShortcutExtensions.Lerp(from.g, endValue.g, p),
                ShortcutExtensions.Lerp(from.b, endValue.b, p), ShortcutExtensions.Lerp(from.a, endValue.a, p)));
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = target.fillAmount,
                p => target.fillAmount = ShortcutExtensions.Lerp(from, endValue, p));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = target.alpha,
                p => target.alpha = ShortcutExtensions.Lerp(from, endValue, p));
        }
    }
}
