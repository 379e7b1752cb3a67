// Stand-in for DOTween (DG.Tweening): tweens of a value between two numbers, advanced by the
// engine's frames and kept across scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        OutExpo,
        InOutExpo,
        OutBack
    }

    /// <summary>
    /// Creates tweens and advances the running ones every frame.
    /// </summary>
    public static class DOTween
    {
        internal static readonly List<Tween> Running = new List<Tween>();

        static DOTween()
        {
            Engine.Frame += () =>
            {
                foreach (var tween in Running.ToArray())
                {
                    tween.Update(Time.deltaTime);
                }
            };
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            var tweener = new Tweener(getter, setter, endValue, duration);
            Running.Add(tweener);
            return tweener;
        }

        public static Tweener To(Func<int> getter, Action<int> setter, int endValue, float duration)
        {
            return To(() => getter(), value => setter(Mathf.RoundToInt(value)), (float)endValue, duration);
        }
    }

    /// <summary>
    /// A running change of one value: after its delay, each frame sets
    /// start + (end - start) * ease(t), and calls its OnComplete at the end.
    /// </summary>
    public class Tween
    {
        protected readonly Func<float> _getter;
        protected readonly Action<float> _setter;
        protected readonly float _endValue;
        protected readonly float _duration;
        protected float? _from;
        protected Ease _ease;
        protected float _delay;
        protected Action _onComplete;
        private float _startValue;
        private float _elapsed;
        private bool _started;

        protected Tween(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _duration = duration;
        }

        public void Kill()
        {
            DOTween.Running.Remove(this);
        }

        /// <summary>
        /// Puts back the start value and plays again from there.
        /// </summary>
        public void Rewind()
        {
            if (_started)
                _setter(_startValue);
            _elapsed = 0;
        }

        public CustomYieldInstruction WaitForCompletion()
        {
            return new WaitForTween(this);
        }

        internal void Update(float deltaTime)
        {
            _elapsed += deltaTime;
            if (_elapsed < _delay)
                return;
            if (!_started)
            {
                _started = true;
                _startValue = _from ?? _getter();
            }

            float t = _duration > 0 ? Math.Min(1f, (_elapsed - _delay) / _duration) : 1f;
            _setter(_startValue + (_endValue - _startValue) * Evaluate(t));
            if (t >= 1f)
            {
                Kill();
                _onComplete?.Invoke();
            }
        }

        private float Evaluate(float t)
        {
            switch (_ease)
            {
                case Ease.InOutExpo:
                    if (t <= 0 || t >= 1)
                        return t;
                    return t < 0.5f
                        ? (float)Math.Pow(2, 20 * t - 10) / 2
                        : (2 - (float)Math.Pow(2, -20 * t + 10)) / 2;
                case Ease.OutBack:
                    const float overshoot = 1.70158f;
                    return 1 + (overshoot + 1) * (float)Math.Pow(t - 1, 3) + overshoot * (float)Math.Pow(t - 1, 2);
                default:
                    return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
            }
        }

        /// <summary>
        /// Keeps a coroutine waiting while its tween runs.
        /// </summary>
        private class WaitForTween : CustomYieldInstruction
        {
            private readonly Tween _tween;

            public WaitForTween(Tween tween)
            {
                _tween = tween;
            }

            public override bool keepWaiting => DOTween.Running.Contains(_tween);
        }
    }

    /// <summary>
    /// A tween with its settings, each returning the tween for chaining.
    /// </summary>
    public class Tweener : Tween
    {
        internal Tweener(Func<float> getter, Action<float> setter, float endValue, float duration)
            : base(getter, setter, endValue, duration)
        {
        }

        /// <summary>
        /// Starts from this value instead of the current one, and sets it at once.
        /// </summary>
        public Tweener From(float fromValue)
        {
            _from = fromValue;
            _setter(fromValue);
            return this;
        }

        public Tweener SetEase(Ease ease)
        {
            _ease = ease;
            return this;
        }

        public Tweener SetDelay(float delay)
        {
            _delay = delay;
            return this;
        }

        public Tweener OnComplete(Action action)
        {
            _onComplete = action;
            return this;
        }
    }

    /// <summary>
    /// Tweens of transforms.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return DOTween.To(() => target.anchoredPosition.y,
                y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localScale.x, scale => target.localScale = new Vector3(scale, scale, scale),
                endValue, duration);
        }
    }
}
