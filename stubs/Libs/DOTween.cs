// Replacement for the DOTween library (DG.Tweening) the game's scripts use, written from their calls; tweens advance in Loop.LateStep.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { OutQuad, InBack, OutExpo, OutElastic }

    // One tween: waits its delay, then on its first step reads its start value (startup) and moves to the end value.
    public class Tween
    {
        internal object target;
        internal bool active = true, playing = true;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        public TweenCallback onComplete;
        readonly float duration;
        readonly Func<Action<float>> startup;
        Action<float> apply;
        float elapsed;

        internal Tween(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target; this.duration = duration; this.startup = startup;
            DOTween.Add(this);
        }

        internal void Step(float dt)
        {
            if (target is UnityEngine.Object o && !o) { active = false; return; }
            if (!playing) return;
            elapsed += dt;
            if (elapsed < delay) return;
            float t = duration > 0 ? Math.Min(1f, (elapsed - delay) / duration) : 1f;
            Apply(t);
            if (t >= 1f) Complete();
        }

        void Apply(float t)
        {
            apply ??= startup();
            apply(Curve(ease, t));
        }

        internal void Complete()
        {
            if (!active) return;
            active = false;
            onComplete?.Invoke();
        }

        internal void DoKill(bool complete)
        {
            if (complete && active) { Apply(1f); Complete(); }
            active = false;
        }

        static float Curve(Ease e, float t)
        {
            switch (e)
            {
                case Ease.InBack: return t * t * (2.70158f * t - 1.70158f);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
                case Ease.OutElastic:
                    return t <= 0f ? 0f : t >= 1f ? 1f : MathF.Pow(2f, -10f * t) * MathF.Sin((10f * t - 0.75f) * (2f * MathF.PI / 3f)) + 1f;
                default: return t * (2f - t);
            }
        }
    }

    // Settings and controls; like DOTween's, they do nothing on a null tween.
    public static class TweenExtensions
    {
        public static Tween SetEase(this Tween t, Ease ease) { if (t != null) t.ease = ease; return t; }
        public static Tween SetDelay(this Tween t, float delay) { if (t != null) t.delay = delay; return t; }
        public static Tween OnComplete(this Tween t, TweenCallback action) { if (t != null) t.onComplete = action; return t; }
        public static Tween Pause(this Tween t) { if (t != null) t.playing = false; return t; }
        public static Tween Play(this Tween t) { if (t != null) t.playing = true; return t; }
        public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween() { Loop.LateStep += Update; }

        internal static void Add(Tween t) => tweens.Add(t);

        // The getter's owner (the behaviour whose field it reads) is the target, so the tween ends with it.
        public static Tween To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new Tween(getter.Target, duration, () => { float a = getter(); return e => setter(a + (endValue - a) * e); });

        /// <summary>
        /// DOTween's own Kill returns how many tweens it killed and can complete them, but this one
        /// only marks the matching tweens inactive, so no OnComplete runs.
        /// </summary>
        public static void Kill(object target)
        {
            foreach (var t in tweens) if (ReferenceEquals(t.target, target)) t.active = false;
        }

        // Tweens made during a step (by an OnComplete) start on the next frame.
        static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                try { t.Step(dt); }
                catch (Exception e) { t.active = false; Debug.LogException(e); }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform t, Vector3 endValue, float duration) =>
            new Tween(t, duration, () => { var a = t.localScale; return e => t.localScale = a + (endValue - a) * e; });

        // Turns the short way on each axis from the current world rotation.
        public static Tween DORotate(this Transform t, Vector3 endValue, float duration) =>
            new Tween(t, duration, () =>
            {
                var a = t.rotation.eulerAngles;
                var d = endValue - a;
                d = new Vector3(Wrap(d.x), Wrap(d.y), Wrap(d.z));
                return e => t.rotation = Quaternion.Euler(a + d * e);
            });

        public static Tween DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
            new Tween(t, duration, () =>
            {
                var a = t.anchoredPosition;
                return e =>
                {
                    var p = a + (endValue - a) * e;
                    t.anchoredPosition = snapping ? new Vector2(MathF.Round(p.x), MathF.Round(p.y)) : p;
                };
            });

        static float Wrap(float x)
        {
            x %= 360f;
            return x > 180f ? x - 360f : x < -180f ? x + 360f : x;
        }
    }
}
