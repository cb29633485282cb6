// Replacement of the DOTween library (namespace DG.Tweening): tweens that move a value over their
// duration frame by frame in the engine's tween phase, after SetDelay, with loops (Restart, Yoyo),
// eases, OnComplete/onComplete and DOTween.Kill(target). Only the shortcuts the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum Ease { Unset, Linear, InOutCirc, OutQuad }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public class Tween
    {
        public TweenCallback onComplete;
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool started, killed;

        internal virtual void Begin() { }
        internal virtual void Apply(float t, float loopTime) { }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutCirc:
                    return t < 0.5f ? (1 - (float)Math.Sqrt(1 - 4 * t * t)) / 2 : ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        /// <summary>Moves the tween by dt; returns true when it has completed.</summary>
        internal bool Advance(float dt)
        {
            elapsed += dt;
            if (elapsed < delay)
                return false;
            if (!started)
            {
                started = true;
                Begin();
            }
            float time = elapsed - delay;
            while (true)
            {
                // Incremental plays here just like Restart, with every loop going from the same
                // start to the same end; in DOTween each Incremental loop moves on by the whole
                // change again.
                bool backwards = loopType == LoopType.Yoyo && loopsDone % 2 == 1;
                if (duration > 0 && time < duration)
                {
                    float p = Evaluate(ease, time / duration);
                    Apply(backwards ? 1 - p : p, time);
                    return false;
                }
                Apply(backwards ? 0 : 1, duration);
                loopsDone++;
                if (loops >= 0 && loopsDone >= loops)
                    return true;
                time -= duration;
                elapsed -= duration;
                if (duration <= 0)
                    return false;
            }
        }
    }

    public class Tweener : Tween { }

    internal class Tweener<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T> endFrom;
        T start, end;

        internal Tweener(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp, Func<T, T> endFrom = null)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            this.lerp = lerp;
            this.endFrom = endFrom;
        }

        internal override void Begin()
        {
            start = getter();
            if (endFrom != null)
                end = endFrom(start);
        }

        internal override void Apply(float t, float loopTime) { setter(lerp(start, end, t)); }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.TweenUpdate += Update;
            Engine.Resetting += () => tweens.Clear();
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        public static int Kill(object targetOrId)
        {
            // Marked too, so a frame already going through its tweens skips them.
            tweens.ForEach(t => t.killed |= Equals(t.target, targetOrId));
            return tweens.RemoveAll(t => t.killed);
        }

        static void Update(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed)
                    continue;
                if (t.target is UnityEngine.Object o && o == null)
                {
                    t.killed = true;
                    continue;
                }
                bool done;
                try { done = t.Advance(dt); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (done)
                {
                    t.killed = true;
                    Complete(t);
                }
            }
            tweens.RemoveAll(t => t.killed);
        }

        static void Complete(Tween t)
        {
            if (t.onComplete == null)
                return;
            try { t.onComplete(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return Vector3.Lerp(a, b, t); }
        static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new Tweener<Vector3>(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Lerp));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener<float>(target, () => target.localPosition.x,
                v => target.localPosition = new Vector3(v, target.localPosition.y, target.localPosition.z), endValue, duration, Lerp));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener<float>(target, () => target.localPosition.y,
                v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration, Lerp));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener<Vector3>(target, () => target.localScale, v => target.localScale = v,
                new Vector3(endValue, endValue, endValue), duration, Lerp));
        }

        /// <summary>Fast turns the shortest way (never beyond 360°); FastBeyond360 turns the whole way
        /// to the given angles.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Add(new Tweener<Vector3>(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, Lerp,
                start => mode == RotateMode.Fast
                    ? start + new Vector3(Shortest(endValue.x - start.x), Shortest(endValue.y - start.y), Shortest(endValue.z - start.z))
                    : endValue));
        }

        static float Shortest(float degrees)
        {
            float d = degrees % 360;
            return d > 180 ? d - 360 : d <= -180 ? d + 360 : d;
        }

        /// <summary>Shakes the scale around its value, vibrato times a second, fading out if asked,
        /// and ends where it started.</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            var rnd = new System.Random();
            Vector3 direction = Vector3.one;
            int lastStep = -1;
            Vector3 original = Vector3.one;
            Tweener t = null;
            t = DOTween.Add(new Tweener<float>(target, () => { original = target.localScale; return 0f; }, p =>
            {
                int step = (int)(p * vibrato);
                if (step != lastStep)
                {
                    lastStep = step;
                    float spread = randomness / 90f;
                    direction = new Vector3(1 + spread * (float)(rnd.NextDouble() - 0.5), 1 + spread * (float)(rnd.NextDouble() - 0.5), 1);
                }
                float amount = p >= 1 ? 0 : strength * (float)Math.Sin(p * vibrato * Math.PI) * (fadeOut ? 1 - p : 1);
                target.localScale = original + direction * amount;
            }, 1f, duration, Lerp));
            return t.SetEase(Ease.Linear);
        }
    }

    public static class ShortcutExtensions46
    {
        static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener<float>(target, () => target.color.a,
                a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, Lerp));
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener<float>(target, () => target.color.a,
                a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, Lerp));
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener<float>(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration, Lerp));
        }
    }
}
