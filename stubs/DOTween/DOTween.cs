// Stand-in for the DOTween plug-in: each tween goes every frame from the value at its start to
// the end value, then calls OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// This stub has only two eases; DOTween itself has many more.
    /// </summary>
    public enum Ease
    {
        OutQuad,
        OutBounce
    }

    public class Tween
    {
        private static readonly List<Tween> running = new List<Tween>();
        private readonly float duration;
        private readonly Func<Action<float>> begin;
        private Action<float> apply;
        private float delay;
        private float elapsed;
        private Ease ease;
        private TweenCallback onComplete;

        static Tween()
        {
            Engine.Frame += Advance;
            Engine.Cleared += running.Clear;
        }

        /// <summary>begin is called when the tween starts and returns what sets the eased progress.</summary>
        internal Tween(float duration, Func<Action<float>> begin)
        {
            this.duration = duration;
            this.begin = begin;
            running.Add(this);
        }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tween SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        private static void Advance(float deltaTime)
        {
            foreach (Tween t in running.ToArray())
            {
                if (t.Step(deltaTime))
                {
                    running.Remove(t);
                    t.onComplete?.Invoke();
                }
            }
        }

        private bool Step(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed < delay)
            {
                return false;
            }
            apply = apply ?? begin();
            float p = duration <= 0f ? 1f : Math.Min(1f, (elapsed - delay) / duration);
            apply(Eval(p));
            return p >= 1f;
        }

        private float Eval(float p)
        {
            if (ease == Ease.OutQuad)
            {
                return 1f - (1f - p) * (1f - p);
            }
            if (p < 1f / 2.75f)
            {
                return 7.5625f * p * p;
            }
            if (p < 2f / 2.75f)
            {
                p -= 1.5f / 2.75f;
                return 7.5625f * p * p + 0.75f;
            }
            if (p < 2.5f / 2.75f)
            {
                p -= 2.25f / 2.75f;
                return 7.5625f * p * p + 0.9375f;
            }
            p -= 2.625f / 2.75f;
            return 7.5625f * p * p + 0.984375f;
        }

        internal static float Lerp(float a, float b, float p)
        {
            return a + (b - a) * p;
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float p)
        {
            return a + (b - a) * p;
        }
    }

    public static class DOTween
    {
        public static Tween To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new Tween(duration, () =>
            {
                int start = getter();
                return p => setter((int)Math.Round(Tween.Lerp(start, endValue, p)));
            });
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// ignoreTimeScale is ignored in this stub, and the delay always counts Engine frame time;
        /// in DOTween, true makes the delay run on unscaled time.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return new Tween(0f, () => p => { }).SetDelay(delay).OnComplete(callback);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tween(duration, () =>
            {
                Vector3 start = target.position;
                return p => target.position = Tween.Lerp(start, endValue, p);
            });
        }

        public static Tween DOMoveX(this Transform target, float endValue, float duration)
        {
            return new Tween(duration, () =>
            {
                float start = target.position.x;
                return p => target.position = new Vector3(Tween.Lerp(start, endValue, p), target.position.y, target.position.z);
            });
        }

        public static Tween DOMoveY(this Transform target, float endValue, float duration)
        {
            return new Tween(duration, () =>
            {
                float start = target.position.y;
                return p => target.position = new Vector3(target.position.x, Tween.Lerp(start, endValue, p), target.position.z);
            });
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tween(duration, () =>
            {
                Vector3 start = target.localScale;
                return p => target.localScale = Tween.Lerp(start, endValue, p);
            });
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tween DOColor(this Material target, Color endValue, float duration)
        {
            return new Tween(duration, () =>
            {
                Color s = target.color;
                return p => target.color = new Color(Tween.Lerp(s.r, endValue.r, p), Tween.Lerp(s.g, endValue.g, p),
                    Tween.Lerp(s.b, endValue.b, p), Tween.Lerp(s.a, endValue.a, p));
            });
        }

        public static Tween DOFillAmount(this Image target, float endValue, float duration)
        {
            return new Tween(duration, () =>
            {
                float start = target.fillAmount;
                return p => target.fillAmount = Tween.Lerp(start, endValue, p);
            });
        }
    }
}
