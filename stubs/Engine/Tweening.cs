// Stand-in for the tween library (DG.Tweening): values move over the engine's frames, with delays,
// loops, From, eases, sequences (Join, SetDelay), DOVirtual.DelayedCall, DOTween.KillAll, and Kill
// and IsPlaying that accept a null tween.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad }

    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool started, killed;
        internal TweenCallback onComplete;

        internal float Total { get { return loops < 0 ? float.MaxValue : delay + duration * loops; } }

        internal virtual void Begin() { }
        internal virtual void Apply(float t) { }

        /// <summary>Moves the tween on; true when it has ended.</summary>
        internal bool Advance(float dt)
        {
            if (killed) return true;
            if (target is UnityEngine.Object o && o == null) { killed = true; return true; }
            elapsed += dt;
            if (elapsed < delay) return false;
            if (!started) { started = true; Begin(); }
            float run = elapsed - delay;
            bool ended = loops >= 0 && run >= duration * loops;
            if (ended) run = duration * loops;
            int loop = duration <= 0 ? 0 : (int)(run / duration);
            float t = duration <= 0 ? 1f : run / duration - loop;
            if (ended && duration > 0) { loop = loops - 1; t = 1f; }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            Apply(Eased(t));
            if (ended)
            {
                killed = true;
                try { onComplete?.Invoke(); }
                catch (Exception e) { Engine.OnError(e); }
            }
            return ended;
        }

        private float Eased(float t)
        {
            return ease == Ease.Linear ? t : t * (2f - t);
        }
    }

    public class Tweener : Tween
    {
        internal bool from;
        internal virtual void ToFrom() { }
    }

    internal class TweenerCore<T> : Tweener
    {
        private readonly Func<T> _get;
        private readonly Action<T> _set;
        private readonly Func<T, T, float, T> _lerp;
        private T _start, _end;

        internal TweenerCore(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target;
            _get = get;
            _set = set;
            _end = end;
            _lerp = lerp;
            this.duration = duration;
        }

        internal override void ToFrom()
        {
            from = true;
            T current = _get();
            _set(_end);
            _start = _end;
            _end = current;
        }

        internal override void Begin()
        {
            if (!from) _start = _get();
        }

        internal override void Apply(float t) { _set(_lerp(_start, _end, t)); }
    }

    public class Sequence : Tween
    {
        internal readonly List<Tween> joined = new List<Tween>();

        internal override void Apply(float t)
        {
            float run = elapsed - delay;
            foreach (Tween tween in joined)
            {
                if (tween.killed) continue;
                tween.Advance(run - tween.elapsed);
            }
        }

        internal void Fit() { duration = joined.Count == 0 ? 0 : joined.Max(j => j.Total); }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        internal static T Add<T>(T tween) where T : Tween
        {
            active.Add(tween);
            return tween;
        }

        public static Sequence Sequence() { return Add(new Sequence { ease = Ease.Linear }); }

        /// <summary>
        /// The complete argument is ignored: every tween is only marked killed, without jumping to
        /// its end or running OnComplete, whereas DOTween, with complete set to true, completes the
        /// tweens before killing them.
        /// </summary>
        public static int KillAll(bool complete = false)
        {
            int count = active.Count;
            foreach (Tween t in active) t.killed = true;
            active.Clear();
            return count;
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in active.ToList())
                if (t.Advance(dt)) active.Remove(t);
        }

        internal static TweenerCore<T> To<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            return Add(new TweenerCore<T>(target, get, set, end, duration, lerp));
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// ignoreTimeScale is ignored: the call waits on the same per-frame time step as every
        /// other tween, whereas in DOTween true makes the delay run on time that Time.timeScale
        /// does not scale.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return DOTween.Add(new Tween { duration = delay, onComplete = callback, ease = Ease.Linear });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T From<T>(this T t) where T : Tweener
        {
            t.ToFrom();
            return t;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            DOTween.active.Remove(t);
            s.joined.Add(t);
            s.Fit();
            return s;
        }

        public static T Play<T>(this T t) where T : Tween { return t; }

        public static bool IsPlaying(this Tween t) { return t != null && !t.killed; }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete)
            {
                t.Apply(1f);
                if (t.onComplete != null) t.onComplete();
            }
            t.killed = true;
            DOTween.active.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        private static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return Vector3.Lerp(a, b, t); }
        private static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        /// <summary>
        /// snapping is ignored, so the position is never rounded, whereas DOTween rounds the
        /// tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.position, v => target.position = v, endValue, duration, Lerp);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.localScale.x, v => target.localScale = new Vector3(v, target.localScale.y, target.localScale.z), endValue, duration, Lerp);
        }

        /// <summary>
        /// snapping is ignored here too, unlike DOTween, which rounds the value to a whole number
        /// when it is true.
        /// </summary>
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue, duration, Lerp);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.color.a, v => target.color = new Color(target.color.r, target.color.g, target.color.b, v), endValue, duration, Lerp);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return DOTween.To(target, () => target.color, v => target.color = v, endValue, duration, Color.Lerp);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            List<Tween> owned = DOTween.active.Where(t => ReferenceEquals(t.target, target)).ToList();
            foreach (Tween t in owned) t.Kill(complete);
            return owned.Count;
        }
    }
}
