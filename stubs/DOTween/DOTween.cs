// Stands in for DOTween (DG.Tweening): a small tween engine ticked once a frame by UnityEngine.FrameLoop.OnFrame with scaled Time.deltaTime.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of one value from its getter's value at start-up to endValue.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly DOGetter<T1> getter; readonly DOSetter<T1> setter; readonly Func<T1, T1, float, T1> lerp;
        T1 startValue; public T2 endValue; public TPlugOptions plugOptions;
        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T1, float, T1> lerp)
        { this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration; this.lerp = lerp; }
        internal override void Startup() { startValue = getter(); }
        internal override void Apply(float fraction) => setter(lerp(startValue, (T1)(object)endValue, fraction));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { public bool snapping; }
    public struct VectorOptions { public bool snapping; }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InExpo, OutExpo, InOutExpo }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool playing = true, killed, complete, started, nested;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal virtual void Startup() {}
        internal abstract void Apply(float fraction);

        /// <summary>Places the tween at position p (seconds, loops unrolled) and writes the value.</summary>
        internal void Render(float p)
        {
            if (!started) { started = true; Startup(); }
            float local = p;
            if (duration <= 0) local = 0;
            else if (loops != 1 && p < FullDuration)
            {
                int loop = (int)(p / duration);
                local = p - loop * duration;
                if (loopType == LoopType.Yoyo && (loop & 1) == 1) local = duration - local;
            }
            else if (p >= duration * Math.Max(loops, 1)) local = loopType == LoopType.Yoyo && (loops & 1) == 0 ? 0 : duration;
            float f = duration <= 0 ? 1 : Math.Clamp(local / duration, 0f, 1f);
            Apply(this is Sequence ? local : DOTween.Evaluate(ease, f));
        }

        /// <summary>One frame for a top-level tween.</summary>
        internal void Update(float dt)
        {
            if (killed || !playing || complete) return;
            elapsed += dt;
            bool done = elapsed >= FullDuration;
            if (done) elapsed = FullDuration;
            Render(elapsed);
            if (!done) return;
            complete = true; playing = false;
            onComplete?.Invoke();
            if (complete) DOTween.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        internal override void Apply(float fraction) {}
    }

    public sealed class Sequence : Tween
    {
        readonly List<(Tween t, float at)> children = new List<(Tween, float)>();
        internal Sequence() { ease = Ease.Linear; }
        internal void Add(Tween t, float at)
        {
            if (t == null) return;
            DOTween.Remove(t); t.nested = true;
            children.Add((t, at));
            duration = Math.Max(duration, at + (t.loops < 0 ? t.duration : t.FullDuration));
        }
        internal override void Apply(float local)
        {
            foreach (var (t, at) in children)
            {
                float p = local - at;
                if (p < 0 && !t.started) continue;
                t.Render(Math.Max(0, Math.Min(p, t.loops < 0 ? t.duration : t.FullDuration)));
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();

        internal static T Add<T>(T t) where T : Tween
        {
            FrameLoop.OnFrame -= Tick; FrameLoop.OnFrame += Tick;
            active.Add(t);
            return t;
        }
        internal static void Remove(Tween t) => active.Remove(t);

        static void Tick()
        {
            if (active.Count == 0) return;
            float dt = Time.deltaTime;
            foreach (var t in active.ToArray())
            {
                try { t.Update(dt); }
                catch (Exception e) { Debug.LogWarning("DOTween: tween killed after an error in its target: " + e.Message); t.killed = true; Remove(t); }
            }
        }

        public static Sequence Sequence() => Add(new Sequence());
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Add(new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f));
        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => Add(new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, Lerp2));
        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Add(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, Lerp3));

        internal static Vector2 Lerp2(Vector2 a, Vector2 b, float f) => new Vector2(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f);
        internal static Vector3 Lerp3(Vector3 a, Vector3 b, float f) => new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - MathF.Cos(t * MathF.PI / 2);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - MathF.Pow(-2 * t + 2, 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - MathF.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - MathF.Pow(-2 * t + 2, 3) / 2;
                case Ease.InExpo: return t <= 0 ? 0 : MathF.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
                case Ease.InOutExpo: return t <= 0 ? 0 : t >= 1 ? 1 : t < 0.5f ? MathF.Pow(2, 20 * t - 10) / 2 : (2 - MathF.Pow(2, -20 * t + 10)) / 2;
                default: return 1 - (1 - t) * (1 - t); // OutQuad, the default
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        { if (t != null) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; } return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static Sequence Append(this Sequence s, Tween t) { s.Add(t, s.duration); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(t, atPosition); return s; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete && !t.complete && !float.IsInfinity(t.FullDuration)) { t.Render(t.FullDuration); t.complete = true; t.onComplete?.Invoke(); }
            t.killed = true; t.playing = false;
            DOTween.Remove(t);
        }
        public static bool IsPlaying(this Tween t) => t != null && !t.killed && !t.complete && t.playing;
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null || t.killed) return;
            if (t.started) t.Render(0);
            t.elapsed = 0; t.complete = false; t.playing = false;
        }
        /// <summary>Moves to a position in seconds (negative is 0) and pauses unless andPlay.</summary>
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t == null || t.killed) return;
            to = Math.Clamp(to, 0, t.FullDuration);
            t.elapsed = to;
            t.complete = false; t.playing = andPlay;
            t.Render(to);
            if (andPlay && !t.nested && !float.IsInfinity(t.FullDuration) && to < t.FullDuration) { DOTween.Remove(t); DOTween.Add(t); }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this UnityEngine.UI.Graphic target, float endValue, float duration)
            => DOTween.To(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);
        /// <summary>
        /// The snapping argument is ignored here, as in DOLocalMoveX and DOSizeDelta. In DOTween,
        /// snapping true rounds every value set to a whole number.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            var tw = DOTween.To(() => target.localPosition, v => { var p = target.localPosition; p.x = v.x; target.localPosition = p; }, default(Vector3), duration);
            tw.endValue = new Vector3(endValue, 0, 0);
            return tw;
        }
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => DOTween.To(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration);
        /// <summary>Adds byValue to localPosition over time, blending with other changes.</summary>
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            Vector3 applied = default;
            return DOTween.To(() => default(Vector3), v => { var p = target.localPosition; target.localPosition = new Vector3(p.x + v.x - applied.x, p.y + v.y - applied.y, p.z + v.z - applied.z); applied = v; }, byValue, duration);
        }
        /// <summary>Adds byValue (Euler degrees) to localEulerAngles over time, blending with other changes.</summary>
        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 applied = default;
            return DOTween.To(() => default(Vector3), v => { var r = target.localEulerAngles; target.localEulerAngles = new Vector3(r.x + v.x - applied.x, r.y + v.y - applied.y, r.z + v.z - applied.z); applied = v; }, byValue, duration);
        }
    }
}
