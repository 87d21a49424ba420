// Replaces DOTween: tweens, sequences and their settings, advanced each frame by a MonoBehaviour of their own.
// Written from the game's calls; start values are read when a tween starts, after its delay.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        OutQuad,
        Linear,
        OutCubic,
        OutBack,
        InBack,
        InCirc,
        OutCirc,
        OutSine
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal TweenCallback onComplete, onKill;
        internal bool autoKill = true, playing = true, active = true, started, completed;

        protected Tween(float duration)
        {
            this.duration = duration;
            DOTween.Add(this);
        }

        internal abstract void Begin();

        internal abstract void Apply(float position);

        /// <summary>Moves the tween to a time counted from its start, delay included.</summary>
        internal void Goto(float time)
        {
            if (!active || completed || time < delay)
                return;
            if (!started)
            {
                started = true;
                Begin();
            }
            float t = time - delay;
            int loop = duration > 0 ? (int)(t / duration) : int.MaxValue;
            bool done = loops >= 0 && loop >= loops;
            int cycle = done ? loops - 1 : loop;
            float p = done ? 1 : (t - loop * duration) / duration;
            if (loopType == LoopType.Yoyo && cycle % 2 == 1)
                p = 1 - p;
            Apply(Evaluate(ease, p));
            if (!done)
                return;
            completed = true;
            if (onComplete != null)
                onComplete();
            if (autoKill)
                Kill();
        }

        public void Kill()
        {
            if (!active)
                return;
            active = false;
            DOTween.tweens.Remove(this);
            if (onKill != null)
                onKill();
        }

        /// <summary>
        /// Only the clock and flags are reset here, so the values stay where they are until the
        /// next frame moves the tween; DOTween rewinds them to the start at once.
        /// </summary>
        public virtual void Restart(bool includeDelay = true)
        {
            elapsed = includeDelay ? 0 : delay;
            completed = false;
            playing = true;
        }

        public CustomYieldInstruction WaitForCompletion()
        {
            return new WaitForTween(this);
        }

        static float Evaluate(Ease ease, float p)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear:
                    return p;
                case Ease.OutCubic:
                    return 1 - (1 - p) * (1 - p) * (1 - p);
                case Ease.OutBack:
                    return 1 + (s + 1) * (p - 1) * (p - 1) * (p - 1) + s * (p - 1) * (p - 1);
                case Ease.InBack:
                    return (s + 1) * p * p * p - s * p * p;
                case Ease.InCirc:
                    return 1 - MathF.Sqrt(1 - p * p);
                case Ease.OutCirc:
                    return MathF.Sqrt(1 - (p - 1) * (p - 1));
                case Ease.OutSine:
                    return MathF.Sin(p * MathF.PI / 2);
                default:
                    return 1 - (1 - p) * (1 - p);
            }
        }

        sealed class WaitForTween : CustomYieldInstruction
        {
            readonly Tween tween;

            public WaitForTween(Tween tween)
            {
                this.tween = tween;
            }

            public override bool keepWaiting
            {
                get { return tween.active && !tween.completed; }
            }
        }
    }

    /// <summary>A tween of values: begin reads the start values, apply sets the eased position between 0 and 1.</summary>
    public sealed class Tweener : Tween
    {
        readonly Action begin;
        readonly Action<float> apply;

        internal Tweener(object target, float duration, Action begin, Action<float> apply) : base(duration)
        {
            this.target = target;
            this.begin = begin;
            this.apply = apply;
        }

        internal override void Begin()
        {
            if (begin != null)
                begin();
        }

        internal override void Apply(float position)
        {
            if (apply != null)
                apply(position);
        }
    }

    /// <summary>Tweens inserted at times of their own, played as one.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> children = new List<(float, Tween)>();

        internal Sequence() : base(0)
        {
            ease = Ease.Linear;
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.tweens.Remove(t);
            t.autoKill = false;
            children.Add((atPosition, t));
            duration = Math.Max(duration, atPosition + t.delay + t.duration * Math.Max(1, t.loops));
            return this;
        }

        internal override void Begin()
        {
        }

        internal override void Apply(float position)
        {
            foreach ((float at, Tween t) in children)
                t.Goto(position * duration - at);
        }

        public override void Restart(bool includeDelay = true)
        {
            base.Restart(includeDelay);
            foreach ((float _, Tween t) in children)
                t.Restart();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent driver;

        internal static void Add(Tween t)
        {
            if (driver == null)
                driver = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            tweens.Add(t);
        }

        /// <summary>Tweens whose target was destroyed are killed, as DOTween's safe mode does.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.target is UnityEngine.Object o && !o)
                    t.Kill();
                else if (t.active && t.playing)
                    t.Goto(t.elapsed += deltaTime);
            }
        }

        /// <summary>
        /// The complete argument is ignored, and a tween matches only when its target is this same
        /// reference. DOTween, given true, completes each tween before killing it, and it matches
        /// ids as well as targets.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int killed = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (ReferenceEquals(t.target, targetOrId))
                {
                    t.Kill();
                    killed++;
                }
            }
            return killed;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(null, duration, () => from = getter(), p => setter(from + (endValue - from) * p));
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// The ignoreTimeScale argument is ignored: the call waits on the same deltaTime as every
        /// other tween here, where DOTween, given true, counts unscaled time.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return new Tweener(null, 0, null, null) { delay = delay, onComplete = callback };
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Runs when the tween is killed, by a call or after it completed.</summary>
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.playing = false;
            return t;
        }
    }

    sealed class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }

        void OnDestroy()
        {
            DOTween.tweens.Clear();
        }
    }
}
